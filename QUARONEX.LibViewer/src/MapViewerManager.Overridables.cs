/*
 * Base behaviour of the map viewer manager that subclasses adapt through virtual members: most
 * hooks for the form, dock panel, map commands, undo/redo buttons, project handling and layout
 * viewers default to null, do nothing or throw NotSupportedException. It also holds shared
 * mechanisms used by all viewers. DoMouseWheelZoom and the timer tick share the mouseWheelZoom
 * fields to merge a burst of wheel events into one extent change. AddToRecent keeps a capped
 * recent-projects XML file. SuggestLayerNameEx and SuggestLayerName derive numbered layer names
 * from the names already in AllLayers. Dispose releases mosaics, the 3D extension and event
 * handlers, then deletes the files in the per-manager temp folder.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Device.Location;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using QUARONEX.LibGo;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using WeifenLuo.WinFormsUI.Docking;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Project;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.Settings;
using QUARONEX.LibViewer.ViewerForms;
using QUARONEX.LibViewer.MapTools;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Feature;
using System.Security.Policy;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using Math = System.Math;

namespace QUARONEX.LibViewer
{
    /// <summary>
    /// Summary description for MapViewerManager.
    /// This class is used for one map control only
    /// Layout viewer uses a predefined frame with five maps instead
    /// </summary>
    public partial class MapViewerManager : MapViewerManagerSettings, IHasUndoRedoButtons, IDisposable
    {
        /// <summary>
        /// Flag values are distinct powers of two, so modes combine with |; All is 63, the sum
        /// 1+2+4+8+16+32 of the six file kinds.
        /// </summary>
        [Flags]
        public enum LoadLayerMode
        {
            Nothing = 0,
            LayerFile = 1,
            KmlFile = 2,
            XglFile = 4,
            GpxFile = 8,
            RasterFile = 16,
            VectorFile = 32,
            All = 63,
        }

        public enum LoadSubDatasetsMode
        {
            LoadAll,
            AskIfMultiple,
            AlwaysAsk
        }

        private delegate void AddLayerDropDelegate(string[] fileDropData);

        private delegate void DropLayerDropDelegate(string draggedNodesXml);


        #region class MapExtentEntry

        /// <summary>
        /// Immutable pair of a map control and one of its extents; both fields are readonly and set
        /// only here.
        /// </summary>
        public class MapExtentEntry
        {
            public const int MaxEntryCount = 100;
            public readonly MapControl MapControl;
            public readonly Extent Extent;

            public MapExtentEntry(MapControl mapControl, Extent extent)
            {
                this.MapControl = mapControl;
                this.Extent = extent;
            }
        }
        #endregion

        #region class SavedWindowLayout

        /// <summary>
        /// Name is fixed at construction, while the layout and states XML can be replaced, so a
        /// saved entry can be updated under the same name.
        /// </summary>
        public class SavedWindowLayout
        {
            public SavedWindowLayout(string name, string layoutXml, string statesXml)
            {
                Name = name;
                LayoutXml = layoutXml;
                StatesXml = statesXml;
            }

            public string Name { get; }

            public string LayoutXml { get; set; }

            public string StatesXml { get; set; }
        }
        #endregion

        #region View Management

        // This reason for this method is explained in LayerSelection class
        public void SuspendPropBagChanges()
        {
            // Resume uses the same test, so a Suspend/Resume pair reaches the form only while it
            // exists and stays not hidden between the two calls.
            if (form_selectedLayerProperties != null && form_selectedLayerProperties.DockState != DockState.Hidden)
                form_selectedLayerProperties.SuspendPropBagChanges();
        }
        public void ResumePropBagChanges()
        {
            if (form_selectedLayerProperties != null && form_selectedLayerProperties.DockState != DockState.Hidden)
                form_selectedLayerProperties.ResumePropBagChanges();
        }

        #endregion

        #region Windows Management

        public void ShowLayerProperties(BaseLayer layer)
        {
            // The selection is set first because ShowLayerPropertiesForSelected works from the
            // current selection.
            LayerSelection.SetSelectedLayer(layer);
            ShowLayerPropertiesForSelected();
        }

        /// <summary>
        /// This method is called when a TableRegistry entry has been deleted
				/// We want to make sure that the entry does not show up in the layer properties in either form)
        /// </summary>
        public void RefreshSelectedLayersPropertiesForm()
        {
            RefreshPropertyGrid();
        }

        #endregion

        #region Windows

        public NewGraphicsSymbologyForm GetOrCreateGraphicsSymbologyPropertiesForm()
        {
            // The form is created lazily and reused; clearing the field on FormClosed makes the
            // next call build a new form instead of returning a closed one.
            if (form_graphicsSymbology == null)
            {
                form_graphicsSymbology = new NewGraphicsSymbologyForm(this);
                form_graphicsSymbology.FormClosed += (s, e) => { form_graphicsSymbology = null; };
            }
            return form_graphicsSymbology;
        }

        public void ShowGraphicsSymbologyProperties()
        {
            // DockPanel and Form are the virtual properties below, which return null unless a
            // subclass overrides them.
            GetOrCreateGraphicsSymbologyPropertiesForm().Show(DockPanel, Form);
        }
        #endregion

        internal void RemoveLayerNodeStates(BaseLayer baseLayer)
        {
            // A removed layer must lose its node state in every map control and, when a 3D
            // extension exists, in both 3D state providers too.
            foreach (var mapControl in mapControls)
                mapControl.LayerNodeStates.RemoveState(baseLayer);

            // Additional 3D check
            if (View3dExtension != null)
            {
                View3dExtension.Layer3DNodeStates.RemoveState(baseLayer);
                View3dExtension.LayerTextureStates.RemoveState(baseLayer);
            }
        }

        #region doMouseWheelZoom async

        /// <summary>
        /// Debounces wheel zooming: each event stops and restarts a 250 ms timer and adds its
        /// delta, so the zoom is applied once, in the tick handler, after the wheel has been idle
        /// for 250 ms.
        /// </summary>
        public void DoMouseWheelZoom(MapControl mapControl, MouseEventArgs e)
        {
            //work with timer
            //save params
            if (mouseWheelZoomTimer == null)
            {
                mouseWheelZoomTimer = new Timer { Interval = 250 };
                mouseWheelZoomTimer.Tick += mouseWheelZoomTimer_Tick;
            }
            mouseWheelZoomTimer.Stop();
            // A new map control starts the sum from zero, so notches turned over another map are
            // not applied to this one.
            if (mouseWheelZoomMapControl != mapControl)
            {
                // Different MapControl: start accumulating the wheel delta anew
                mouseWheelZoomDelta = 0;
            }
            mouseWheelZoomDelta += e.Delta;
            mouseWheelZoomMapControl = mapControl;
            // The position of the last wheel event in the burst is the point the zoom is centred
            // on.
            mouseWheelZoomX = e.X;
            mouseWheelZoomY = e.Y;
            mouseWheelZoomTimer.Start();
        }
        private void mouseWheelZoomTimer_Tick(object sender, EventArgs e)
        {
            // Stopped first so the tick runs once per burst; the next wheel event restarts the
            // timer.
            mouseWheelZoomTimer.Stop();

            //post zoom on map
            if (mouseWheelZoomDelta != 0)
            {
                try
                {
                    // Each 120 units of delta is one notch. Example: delta 240 with ZoomFactor 1.5
                    // gives 2 × 1.5 = 3.0; with Ctrl held it becomes 1 + (3.0 − 1) / 5 = 1.4, a
                    // finer step.
                    var zoomMultiplyFactor = Math.Abs(mouseWheelZoomDelta) / 120.0 * OtherSettings.ZoomFactor;
                    if (CurrentKeyState.IsControlPressed())
                        zoomMultiplyFactor = 1 + (zoomMultiplyFactor - 1) / 5; //increase factor accuracy of zoom movement when ctrl pressed                                        
        
                    // The first argument is true for a negative delta, or for a positive delta
                    // when InvertMouseWheelZoom is set, so the setting swaps the wheel direction.
                    Extent NewExtent = BaseTool.ZoomExtent(OtherSettings.InvertMouseWheelZoom ? (mouseWheelZoomDelta > 0) : (mouseWheelZoomDelta < 0), zoomMultiplyFactor, mouseWheelZoomMapControl.MapInfo, mouseWheelZoomX, mouseWheelZoomY);
                    SetMapExtent(NewExtent, mouseWheelZoomMapControl);
                }
                catch (Exception ex) { GlobalLog.LogError(ex); }

                // Reset after the attempt even when it failed, because the catch only logs, so a
                // failed zoom is not applied again on the next burst.
                mouseWheelZoomDelta = 0;
            }
        }
        #endregion


        #region specific form related
        /// <summary>
        /// Null in this base; windowed subclasses return their form here and the dock panel below.
        /// </summary>
        public virtual Form Form => null;

        public virtual DockPanel DockPanel => null;

        /// <summary>
        /// The pool the feature layers share their opened tables through.
        /// </summary>
        public OpenedFeatureTablesCache OpenedFeatureTablesCache => OpenedFeatureTablesCache.Default;

        /// <summary>
        /// The service addresses and layer folders entered during this session, offered again by
        /// the connect and add-layer forms.
        /// </summary>
        public UniqueList<string> WmsUrls { get; } = new UniqueList<string>();

        public UniqueList<string> WfsUrls { get; } = new UniqueList<string>();

        public UniqueList<string> WmtsUrls { get; } = new UniqueList<string>();

        public UniqueList<string> LayerDirectories { get; } = new UniqueList<string>();

        /// <summary>
        /// The classes slope rasters are drawn with: degrees from flat (green) to steep (red).
        /// </summary>
        public ClassBreakColors SlopeClassBreakColors { get; set; } = new ClassBreakColors(0, 90, null,
            new double[] { 5, 10, 15, 20, 30, 45, 90 },
            new[] { new ARGB(System.Drawing.Color.DarkGreen), new ARGB(System.Drawing.Color.LimeGreen), new ARGB(System.Drawing.Color.YellowGreen), new ARGB(System.Drawing.Color.Yellow),
                new ARGB(System.Drawing.Color.Orange), new ARGB(System.Drawing.Color.OrangeRed), new ARGB(System.Drawing.Color.DarkRed) },
            null, true, false);

        /// <summary>
        /// The height levels (metres) contour rasters are drawn with.
        /// </summary>
        public ClassBreakColors ContourClassBreakColors { get; set; } = new ClassBreakColors(0, 4000, null,
            new double[] { 0, 100, 200, 500, 1000, 2000, 4000 },
            new[] { new ARGB(System.Drawing.Color.DarkBlue), new ARGB(System.Drawing.Color.Blue), new ARGB(System.Drawing.Color.Green), new ARGB(System.Drawing.Color.YellowGreen),
                new ARGB(System.Drawing.Color.Goldenrod), new ARGB(System.Drawing.Color.SaddleBrown), new ARGB(System.Drawing.Color.White) },
            null, true, false);

        /// <summary>
        /// Starts a process with its progress dialog; disposing the result ends it.
        /// </summary>
        public IDisposable AddProcess(string title, out ProcessInfo processInfo)
        {
            // The returned object ends the process when disposed, so callers can hold it in a
            // using block while filling processInfo.
            return ProcessInfo.Create(out processInfo, title);
        }

        

        /// <summary>
        /// Null in the base, so callers must handle the no-panels case.
        /// </summary>
        public virtual List<ToolStripPanel> GetToolStripPanels()
        {
            return null;
        }

        public virtual void ReturnFocusToMap()
        {
        }

        public virtual void ShowMessage(string msg, int timeMs = 2000)
        {
        }

        #endregion


        #region Map Drawing Event

        public virtual void OnMapWasDrawn(MapControl mapControl, long ms, MapRefresh mapRefresh)
        { }

        #endregion

        #region Map Mouse Event

        public virtual void OnMapMouseMove(MapControl mapControl, MouseEventArgs e)
        { }

        public virtual void OnMapMouseLeave(MapControl mapControl, EventArgs e)
        { }

        #endregion

        #region project serializing

        public virtual void ExportAdditionalStuff(ExportImportSettings exportSettings, XmlNode projectNode,
            Dictionary<BaseLayer, int> layers)
        { }

        public virtual void ImportAdditionalStuff(ExportImportSettings importSettings, XmlNode projectNode,
            Dictionary<int, BaseLayer> layers, ImportErrorLogger errorLogger)
        { }

        #endregion

        #region Other

        public virtual void UpdateGui()
        { }

        public virtual void ShowExtensionDialog()
        {}

        #endregion


        #region MapCommands access
        public virtual MapCommands.LastExtentCommand LastExtentCommand => null;

        public virtual MapCommands.NextExtentCommand NextExtentCommand => null;

        public virtual MapCommands.ZoomToFullExtentCommand ZoomToFullExtentCommand => null;

        #endregion

        #region undoredo

        public virtual void SetUndoButtonEnabled(bool enable, string tooltip) { }

        public virtual void SetRedoButtonEnabled(bool enable, string tooltip) { }
            
        #endregion//undoredo

        #region specialized layer dialogs

        public virtual IAskToCreatePyramid GetAskToCreatePyramid(bool multiRasters = false)
        {
            return null;
        }

        #endregion

        public ILayerCheckStateProvider CombinedLayerCheckStates => combinedLayerCheckStates;

        /// <summary>
        /// Overridden by LayoutMapViewerManager
        /// </summary>
        public virtual IMapControl GetActiveMapControl()
        {
            // First map control, or null when the manager has none.
            return mapControls.FirstOrDefault();
        }

        /// <summary>
        /// Overridden by LayoutMapViewerManager
        /// </summary>
        public virtual void SetActiveControl(MapControl control)
        {
        }

        public virtual bool IsSingleMapViewer { get { return true; } }


        /// <summary>
        /// Overridden by MainMapViewerManager
        /// </summary>
        public virtual MapControl AddNewMapViewer()
        {
            // Only subclasses that host several viewers support this; the base always throws.
            throw new NotSupportedException();
        }

        public virtual MapControl CreateEmptyMapViewer(int mapIndex)
        {
            throw new NotSupportedException();
        }

        public virtual DockableMapViewerForm GetOrCreateDockableMapViewerForm(int mapIndex)
        {
            return null;
        }

        public virtual void CloseAllMapViewers()
        {
            // The flag is set around the loop and reset in finally, so it stays true only while
            // these closings run, even if OnMapClosed throws.
            this.CloseWithoutAsking = true;
            try
            {
                // A copy is iterated so the loop is unaffected if closing a map changes
                // MapControls.
                foreach (var mapControl in MapControls.ToArray())
                    OnMapClosed(mapControl);
            }
            finally
            {
                this.CloseWithoutAsking = false;
            }
        }


        /// <returns>false, if closing shall be cancelled</returns>
        public virtual bool CloseMainForm()
        {
            return true;
        }

        public virtual string LayoutProjectExtension
        {
            get { return null; }
        }

        public virtual MapViewerManager GetLayoutManager()
        {
            return null;
        }

        public virtual MapViewerManager CreateLayoutViewer(string printProject, bool showForm = true)
        {
            throw new NotSupportedException();
        }

        public virtual MapViewerManager SetupLayoutViewer()
        {
            throw new NotSupportedException();
        }

        public virtual string ProjectExtension => ".xmp";

        /// <summary>
        /// Item1 is the file extension; ReadableProjectsFileFilter uses only that item.
        /// </summary>
        public virtual List<(string, string, string)> ReadableProjectExtensions => new List<(string, string, string)> {(ProjectExtension, "Project", AppConfig.MainPackageName)};

        /// <summary>
        /// With the default list this gives the Project text, a "|" and "*.xmp"; several extensions
        /// are joined with ";".
        /// </summary>
        public string ReadableProjectsFileFilter => ResLibViewerStrings.Project + "|" + string.Join(";", ReadableProjectExtensions.Select(p => $"*{p.Item1}"));

        public virtual BaseProject CreateProject(string filepath)
        {
            // The project is created first; the path is then put at the top of the recent list.
            var project = new MainProject(this, filepath);
            AddToRecent(filepath);
            return project;
        }

        public virtual string RecentProjectsListFile => null;

        public virtual void AddToRecent(string filepath)
        {
            // Subclasses without a recent-projects file leave the list untouched.
            if (string.IsNullOrEmpty(RecentProjectsListFile))
                return;

            // Projects opened from the program's ProjectTemplates folder are not recorded; the
            // prefix test ignores case.
            var templateFolder = Path.Combine(MiscHelpers.ProgramFolder, "ProjectTemplates");
            if (filepath.StartsWith(templateFolder, StringComparison.InvariantCultureIgnoreCase))
                return;

            try
            {
                // The new path goes first, earlier entries follow in their order without
                // duplicates, and the list stops at 10. Example: opening B with recent A, B, C
                // stores B, A, C.
                var recentList = new List<string> {filepath};
                foreach (var path in GetRecentProjects(false))
                {
                    if (!recentList.Contains(path))
                        recentList.Add(path);
                    if (recentList.Count == 10)
                        break;
                }

                // Paths are exported through settings based on the user folder.
                var settings = new ExportImportSettings(AppConfig.UserFolderPath);
                var doc = XmlHelper.CreateEmptyDoc();
                var recentList1 = doc.CreateElement("Recent");
                doc.AppendChild(recentList1);
                foreach (var recent in recentList)
                    XmlHelper.exportValue(settings, doc, recentList1, "Project", recent);

                // The whole file is rewritten; any failure is only logged, so opening the project
                // is not affected.
                doc.Save(RecentProjectsListFile);
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        public virtual void ConfirmImportedLayerConnection(LayerExportImportSettings importSettings, string layerName, ref string connection, bool alreadyTried)
        {}

        public virtual void ConfirmImportedFeatureLayerLoader(LayerExportImportSettings importSettings, string layerName, ref FeatureTableLoader loader, bool alreadyTried)
        {}

        #region Disposal

        public bool Disposed { get; private set; }

        /// <summary>
        /// The handler is unhooked and Disposed set before Dispose(true) runs, and finalization is
        /// suppressed afterwards.
        /// </summary>
        public void Dispose()
        {
            ChangeEventSuspender.ChangesProcessedEvent -= ChangeEventSuspender_ChangesProcessedEvent;
            Disposed = true;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeDemMosaics();
                View3dExtension?.Dispose();
                removeTreeModelEvents();

                UndoRedoManager.UndoRedoEntriesChanged -= undoRedoManager_UndoRedoEntriesChanged;

                // Only files directly in the temp folder are deleted; each delete is guarded on
                // its own, so one locked file does not stop the rest, and subfolders and the
                // folder itself remain.
                if (Directory.Exists(UniqueTempFolder))
                {
                    foreach (var file in Directory.GetFiles(UniqueTempFolder))
                    {
                        try
                        {
                            FileHelpers.DeleteFile(file);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Per-manager temp folder under the raster tmp path, named by uniqueTempFolderName.
        /// </summary>
        public string UniqueTempFolder => Path.Combine(RasterHelpers.GetTmpFolderPath(true), uniqueTempFolderName);

        #endregion

        public virtual void FinishFeatureEditSketch()
        {
            // Only has an effect while the active tool is a FeatureEditTool.
            if (ActiveTool is FeatureEditTool tool)
                tool.FinishSketch();
        }

        /// <summary>
        /// Keeps the name unless it already exists, then numbers it one above the highest number
        /// found. Example: with Roads and Roads 2 loaded, both Roads and Roads 2 give Roads 3;
        /// Roads 5 with only Roads loaded stays Roads 5.
        /// </summary>
        public virtual string SuggestLayerNameEx(string layerName, bool allowPrompt = true)
        {
            if (string.IsNullOrEmpty(layerName))
                return layerName;

            var apos = layerName.LastIndexOf(' ');
            int existingIndex;
            var existingIndexFound = -1;
            string baseName = layerName;
            // A number after the last space counts as an index: Roads 2 gives base Roads and index
            // 2. A leading space (apos 0) is not split.
            if (apos > 0 && int.TryParse(layerName.AsSpan(apos), out existingIndex))
            {
                existingIndexFound = existingIndex;
                baseName = layerName.Substring(0, apos);
            }

            var baseNameFoundExact = false;
            var n = baseName.Length;
            // Starting at 1 means a name that exists only without a number, e.g. Roads, becomes
            // Roads 2.
            var maxFoundIndex = 1;
            foreach (var addname in AllLayers.Select(layer => layer.Name).Where(name => name != null && name.StartsWith(baseName, StringComparison.InvariantCultureIgnoreCase)))
            {
                // The text after the base name is parsed; leading blanks are allowed, so " 2"
                // gives 2, while Roadside yields "ide", which fails and is ignored.
                if (int.TryParse(addname.AsSpan(n), out existingIndex))
                {
                    if (existingIndex > maxFoundIndex)
                        maxFoundIndex = existingIndex;
                    if (existingIndex == existingIndexFound)
                        baseNameFoundExact = true;
                }
                else if (existingIndexFound == -1 && addname.Length == n)
                {
                    baseNameFoundExact = true;
                }
            }

            if (baseNameFoundExact)
            {
                //base name matching, add index to name
                layerName = baseName + " " + (maxFoundIndex + 1);
            }

            // When prompting is enabled the user can replace the suggestion, so the result may
            // still clash.
            if (allowPrompt && OtherSettings.PromptGraphicsLayerName)
                layerName = GuiHelpers.GetUserString(ResLibViewerStrings.Layer_Name, layerName);

            return layerName;
        }

        /// <summary>
        /// Always appends a number one above the highest found, starting at 1. Example: no matching
        /// layers gives Roads 1; Roads 1 and Roads 4 give Roads 5. A layer named exactly Roads
        /// parses no number and is ignored.
        /// </summary>
        public virtual string SuggestLayerName(string baseName, bool allowPrompt = true)
        {
            if (string.IsNullOrEmpty(baseName))
                return baseName;

            var n = baseName.Length;
            var maxFoundIndex = 0;
            foreach (var existingName in AllLayers.Select(layer => layer.Name).Where(name => name != null && name.StartsWith(baseName, StringComparison.InvariantCultureIgnoreCase)))
            {
                int existingIndex;
                if (int.TryParse(existingName.AsSpan(n), out existingIndex))
                {
                    if (existingIndex > maxFoundIndex)
                        maxFoundIndex = existingIndex;
                }
            }

            maxFoundIndex++;
            baseName = baseName + " " + maxFoundIndex;

            if (allowPrompt && OtherSettings.PromptGraphicsLayerName)
                baseName = GuiHelpers.GetUserString(ResLibViewerStrings.Layer_Name, baseName);

            return baseName;
        }
    }
}
