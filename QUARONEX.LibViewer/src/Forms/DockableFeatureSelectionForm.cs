/*
 * Hosts a feature selection control in a dockable window and shows the control's shape on the map
 * only while the window has focus. The control is created lazily in createUserControl and released
 * in disposeUserControl. Before release, its selection flags and splitter position are copied into
 * fields, so the next creation restores them. The splitter is stored as a fraction of the split
 * axis, which lets it survive orientation changes caused by docking. Flags and layout are written
 * to and read back from XML, and the static importer picks the single selection form or a list
 * form by persist string.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;

using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.Xml;
using WeifenLuo.WinFormsUI.Docking;

using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibGo.WinForms.Helpers;


namespace QUARONEX.LibViewer.Forms {
    public class DockableFeatureSelectionForm : DisposingDockableWindow {
        private readonly MapViewerManager main;
        /// <summary>
        /// These two flags hold the control's selection settings while no control exists, and they
        /// are pushed into it on creation.
        /// </summary>
        private bool setSelection = false;
        private bool getSelection = false;
        /// <summary>
        /// True only when the persist string equals SinglePersistString; this decides the window
        /// title and whether GetSelection is exported.
        /// </summary>
        private readonly bool isSingle;

        public const string SinglePersistString = @"FeatureSelectionForm";

        public FeatureSelectionForm UserControl { get; private set; }
        /// <summary>
        /// This is a fraction of the container's length along its split axis, not a pixel count.
        /// </summary>
        private float splitterDistance = 0.33f;

        public DockableFeatureSelectionForm(MapViewerManager main,  string persistString = SinglePersistString)
            : base(persistString) {
            this.main = main;
            this.isSingle = PersistString == SinglePersistString;
        }

        protected override void OnEnter(EventArgs e) {
            base.OnEnter(e);
            this.AddShapeElement();
        }
        protected override void OnActivated(EventArgs e) {
            base.OnActivated(e);
            this.AddShapeElement();
        }
        /// <summary>
        /// OnEnter and OnActivated can both fire, so the Contains check keeps the element from
        /// being added twice. Its geometry is rebuilt only when it is actually added.
        /// </summary>
        private void AddShapeElement() {
            if (UserControl != null) {
                if (!main.GraphicElements.Contains(UserControl.ShapeElement)) {
                    main.GraphicElements.Add(UserControl.ShapeElement);
                    UserControl.RefreshShapeElementGeometry();
                }
            }
        }

        protected override void OnLeave(EventArgs e) {
            base.OnLeave(e);
            RemoveShapeElement();
        }
        protected override void OnDeactivate(EventArgs e) {
            base.OnDeactivate(e);
            RemoveShapeElement();
        }
        /// <summary>
        /// The maps are redrawn if the element was in the list or still had geometry. Nulling the
        /// geometry means the next AddShapeElement rebuilds it from scratch.
        /// </summary>
        private void RemoveShapeElement() {
            if (UserControl != null) {
                if (main.GraphicElements.Remove(UserControl.ShapeElement) ||
                    UserControl.ShapeElement.geometry != null) {
                    UserControl.ShapeElement.geometry = null;
                    this.main.RefreshMaps(MapRefresh.Graphics);
                }
            }
        }

        protected override void processDockStateChange() {
            base.processDockStateChange();
            if (UserControl != null) {
                Orientation orientation;
                // Docking on the left or right side uses Horizontal orientation, which stacks the
                // panes top and bottom; every other dock state uses Vertical.
                if (this.DockState == DockState.DockLeft ||
                    this.DockState == DockState.DockRight ||
                    this.DockState == DockState.DockLeftAutoHide ||
                    this.DockState == DockState.DockRightAutoHide) {
                    orientation = Orientation.Horizontal;
                }
                else {
                    orientation = Orientation.Vertical;
                }
                // The fraction is saved against the old axis and reapplied to the new one. For
                // example, 100 of 300 pixels of height gives 0.333, which becomes 200 on a
                // 600-pixel width.
                if (orientation != UserControl.SplitContainer.Orientation) {
                    this.saveLayoutState();
                    UserControl.SplitContainer.Orientation = orientation;
                    this.loadLayoutState();
                }

                // http://developercommunity.visualstudio.com/content/problem/93655/wm-getobject-cant-load-dll-microsoftvisualstudiow.html
                GuiHelpers.FixToolTips(UserControl?.toolTip1, UserControl);
            }
        }

        protected override void createUserControl(bool setFormSize) {
            if (UserControl == null) {
                    UserControl = new FeatureSelectionForm(this.main, isSingle);
                    // The stored fraction is applied while the control still has its own size,
                    // before it is docked to fill the window.
                    loadLayoutState();
                    // The stored flags are assigned with Initializing set, and the finally block
                    // clears it even if a setter throws.
                    UserControl.Initializing = true;
                    try {
                        UserControl.GetSelection = getSelection;
                        UserControl.SetSelection = setSelection;
                    }
                    finally {
                        UserControl.Initializing = false;
                    }
                    UserControl.Fill();
                    this.Text = ResLibViewerStrings.Feature_Selection;
                    // List forms replace the default title.
                    if (!isSingle) {
                        this.Text = ResLibViewerStrings.Feature_List;
                    }
                    if (setFormSize) {
                        // The window's client area is sized from the control plus two pixels in
                        // each dimension.
                        this.ClientSize = UserControl.Size + new Size(2, 2);
                    }
                    UserControl.Dock = DockStyle.Fill;
                    this.Controls.Add(UserControl);
                    GuiHelpers.CheckTabOrder(this, TabOrderManager.TabScheme.AcrossFirst);
            }
        }

        protected override void disposeUserControl() {
            if (UserControl != null) {
                // The shape is removed while UserControl is still set. Flags and layout are saved
                // before disposal so that a later createUserControl restores them.
                RemoveShapeElement();
                saveState();
                saveLayoutState();
                this.Controls.Remove(UserControl);
                UserControl.Dispose(); UserControl = null;
            }
        }

        private void saveState() {
            getSelection = UserControl.GetSelection;
            setSelection = UserControl.SetSelection;
        }

        private void loadLayoutState() {
            // For example, a fraction of 0.33 on a 300-pixel height gives Math.Round(99.0), which
            // is 99 pixels.
            UserControl.SplitContainer.SplitterDistance = (int)Math.Round(splitterDistance *
                (UserControl.SplitContainer.Orientation == Orientation.Horizontal ? UserControl.SplitContainer.Height : UserControl.SplitContainer.Width));
        }

        public override XmlNode ExportLayoutStateToXml(ExportImportSettings exportSettings, XmlDocument xmlDocument) {
            if (UserControl != null) {
                // A live control may have been moved since the last save, so its fraction is
                // refreshed before export.
                saveLayoutState();
            }
            XmlElement xmlLayoutState = xmlDocument.CreateElement("LayoutState");
            XmlHelper.exportValue(exportSettings, xmlLayoutState.OwnerDocument, xmlLayoutState, "SplitterDistance", splitterDistance);
            return xmlLayoutState;
        }

        private void saveLayoutState() {
            // Inverse of loadLayoutState: 99 pixels of a 300-pixel height stores 0.33. Horizontal
            // orientation splits along Height, vertical along Width.
            // A zero-sized container keeps the last stored fraction.
            int length = UserControl.SplitContainer.Orientation == Orientation.Horizontal ? UserControl.SplitContainer.Height : UserControl.SplitContainer.Width;
            if (length <= 0) {
                return;
            }
            // A container length of zero or less returns earlier, so this division never uses a
            // zero length.
            splitterDistance = (float)UserControl.SplitContainer.SplitterDistance / length;
        }

        public override void ImportLayoutStateFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger) {
            // The imported fraction is applied at once to a live control; otherwise it waits for
            // createUserControl.
            XmlHelper.importValue(importSettings, xmlNode, "SplitterDistance", ref splitterDistance, errorLogger);
            if (UserControl != null) {
                loadLayoutState();
            }
        }

        public override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode) {
            base.ExportToXml(exportSettings, xmlNode);
            if (this.UserControl != null) {
                saveState();
            }
            // Only the single form writes GetSelection, and the importer reads it as optional with
            // a default of false.
            if (isSingle){
                XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "GetSelection", getSelection);
            }
            XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "SetSelection", setSelection);
        }

        /// <summary>
        /// Returns null when the settings are not LayerExportImportSettings or when the matching
        /// command is not found. The single form is fetched or created through its command, while
        /// each list form is newly created for its persist string.
        /// </summary>
        public static DockableFeatureSelectionForm ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger) {
            LayerExportImportSettings layerSettings = importSettings as LayerExportImportSettings;
            if (layerSettings != null) {
                string persistString = null;
                XmlHelper.importAttribute(importSettings, xmlNode, "PersistString", ref persistString, errorLogger);
                bool isSinglePersist = persistString == SinglePersistString;
                DockableFeatureSelectionForm dockableFeatureSelectionForm = null;
                if (isSinglePersist) {
                    ShowFeatureSelectionFormCommand command = layerSettings.Main.GetMatchingCommand<ShowFeatureSelectionFormCommand>();
                    if (command != null) {
                        dockableFeatureSelectionForm = command.GetOrCreateFeatureSelectionForm();
                    }
                }
                else {
                    ShowFeatureListFormCommand command =  layerSettings.Main.GetMatchingCommand<ShowFeatureListFormCommand>();
                    if (command != null) {
                        dockableFeatureSelectionForm = command.CreateFeatureSelectionForm(persistString);
                    }
                }
                if(dockableFeatureSelectionForm != null) {
                    bool getSelection = false;
                    // GetSelection is optional because list forms never write it, but SetSelection
                    // is read as a required value.
                    XmlHelper.importOptionalValue<bool>(importSettings, xmlNode, "GetSelection", ref getSelection, errorLogger);
                    dockableFeatureSelectionForm.getSelection= getSelection;
                    bool setSelection = false;
                    // Flags go into the fields, and into a live control at once; otherwise they
                    // reach the control when createUserControl runs.
                    XmlHelper.importValue(importSettings, xmlNode, "SetSelection", ref setSelection, errorLogger);
                    dockableFeatureSelectionForm.setSelection = setSelection;
                    if (dockableFeatureSelectionForm.UserControl != null) {
                        dockableFeatureSelectionForm.UserControl.GetSelection = getSelection;
                        dockableFeatureSelectionForm.UserControl.SetSelection = setSelection;
                    }
                }
                return dockableFeatureSelectionForm;
            }
            return null;
        }

    }
}
