/*
 * Sets up the 3D viewer. Initialize always creates the point and label 3D tools. Only when
 * AppConfig enables the AddData extension does it also create the help provider and a help menu
 * command. Shutdown runs the base shutdown, then asks about closing a previously started server.
 */
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.View3D.Help_BaseViewer;
using QUARONEX.LibViewer.View3D.MapCommands;
using QUARONEX.LibViewer.View3D.MapTools;
using QUARONEX.LibViewer.View3D.MultiUser;
using Microsoft.Extensions.Logging;
using Vortice.Direct3D11;
using Vortice.DXGI;

namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleView3D : ModuleBase
{
	public const string Name = "View3D";

	public override string LocalizedDescription
		=> ResLibViewerStrings._3D_Viewer;

	public override string? LocalizedCategory => null;

	public override void Initialize(MapViewerManager manager, PlugInControls plugInControls)
	{
		base.Initialize(manager, plugInControls);

		// Both tools receive the manager, true and two nulls. Their instances are not stored here.
		new CreatePoint3DTool(manager, true, null, null);
		new CreateLabel3DTool(manager, true, null, null);

		// The check uses the "AddData" extension key, not this module's Name. If it returns false,
		// neither the help provider nor the help item is created.
		if (manager.AppConfig.IsExtensionEnabled("AddData"))
		{
			View3DHelpProviderCreator.CreateHelpProvider(manager.AppConfig);

			new Open3DViewerHelpCommand(
				manager
				, null
				, plugInControls.MenuManager.AddMenuItem(
					plugInControls.HelpMenuPath + "\\" + ResLibViewerStrings.Help_Extensions
					, ResLibViewerStrings._3D_Viewer
					));
		}
	}

	public override void Shutdown()
	{
		base.Shutdown();

		// This runs only after base.Shutdown has returned.
		ServerStarter.AskToClosePreviouslyStartedServer();
	}
}
