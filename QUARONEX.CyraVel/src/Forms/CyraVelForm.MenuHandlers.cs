/*
 * Menu and status-bar handlers for the main form. Most of them pass the work to the shared
 * `manager`: they open a dialog on top of this form, or they build layers and give them to
 * `manager.AddLayers`. Layer loaders catch their exceptions and send them to `GlobalLog` instead
 * of letting them reach the UI thread. The saved-window-layout handlers change
 * `manager.SavedWindowLayouts` and the Load-layout drop-down together, then call
 * `ProjectWasChanged` and `OnUpdateGui` so the project is marked changed and the menus are
 * refreshed. The language items only write the choice to a file; nothing changes in the running
 * session.
 */
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using WeifenLuo.WinFormsUI.Docking;
using System.Windows.Forms;

namespace QUARONEX.CyraVel.Forms
{
    public partial class CyraVelForm : System.Windows.Forms.Form
    {
        private void menuItem_Print_openLayout_Click(object sender, EventArgs e)
        {
            // Only QUARONEX.LibViewer.MapControl instances count here. Other kinds of map control
            // in MapControls do not enable the print layout.
            if ((from t in manager.MapControls.OfType<QUARONEX.LibViewer.MapControl>() select t).Any())
            {
                // A null result from `CreateLayoutViewer` means no layout viewer was created, and
                // then nothing else happens.
                if (manager.CreateLayoutViewer(null) != null)
                {
                    if (!manager.LayoutViewerManager.OpenRecentProject(manager.AppConfig.IsExtensionEnabled("AddData"), true, -1)) // Optional handling of packandgo extension
                    {
                        // If no recent layout project could be opened, the form and the layout
                        // manager are both disposed, so no empty layout viewer is left behind. The
                        // form is disposed first, then its manager.
                        manager.LayoutViewerManager.Form.Dispose();
                        manager.LayoutViewerManager.Dispose();
                    }
                }
            }
            else
            {
                MessageBoxEx.Show(LibViewer.ResLibViewerStrings.Click_At_least_one_2D_MapViewer_needed_, LibViewer.ResLibViewerStrings.Print_Layout, MessageBoxExButtons.OK, MessageBoxExIcon.Info);
            }
        }

        private void menuItem_Open_WMS_Custom_Click(object sender, EventArgs e)
        {
            new LibViewer.Forms.ConnectWmsForm(manager).ShowOnTopOf(this);
        }

        private void menuItem_Open_WFS_Click(object sender, EventArgs e)
        {
            new LibViewer.Forms.ConnectWfsForm(manager).ShowOnTopOf(this);
        }

