/*
 * Hosts one numbered map viewer in a docking window: it builds its MapViewerForm on demand,
 * registers the map control with the shared MapViewerManager, and tears it down again. The
 * table-of-contents layout lives in fields while no control exists. That layout covers whether the
 * tree is embedded or shown in the separate DockableMapViewerTreeForm, its visibility, its size
 * and its column widths. SaveLayoutState copies the layout out of the live control before disposal
 * or export. LoadLayoutState pushes it back when the control is recreated or XML is imported. The
 * window title shows the viewer name, an active marker and a scale, and it is refreshed on every
 * map extent change.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Helpers;
using WeifenLuo.WinFormsUI.Docking;

namespace QUARONEX.LibViewer.ViewerForms
{
    /// <summary>
    /// Docking is limited to floating or document placement through RestrictedDockAreas, which the
    /// constructor assigns to DockAreas.
    /// </summary>
    public class DockableMapViewerForm : DisposingDockableWindow, IHasRestrictedDockAreas
    {
        public readonly MapViewerManager Main;
        /// <summary>
        /// The index is the persist string handed to the base constructor, and ImportFromXml parses
        /// it back to find or recreate this form.
        /// </summary>
        public readonly int MapControlIndex;
        public readonly DockableMapViewerTreeForm DockableMapViewerTreeForm;

        /// <summary>
        /// Mirrors UserControl.TOCIsSeparate as of the last UpdateTocSeparate, or the value read by
        /// an import.
        /// </summary>
        private bool tocSeparate;
        /// <summary>
        /// True only if the tree was separate and its dock state was neither Unknown nor Hidden
        /// when last recorded; LoadLayoutState uses it to choose between Show and Hide.
        /// </summary>
        internal bool tocSeparateVisible;
        // A new map window shows its tree with the sizes a project without them takes (MainProject).
        private bool tocVisible = true;
        private int tocSize = 182;
        private int layerColumnSize = 70;
        private int selectionCountColumnSize = 30;
        /// <summary>
        /// One-shot flag: when set, the next createUserControl registers the control with
        /// AddMapControl and clears the flag; otherwise the extent is copied from another viewer.
        /// </summary>
        public bool CopyStates;

        public MapViewerForm UserControl
        {
            get;
            private set;
        }

        public DockableMapViewerForm(MapViewerManager main, int index)
            : base(index.ToString())
        {
            Main = main;
            MapControlIndex = index;
            DockAreas = RestrictedDockAreas;

            DockableMapViewerTreeForm = new DockableMapViewerTreeForm(this);

            // The close button is shown only when the "AddData" extension is enabled.
            CloseButton = CloseButtonVisible = main.AppConfig.IsExtensionEnabled("AddData");
            // DockPanelSuite 3.1.1 has no ControlBoxAlwaysVisible or HideRequested: with
            // HideOnClose off the close button closes the form, so OnFormClosing routes it through
            // the map-closing handler.
            HideOnClose = false;
        }

        private void DockHandler_OnHideRequested(object sender, CancelEventArgs e)
        {
            if (UserControl != null)
                UserControl.MapControl.Main.OnMapClosing(UserControl.MapControl, e);
        }

        /// <summary>
        /// The closing event args go to the manager's map-closing handler before the base class
        /// processes the close.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (UserControl != null)
                UserControl.MapControl.Main.OnMapClosing(UserControl.MapControl, e);

            base.OnFormClosing(e);
        }

        /// <summary>
        /// Resize begin and end are forwarded to the map control only while one exists.
        /// </summary>
        protected override void OnResizeBegin(EventArgs e)
        {
            if (UserControl != null)
                UserControl.MapControl.OnResizeBegin(e);

            base.OnResizeBegin(e);
        }

        protected override void OnResizeEnd(EventArgs e)
        {
            if (UserControl != null)
                UserControl.MapControl.OnResizeEnd(e);

            base.OnResizeEnd(e);
        }

        /// <summary>
        /// A window that has just become floating is activated after the base handling.
        /// </summary>
        protected override void processDockStateChange()
        {
            base.processDockStateChange();

            if (DockState == DockState.Float)
                Activate();
        }

        /// <summary>
        /// With exactly one document open, that document's pane is split and this form takes its
        /// right half (0.5). With several documents the base placement is used, and with none the
        /// form opens as a document.
        /// </summary>
        protected override void showDockedForm(DockPanel dockPanel)
        {
            if (dockPanel.DocumentsCount == 1)
                Show(dockPanel.Documents.First().DockHandler.Pane, DockAlignment.Right, 0.5);
            else if (dockPanel.DocumentsCount > 1)
                base.showDockedForm(dockPanel);
            else
                Show(dockPanel, DockState.Document);
        }

        /// <summary>
        /// Creates the control without resizing the form.
        /// </summary>
        public void InitMapControl()
        {
            createUserControl(false);
        }

        /// <summary>
        /// Does nothing if a control already exists, so repeated calls are harmless. With
        /// setFormSize the client area becomes the control size plus 2 pixels each way, e.g.
        /// 800x600 gives 802x602.
        /// </summary>
        protected override void createUserControl(bool setFormSize)
        {
            if (UserControl == null)
            {
                MapViewerForm vnet = UserControl = new MapViewerForm(this);

                if (setFormSize) ClientSize = UserControl.Size + new System.Drawing.Size(2, 2);

                UserControl.Dock = DockStyle.Fill;
                Controls.Add(UserControl);

                // The stored TOC layout is applied to the new control before the map control is
                // initialised.
                LoadLayoutState();

                vnet.MapControl.Init(Main, vnet.TreeViewAdv, vnet.NodeCheckBox, vnet.NodeStateIcon, vnet.NodeTextBox, ResLibViewerStrings.MapViewer + " " + MapControlIndex, MapControlIndex);

                if (CopyStates)
                {
                    CopyStates = false;
                    Main.AddMapControl(vnet.MapControl);
                }
                else
                {
                    // The source viewer is looked up before the new control is registered.
                    MapControl copyFrom = Main.GetActiveOrFirstMapControl();
                    Main.AddMapControlInternal(vnet.MapControl);
                    // If no other viewer exists, the new one zooms to the full extent instead of
                    // copying an extent.
                    if (copyFrom != null)
                        vnet.MapControl.SetMapExtent(copyFrom.MapInfo);
                    else
                        Main.ZoomToFullExtent(vnet.MapControl);
                }

                vnet.UpdateGui();

                UserControl.MapControl.MapExtentChanged += mapControl_MapExtentChanged;
                ApplyMapViewerName(UserControl.MapControl, UserControl.MapControl.MapInfo);

                GuiHelpers.CheckTabOrder(this, TabOrderManager.TabScheme.AcrossFirst);
            }
        }

        private void mapControl_MapExtentChanged(MapControl senderMapControl, RasterInformation mapInfo)
        {
            ApplyMapViewerName(senderMapControl, mapInfo);
        }

        /// <summary>
        /// Builds the title from the viewer name; a null control leaves the titles unchanged. The
        /// active viewer gets a "&gt;&gt; " prefix. The scale is CellSize.X times a factor, rounded
        /// to an integer, and a geographic spatial reference uses a different factor. For example,
        /// a projected cell size of 10 gives 37800, so an active "Map 1" is titled "&gt;&gt; Map 1
        /// " plus ScaleToString(37800).
        /// </summary>
        internal void ApplyMapViewerName(MapControl mapControl, RasterInformation mapInfo)
        {
            if (mapControl != null)
            {
                string name = mapControl.MapViewerName;
                if (Main.GetActiveMapControl() == mapControl)
                    name = ">> " + name;

                if (mapControl.Main.SpatialReference != null && mapControl.Main.SpatialReference.IsGeographic())
                    name += "    " + Rendering.MapScale.ScaleToString(Round.Int(mapInfo.CellSize.X * 420263251.071115703714943));
                else
                    name += "    " + Rendering.MapScale.ScaleToString(Round.Int(mapInfo.CellSize.X * 3780));

                Text = name;
                // The tree form title uses the plain viewer name, without the marker or the scale.
                DockableMapViewerTreeForm.Text = mapControl.MapViewerName + " TOC";
            }
        }

        /// <summary>
        /// Steps run in order: save the layout while the control still exists, record tree
        /// visibility, hide the tree, detach the extent handler, report closure, then remove and
        /// dispose. Nulling UserControl lets createUserControl build a fresh one later.
        /// </summary>
        protected override void disposeUserControl()
        {
            if (UserControl != null)
            {
                SaveLayoutState();

                tocSeparateVisible = tocSeparate && !(DockableMapViewerTreeForm.DockState == DockState.Unknown || DockableMapViewerTreeForm.DockState == DockState.Hidden);

                // The hide is posted with BeginInvoke, so it runs on the message loop after this
                // method returns.
                if (DockableMapViewerTreeForm.DockState != DockState.Hidden && 
                    DockableMapViewerTreeForm.DockState != DockState.Unknown)
                    BeginInvoke(new Action(() => { DockableMapViewerTreeForm.DockState = DockState.Hidden; }));

                UserControl.MapControl.MapExtentChanged -= mapControl_MapExtentChanged;
                // the map is reported closed while its control still stands, as the other viewer forms do
                Main.OnMapClosed(UserControl.MapControl);

                Controls.Remove(UserControl);
                UserControl.Dispose();
                UserControl = null;
            }
        }

        /// <summary>
        /// Requires a live UserControl. Sizes apply only when the tree is embedded, and
        /// CheckTreeWidth runs after the column widths are set; a separate tree form is only shown
        /// or hidden.
        /// </summary>
        public void LoadLayoutState()
        {
            UserControl.TOCIsSeparate = tocSeparate;
            if (!UserControl.TOCIsSeparate)
            {
                UserControl.TOCVisible = tocVisible;
                UserControl.TOCSize = tocSize;
                UserControl.MapViewerTreeControl.LayerColumnSize = layerColumnSize;
                UserControl.MapViewerTreeControl.SelectionCountColumnSize = selectionCountColumnSize;
                UserControl.MapViewerTreeControl.CheckTreeWidth();
            }
            else if (tocSeparateVisible)
                DockableMapViewerTreeForm.Show(Main.DockPanel, Main.Form);
            else
                DockableMapViewerTreeForm.Hide();
        }

        /// <summary>
        /// Sizes are captured only while the tree is embedded, so values saved earlier survive
        /// while it is separate.
        /// </summary>
        public void SaveLayoutState()
        {
            UpdateTocSeparate();
            if (!UserControl.TOCIsSeparate)
            {
                tocVisible = UserControl.TOCVisible;
                tocSize = UserControl.TOCSize;
                layerColumnSize = UserControl.MapViewerTreeControl.LayerColumnSize;
                selectionCountColumnSize = UserControl.MapViewerTreeControl.SelectionCountColumnSize;
            }
        }

        public void UpdateTocSeparate()
        {
            tocSeparate = UserControl.TOCIsSeparate;
        }

        /// <summary>
        /// Optional values leave a field unchanged when absent. With a live control the result is
        /// applied at once; otherwise the next createUserControl applies it.
        /// </summary>
        public override void ImportLayoutStateFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            base.ImportLayoutStateFromXml(importSettings, xmlNode, errorLogger);

            XmlHelper.importOptionalValue(importSettings, xmlNode, "TOCSeparate", ref tocSeparate, errorLogger);
            XmlHelper.importOptionalValue(importSettings, xmlNode, "TOCSeparateVisible", ref tocSeparateVisible, errorLogger);
            XmlHelper.importOptionalValue(importSettings, xmlNode, "TOCVisible", ref tocVisible, errorLogger);
            XmlHelper.importOptionalValue(importSettings, xmlNode, "TOCSize", ref tocSize, errorLogger);
            XmlHelper.importOptionalValue(importSettings, xmlNode, "LayerColumnSize", ref layerColumnSize, errorLogger);
            XmlHelper.importOptionalValue(importSettings, xmlNode, "SelectionCountColumnSize", ref selectionCountColumnSize, errorLogger);

            if (UserControl != null)
                LoadLayoutState();
        }

        /// <summary>
        /// Fields are refreshed from the live control first; without a control, the stored fields
        /// are written as they are.
        /// </summary>
        public override XmlNode ExportLayoutStateToXml(ExportImportSettings exportSettings, XmlDocument xmlDocument)
        {
            if (UserControl != null)
            {
                SaveLayoutState();

                tocSeparateVisible = tocSeparate && !(DockableMapViewerTreeForm.DockState == DockState.Unknown || DockableMapViewerTreeForm.DockState == DockState.Hidden);
            }

            XmlElement xmlElement = xmlDocument.CreateElement("LayoutState");

            XmlHelper.exportValue(exportSettings, xmlDocument, xmlElement, "TOCSeparate", tocSeparate);
            XmlHelper.exportValue(exportSettings, xmlDocument, xmlElement, "TOCSeparateVisible", tocSeparateVisible);
            XmlHelper.exportValue(exportSettings, xmlDocument, xmlElement, "TOCVisible", tocVisible);
            XmlHelper.exportValue(exportSettings, xmlDocument, xmlElement, "TOCSize", tocSize);
            XmlHelper.exportValue(exportSettings, xmlDocument, xmlElement, "LayerColumnSize", layerColumnSize);
            XmlHelper.exportValue(exportSettings, xmlDocument, xmlElement, "SelectionCountColumnSize", selectionCountColumnSize);

            return xmlElement;
        }

        /// <summary>
        /// Works only with LayerExportImportSettings and returns null for any other settings.
        /// int.Parse throws if the persist string read is null or not an integer; a valid index
        /// reuses an existing form or creates one.
        /// </summary>
        public static DockableMapViewerForm ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            if (importSettings is LayerExportImportSettings)
            {
                LayerExportImportSettings importSettingsTmp = (LayerExportImportSettings)importSettings;

                string persistString = null;
                XmlHelper.importAttribute(importSettings, xmlNode, "PersistString", ref persistString, errorLogger);
                int index = int.Parse(persistString);

                return importSettingsTmp.Main.GetOrCreateDockableMapViewerForm(index);
            }
            else
                return null;
        }

        public DockAreas RestrictedDockAreas
        {
            get { return DockAreas.Float | DockAreas.Document; }
        }
    }
}
