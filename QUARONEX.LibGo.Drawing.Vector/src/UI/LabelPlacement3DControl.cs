/*
 * Edits one 3D label placement through a symbol list, a property grid and a preview panel with
 * name, category and save fields. SetDefaultSymbols must run first: it stores the preview point
 * symbol and labeling and builds the list helper. LoadLabelPlacement3D then wraps a placement in
 * settings and fills the preview, the text boxes and the grid. Picking a list entry reloads
 * through the same path. Each grid edit comes back through PropValueEdited, which redraws the
 * preview and works out again which properties are shown.
 */
namespace QUARONEX.LibGo.Drawing.Vector.UI
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using QUARONEX.LibGo.PropertyBag;
    using QUARONEX.LibGo.PropertyBag.Helpers;
    using QUARONEX.LibGo.WinForms;
    using QUARONEX.LibGo.WinForms.Helpers;
    using PropBagManager = QUARONEX.LibGo.WinForms.Helpers.PropBagManager;

    public partial class LabelPlacement3DControl : UserControl, IProperties
    {
        #region private attributes

        private readonly PropBagManager propBagManager;
        /// <summary>
        /// Set only when SetDefaultSymbols gets a non-null list; a later call passing null keeps
        /// the earlier value.
        /// </summary>
        private SymbolLists DefaultSymbolLists;
        private SymbolListHelper<LabelPlacement3D> listHelper;
        /// <summary>
        /// This field and labeling are read by the list-box draw lambda and copied into each loaded
        /// settings object; they are null until SetDefaultSymbols runs.
        /// </summary>
        private MultiPointSymbol pointSymbol;
        private Labeling labeling;

        #endregion

        /// <summary>
        /// The settings currently being edited, replaced on every load; most handlers dereference
        /// it, so a load must come first.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LabelPlacement3DSettings LabelPlacement3D { get; set; }

        /// <summary>
        /// Exposes the inner list box so a host can attach its own handlers, as the form does for
        /// double-click.
        /// </summary>
        public ImagedListBox ListBox
        {
            get
            {
                return symbolListControl1.listBox_defaultSymbols;
            }
        }

        public LabelPlacement3DControl()
        {
            InitializeComponent();

            // The lambda reads pointSymbol and labeling when each entry is drawn, not when it is
            // created, so later SetDefaultSymbols calls affect list thumbnails.
            symbolListControl1.listBox_defaultSymbols.DrawPreviewAction = (obj, graphics, rect) =>
                ((LabelPlacement3D)obj).DrawPreview(
                SymbolCacheInstance.DefaultSymbolCacheInstance, graphics, rect, Symbology.DisplayDpi, 0, true,
                    pointSymbol, labeling);

            // Must follow InitializeComponent, which creates the grid.
            propBagManager = new PropBagManager(propertyGrid_BrushProperties);
        }

        private void LabelPlacement3DControl_Load(object sender, EventArgs e)
        {
            GuiHelpers.ResizeDescriptionArea(propertyGrid_BrushProperties, 5);
        }

        public void SetDefaultSymbols(SymbolLists defaultSymbolLists, MultiPointSymbol pointSymbol, Labeling labeling)
        {
            // Null arguments fall back to defaults, so previews always have a point symbol and
            // labeling.
            this.pointSymbol = pointSymbol ?? MultiPointSymbol.Default;
            this.labeling = labeling ?? Labeling.Default;

            if (defaultSymbolLists != null)
            {
                DefaultSymbolLists = defaultSymbolLists;

                if (!DefaultSymbolLists.AllowNewFiles)
                    panelSave.Visible = false;
            }

            // Thumbnails are 64x48 scaled for DPI, with one selection at a time; saving is allowed
            // when no lists are given or the lists allow new files.
            listHelper = new SymbolListHelper<LabelPlacement3D>(symbolListControl1, DefaultSymbolLists?.LabelPlacements3D, GuiHelpers.GetDpiScaledSize(64, 48),
                DefaultSymbolLists == null || DefaultSymbolLists.AllowNewFiles, SelectionMode.One,
                textDirection: ToolStripTextDirection.Vertical270);

            listHelper.SelectedSymbolChanged += ListHelperOnSelectedSymbolChanged;
        }

        private void ListHelperOnSelectedSymbolChanged(LabelPlacement3D selectedSymbol)
        {
            LoadLabelPlacement3D(selectedSymbol);
        }

        public void LoadLabelPlacement3D(LabelPlacement3D labeling)
        {
            LoadLabelPlacement3D(LabelPlacement3DSettings.Create(labeling));
        }

        /// <summary>
        /// The preview symbol and labeling are set before GetPreview so the picture uses them. A
        /// fresh bag is localized and filtered before it reaches the grid, so hidden properties
        /// never appear. The final list selection is skipped while listHelper is null.
        /// </summary>
        public void LoadLabelPlacement3D(LabelPlacement3DSettings labeling)
        {
            LabelPlacement3D = labeling;
            LabelPlacement3D.PreviewMultiPointSymbol = pointSymbol;
            LabelPlacement3D.PreviewLabeling = this.labeling;

            pictureBox_BrushPreview.Image = LabelPlacement3D.GetPreview(pictureBox_BrushPreview.Width, pictureBox_BrushPreview.Height);
            textBox_brushName.Text = LabelPlacement3D.Name;
            textBox_Category.Text = LabelPlacement3D.Category;

            var propBag = new PropBag();
            propBag.addProperties(LabelPlacement3D, this, "LabelPlacement3D", new[] { new PropGridAttribute() });
            propBag.Localize(Symbology.LocalizedProperties);
            adjustPropertyVisibility(propBag);
            propBagManager.LoadProperties(propBag);

            listHelper?.LoadCategoryAndSelectSymbol(LabelPlacement3D.GetLabelPlacement());
        }

        /// <summary>
        /// Called after a grid edit; visibility is worked out again because a change of type, unit
        /// or board can show or hide other properties.
        /// </summary>
        public void PropValueEdited(PropBag.APropSpec propSpec)
        {
            RefreshGUI();

            if (propSpec?.PropBag != null) adjustPropertyVisibility(propSpec.PropBag);
        }

        private void adjustPropertyVisibility(PropBag propBag)
        {
            // Browsable changes are bracketed by suspend and resume, with resume in finally so it
            // runs even if a lookup throws.
            propBagManager.SuspendPropBagChanges();

            try
            {
                // With LabelType None every label property below is hidden.
                var lblVisible = LabelPlacement3D.LabelType != LabelType.None;

                // LabelOffsetUnit hidden if _labelType is None
                propBag["LabelOffsetUnit"].Browsable = lblVisible;

                // Only the offset field for the current unit shows, e.g. unit Pixel shows
                // LabelOffsetPixel and hides the Meter and Scene fields.
                propBag["LabelOffsetMeter"].Browsable = lblVisible && LabelPlacement3D.LabelOffsetUnit == SizeUnit.Meter;
                propBag["LabelOffsetPixel"].Browsable = lblVisible && LabelPlacement3D.LabelOffsetUnit == SizeUnit.Pixel;
                propBag["LabelOffsetScene"].Browsable = lblVisible && LabelPlacement3D.LabelOffsetUnit == SizeUnit.Scene;

                propBag["LabelAlignment"].Browsable = lblVisible;
                propBag["LabelMonitorAligned"].Browsable = lblVisible;

                // LabelSizeUnit hidden if _labelType is None
                propBag["LabelSizeUnit"].Browsable = lblVisible;

                // Same rule as the offset: one size factor field per unit.
                propBag["LabelSizeMeterFactor"].Browsable = lblVisible && LabelPlacement3D.LabelSizeUnit == SizeUnit.Meter;
                propBag["LabelSizePixelFactor"].Browsable = lblVisible && LabelPlacement3D.LabelSizeUnit == SizeUnit.Pixel;
                propBag["LabelSizeSceneFactor"].Browsable = lblVisible && LabelPlacement3D.LabelSizeUnit == SizeUnit.Scene;

                // Min and max restrictions apply only to non-pixel sizes; their factor fields also
                // need the restriction not Off.
                propBag["RestrictMinSize"].Browsable = lblVisible && LabelPlacement3D.LabelSizeUnit != SizeUnit.Pixel;
                propBag["MinPixelFactor"].Browsable = lblVisible && LabelPlacement3D.LabelSizeUnit != SizeUnit.Pixel && LabelPlacement3D.RestrictMinSize != RestrictLabelSizeMode.Off;
                propBag["RestrictMaxSize"].Browsable = lblVisible && LabelPlacement3D.LabelSizeUnit != SizeUnit.Pixel;
                propBag["MaxPixelFactor"].Browsable = lblVisible && LabelPlacement3D.LabelSizeUnit != SizeUnit.Pixel && LabelPlacement3D.RestrictMaxSize != RestrictLabelSizeMode.Off;

                // LabelBoard hidden if _labelType is None
                propBag["LabelBoard"].Browsable = lblVisible;

                // Border and background colours show only when a board is drawn.
                propBag["LabelBorderColor"].Browsable = lblVisible && LabelPlacement3D.LabelBoard;
                propBag["LabelBgColor"].Browsable = lblVisible && LabelPlacement3D.LabelBoard;

                // Picks the offset value for the current unit; any other unit counts as 0.
                float labelOffset = 0f;
                switch (LabelPlacement3D.LabelOffsetUnit)
                {
                    case SizeUnit.Meter:
                        labelOffset = LabelPlacement3D.LabelOffsetMeter;
                        break;
                    case SizeUnit.Pixel:
                        labelOffset = LabelPlacement3D.LabelOffsetPixel;
                        break;
                    case SizeUnit.Scene:
                        labelOffset = LabelPlacement3D.LabelOffsetScene;
                        break;
                    default:
                        labelOffset = 0.0f;
                        break;
                }

                // E.g. unit Meter with LabelOffsetMeter 0 hides the handle even when the board is
                // on.
                propBag["LabelHandle"].Browsable = lblVisible && LabelPlacement3D.LabelBoard && labelOffset != 0;
            }
            finally
            {
                propBagManager.ResumePropBagChanges();
            }
        }

        /// <summary>
        /// Required by the interface; nothing is done before an edit.
        /// </summary>
        public void PropValueEditing(PropBag.APropSpec propSpec)
        {
        }

        /// <summary>
        /// Category is not refreshed here, only on load.
        /// </summary>
        private void RefreshGUI()
        {
            pictureBox_BrushPreview.Image = LabelPlacement3D.GetPreview(pictureBox_BrushPreview.Width, pictureBox_BrushPreview.Height);
            textBox_brushName.Text = LabelPlacement3D.Name;
        }

        /// <summary>
        /// Saves through the list helper, so SetDefaultSymbols must have run.
        /// </summary>
        private void button_Save_Click(object sender, EventArgs e)
        {
            listHelper.SaveSymbol(LabelPlacement3D.GetLabelPlacement());
        }

        /// <summary>
        /// The name is written when the box validates, typically as focus leaves it.
        /// </summary>
        private void textBox_lineName_Validating(object sender, CancelEventArgs e)
        {
            LabelPlacement3D.Name = textBox_brushName.Text;
        }

        private void textBox_Category_Validating(object sender, CancelEventArgs e)
        {
            LabelPlacement3D.Category = textBox_Category.Text;
            // Name is read back after Category is set, so the box shows whatever name the settings
            // report after the change.
            textBox_brushName.Text = LabelPlacement3D.Name;
        }
    }
}
