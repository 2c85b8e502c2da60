using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.Settings;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing.Text;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml;
using QUARONEX.LibViewer;
using WeifenLuo.WinFormsUI.Docking;
using ArrangeableCommands = QUARONEX.LibViewer.Helpers.ArrangeableCommands;
using LibGoWinForms = QUARONEX.LibGo.WinForms;
using Process = System.Diagnostics.Process;

namespace QUARONEX.CyraVel.Forms
{
    /// <summary>
    /// MainForm for CyraVel.
    /// </summary>
    public partial class CyraVelForm : Form
    {
        internal void OnExtensionStatesChanged()
        {
            menuItem_Print_newLayout.Visible = menuItem_Print_openLayout.Visible =
                manager.AppConfig.IsExtensionEnabled("Printing");

            menuItem_Window_Link3DViewer.Visible = manager.View3dExtensionEnabled;

            menuItem_center_once.Visible = menuItem_GPS_center.Visible = menuItem_GPS_Settings.Visible =
                menuItem_GPS_Disconnect.Visible = menuItem_GPS_Connect.Visible =
                    manager.AppConfig.IsExtensionEnabled("GPSConnection");



            menuItem_RemoveLogs.Visible = menuItem_GPS_SkyPlot.Visible = menuItem_GPS_CreateGpx.Visible =
                manager.AppConfig.IsExtensionEnabled("GPSConnection") &&
                manager.AppConfig.IsExtensionEnabled("AddData");

            menuItem_CleanGPSTrack.Visible =
                manager.AppConfig.IsExtensionEnabled("CleanGPSTrack");

            menuItemAddCyraVelMobileData.Visible = manager.AppConfig.IsExtensionEnabled("CyraVelMobile");

            menuItem_Open_WFS.Visible = manager.AppConfig.IsExtensionEnabled("WFSSupport");

            menuItem_Open_WMS_Custom.Visible = menuItem_Open_WMS_CustomWMTS.Visible =
                manager.AppConfig.IsExtensionEnabled("WMSSupport");

            var wms = manager.AppConfig.IsExtensionEnabled("WMSSupport");
            foreach (var menu in predefinedWms.Keys)
            {
                menu.Visible = wms;
            }

            menuItem_OsmData.Visible = menuItem_GeonamesData.Visible =
                manager.AppConfig.IsExtensionEnabled("ReverseGeocoding");

            menuItem_Add_RasterCatalog.Visible = manager.AppConfig.IsExtensionEnabled("MosaicCreation");

            if (manager.IsExpress)
            {
                menuItem_File.DropDownItems.Remove(menuItem_AddData);
                menuItem_File.DropDownItems.Remove(menuItem_Print);
                menuItem_Window.DropDownItems.Remove(menuItem_Window_Add);
                menuItem_Window.DropDownItems.Remove(menuItem_Window_3DViewer);
                menuItem_Window.DropDownItems.Remove(toolStripMenuItemSaveLayout);
                menuItem_Window.DropDownItems.Remove(toolStripMenuItemRemoveSavedLayout);
                mainMenu1.Items.Remove(menuItem_Tools);
                menuItem_Extras.DropDownItems.Remove(menuItem_CacheUsage);
            }
            else
            {
                menuItem_AddData.Enabled = manager.AppConfig.IsExtensionEnabled("AddData");
                menuItem_Window_Add.Enabled = manager.AppConfig.IsExtensionEnabled("AddData");
                menuItem_Window_3DViewer.Enabled = manager.AppConfig.IsExtensionEnabled("AddData");
            }

            foreach (var ec in manager.AppConfig.AllExtensions)
                ec.UpdateExtensionStatus();

            manager.ExtensionStatesChanged();
        }

        #region ToolStripPanels

        public List<ToolStripPanel> GetToolStripPanels()
        {
            return new List<ToolStripPanel>{toolStripPanel_Top,toolStripPanel_Bottom,toolStripPanel_Left,toolStripPanel_Right};
        }


        #endregion

        #region For standard Windows APIs 
        protected override void WndProc(ref Message message)
        {
            const int WM_COPYDATA = 0x004A;
            if (message.Msg == WM_COPYDATA)
            {
                try
                {
                    var msg = QUARONEX.LibGo.WinForms.Helpers.SendMessageToOtherProcessHelper.GetMessageString(message);
                    loadArgs = CyraVelCommandLineArgs.SplitArgs(CommandLineArgsSplitter.SplitCommandLine(msg).ToArray());
                    BeginInvoke(new Action<bool>(processCommandLineArgs), new object[] { false });
                }
                catch (Exception e)
                {
                    LibGo.Helpers.GlobalLog.LogError(e);
                }
            }
            base.WndProc(ref message);
        }

