/*
 * Manages the page-layout window, which holds one map control showing a LayoutLayer as root with a
 * graphics group and no data layer group. SetupPage applies paper size and rasterization flags,
 * then places a framed map control layer for the parent's active or first map together with scale
 * bar and text layers. Layout projects use the .xmt extension; files in the program's
 * PrintTemplates folder act as templates, are kept off the recent list and are reset after
 * loading. Title, status labels and undo or redo state live in the form, and disposing refreshes
 * the parent's map commands.
 */
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.Project;
using QUARONEX.LibViewer.Settings;
using QUARONEX.LibViewer.ViewerForms;
using System;
using System.Text;
using System.Windows.Forms;

namespace QUARONEX.LibViewer
{
    /// <summary>
    /// Manages the viewing of a MapControl in the LayoutViewer.
    /// This Manager ignores MapControlIndices other than 0.
    /// </summary>
    public class LayoutViewerManager : GuiMapViewerManager
    {
        /// <summary>
        /// Help topic handed to the open-layout dialog.
        /// </summary>
        public const string OpenPrintTemplateTopic = "OpenPrintTemplate";

        private readonly LayoutViewerForm form;

        /// <summary>
        /// The main form.
        /// </summary>
        public override Form Form => form;
        public MapControl MapControl => form.MapControl;
        /// <summary>
        /// Root layer that carries page size, orientation and rasterization flags; assigned once in
        /// the constructor.
        /// </summary>
        public LayoutLayer LayoutLayer { get; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="mapViewerName">The name of the MapViewer.</param>
        /// <param name="parentManager">The parent Manager.</param>
        public LayoutViewerManager(string mapViewerName, MapViewerManager parentManager, string? printProject, FormLocationAndSize formLocationAndSize) :
            base(new MapViewerManagerSettings(parentManager.AppConfig, parentManager, parentManager.LayerCacheManager, false, false, new MapViewerManagerDropSettings(), true, false, true), parentManager.LockObject)
        {
            form = new LayoutViewerForm { Text = mapViewerName };
            LayoutLayer = new LayoutLayer(this);
            InitializeRootLayers(LayoutLayer, new MainGraphicsGroup(this), null);
            form.Init(this, printProject, formLocationAndSize);
        }

        public void SetupPage(NamedPaperSize paperSize, bool landscape, bool rasterizeAll, bool rasterizeMaps)
        {
            ApplyPaperSize(paperSize, landscape);
            LayoutLayer.RasterizeAll = rasterizeAll;
            LayoutLayer.RasterizeMapControlLayer = rasterizeMaps;

            // Without a map control in the parent manager only the page itself is set up and no
            // map frame is added.
            var mapControl = ParentManager.GetActiveOrFirstMapControl();
            if (mapControl != null)
            {
                // add a map control
                Extent ext = RootLayer.GetMapExtent();
                // The root extent is shrunk to 70 % about its centre before it becomes the frame
                // of the map control layer.
                ext.Expand(0.7, 0.7, true);
                GraphicsGroupLayer graphicsLayerGroup = new(this, $"{ResLibViewerStrings.Map} {mapControl.MapControlIndex}");
                MapControlLayer mapControlLayer = new(this, mapControl.MapViewerName, new DEnvelope(ext), mapControl.MapControlIndex);
                // The map control layer goes first in its group, and AddScaleBarAndTextLayers runs
                // only after the group has been added to the layers.
                graphicsLayerGroup.SubNodes.Insert(0, mapControlLayer);
                AddLayers(new BaseLayer[] { graphicsLayerGroup });

                mapControlLayer.AddScaleBarAndTextLayers(graphicsLayerGroup);

                // Once the new layers exist the selection is cleared, the view is zoomed to the
                // whole page and the extent history is reset so it starts from that view.
                LayerSelection.ClearSelection();
                ZoomToFullExtent(MapControl);
                ResetExtentQueue();
                form.toolStripStatusLabelMessage.Text = string.Empty;
            }
        }

        public void ApplyPaperSize(NamedPaperSize paperSize, bool landscape)
        {
            // Orientation is set before the paper size; the page label then shows the paper name,
            // every map is redrawn and the project is marked as changed.
            LayoutLayer.Landscape = landscape;
            LayoutLayer.PaperSize = paperSize;

            form.toolStripStatusLabelPageInfo.Text = paperSize.Name;

            RefreshMaps(MapRefresh.Everything);
            ProjectWasChanged();
        }
        #region viewControl

        public override LastExtentCommand LastExtentCommand => form.lastExtentCommand;
        public override NextExtentCommand NextExtentCommand => form.nextExtentCommand;
        public override ZoomToFullExtentCommand ZoomToFullExtentCommand => form.zoomToFullExtentCommand;
        public override void ShowMessage(string msg, int timeMs = 2000)
        {
            form.ShowMessage(msg, timeMs);
        }
        public override bool IsSingleMapViewer => true;
        public override void OnMapWasDrawn(MapControl mapControl, long ms, MapRefresh mapRefresh)
        {
            // Only the render time in milliseconds is shown; the refresh kind is not used.
            form.toolStripStatusLabelRenderTime.Text = $"{ms} ms";
        }

        public override void OnMapMouseMove(MapControl mapControl, MouseEventArgs e)
        {
            if (mapControl.IsPanning)
                return;
            // Map coordinates are multiplied by PageWidth and by 2.54, which turns inches into
            // centimetres; e.g. X 0.5 on a page width of 8.27 gives 0.5 × 8.27 × 2.54 ≈ 10.50,
            // shown as 10.5. The Y value is scaled by the same page width.
            string textUnit = "cm";
            string format = "0.0";
            form.toolStripStatusLabelXY.Text = $"{(mapControl.MapInfo.DPixelToMapX(e.X) * LayoutLayer.PageWidth * 2.54).ToString(format)}  {(mapControl.MapInfo.DPixelToMapY(e.Y) * LayoutLayer.PageWidth * 2.54).ToString(format)}  {textUnit} ";
        }

        public override void SetActiveControl(MapControl control)
        {
            form.ActiveControl = control;
        }
        #endregion

        #region viewer control
        public override MapControl AddNewMapViewer()
        {
            throw new Exception("Cannot add new MapViewer!");
        }
        public override IMapControl? GetActiveMapControl()
        {
            return MapControl;
        }
        #endregion

        #region Project Handling
        public override void OnProjectChanged()
        {
            base.OnProjectChanged();
            // The title reads the project name, a dash and the layout resource text, or only the
            // resource text when there is no project; the form then refreshes its controls.
            StringBuilder sb = new();
            if (Project != null)
            {
                sb.Append(Project.Name);
                sb.Append(" - ");
            }
            sb.Append(ResLibViewerStrings.Map_Layout);
            form.Text = sb.ToString();
            form.UpdateGui();
        }

        public override bool CloseMainForm()
        {
            // A false result from AskSave closes the form with CloseWithoutAsking set only for the
            // Close call and reset in finally; a true result is returned as is and the form stays
            // open.
            bool res = AskSave();
            if (!res)
            {
                CloseWithoutAsking = true;
                try
                {
                    form.Close();
                }
                finally { CloseWithoutAsking = false; }
            }
            return res;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // The parent manager's map commands are refreshed after this viewer has been disposed.
            ParentManager.UpdateMapCommands();
        }

        public override string AskSaveProjectText => ResLibViewerStrings.Save_Layout;
        #endregion

        #region Undo and Redo
        public override void SetUndoButtonEnabled(bool enabled, string tooltip)
        {
            form.undoCommand?.SetUndoRedoButtonStatus(enabled, tooltip);
        }

        public override void SetRedoButtonEnabled(bool enabled, string tooltip)
        {
            form.redoCommand?.SetUndoRedoButtonStatus(enabled, tooltip);
        }

        #endregion

        public override string ProjectExtension => ".xmt";
        public override BaseProject CreateProject(string filepath)
        {
            var prj = new PrintProject(this, filepath);
            // Every newly created project path goes through AddToRecent, which leaves out template
            // files.
            AddToRecent(filepath);
            return prj;
        }
        public override void LoadProject(string filepath)
        {
            base.LoadProject(filepath);
            // apply the current attributes of the selected feature to the map text layer 
            LibViewer.Rendering.Printing.MapPrintHelpers.ApplySelectedFeatureAttributes(this);
            // This is a case-insensitive substring test, so any path containing PrintTemplates
            // anywhere resets the project, after the selected feature attributes have been
            // applied.
            if (MixedHelpers.ContainsNoCase(filepath, "PrintTemplates"))
            {
                ResetProject(true);
            }
        }
        public override bool OpenRecentProject(bool alwaysShow, int tab)
        {
            // alwaysShow plays no part here: the recent list is offered only when the AddData
            // extension is enabled, and the layout form is always shown when a file is opened.
            return OpenRecentProject(AppConfig.IsExtensionEnabled("AddData"), true, tab);
        }
        public bool OpenRecentProject(bool showRecent, bool showLayoutForm, int selectedTab = -1)
        {
            bool result = false;
            // The dialog starts in the PrintTemplates folder under the program folder and opens on
            // selectedTab, -1 by default.
            Forms.OpenProjectForm f = new(ResLibViewerStrings.Open_Layout, this, Path.Combine(MiscHelpers.ProgramFolder, "PrintTemplates"), null, null, false, AppConfig.StartSplashPath, selectedTab, showRecent, OpenPrintTemplateTopic);
            if (GuiHelpers.ShowDialogEx(f) == DialogResult.OK)
            {
                if (f.SelectedObject != null)
                {
                    // A chosen file that no longer exists is reported, and false is returned
                    // without asking to save.
                    if (!File.Exists(f.SelectedObject))
                    {
                        MessageBoxEx.Show(string.Format(ResLibViewerStrings.Project_file_0_can_not_be_found, f.SelectedObject), ResLibViewerStrings.Open_Project);
                        return false;
                    }
                    // Loading goes ahead only when AskSave returns false; an exception while
                    // showing or loading is logged and leaves the result false.
                    if (!AskSave())
                    {
                        try
                        {
                            if (showLayoutForm)
                            {
                                GuiHelpers.ShowEx(Form);
                            }
                            LoadProject(f.SelectedObject);
                            result = true;
                        }
                        catch (Exception ex)
                        {
                            GlobalLog.LogError(ex);
                        }
                    }
                }
            }
            return result;
        }
        public override void AddToRecent(string? filepath)
        {
            // Paths are skipped when empty or whitespace, when they start with the program's
            // PrintTemplates folder in any case, or when they end with layoutproject in any case;
            // e.g. a template picked directly from that folder never enters the recent list.
            if (!string.IsNullOrWhiteSpace(filepath) && !filepath.StartsWith(Path.Combine(MiscHelpers.ProgramFolder!, "PrintTemplates"), StringComparison.InvariantCultureIgnoreCase)
                && !filepath.EndsWith("layoutproject", StringComparison.InvariantCultureIgnoreCase))
            {
                // Use the normal implementation for files outside the PrintTemplates folder
                base.AddToRecent(filepath);
            }
        }
        /// <summary>
        /// The file name is appended without a separator, so UserFolderPath is expected to end with
        /// one.
        /// </summary>
        public override string RecentProjectsListFile => AppConfig.UserFolderPath + "RecentLayouts.xml";
        public override void UpdateGui()
        {
            base.UpdateGui();
            // The base GUI update runs first, then the form's own.
            form.UpdateGui();
        }

    }

}
