/*
 * Builds the save-file and folder dialogs for tool output, suggesting a file name made from the
 * input names and the output type. Every save overload ends in the string[] BrowseSaveFile, which
 * passes the suggestion to GuiHelpers.BrowseSaveFile; overloads that take layers first turn them
 * into names with GetInputNames. The raster and vector variants start in the manager's default
 * data directory and reopen the dialog while the chosen path matches a file already loaded as a
 * layer. Most overloads accept a null manager through null-conditional access.
 */
namespace QUARONEX.LibViewer.Helpers
{
    using QUARONEX.LibGo.Data.Feature;
    using QUARONEX.LibGo.Data.Raster;
    using QUARONEX.LibGo.Helpers;
    using QUARONEX.LibGo.WinForms;
    using QUARONEX.LibViewer.Layer;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;

    public static class BrowseHelpers
    {
        /// <summary>
        /// Suggests a file name made of the cleaned input names joined by "_", followed by the
        /// output type. Example: inputs "a","b" and type "slope" give "a_b_slope".
        /// </summary>
        public static string BrowseSaveFile(string filter, string defaultExt, string initialDirectory, string restoreKey, string outTypeName, string[] inputNames)
        {
            // Stays empty when there are no input names, so the suggestion is then only the output
            // type, or nothing at all.
            string idString = string.Empty;
            if (inputNames != null && inputNames.Length > 0)
            {
                idString = string.Join("_", inputNames.Select(n => FileHelpers.CleanFileName(n, true)));
            }

            // Example: no inputs and type "slope" give "slope"; no inputs and a blank type leave
            // the initial file empty.
            if (!string.IsNullOrWhiteSpace(outTypeName))
            {
                if (!string.IsNullOrWhiteSpace(idString))
                {
                    idString = idString + "_" + FileHelpers.CleanFileName(outTypeName, true);
                }
                else
                {
                    idString = FileHelpers.CleanFileName(outTypeName, true);
                }
            }

            string file = GuiHelpers.BrowseSaveFile(
                filter,
                defaultExt,
                initialDirectory,
                restoreKey,
                initalFile: idString);

            return file;
        }

        /// <summary>
        /// A null or empty layer array makes GetInputNames return null, which the null check in the
        /// string[] overload handles.
        /// </summary>
        public static string BrowseSaveFile(string filter, string defaultExt, string initialDirectory, string restoreKey, string outTypeName, params BaseLayer[] inputLayers)
        {
            return BrowseSaveFile(
                filter,
                defaultExt,
                initialDirectory,
                restoreKey,
                outTypeName,
                GetInputNames(inputLayers));
        }

        /// <summary>
        /// Raster layers contribute their name without extension; null layers and layers whose name
        /// throws are skipped. Returns null for no layers.
        /// </summary>
        public static string[] GetInputNames(params BaseLayer[] inputLayers)
        {
            if (inputLayers != null && inputLayers.Length > 0)
            {
                // The capacity equals the layer count, but the list can end up shorter because
                // null layers and failing names are skipped.
                List<string> inputNames = new List<string>(inputLayers.Length);

                foreach (var layer in inputLayers)
                {
                    try
                    {
                        // Raster names lose their extension, so a raster named "dem.tif" adds
                        // "dem"; other layer types add Name unchanged.
                        if (layer is RasterLayer rl)
                        {
                            inputNames.Add(Path.GetFileNameWithoutExtension(rl.Name));
                        }
                        else if (layer != null)
                        {
                            inputNames.Add(layer.Name);
                        }
                    }
                    catch
                    {
                    }
                }

                // This array can be empty when every layer was skipped; it is still non-null.
                return inputNames.ToArray();
            }

            return null;
        }

        public static string BrowseSaveFile(string filter, string defaultExt, MapViewerManager main, string restoreKey, string outTypeName, params BaseLayer[] inputLayers)
        {
            // A null manager or null OtherSettings passes a null initial directory to the dialog.
            return BrowseHelpers.BrowseSaveFile(filter, defaultExt, main?.OtherSettings?.DefaultDataDirectory, restoreKey, outTypeName, inputLayers);
        }

        public static string BrowseSaveRaster(MapViewerManager main, string restoreKey, string outTypeName, params string[] inputNames)
        {
            // Null additional extensions mean only the creator's own supported extensions appear
            // in the filter.
            return BrowseSaveRaster(main, restoreKey, outTypeName, null, inputNames);
        }

        public static string BrowseSaveRaster(MapViewerManager main, string restoreKey, string outTypeName, KnownFileExtension[] additionalExtensions, params string[] inputNames)
        {
            // The filter lists the formats RasterCreator can create, and "tif" is the default
            // extension.
            var file = BrowseHelpers.BrowseSaveFile(
                RasterCreator.GetSupportedFileExtensions(additionalExtensions).GetCreateFileFilter(),
                "tif",
                main?.OtherSettings?.DefaultDataDirectory,
                restoreKey,
                outTypeName,
                inputNames);

            // A path already open as a raster layer would be overwritten while in use; the check
            // ignores case, and the user is asked again until another file is chosen or the dialog
            // is cancelled.
            if (!string.IsNullOrEmpty(file) && main != null && main.RasterLayers.Any(r => string.Equals(r.FilePath, file, StringComparison.InvariantCultureIgnoreCase)))
            {
                MessageBoxEx.Show(
                    string.Format(
                        ResLibViewerStrings.The_file__0__is_already_loaded_and_can_t_be_overwritten__please_choose_another_file_,
                        file),
                    ResLibViewerStrings.Save,
                    icon: MessageBoxExIcon.Exclamation);
                // Recursing with the same arguments shows the same suggested name again. Each
                // rejected choice adds one stack frame, and a cancelled dialog returns an empty
                // result that ends the loop.
                return BrowseSaveRaster(main, restoreKey, outTypeName, additionalExtensions, inputNames);
            }

            return file;
        }