        #endregion

        private void processCommandLineArgs(bool isNewProject)
        {
#if SupportBlazer
            manager._blazerPlugin?.LoadSideProject(isNewProject);
#endif
            if (!isNewProject)
            {
                if (WindowState == FormWindowState.Minimized)
                {
                    WindowState = FormWindowState.Normal;
                    Show();
                }
                WindowState = this._normalWindowState;
            }
            if (loadArgs != null && loadArgs.Count > 0)
            {
                manager.SuspendDrawing();
                try
                {
                    if (isNewProject)
                    {
                        foreach (var fileArgs in loadArgs.Where(p => p.Keyword == null))
                            foreach (var val in fileArgs.Values)
                                try
                                {
                                    if (manager.ReadableProjectExtensions.Any(p => val.EndsWith(p.Item1, StringComparison.InvariantCultureIgnoreCase)))
                                        manager.LoadProject(val);
                                    else
                                    {
                                        if (manager.AppConfig.IsExtensionEnabled("AddData"))
                                            manager.AddLayerFromFile(val);
                                    }
                                }
                                catch (Exception e)
                                {
                                    GlobalLog.LogError(e);
                                }
                    }
                    else
                    {
                        foreach (var args in loadArgs.Where(p => p.Keyword == "-ReloadData"))
                            foreach (var layerName in args.Values)
                            {
                                var layer = manager.FeatureLayers.FirstOrDefault(p => layerName.Equals(p.Name, StringComparison.InvariantCultureIgnoreCase));
                                if (layer != null && layer.AllowReloadData)
                                {
                                    layer.ReloadData();
                                }
                            }
                    }
                    Extent selectExtent = Extent.Empty;
                    foreach (var args in loadArgs.Where(p => p.Keyword == "-Select"))
                    {
                        string layerName = args.GetValue(0, null);
                        string whereClause = args.GetValue(1, null);
                        if (!string.IsNullOrEmpty(layerName) && !string.IsNullOrEmpty(whereClause))
                        {
                            try
                            {
                                var layer = manager.FeatureLayers.FirstOrDefault(p => layerName.Equals(p.Name, StringComparison.InvariantCultureIgnoreCase));
                                if (layer != null)
                                {
                                    var rows = (FeatureRow[])layer.FeatureTable.Select(whereClause);
                                    layer.SetFeatureSelection(false, false, rows);
                                    foreach (var row in rows)
                                        if (row.Geometry != null)
                                        {
                                            var rowExtent = row.Geometry.Extent;
                                            selectExtent.Union(ref rowExtent);
                                        }
                                }
                            }
                            catch (Exception e)
                            {
                                GlobalLog.LogError(e);
                            }
                        }
                    }
                    if (!selectExtent.isEmpty)
                    {
                        manager.ZoomTo(ref selectExtent, null);
                    }

                    var centerArgs = loadArgs.LastOrDefault(p => p.Keyword == "-Center" || p.Keyword == "-CenterLonLat");
                    if (centerArgs != null)
                    {
                        try
                        {
                            DVector2 p2D;
                            p2D.X = (double)centerArgs.GetDouble(0, 0.0);
                            p2D.Y = (double)centerArgs.GetDouble(1, 0.0);
                            if (centerArgs.Keyword == "-CenterLonLat" && manager.FromWgs84Transform != null)
                                p2D = manager.FromWgs84Transform.Transform(p2D);
                            manager.CenterMapAt(p2D);
                        }
                        catch (Exception e)
                        {
                            GlobalLog.LogError(e);
                        }
                    }

                    var mapScaleArgs = loadArgs.LastOrDefault(p => p.Keyword == "-MapScale");
                    if (mapScaleArgs != null)
                    {
                        try
                        {
                            double mapScale = (double)mapScaleArgs.GetDouble(0, 0.0);
                            var mapControl = manager.GetActiveOrFirstLinkedMapControl();
                            if (mapControl != null)
                            {
                                mapControl.MapScale = mapScale;
                            }
                        }
                        catch (Exception e)
                        {
                            GlobalLog.LogError(e);
                        }
                    }

                    foreach (var pointArgs in loadArgs.Where(p => p.Keyword == "-SetPoint" || p.Keyword == "-SetPointLonLat"))
                    {
                        try
                        {
                            string layerName = pointArgs.GetValue(0, null);
                            if (!string.IsNullOrEmpty(layerName))
                            {
                                DVector2 p2D;
                                p2D.X = (double)pointArgs.GetDouble(1, 0.0);
                                p2D.Y = (double)pointArgs.GetDouble(2, 0.0);
                                if (pointArgs.Keyword == "-SetPointLonLat" && manager.FromWgs84Transform != null)
                                    p2D = manager.FromWgs84Transform.Transform(p2D);
                                PointLayer pointLayer = (PointLayer)manager.GraphicsGroup.NodeAndRealSubNodes.FirstOrDefault(p =>
                                    p is PointLayer && layerName.Equals(p.Name, StringComparison.InvariantCultureIgnoreCase));
                                if (pointLayer == null)
                                {
                                    pointLayer = new PointLayer(manager, layerName, new DPoint(p2D, manager.SpatialReference),
                                        manager.ViewingSettings.BigCrossSymbology.CreateCopy());
                                    manager.AddLayersToParent(null, -1, false, pointLayer);
                                }
                                else
                                {
                                    manager.UndoRedoManager.AddUndo(
                                        new LibGo.UndoRedo.GeometryChangeOperation(
                                            pointLayer,
                                            pointLayer.Geometry, pointLayer.OrigGeometry));
                                    pointLayer.Geometry = new DPoint(p2D, manager.SpatialReference);
                                    manager.RefreshMaps(pointLayer.UsedDrawPhasesEx);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            GlobalLog.LogError(e);
                        }
                    }
                }
                catch (Exception e)
                {
                    GlobalLog.LogError(e);
                }
                manager.ResumeDrawing();

                loadArgs = null;

            }
        }

        private void createPredefinedWmsMenuItems()
        {
            if (System.IO.Directory.Exists(LibGo.Helpers.MiscHelpers.ProgramFolder + "\\WMS"))
            {
                addPredefinedWMSMenuitem(LibGo.Helpers.MiscHelpers.ProgramFolder + "\\WMS", menuItem_AddData_WMS);
            }
        }


        private void addPredefinedWMSMenuitem(string dir, ToolStripMenuItem parentItem)
        {
            foreach (var directory in Directory.GetDirectories(dir))
            {
                ToolStripMenuItem dirItem = new ToolStripMenuItem(Path.GetFileName(directory));
                parentItem.DropDownItems.Add(dirItem);
                addPredefinedWMSMenuitem(directory, dirItem);
            }

            foreach (var file in FileHelpers.GetFiles(dir, "*.*", SearchOption.TopDirectoryOnly))
            {
                string name = Path.GetFileNameWithoutExtension(file);
                if (!file.EndsWith(".aux.xml", StringComparison.InvariantCultureIgnoreCase) &&
                    !file.EndsWith(".info.xml", StringComparison.InvariantCultureIgnoreCase) &&
                    !file.EndsWith(".png", StringComparison.InvariantCultureIgnoreCase) &&
                    !file.EndsWith(".sym", StringComparison.InvariantCultureIgnoreCase)
                    )
                {
                    var item = new ToolStripMenuItem(name);
                    item.Click += menuItem_PredifinedWMS_Click;
                    parentItem.DropDownItems.Add(item);
                    predefinedWms.Add(item, file);
                }
            }
        }



        private void menuItem_PredifinedWMS_Click(object sender, EventArgs e)
        {
            var time = default(DateTime?);
            string path = predefinedWms[(ToolStripMenuItem)sender];
            var gdalWms = path;
            var layerName = ((ToolStripMenuItem)sender).Text;

            if (path.EndsWith(".xml", StringComparison.InvariantCultureIgnoreCase))
            {
                try
                {
                    var doc = new XmlDocument();
                    doc.Load(gdalWms);
                    var changes = doc.SelectNodes("GDAL_WMS/Service/Change");
                    if (changes != null && changes.Count > 0)
                    {
                        foreach (XmlNode change in changes)
                        {
                            var text = change.InnerText;

                            text = LibGoWinForms.GuiHelpers.GetUserString((change.Attributes.Count == 1)
                                ? (change.Attributes[0].Value.Replace("$", "").Replace("{", "").Replace("}", ""))
                                : "Change",
                                text, false, false, CharacterCasing.Normal);
                            if (string.IsNullOrEmpty(text))
                                return;
                            change.InnerText = text;
                            layerName = layerName + "_" + text;
                            DateTime dt;
                            if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out dt))
                            {
                                time = dt.ToUniversalTime();
                            }
                        }
                        gdalWms = doc.InnerXml;
                    }
                }
                catch
                {
                    gdalWms = path;
                    layerName = ((ToolStripMenuItem)sender).Text;
                }
            }
            try
            {
                if (path.EndsWith(".layer", StringComparison.InvariantCultureIgnoreCase))
                {
                    manager.AddLayerFromFile(gdalWms);
                }
                else
                {
                    ISpatRef spatialRef = manager.DataLayerSpatialReference;
                    RasterLayer rl = manager.LoadRasterLayer(gdalWms, layerName, null, ref spatialRef);
                    if (rl != null)
                    {
                        if (time.HasValue)
                        {
                            rl.TimeStamp = time.Value;
                        }
                        rl.InterpolationMode = ImageInterpolationMode.Bilinear;
                        try
                        {
                            if (PathEx.IsPathRootedValidNormal(path))
                            {
                                string linkFile1 = System.IO.Path.ChangeExtension(path, ".png");
                                if (File.Exists(linkFile1))
                                {
                                    linkFile1 = linkFile1.Replace(SpecialFolders.StartupFolderPath, "[StartupFolder]");
                                    rl.LayerInfo = "<body><img src=\"" + linkFile1 + "\"></body>";
                                }
                            }
                        }
                        catch
                        {
                        }
                        rl.UpdatePropertyVisibility();
                        manager.AddLayers(rl);
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }
        protected override void OnShown(EventArgs e)
        {
            SetWindowPosition(_normalWindowState, _normalWindowLeft, _normalWindowTop, _normalWindowWidth, _normalWindowHeight);

            base.OnShown(e);

            OnExtensionStatesChanged ();

            ArrangeableCommands.HiddenArrangeableRootNode root = null;
            if (manager.AppConfig.ContainsExtension("CustomizeToolbars"))
            {
                try
                {
                    var settingsFile = Path.Combine(manager.AppConfig.GetProductSpecificUserFolderPath(false, out bool _), "Settings_Toolbars.xml");
                    if (File.Exists(settingsFile))
                    {
                        root = ArrangeableCommands.HiddenArrangeableRootNode.LoadFromXmlString(File.ReadAllText(settingsFile), manager, false, out bool anyNewFound);
                        root.IsCustomToolbars = true;
                        root.WasChanged = anyNewFound;
                        if (anyNewFound)
                        {
                            QUARONEX.LibGo.Helpers.MessageBoxEx.Show(
                                ResCyraVelStrings.Your_customized_toolbars_don_t_contain_all_new_tools__They_were_added_in_a_new_toolbar_and_can_be_arranged_manually_from_there_, ResCyraVelStrings.New_tools,
                                LibGo.Helpers.MessageBoxExButtons.OK,
                                LibGo.Helpers.MessageBoxExIcon.Information
                                );

                        }
                    }
                }
                catch (Exception ex)
                {
                    GlobalLog.LogError(ex);
                }
            }
            if (root == null)
            {
                root = manager.GetDefaultToolbars();
            }
            manager.SetArrangeableCommands(root, false);

            formWidthOnToolbarArrangement = Width;

            manager.SepVisManager.LoadSplitButtonsSelectedItems(manager.splitButtonsSelectedItems);

            this.Activate();

            if (loadArgs != null && loadArgs.Count > 0)
            {
                processCommandLineArgs(true);
            }
            else if (manager.IsExpress || (manager.OtherSettings.ShowRecentProjects &&
                 (manager.OtherSettings.OpenProjectsTab != OpenProjectsTab.Recent
                    || manager.GetRecentProjects(false)?.Count > 0)))
            {
                bool opened = manager.OpenRecentProject(manager.IsExpress || manager.OtherSettings.IsPropertyLocked(nameof(LibViewer.Settings.OtherSettings.ShowRecentProjects)), (int)manager.OtherSettings.OpenProjectsTab);
                if (manager.IsExpress && !opened)
                {
                    Close();
                    return;
                }
            }
            manager.ReturnFocusToMap();
        }
    }
}
