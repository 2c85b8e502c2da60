/*
 * Provides an editor for a multi-layer line symbol. A grid lists the pen layers of the loaded
 * MultiPenSettings, a property grid edits the selected layer, and a picture box previews the whole
 * line. SetDefaultSymbols builds a symbol list helper whose selection feeds LoadMultiPen, and
 * LoadMultiPen rebinds the grid, clears the property grid, redraws the preview and fills the name
 * and category boxes. The add, delete and move handlers unbind the grid, change MultiPen and then
 * reload it. Most handlers dereference MultiPen, so LoadMultiPen has to run before the user can
 * act on the control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;

namespace QUARONEX.LibGo.Drawing.Vector.UI
{
    public partial class LineSymbolControl : UserControl, IProperties
    {
        /// <summary>
        /// The settings being edited. Each LoadMultiPen call replaces it, and the grid, preview,
        /// text boxes and save handler all read it. It stays null until the first load.
        /// </summary>
        public MultiPenSettings MultiPen;

        private readonly PropBagManager propBagManager;

        /// <summary>
        /// Stays null until SetDefaultSymbols receives a non-null value. It is passed to the
        /// PointSymbol property editor and decides whether saving to new files is offered.
        /// </summary>
        SymbolLists DefaultSymbolLists;

        readonly RestrictedLocalizedList patternPenLineCaps;
        readonly RestrictedLocalizedList simplePenLineCaps;

        /// <summary>
        /// Stays null until SetDefaultSymbols runs. LoadMultiPen checks it for null before use, but
        /// button_Save_Click does not.
        /// </summary>
        SymbolListHelper<MultiPen> listHelper;

        /// <summary>
        /// Exposes the list box inside the embedded symbol list control.
        /// </summary>
        public ImagedListBox ListBox { get { return this.symbolListControl1.listBox_defaultSymbols; } }

        public LineSymbolControl()
        {
            InitializeComponent();
            propBagManager = new PropBagManager(propertyGrid_LineProperties, null, false, false);
            // The caps each pen type can store (SimpleSinglePen/PatternPen.GetValidLineCap).
            LocalizedList<LineCap> lineCaps = LocalizedEnums.Default.GetEnumLocalization<LineCap>();
            // Simple pens accept the four basic caps plus the anchor caps, while pattern pens get
            // only the four basic caps.
            simplePenLineCaps = lineCaps.GetRestrictedList(LineCap.Flat, LineCap.Square, LineCap.Round, LineCap.Triangle, LineCap.NoAnchor,
                LineCap.SquareAnchor, LineCap.RoundAnchor, LineCap.DiamondAnchor, LineCap.ArrowAnchor);
            patternPenLineCaps = lineCaps.GetRestrictedList(LineCap.Flat, LineCap.Square, LineCap.Round, LineCap.Triangle);
        }

        private void LineSymbolControl_Load(object sender, EventArgs e)
        {
            GuiHelpers.ResizeDescriptionArea(this.propertyGrid_LineProperties, 5);
        }

        /// <summary>
        /// If the value is null, DefaultSymbolLists keeps its previous value and the save panel
        /// stays visible.
        /// </summary>
        public void SetDefaultSymbols(SymbolLists defaultSymbolLists)
        {
            if (defaultSymbolLists != null)
            {
                this.DefaultSymbolLists = defaultSymbolLists;

                if (!DefaultSymbolLists.AllowNewFiles)
                {
                    panelSave.Visible = false;
                }
            }

            // The helper is created even without lists. In that case it gets no MultiPens list and
            // new files are allowed. Previews use a DPI-scaled 64 by 16 size, and only one symbol
            // can be selected at a time.
            this.listHelper = new SymbolListHelper<MultiPen>(this.symbolListControl1, this.DefaultSymbolLists?.MultiPens, GuiHelpers.GetDpiScaledSize(64, 16), DefaultSymbolLists == null || DefaultSymbolLists.AllowNewFiles, SelectionMode.One);
            this.listHelper.SelectedSymbolChanged += this.ListHelperOnSelectedSymbolChanged;
        }

        private void ListHelperOnSelectedSymbolChanged(MultiPen selectedSymbol)
        {
            this.LoadMultiPen(selectedSymbol);
        }

        public void LoadMultiPen(MultiPen multiPen)
        {
            // Wraps the library symbol in MultiPenSettings and loads that through the overload
            // below.
            this.LoadMultiPen(new MultiPenSettings(multiPen));
        }

        public void LoadMultiPen(MultiPenSettings multiPen)
        {
            this.MultiPen = multiPen;

            this.dataGridView_lines.AutoGenerateColumns = false;
            // The grid is unbound and the property grid emptied before rebinding, so the grid
            // re-reads the pen list even when the same MultiPen object is passed back in.
            this.dataGridView_lines.DataSource = null;
            this.propBagManager.UnloadProperties();

            // With no pens the grid stays unbound, so there are no rows and SelectionChanged takes
            // its else branch.
            if (this.MultiPen.PenSettings.Count > 0)
            {
                this.dataGridView_lines.DataSource = this.MultiPen;
            }

            this.pictureBox_LinePreview.Image = this.MultiPen.GetPreview(this.pictureBox_LinePreview.Width, this.pictureBox_LinePreview.Height);
            this.textBox_lineName.Text = this.MultiPen.Name;
            this.textBox_Category.Text = this.MultiPen.Category;

            // Uses a null check because the helper exists only after SetDefaultSymbols.
            this.listHelper?.LoadCategoryAndSelectSymbol(this.MultiPen.GetMultiPen());
        }

        private void dataGridView_lines_SelectionChanged(object sender, EventArgs e)
        {
            // Properties are shown only for exactly one selected row. Any other count, such as
            // after the grid is unbound, clears the property grid.
            if (this.dataGridView_lines.SelectedRows.Count == 1)
            {
				var propBag = new PropBag();
                propBag.addProperties(this.dataGridView_lines.SelectedRows[0].DataBoundItem, this, "LineSymbol", new Attribute[] { new PropGridAttribute() });
                // Lets the PointSymbol editor choose from the default symbol lists.
                propBag["PointSymbol"].setAttribute(new SymbologyListsAttribute(this.DefaultSymbolLists));

                // Limits the rotation choices to these three modes.
                RestrictedLocalizedList rotateSymbolModes = LocalizedEnums.Default.GetEnumLocalization<PathDirectionComputationMode>().GetRestrictedList(PathDirectionComputationMode.None, PathDirectionComputationMode.Simple, PathDirectionComputationMode.Advanced);
                propBag["RotateSymbolMode"].setListConverter(rotateSymbolModes);

                propBag.Localize(Symbology.LocalizedProperties);
                // Visibility is set before LoadProperties, so the grid first appears with only the
                // fields that apply to this pen type.
                this.adjustPropertyVisibility(propBag);

                this.propBagManager.LoadProperties(propBag);
            }
            else
            {
                this.propBagManager.LoadProperties(null);
            }
        }

        /// <summary>
        /// Runs after a value changes. The preview is redrawn, then visibility is recomputed,
        /// because changing the pen type, DashStyle, anchors or ClipLine changes which fields
        /// apply.
        /// </summary>
        public void PropValueEdited(PropBag.APropSpec propSpec)
        {
            this.RefreshGUI();

            if (propSpec?.PropBag != null)
            {
                adjustPropertyVisibility(propSpec.PropBag);
            }
        }

        private void adjustPropertyVisibility(PropBag propBag)
        {
            // If the bound item is not a SinglePenSettings, the bag is left unchanged.
            if (this.dataGridView_lines.SelectedRows[0].DataBoundItem is SinglePenSettings selectedLine)
            {
                // Bag change notifications are held off during the batch of updates, and the
                // finally block resumes them even if a property lookup throws.
                this.propBagManager.SuspendPropBagChanges();

                try
                {
                    var simplePen = selectedLine.SinglePenType == SinglePenType.Simple;
                    var patternPen = selectedLine.SinglePenType == SinglePenType.Pattern;
                    var pointSymbol = selectedLine.SinglePenType == SinglePenType.PointSymbol;
                    // For example, a point-symbol pen with AnchorStart set hides
                    // PointSymbolDistance and PointSymbolOffset.
                    var definedByAnchors = pointSymbol && (selectedLine.AnchorStart || selectedLine.AnchorEnd);
                    var standardPropertiesVisible = simplePen || patternPen;

                    // Point-symbol pens keep whichever cap list they had before, but their cap
                    // fields are hidden below.
                    if (simplePen)
                    {
                        propBag["StartCap"].setListConverter(this.simplePenLineCaps);
                        propBag["EndCap"].setListConverter(this.simplePenLineCaps);
                    }
                    else if (patternPen)
                    {
                        propBag["StartCap"].setListConverter(this.patternPenLineCaps);
                        propBag["EndCap"].setListConverter(this.patternPenLineCaps);
                    }

                    propBag["LinePattern"].Browsable = patternPen;

                    propBag["DashStyle"].Browsable = simplePen;
                    propBag["CompoundArray"].Browsable = simplePen;
                    // DashStyle Custom shows pattern, offset and cap. Dash shows offset and cap
                    // but not pattern. Solid shows none of the three.
                    propBag["DashPattern"].Browsable = simplePen && selectedLine.DashStyle == System.Drawing.Drawing2D.DashStyle.Custom;
                    propBag["DashOffset"].Browsable = simplePen && selectedLine.DashStyle != System.Drawing.Drawing2D.DashStyle.Solid;
                    propBag["DashCap"].Browsable = simplePen && selectedLine.DashStyle != System.Drawing.Drawing2D.DashStyle.Solid;

                    propBag["Color"].Browsable = standardPropertiesVisible;
                    propBag["Width"].Browsable = standardPropertiesVisible;
                    propBag["StartCap"].Browsable = standardPropertiesVisible;
                    propBag["EndCap"].Browsable = standardPropertiesVisible;

                    propBag["PointSymbol"].Browsable = pointSymbol;
                    propBag["PointSymbolDistance"].Browsable = pointSymbol && !definedByAnchors;
                    propBag["PointSymbolOffset"].Browsable = pointSymbol && !definedByAnchors;
                    propBag["AnchorStart"].Browsable = pointSymbol;
                    propBag["AnchorEnd"].Browsable = pointSymbol;
                    propBag["RotateSymbolMode"].Browsable = pointSymbol;
                    propBag["ClipLine"].Browsable = pointSymbol;
                    // ClipBorder appears only while ClipLine is on.
                    propBag["ClipBorder"].Browsable = pointSymbol && selectedLine.ClipLine;
                }
                finally
                {
                    this.propBagManager.ResumePropBagChanges();
                }
            }
        }

        public void PropValueEditing(PropBag.APropSpec propSpec)
        {
        }

        private void RefreshGUI()
        {
            this.dataGridView_lines.Refresh();

            // Redraws the preview and the name box after an edit. The category box is not
            // refreshed here.
            this.pictureBox_LinePreview.Image = this.MultiPen.GetPreview(this.pictureBox_LinePreview.Width, this.pictureBox_LinePreview.Height);
            this.textBox_lineName.Text = this.MultiPen.Name;
        }

        private void button_addLine_Click(object sender, EventArgs e)
        {
            // The grid is unbound before the pen list changes. LoadMultiPen then rebinds it.
            this.dataGridView_lines.DataSource = null;
            this.MultiPen.AddPen();
            this.LoadMultiPen(this.MultiPen);
            // Selecting the first row raises SelectionChanged, which loads that row's properties.
            this.dataGridView_lines.Rows[0].Selected = true;
        }

        private void button_deleteLine_Click(object sender, EventArgs e)
        {
            if (this.dataGridView_lines.SelectedRows.Count == 1)
            {
                // The item is read before unbinding, because DataBoundItem is no longer available
                // after DataSource is cleared.
                var selectedLineSymbol = (SinglePenSettings)this.dataGridView_lines.SelectedRows[0].DataBoundItem;

                this.dataGridView_lines.DataSource = null;
                this.MultiPen.RemovePen(selectedLineSymbol);
                this.LoadMultiPen(this.MultiPen);
            }
        }

        private void moveSelectedPen(bool down)
        {
            if (this.dataGridView_lines.SelectedRows.Count == 1)
            {
                var selectedLineSymbol = (SinglePenSettings)this.dataGridView_lines.SelectedRows[0].DataBoundItem;

                this.dataGridView_lines.DataSource = null;
                // MovePen returns the pen's new position. A negative result leaves no row selected
                // after the reload.
                var index = this.MultiPen.MovePen(selectedLineSymbol, down);
                this.LoadMultiPen(this.MultiPen);

                if (index > -1)
                {
                    this.dataGridView_lines.Rows[index].Selected = true;
                }
            }
        }

        private void button_upLine_Click(object sender, EventArgs e)
        {
            this.moveSelectedPen(false);
        }

        private void button_downLine_Click(object sender, EventArgs e)
        {
            this.moveSelectedPen(true);
        }

        /// <summary>
        /// Saves a MultiPen built from the current settings through the list helper.
        /// </summary>
        private void button_Save_Click(object sender, EventArgs e)
        {
            this.listHelper.SaveSymbol(this.MultiPen.GetMultiPen());
        }

        /// <summary>
        /// Validating runs when the box loses focus. The name is copied into MultiPen and the event
        /// is never cancelled.
        /// </summary>
        private void textBox_lineName_Validating(object sender, CancelEventArgs e)
        {
            this.MultiPen.Name = this.textBox_lineName.Text;
        }

        private void textBox_Category_Validating(object sender, CancelEventArgs e)
        {
            this.MultiPen.Category = this.textBox_Category.Text;
            // After the category is set, the name box is refilled from MultiPen.Name so it shows
            // the value the settings actually hold.
            this.textBox_lineName.Text = this.MultiPen.Name;
        }
    }
}