        public static string BrowseSaveRaster(MapViewerManager main, string restoreKey, string outTypeName, KnownFileExtension[] additionalExtensions, params BaseLayer[] inputLayers)
        {
            // Layers are turned into names once here, so any repeated dialog reuses the same
            // names.
            return BrowseSaveRaster(main, restoreKey, outTypeName, additionalExtensions, GetInputNames(inputLayers));
        }

        public static string BrowseSaveRaster(MapViewerManager main, string restoreKey, string outTypeName, params BaseLayer[] inputLayers)
        {
            return BrowseSaveRaster(main, restoreKey, outTypeName, null, GetInputNames(inputLayers));
        }

        public static string BrowseSaveRaster(MapViewerManager main, string restoreKey, string outTypeName)
        {
            // An empty array and a null array both give a suggestion built only from the output
            // type.
            return BrowseSaveRaster(main, restoreKey, outTypeName, Array.Empty<string>());
        }

        public static string BrowseSaveVector(string filter, string defaultExt, MapViewerManager main, string restoreKey, string outTypeName, params string[] inputNames)
        {
            // The caller supplies the filter and default extension; the start directory comes from
            // the manager as in the raster path.
            var file = BrowseHelpers.BrowseSaveFile(
                filter,
                defaultExt,
                main?.OtherSettings?.DefaultDataDirectory,
                restoreKey,
                outTypeName,
                inputNames);

            // Same guard for vector output against loaded feature layers.
            if (!string.IsNullOrEmpty(file) && main != null && main.FeatureLayers.Any(r => string.Equals(r.FilePath, file, StringComparison.InvariantCultureIgnoreCase)))
            {
                MessageBoxEx.Show(
                    string.Format(
                        ResLibViewerStrings.The_file__0__is_already_loaded_and_can_t_be_overwritten__please_choose_another_file_,
                        file),
                    ResLibViewerStrings.Save,
                    icon: MessageBoxExIcon.Exclamation);
                // Reopens the dialog until the user picks a path that no feature layer has loaded,
                // or cancels.
                return BrowseSaveVector(filter, defaultExt, main, restoreKey, outTypeName, inputNames);
            }

            return file;
        }

        public static string BrowseSaveVector(string filter, string defaultExt, MapViewerManager main, string restoreKey, string outTypeName, params BaseLayer[] inputLayers)
        {
            return BrowseSaveVector(filter, defaultExt, main, restoreKey, outTypeName, GetInputNames(inputLayers));
        }

        public static string BrowseSaveVector(string filter, string defaultExt, MapViewerManager main, string restoreKey, string outTypeName)
        {
            // An empty array keeps the suggestion limited to the output type.
            return BrowseSaveVector(filter, defaultExt, main, restoreKey, outTypeName, Array.Empty<string>());
        }

        /// <summary>
        /// The empty collection expression becomes the KnownFileExtension[] argument, so this
        /// resolves to the next overload, which dereferences main without a null check.
        /// </summary>
        public static string BrowseSaveVector(this MapViewerManager main, string restoreKey, string outTypeName, params BaseLayer[] inputLayers)
        {
            return BrowseSaveVector(main, restoreKey, outTypeName, [], inputLayers);
        }

        /// <summary>
        /// Falls back to "shp" when the configured default vector format cannot be created. main
        /// must not be null here, unlike the other overloads.
        /// </summary>
        public static string BrowseSaveVector(MapViewerManager main, string restoreKey, string outTypeName, KnownFileExtension[] additionalExtensions, params BaseLayer[] inputLayers)
        {
            // CanCreate receives the format with a leading dot, so a setting of "shp" is checked
            // as ".shp", while the extension passed on has no dot.
            return BrowseSaveVector(
                FeatureTableLoader.GetSupportedFileExtensions(additionalExtensions).GetCreateFileFilter(),
                FeatureTableLoader.GetSupportedFileExtensions(additionalExtensions).CanCreate("." + main.OtherSettings.DefaultVectorFormat) ?
                    main.OtherSettings.DefaultVectorFormat : "shp",
                main,
                restoreKey,
                outTypeName,
                inputLayers);
        }

        public static string BrowseFolder(this MapViewerManager main, string restoreKey, bool showNewFolderButton = false, string description = null)
        {
            // Opens the directory browser at the default data directory, or with a null start when
            // the manager or its settings are missing.
            return GuiHelpers.BrowseDirectory(main?.OtherSettings?.DefaultDataDirectory, restoreKey, showNewFolderButton, description);
        }
    }
}