        /// <summary>
        /// Writes the culture name into the language file under the roaming user folder. The
        /// language is applied only at the next start. Clicking an item that is not checked shows a
        /// restart warning. Clicking the already checked item rewrites the same culture without any
        /// message.
        /// </summary>
        private void setNextStartLanguage(ToolStripMenuItem sender, string culture)
        {
            MiscHelpers.WriteLanguageFile(manager.AppConfig.UserFolderPath, culture);
            if (!sender.Checked)
            {
                MessageBoxEx.Show(ResCyraVelStrings.This_setting_will_become_active_with_the_next_program_start, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
            }
        }

        private void menuItem_english_Click(object sender, EventArgs e)
        {
            // Each language handler casts `sender` directly. It works only when the handler is
            // wired to a `ToolStripMenuItem`; any other sender throws `InvalidCastException`.
            setNextStartLanguage((ToolStripMenuItem)sender, "en-US");
        }

        private void menuItem_german_Click(object sender, EventArgs e)
        {
            setNextStartLanguage((ToolStripMenuItem)sender, "de-DE");
        }

        private void menuItem_French_Click(object sender, EventArgs e)
        {
            setNextStartLanguage((ToolStripMenuItem)sender, "fr-FR");
        }

        private void menuItem_Mongolian_Click(object sender, EventArgs e)
        {
            setNextStartLanguage((ToolStripMenuItem)sender, "mn-MN");
        }

        private void menuItem_Russian_Click(object sender, EventArgs e)
        {
            setNextStartLanguage((ToolStripMenuItem)sender, "ru-RU");
        }

        private void menuItem_AddLayersFromProject_Click(object sender, EventArgs e)
        {
            // Imports the layers of another project file into the current session without opening
            // that project. The project dialog is shown in an add-layers mode here.
            var f = new LibViewer.Forms.OpenProjectForm(LibViewer.ResLibViewerStrings.Open_Project,manager, manager.OtherSettings.LocalProjectsDirectory, manager.OtherSettings.CentralProjectsDirectory, null, false,
                    manager.AppConfig.StartSplashPath, (int)manager.OtherSettings.OpenProjectsTab, true);
            // A confirmed choice that points to a missing file only shows a message and stops
            // before any parsing.
            if (f.ShowDialogEx() == DialogResult.OK && f.SelectedObject != null && !File.Exists(f.SelectedObject))
            {
                MessageBoxEx.Show(string.Format(LibViewer.ResLibViewerStrings.Project_file_0_can_not_be_found, f.SelectedObject), LibViewer.ResLibViewerStrings.Open_Project, MessageBoxExButtons.OK, MessageBoxExIcon.Info);
                return;
            }
            var src = f.SelectedObject;
            // Import goes ahead whenever `SelectedObject` is non-null. The path is resolved
            // against the project's own folder, which is taken from `GetProjectFolder`.
            if (src != null)
            {

                var importErrorLogger = new LibGo.Xml.ImportErrorLogger();
                // Declared outside the `try` so that the `finally` block can dispose whatever
                // stream `OpenXmlDocument` handed out, even when parsing fails partway.
                IDisposable disposeStream = null;
                try
                {
                    var oldProjectPath = LibViewer.Project.BaseProject.GetProjectFolder(src);

                    // Besides the XML document, this call returns the stream to dispose, whether
                    // the file was encrypted, and a password hash that is non-null for protected
                    // projects.
                    var d = LibViewer.Project.BaseProject.OpenXmlDocument(src, oldProjectPath, out disposeStream, out bool isEncrypted, out var requiredPasswordHash);
                    // The protection check runs only when a password hash came back and the
                    // AddData extension is enabled. It runs before any layer is read.
                    if (requiredPasswordHash != null && manager.AppConfig.IsExtensionEnabled("AddData")) // Optional handling of packandgo extension
                    {
                        LibViewer.Helpers.PackAndGoSettings.CheckProjectProtection(requiredPasswordHash);
                    }
                    // `DefaultSpatRef` starts as null and is replaced below only if the project
                    // declares a `SpatialReference`. Every layer is reprojected to the manager's
                    // spatial reference.
                    var i = new LibViewer.Helpers.LayerExportImportSettings(manager, oldProjectPath, false, true, true)
                    {
                        DefaultSpatRef = null, // Force import of spatref even with default
                        TargetSpatRef = manager.DataLayerSpatialReference // Force reprojection to manager spatref
                    };
                    var projNode = d.SelectSingleNode("Project");

                    // Application and version mismatches are written to `importErrorLogger` and
                    // shown together with the other import errors at the end.
                    i.CheckApplicationAndVersion(projNode, importErrorLogger, "Application", "Version", "InfoVersion", "LibGoVersion", "MinLibGoVersion");
                    string osr = null;
                    // When the optional `SpatialReference` value is present, its WKT text becomes
                    // the default for layers that carry no spatial reference of their own.
                    if (LibGo.Xml.XmlHelper.importOptionalValue(i, projNode, "SpatialReference", ref osr, importErrorLogger))
                    {
                        i.DefaultSpatRef = LibGo.CoordinateSystems.SpatRefHelpers.CreateFromWkt(osr, true);
                    }

                    var layerCollectionNode = projNode.SelectSingleNode("Layers");
                    var layers = new List<QUARONEX.LibViewer.Layer.BaseLayer>();
                    if (layerCollectionNode != null)
                    {
                        // Each child of `Layers` can add one or more layers, including sublayers,
                        // to the shared `layers` list.
                        foreach (System.Xml.XmlNode childNode in layerCollectionNode.ChildNodes)
                        {
                            LibViewer.Project.BaseProject.ImportLayersAndSubLayers(i, childNode, layers, null, null, null, importErrorLogger);
                        }
                    }
                    // All collected layers are added in a single call. If any step above throws,
                    // no layer from this project is added at all.
                    manager.AddLayers(layers.ToArray());
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    // Exceptions other than cancellation are stored in the import logger rather
                    // than shown directly, so they appear in the same report as the import
                    // warnings.
                    importErrorLogger.LogException(ex);
                }
                finally
                {
                    // Runs on success too, so warnings from a partly failed import are still
                    // reported. Nothing is shown if no errors were logged.
                    importErrorLogger.GlobalLogErrorIfAny(null);
                    if (disposeStream != null)
                    {
                        disposeStream.Dispose();
                    }
                }
            }
        }

        private void menuItem_add_featureclass_Click(object sender, EventArgs e)
        {
            new LibViewer.Forms.OpenFeatureClassForm(manager).ShowOnTopOf(this);
        }

        private void menuItem_add_CSV_Click(object sender, EventArgs e)
        {
            new LibViewer.Forms.OpenCsvForm(manager).ShowOnTopOf(this);
        }
        private void menuItem_Extensions_Click(object sender, EventArgs e)
        {
            manager.ShowExtensionDialog();
        }

        private void menuItem_AddData_AddFromFileDatabase_Click(object sender, EventArgs e)
        {
            try
            {
                // A null file name means the browse dialog was cancelled. In that case the handler
                // does nothing.
                string fileName = GuiHelpers.BrowseFile(null, 0, manager.OtherSettings.DefaultDataDirectory, GuiHelpers.VectorInputRestoreKey);
                if (fileName != null)
                {
                    // `spatRef` is a local copy passed by `ref`, so whatever `LoadFeatureLayers`
                    // writes back does not change `manager.DataLayerSpatialReference` here.
                    var spatRef = manager.DataLayerSpatialReference;
                    var cancel = false;
                    // When the file holds several datasets, the user is asked which to load.
                    // Cancelling that prompt sets `cancel`, and the handler returns quietly.
                    var baseLayer = manager.LoadFeatureLayers(fileName, QUARONEX.LibViewer.MapViewerManager.LoadSubDatasetsMode.AskIfMultiple, null, null, null, ref spatRef,out cancel);//Table only!!!
                    if (cancel)
                    {
                        return;
                    }
                    if (baseLayer != null)
                    {
                        manager.AddLayers(new[] { baseLayer });
                    }
                    else
                    {
                        // A null layer without cancellation means nothing readable was found. The
                        // warning uses the file name as its title.
                        MessageBoxEx.Show(LibViewer.ResLibViewerStrings.Database_does_not_contain_GDAL_readable_layers, fileName, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                // An inner exception about the Access ODBC driver in a 64-bit process is wrapped
                // in a clearer message. The original exception is kept as the inner exception.
                if (ex.InnerException != null && ex.InnerException.Message.StartsWith("Unable to initialize ODBC connection to DSN for DRIVER=Microsoft Access Driver (*.mdb)") && Environment.Is64BitProcess)
                {
                    GlobalLog.LogError(new Exception(LibViewer.ResLibViewerStrings.Unable_to_initialize_Microsoft_Access_Driver_for_64_bit_, ex));
                }
                else
                {
                    GlobalLog.LogError(ex);
                }
            }
        }

        private void menuItem_AddDataFromDirectoryDatabase_Click(object sender, EventArgs e)
        {
            try
            {
                string directory = GuiHelpers.BrowseDirectory(manager.OtherSettings.DefaultDataDirectory, GuiHelpers.VectorInputRestoreKey);
                if (directory != null)
                {
                    var spatRef = manager.DataLayerSpatialReference;
                    var cancel = false;
                    // Same flow as the file-database handler, with a folder path as the source.
                    // Every error, including driver errors, is logged unchanged.
                    var baseLayer = manager.LoadFeatureLayers(directory, QUARONEX.LibViewer.MapViewerManager.LoadSubDatasetsMode.AskIfMultiple, null, null, null, ref spatRef,out cancel);//Table only!!!
                    if (cancel)
                    {
                        return;
                    }
                    if (baseLayer != null)
                    {
                        manager.AddLayers(new[] { baseLayer });
                    }
                    else
                    {
                        MessageBoxEx.Show(LibViewer.ResLibViewerStrings.Database_does_not_contain_GDAL_readable_layers, directory, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        private void menuItem_AddData_FromDatabaseConnection_Click(object sender, EventArgs e)
        {
            new LibViewer.Forms.ConnectToDBWithStringForm(manager).ShowDialogEx();
        }

        private void menuItem_OsmData_Click(object sender, EventArgs e)
        {
            new LibViewer.Forms.LoadOsmDataForm(manager).ShowOnTopOf(this);
        }

        private void menuItem_GPS_SkyPlot_Click(object sender, EventArgs e)
        {
            new LibViewer.Forms.GpsSkyPlotForm(manager).ShowOnTopOf(this);
        }

        private void menuItem_GPS_CreateGpx_Click(object sender, EventArgs e)
        {
            new LibViewer.Forms.CreateGpxForm(manager).ShowOnTopOf(this);
        }

        private void menuItemAddLasPointCloud_Click(object sender, EventArgs e)
        {
            try
            {
                var form = new QUARONEX.LibViewer.Forms.OpenLasPointCloudForm(manager);
                if (form.ShowDialogEx(this) == DialogResult.OK)
                {
                    LibGo.Data.PointCloud.CloudDataset d;
                    // The dataset class is chosen by the file extension, ignoring case. "scan.PLY"
                    // gets `PlyCloudDataset`; any other extension goes to `LasCloudDataset`.
                    if (!form.File.EndsWith(".ply", StringComparison.InvariantCultureIgnoreCase))
                    {
                        d = new LibViewer.PointCloud.LasCloudDataset(form.File, form.SpatialReference, form.ColorMax);
                    }
                    else
                    {
                        d = new LibGo.Data.PointCloud.PlyCloudDataset(form.File, form.SpatialReference, form.ColorMax);
                    }
                    var l = new QUARONEX.LibViewer.Layer.PointCloudLayer(d, manager, Path.GetFileName(form.File));
                    // Clouds without colour values switch to class-based colouring.
                    // `UpdatePropertyVisibility` then refreshes which layer properties are shown
                    // for the new mode.
                    if (!form.HasColor)
                    {
                        l.ColorMode = LibViewer.View3D.Enums.PointCloudColorMode.Classes;
                        l.UpdatePropertyVisibility();
                    }
                    manager.AddLayers(new[] { l });
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        private void menuItemAddAsciiPointCloud_Click(object sender, EventArgs e)
        {
            try
            {
                var form = new QUARONEX.LibViewer.Forms.OpenAsciiPointCloudForm(manager);
                if (form.ShowDialogEx(this) == DialogResult.OK)
                {
                    var l = new QUARONEX.LibViewer.Layer.PointCloudLayer(new LibGo.Data.PointCloud.AsciiCloudDataset(form.File, form.Delimiter, form.Format, form.SpatialReference, form.StartLine, form.ColorMax),
                        manager, Path.GetFileName(form.File));
                    // The format string decides the colour mode, ignoring case. "xyz" has neither
                    // 'r' nor 'v', so the layer uses Classes. "xyzrgb" contains 'r', so it keeps
                    // its default mode.
                    if (!form.Format.Contains('r', StringComparison.OrdinalIgnoreCase) && !form.Format.Contains('v', StringComparison.OrdinalIgnoreCase))
                    {
                        l.ColorMode = LibViewer.View3D.Enums.PointCloudColorMode.Classes;
                        l.UpdatePropertyVisibility();// hack
                    }
                    manager.AddLayers(new[] { l });
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        private void menuItem_Open_WMS_CustomWMTS_Click(object sender, EventArgs e)
        {
            new LibViewer.Forms.ConnectWmtsForm(manager).ShowOnTopOf(this);
        }

        private void menuItemAddCyraVelMobileData_Click(object sender, EventArgs e)
        {
            // "GMMData" is the key under which this browse dialog remembers its last folder. A
            // cancelled or empty choice opens nothing.
            var currentPath = GuiHelpers.BrowseDirectory(manager.OtherSettings.DefaultDataDirectory, "GMMData");
            if (!string.IsNullOrEmpty(currentPath))
            {
                new LibViewer.Forms.AddCyraVelMobileDataForm(manager, currentPath).ShowOnTopOf(this);
            }
        }



        #region Print

        private void openEmbeddedLayoutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Runs only when a project is loaded and its container says it holds an embedded print
            // project.
            if (manager.Project != null && manager.Project.ContainerHasEmbeddedPrintProject)
            {
                // The embedded layout is found at the project file path with "\layoutproject"
                // added to it. After the viewer is created, its project is reset.
                manager.CreateLayoutViewer(manager.Project.FilePath + "\\layoutproject", true);
                manager.GetLayoutManager().ResetProject();
            }
        }
        #endregion

        #region Window menu

        private void toolStripMenuItemSaveLayout_Click(object sender, EventArgs e)
        {
            var name = LibViewer.ResLibViewerStrings.Window_Layout;
            // Proposes the first unused name from "<base> 1" to "<base> 99", comparing without
            // case. With "<base> 1" and "<base> 2" already saved, "<base> 3" is suggested. If all
            // 99 are taken, the bare base name stays.
            for (var i = 1; i < 100; i++)
            {
                var tmp = name + " " + i.ToString(CultureInfo.InvariantCulture);
                if (!manager.SavedWindowLayouts.Any(s => tmp.Equals(s.Name, StringComparison.OrdinalIgnoreCase)))
                {
                    name = tmp;
                    break;
                }
            }
            name = GuiHelpers.GetUserString(LibViewer.ResLibViewerStrings.Name, name);
            // An empty or blank name cancels saving.
            if (!string.IsNullOrWhiteSpace(name))
            {
                manager.GetWindowLayoutXml(out var layout, out var states);
                // This lookup is case-sensitive, unlike the proposal loop, so names that differ
                // only in case count as different layouts.
                var sw = manager.SavedWindowLayouts.FirstOrDefault(s => s.Name == name);
                if (sw == null)
                {
                    manager.SavedWindowLayouts.Add(new LibViewer.MapViewerManager.SavedWindowLayout(name, layout, states));
                    // A new layout also gets its own Load drop-down item, wired to the shared
                    // click handler.
                    toolStripMenuItemLoadSavedLayout.DropDownItems.Add(name).Click += LoadSavedLayoutItem_OnClick;
                }
                else
                {
                    // The dialog title is the menu text with "..." removed. Answering No leaves
                    // the existing layout unchanged.
                    if (MessageBoxEx.Show(string.Format(LibViewer.ResLibViewerStrings.Overwrite_0__, name),
                        toolStripMenuItemSaveLayout.Text.Replace("...", ""), MessageBoxExButtons.YesNo, MessageBoxExIcon.Question) ==
                        MessageBoxExResult.No)
                    {
                        return;
                    }
                    // An overwrite updates the saved entry in place. Its menu item already exists,
                    // so none is added.
                    sw.LayoutXml = layout;
                    sw.StatesXml = states;
                }
                // Saved layouts belong to the project, so saving marks it as changed and refreshes
                // the GUI.
                manager.ProjectWasChanged();
                OnUpdateGui();
            }
        }

        private void toolStripMenuItemRemoveSavedLayout_Click(object sender, EventArgs e)
        {
            // A null result means the user cancelled the name picker.
            var name = GuiHelpers.GetUserStringFromComboBox(toolStripMenuItemRemoveSavedLayout.Text.Replace("...", ""),
                manager.SavedWindowLayouts.Select(s => s.Name).ToList());
            if (name != null)
            {
                var sw = manager.SavedWindowLayouts.FirstOrDefault(s => s.Name == name);
                if (sw != null)
                {
                    manager.SavedWindowLayouts.Remove(sw);
                    manager.ProjectWasChanged();
                    OnUpdateGui();
                }
            }
        }

        private void menuItem_Window_DropDownOpening(object sender, EventArgs e)
        {
            // The menu is rebuilt every time it opens. Map-control entries from the last opening
            // are removed first, so closed controls do not stay listed.
            foreach (MapControlMenuItem i in menuItem_Window.DropDownItems.OfType<MapControlMenuItem>().ToArray())
            {
                menuItem_Window.DropDownItems.Remove(i);
            }
            // A separator is added only when the menu has items and its last item is not already a
            // separator. The separator left from the previous opening is reused instead of
            // stacking up.
            if (menuItem_Window.DropDownItems.Count > 0 && !(menuItem_Window.DropDownItems[menuItem_Window.DropDownItems.Count - 1] is ToolStripSeparator))
            {
                menuItem_Window.DropDownItems.Add(new ToolStripSeparator());
            }
            foreach (var c in manager.MapControls)
            {
                // Adds one entry per map control, in the order `manager.MapControls` yields them.
                menuItem_Window.DropDownItems.Add(new MapControlMenuItem(c));
            }
        }

        private void toolStripMenuItemLoadProjectWindowLayout_Click(object sender, EventArgs e)
        {
            manager.LoadProjectWindowLayout();
        }

        #endregion

        #region Statusbar

        private void toolStripStatusLabelMessage_MouseUp(object sender, MouseEventArgs e)
        {
            // Only a right click reacts. It shows the stored `messages` in reverse of their stored
            // order, one per line.
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                QUARONEX.LibGo.Helpers.MessageBoxEx.Show(string.Join(Environment.NewLine, messages.Reverse()), LibViewer.ResLibViewerStrings.Log_of_last_20_messages);
            }
        }

        #endregion

        private void menuItem_Add_RasterCatalog_Click(object sender, EventArgs e)
        {
            new LibViewer.Forms.OpenRasterCatalogForm(manager).ShowOnTopOf(this);
        }


        private void menuItem_GeonamesData_Click(object sender, EventArgs e)
        {
            new LibViewer.Forms.LoadGeonamesDataForm(manager).ShowOnTopOf(this);
        }



        private void menuItem_CleanGPSTrack_Click(object sender, EventArgs e)
        {
            new LibViewer.Forms.CleanGPSTrackForm(manager).ShowOnTopOf(this);
        }
        private void logsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens Explorer on the "Log" subfolder of the local user folder. The next two
            // handlers open the local and roaming user folders themselves.
            System.Diagnostics.Process.Start("explorer.exe", System.IO.Path.Combine(manager.AppConfig.LocalUserFolderPath, "Log"));
        }

        private void localToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("explorer.exe", manager.AppConfig.LocalUserFolderPath);
        }

        private void roamingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("explorer.exe", manager.AppConfig.UserFolderPath);
        }

        protected override void Dispose(bool disposing)
        {
            // The designer `components` container is disposed only on explicit disposal, not
            // during finalization. The base form is always disposed afterwards.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}
