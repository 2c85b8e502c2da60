/*
 * Edits a label style: the LabelingSettings held in Labeling appear in a property grid, a preview
 * image and the name and category boxes, while a symbol list offers stored labelings.
 * SetDefaultSymbols builds the list helper, and each selection change there feeds LoadLabeling,
 * which builds a fresh PropBag for the grid and selects the matching list entry. Grid edits come
 * back through PropValueEdited, which refreshes the preview and hides properties that the current
 * box, halo and alignment settings make irrelevant. Text-box validation writes the name and
 * category into Labeling, and Save passes the current labeling to the list helper.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibGo.Drawing.Vector.UI
    {
    public partial class LabelingControl : UserControl, IProperties
        {
        /// <summary>
        /// Settings being edited. Each LoadLabeling call replaces them, and the owning form reads
        /// them when it accepts the changes.
        /// </summary>
        public LabelingSettings        Labeling;
        private readonly PropBagManager propBagManager;
        public ImagedListBox ListBox
            {
            get
                {
                return symbolListControl1.listBox_defaultSymbols;
                }
            }

        public LabelingControl()
            {
            InitializeComponent();
            // Binds the manager to the grid. LoadLabeling supplies the grid's contents later.
            this.propBagManager = new PropBagManager(propertyGrid_BrushProperties, null);
            }

        private void LabelingControl_Load(object sender, EventArgs e)
            {
            GuiHelpers.ResizeDescriptionArea(propertyGrid_BrushProperties, 5);
            }

        #region DictionaryListForm

        private SymbolLists              DefaultSymbolLists;
        private SymbolListHelper<Labeling> listHelper;

        /// <summary>
        /// A null argument leaves DefaultSymbolLists as it was, so a first call with null gives the
        /// helper no labelings and leaves saving allowed. The save panel is hidden only for
        /// non-null lists that disallow new files.
        /// </summary>
        public void SetDefaultSymbols(SymbolLists defaultSymbolLists)
            {
            if (defaultSymbolLists != null)
                {
                DefaultSymbolLists = defaultSymbolLists;
                if (!DefaultSymbolLists.AllowNewFiles)
                    {
                    panelSave.Visible = false;
                    }
                }

            listHelper =
                    new SymbolListHelper<Labeling>(symbolListControl1,
                                                   DefaultSymbolLists?.Labelings,
                                                   GuiHelpers.GetDpiScaledSize(32, 32),
                                                   (DefaultSymbolLists == null) || DefaultSymbolLists.AllowNewFiles,
                                                   SelectionMode.One);
            listHelper.SelectedSymbolChanged += ListHelperOnSelectedSymbolChanged;
            }

        private void ListHelperOnSelectedSymbolChanged(Labeling selectedSymbol)
            {
            LoadLabeling(selectedSymbol);
            }

        #endregion

        public void LoadLabeling(Labeling labeling)
            {
            // Wraps a plain Labeling in LabelingSettings and goes through the settings overload.
            LoadLabeling(LabelingSettings.Create(labeling));
            }

        public void LoadLabeling(LabelingSettings labeling)
            {
            Labeling                = labeling;
            pictureBox_BrushPreview.Image = this.Labeling.GetPreview(pictureBox_BrushPreview.Width, pictureBox_BrushPreview.Height);
            textBox_brushName.Text        = this.Labeling.Name;
            textBox_Category.Text         = this.Labeling.Category;
            var bag = new PropBag();
            bag.addProperties(this.Labeling, this, SymbologyPart.Labeling.ToString(), new PropGridAttribute());
            bag.Localize(Symbology.LocalizedProperties);

            // Must run before LoadProperties, so that the grid first appears with the right
            // properties already hidden.
            adjustPropertyVisibility(bag);

            this.propBagManager.LoadProperties(bag, null);

            // listHelper is null until SetDefaultSymbols has run, and in that case no list entry
            // is selected.
            listHelper?.LoadCategoryAndSelectSymbol(Labeling.GetLabeling());
            }

        public void PropValueEdited(PropBag.APropSpec propSpec)
            {
            // An edit can change the preview and the name, so both are redrawn before visibility
            // is rechecked. A spec without a bag skips the visibility step.
            RefreshGUI();
            if (propSpec?.PropBag != null)
                {
                adjustPropertyVisibility(propSpec.PropBag);
                }
            }

        private void adjustPropertyVisibility(PropBag propBag)
            {
            // Browsable is changed while bag change handling is suspended. The finally block
            // resumes it even if a lookup throws.
            this.propBagManager.SuspendPropBagChanges();
            try
                {
                propBag["BoxColor"].Browsable       = Labeling.UseBox;
                propBag["BoxBorderColor"].Browsable = Labeling.UseBox;
                propBag["UseHandle"].Browsable      = Labeling.UseBox;
                propBag["HaloColor"].Browsable      = Labeling.UseHalo;
                propBag["HaloWidth"].Browsable      = Labeling.UseHalo;
                // OffsetX is hidden for the three centred alignments and OffsetY for the three
                // middle ones. TopLeft shows both, MiddleRight shows only OffsetX, and
                // MiddleCenter shows neither.
                propBag["OffsetX"].Browsable        = Labeling.Alignment != ContentAlignment.MiddleCenter &&
                                                      Labeling.Alignment != ContentAlignment.TopCenter &&
                                                      Labeling.Alignment != ContentAlignment.BottomCenter;
                propBag["OffsetY"].Browsable        = Labeling.Alignment != ContentAlignment.MiddleCenter &&
                                                      Labeling.Alignment != ContentAlignment.MiddleLeft &&
                                                      Labeling.Alignment != ContentAlignment.MiddleRight;
                }
            finally
                {
                this.propBagManager.ResumePropBagChanges();
                }
            }

        public void PropValueEditing(PropBag.APropSpec propSpec)
            {
            }

        private void RefreshGUI()
            {
            pictureBox_BrushPreview.Image = this.Labeling.GetPreview(pictureBox_BrushPreview.Width, pictureBox_BrushPreview.Height);
            textBox_brushName.Text        = this.Labeling.Name;
            }

        private void button_Save_Click(object sender, EventArgs e)
            {
            // Relies on listHelper having been created by SetDefaultSymbols. Saves a Labeling
            // derived from the edited settings.
            listHelper.SaveSymbol(this.Labeling.GetLabeling());
            }

        private void textBox_lineName_Validating(object sender, CancelEventArgs e)
            {
            Labeling.Name = textBox_brushName.Text;
            }

        private void textBox_Category_Validating(object sender, CancelEventArgs e)
            {
            Labeling.Category      = textBox_Category.Text;
            // Reloads the name box from Labeling.Name after the category is stored, so the box
            // shows Name as it stands after that assignment.
            textBox_brushName.Text = Labeling.Name;
            }
        }
    }
