using System;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibViewer.Helpers
{
    /// <summary>
    /// Helper methods for handling LibViewer extension loaders.
    /// </summary>
    public static class LibViewerExtensionLoaderHelper
    {
        /// <summary>
        /// Initializes all LibViewer extension loaders defined in the application configuration.
        /// </summary>
        /// <param name="appConfig">The application configuration containing extension definitions.</param>
        /// <param name="manager">The map viewer manager.</param>
		/// <param name="plugInControls">The plug-in controls.</param>
		public static void InitializeLibViewerExtensions(AppConfig appConfig, MapViewerManager manager, PlugInControls plugInControls)
        {
            // Only loaders implementing ILibViewerExtensionLoader are initialized; others are
            // skipped silently.
            foreach (var extension in appConfig.AllExtensions)
            {
                // A failing extension is logged and skipped so the remaining extensions still
                // initialize.
                try
                {
                    if (extension.ExtensionLoader is ILibViewerExtensionLoader extensionLoader)
                        extensionLoader.Initialize(manager, plugInControls);
                }
                catch (Exception ex)
                {
                    GlobalLog.LogError(ex, "Error while initializing Extension " + extension.ExtensionName);
                }
            }
        }

        /// <summary>
        /// Performs shutdown on all LibViewer extension loaders defined in the application configuration.
        /// </summary>
        /// <param name="appConfig">The application configuration containing extension definitions.</param>
        public static void ShutdownLibViewerExtensions(AppConfig appConfig)
        {
            // Shutdown mirrors initialization: one failing extension must not stop the others from
            // shutting down.
            foreach (var extension in appConfig.AllExtensions)
            {
                try
                {
					if (extension.ExtensionLoader is ILibViewerExtensionLoader extensionLoader)
						extensionLoader.Shutdown();
				}
                catch (Exception ex)
                {
                    GlobalLog.LogError(ex, "Error while shutting down Extension " + extension.ExtensionName);
                }
            }
        }
    }
}
