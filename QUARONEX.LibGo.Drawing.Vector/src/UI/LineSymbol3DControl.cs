/*
 * Edits a 3D line symbol through a symbol list, a property grid, a rendered preview with azimuth
 * and elevation sliders, and a name and category panel for saving. LoadLineSymbol wraps the symbol
 * in a LineSymbol3DSettings object held in LineSymbol. Grid edits, text box validation and slider
 * scrolls all change that one object and then call UpdatePreview to re-render it. Picking a symbol
 * in the list goes back through LoadLineSymbol. The preview and the list sync are skipped without
 * error until InitializePreviewer and SetDefaultSymbols have run. The previewer is created here
 * and disposed together with the control.
 */
using System;
using System.ComponentModel;
using System.Runtime;
using System.Windows.Forms;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibGo.Drawing.Vector.UI
{
    public class LineSymbol3DControl : UserControl, IProperties
    {
        /// <summary>
        /// Binds property bags to the property grid; created once in the constructor and used for
        /// every symbol that is loaded.
        /// </summary>
        private readonly PropBagManager propBagManager;
        /// <summary>
        /// Stays null when no lists are supplied, and the list helper then allows new files.
        /// </summary>
        private SymbolLists DefaultSymbolLists;
        /// <summary>
        /// Shared with previewViewerControl1 so that updates and paints use the same instance; this
        /// control disposes it.
        /// </summary>
        private ILineSymbol3DPreviewer previewer;
        /// <summary>
        /// Null until SetDefaultSymbols runs, which is why LoadLineSymbol calls it through ?.
        /// </summary>
        private SymbolListHelper<LineSymbol3D> listHelper;
        private SplitContainer splitContainer_outer;

        private Panel panel_symbols;
        private SymbolListControl symbolListControl1;
        private SplitContainer splitContainer_inner;
        private PropertyGrid propertyGrid_PointSymbolProperties;
        private Panel panel_preview;
        private Panel panelSave;
        private Label label1;
        private TextBox textBox_Category;
        private Button button_save;
        private TextBox textBox_PointSymbolName;
        private Label label4;
        private Panel panelPreview;
        private TrackBar trackBarElevation;
        private Label label2;
        private TrackBar trackBarAzimuth;
        private Panel panel1;
        private LineSymbol3DPreviewViewerControl previewViewerControl1;

        #region Component Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LineSymbol3DControl));
            this.splitContainer_outer = new System.Windows.Forms.SplitContainer();
            this.panel_symbols = new System.Windows.Forms.Panel();
            this.symbolListControl1 = new QUARONEX.LibGo.Drawing.Vector.UI.SymbolListControl();
            this.splitContainer_inner = new System.Windows.Forms.SplitContainer();
            this.propertyGrid_PointSymbolProperties = new System.Windows.Forms.PropertyGrid();
            this.panel_preview = new System.Windows.Forms.Panel();
            this.panelPreview = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.previewViewerControl1 = new QUARONEX.LibGo.Drawing.Vector.UI.LineSymbol3DPreviewViewerControl();
            this.trackBarElevation = new System.Windows.Forms.TrackBar();
            this.label2 = new System.Windows.Forms.Label();
            this.trackBarAzimuth = new System.Windows.Forms.TrackBar();
            this.panelSave = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.textBox_Category = new System.Windows.Forms.TextBox();
            this.button_save = new System.Windows.Forms.Button();
            this.textBox_PointSymbolName = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer_outer)).BeginInit();
            this.splitContainer_outer.Panel1.SuspendLayout();
            this.splitContainer_outer.Panel2.SuspendLayout();
            this.splitContainer_outer.SuspendLayout();
            this.panel_symbols.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer_inner)).BeginInit();
            this.splitContainer_inner.Panel1.SuspendLayout();
            this.splitContainer_inner.Panel2.SuspendLayout();
            this.splitContainer_inner.SuspendLayout();
            this.panel_preview.SuspendLayout();
            this.panelPreview.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarElevation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarAzimuth)).BeginInit();
            this.panelSave.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer_outer
            // 
            resources.ApplyResources(this.splitContainer_outer, "splitContainer_outer");
            this.splitContainer_outer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer_outer.Name = "splitContainer_outer";
            // 
            // splitContainer_outer.Panel1
            // 
            this.splitContainer_outer.Panel1.Controls.Add(this.panel_symbols);
            // 
            // splitContainer_outer.Panel2
            // 
            this.splitContainer_outer.Panel2.Controls.Add(this.splitContainer_inner);
            // 
            // panel_symbols
            // 
            this.panel_symbols.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_symbols.Controls.Add(this.symbolListControl1);
            resources.ApplyResources(this.panel_symbols, "panel_symbols");
            this.panel_symbols.Name = "panel_symbols";
            // 
            // symbolListControl1
            // 
            resources.ApplyResources(this.symbolListControl1, "symbolListControl1");
            this.symbolListControl1.Name = "symbolListControl1";
            // 
            // splitContainer_inner
            // 
            resources.ApplyResources(this.splitContainer_inner, "splitContainer_inner");
            this.splitContainer_inner.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer_inner.Name = "splitContainer_inner";
            // 
            // splitContainer_inner.Panel1
            // 
            this.splitContainer_inner.Panel1.Controls.Add(this.propertyGrid_PointSymbolProperties);
            // 
            // splitContainer_inner.Panel2
            // 
            this.splitContainer_inner.Panel2.Controls.Add(this.panel_preview);
            // 
            // propertyGrid_PointSymbolProperties
            // 
            resources.ApplyResources(this.propertyGrid_PointSymbolProperties, "propertyGrid_PointSymbolProperties");
            this.propertyGrid_PointSymbolProperties.Name = "propertyGrid_PointSymbolProperties";
            this.propertyGrid_PointSymbolProperties.PropertySort = System.Windows.Forms.PropertySort.NoSort;
            this.propertyGrid_PointSymbolProperties.ToolbarVisible = false;
            // 
            // panel_preview
            // 
            this.panel_preview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_preview.Controls.Add(this.panelPreview);
            this.panel_preview.Controls.Add(this.panelSave);
            resources.ApplyResources(this.panel_preview, "panel_preview");
            this.panel_preview.Name = "panel_preview";
            // 
            // panelPreview
            // 
            resources.ApplyResources(this.panelPreview, "panelPreview");
            this.panelPreview.Controls.Add(this.panel1);
            this.panelPreview.Controls.Add(this.trackBarElevation);
            this.panelPreview.Controls.Add(this.label2);
            this.panelPreview.Controls.Add(this.trackBarAzimuth);
            this.panelPreview.Name = "panelPreview";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.previewViewerControl1);
            this.panel1.Name = "panel1";
            // 
            // previewViewerControl1
            // 
            resources.ApplyResources(this.previewViewerControl1, "previewViewerControl1");
            this.previewViewerControl1.Name = "previewViewerControl1";
            this.previewViewerControl1.Previewer = null;
            // 
            // trackBarElevation
            // 
            resources.ApplyResources(this.trackBarElevation, "trackBarElevation");
            this.trackBarElevation.LargeChange = 15;
            this.trackBarElevation.Maximum = 90;
            this.trackBarElevation.Minimum = -90;
            this.trackBarElevation.Name = "trackBarElevation";
            this.trackBarElevation.TickFrequency = 15;
            this.trackBarElevation.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackBarElevation.Value = -45;
            this.trackBarElevation.Scroll += new System.EventHandler(this.trackBarElevation_Scroll);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // trackBarAzimuth
            // 
            resources.ApplyResources(this.trackBarAzimuth, "trackBarAzimuth");
            this.trackBarAzimuth.LargeChange = 15;
            this.trackBarAzimuth.Maximum = 180;
            this.trackBarAzimuth.Minimum = -180;
            this.trackBarAzimuth.Name = "trackBarAzimuth";
            this.trackBarAzimuth.TickFrequency = 15;
            this.trackBarAzimuth.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackBarAzimuth.Scroll += new System.EventHandler(this.trackBarAzimuth_Scroll);
            // 
            // panelSave
            // 
            this.panelSave.Controls.Add(this.label1);
            this.panelSave.Controls.Add(this.textBox_Category);
            this.panelSave.Controls.Add(this.button_save);
            this.panelSave.Controls.Add(this.textBox_PointSymbolName);
            this.panelSave.Controls.Add(this.label4);
            resources.ApplyResources(this.panelSave, "panelSave");
            this.panelSave.Name = "panelSave";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // textBox_Category
            // 
            resources.ApplyResources(this.textBox_Category, "textBox_Category");
            this.textBox_Category.Name = "textBox_Category";
            this.textBox_Category.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_Category_Validating);
            // 
            // button_save
            // 
            resources.ApplyResources(this.button_save, "button_save");
            this.button_save.Name = "button_save";
            this.button_save.UseVisualStyleBackColor = true;
            this.button_save.Click += new System.EventHandler(this.button_Save_Click);
            // 
            // textBox_PointSymbolName
            // 
            resources.ApplyResources(this.textBox_PointSymbolName, "textBox_PointSymbolName");
            this.textBox_PointSymbolName.Name = "textBox_PointSymbolName";
            this.textBox_PointSymbolName.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_PointSymbolName_Validating);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // LineSymbol3DControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.splitContainer_outer);
            this.Name = "LineSymbol3DControl";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.PointSymbolControl_Load);
            this.splitContainer_outer.Panel1.ResumeLayout(false);
            this.splitContainer_outer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer_outer)).EndInit();
            this.splitContainer_outer.ResumeLayout(false);
            this.panel_symbols.ResumeLayout(false);
            this.splitContainer_inner.Panel1.ResumeLayout(false);
            this.splitContainer_inner.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer_inner)).EndInit();
            this.splitContainer_inner.ResumeLayout(false);
            this.panel_preview.ResumeLayout(false);
            this.panelPreview.ResumeLayout(false);
            this.panelPreview.PerformLayout();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.trackBarElevation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarAzimuth)).EndInit();
            this.panelSave.ResumeLayout(false);
            this.panelSave.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
        /// <summary>
        /// The line symbol settings being edited, including the preview elevation and azimuth.
        /// </summary>
        private LineSymbol3DSettings LineSymbol { get; set; }

        /// <summary>
        /// ListBox reference for interop with ListBox SelectedValueChanged event
        /// </summary>
        public ImagedListBox ListBox => symbolListControl1.listBox_defaultSymbols;

        public LineSymbol3DControl()
        {
            InitializeComponent();
            propBagManager = new PropBagManager(this.propertyGrid_PointSymbolProperties, null, false, false);
            // The Dispose override only releases the designer components, so the previewer is
            // released from this event instead.
            this.Disposed += OnDisposed;
        }

        private void OnDisposed(object sender, EventArgs e)
        {
            MiscHelpers.Dispose(ref this.previewer);
        }

        private void PointSymbolControl_Load(object sender, EventArgs e)
        {
            GuiHelpers.ResizeDescriptionArea(this.propertyGrid_PointSymbolProperties, 5);
        }

        /// <summary>
        /// Reading previewViewerControl1.Handle requires the viewer's window handle, and the
        /// previewer takes the viewer's current width and height. The same instance is stored in
        /// the field and in the viewer, so SetLineSymbol calls and OnPaint reach one renderer.
        /// </summary>
        public void InitializePreviewer()
        {
            var provider = MultiPointSymbol3DPreviewerProvider.Instance;
            previewViewerControl1.Previewer = this.previewer =
                    provider.CreateLineSymbolPreviewer(
                        previewViewerControl1.Width,
                        previewViewerControl1.Height,
                        sampleCount: 4,
                        dpiScaling: GuiHelpers.DpiScaling,
                        previewViewerControl1.Handle);
        }

        /// <summary>
        /// Provide the DefaultSymbolLists, if any, to the control.  Subsequently, the control may be used to save 
        /// new symbols in the list, if the lists allow new files.
        /// </summary>
        /// <param name="defaultSymbolLists"></param>
        public void SetDefaultSymbols(SymbolLists defaultSymbolLists)
        {
            // A null argument leaves the current lists and the save panel as they are.
            if (defaultSymbolLists != null)
            {
                DefaultSymbolLists = defaultSymbolLists;
                if (!DefaultSymbolLists.AllowNewFiles)
                {
                    panelSave.Visible = false;
                }
            }
            // With no lists the helper allows new files. Lists whose AllowNewFiles is false pass
            // false here and have already hidden the save panel.
            listHelper = new SymbolListHelper<LineSymbol3D>(
                this.symbolListControl1,
                DefaultSymbolLists?.LineSymbols3D,
                GuiHelpers.GetDpiScaledSize(32, 32),
                DefaultSymbolLists == null ? true : DefaultSymbolLists.AllowNewFiles,
                SelectionMode.One,
                true);
            listHelper.SelectedSymbolChanged += ListHelperOnSelectedSymbolChanged;
        }

        /// <summary>
        /// Responds to the selected symbol changed event by loading the selected symbol.
        /// </summary>
        /// <param name="selectedSymbol"></param>
        private void ListHelperOnSelectedSymbolChanged(LineSymbol3D selectedSymbol)
        {
            LoadLineSymbol(selectedSymbol);
        }

        public void LoadLineSymbol(LineSymbol3D lineSymbol)
        {
            // Wraps the plain symbol so that preview angles and edits can be kept alongside it.
            LoadLineSymbol(new LineSymbol3DSettings(lineSymbol));
        }

        public void LoadLineSymbol(LineSymbol3DSettings lineSymbol)
        {
            // Clearing the current symbol first makes the guarded slider and text box handlers
            // return instead of writing into the previously loaded symbol while the controls are
            // reset.
            LineSymbol = null;
            trackBarAzimuth.Value = lineSymbol.PreviewAzimuth;
            // The elevation slider is inverted, so PreviewElevation 45 becomes slider value -45.
            // Values must lie within the slider ranges (azimuth -180..180, elevation -90..90),
            // otherwise TrackBar.Value throws ArgumentOutOfRangeException.
            trackBarElevation.Value = -lineSymbol.PreviewElevation;

            LineSymbol = lineSymbol;
            UpdatePreview();

            this.textBox_PointSymbolName.Text = LineSymbol.Name;
            this.textBox_Category.Text = LineSymbol.Category;

            var propBag = new PropBag();
            // Passing this as the IProperties owner is what routes grid edits back to
            // PropValueEdited.
            propBag.addProperties(this.LineSymbol, this, "LineSymbol3D", new Attribute[]{
                new PropGridAttribute()});

            // The size unit drop-down offers only Meter and Scene.
            propBag["Line3DSizeUnit"].setListConverter(
                LocalizedEnums.Default.GetEnumLocalization<SizeUnit>().GetRestrictedList(
                    SizeUnit.Meter,
                    SizeUnit.Scene));
            propBag.Localize(
                Symbology.LocalizedProperties
            );
            // Row visibility is set before the grid loads the bag, so hidden rows never appear.
            adjustPropertyVisibility(propBag);
            this.propBagManager.LoadProperties(propBag);
            // Keeps the list's category and selection in step with the loaded symbol.
            this.listHelper?.LoadCategoryAndSelectSymbol(LineSymbol.GetLineSymbol());
        }



        /// <summary>
        /// The grid calls this after a value changes. A change to style, shading or unit can show
        /// or hide other rows, so visibility is computed again.
        /// </summary>
        public void PropValueEdited(PropBag.APropSpec propSpec)
        {
            RefreshGUI();

            if (propSpec?.PropBag != null)
            {
                adjustPropertyVisibility(propSpec.PropBag);
            }
        }

        /// <summary>
        /// PixelLine hides Shading, the size unit and both sizes. Metallic and Roughness appear
        /// only for other styles with shading on. Only the size that matches the unit is shown, so
        /// style Tube with unit Scene shows Line3DSizeScene and hides Line3DSizeMeter. Suspending
        /// bag changes stops the grid from reacting to each Browsable change. The finally block
        /// resumes them even if a lookup throws.
        /// </summary>
        private void adjustPropertyVisibility(QUARONEX.LibGo.PropertyBag.PropBag propBag)
        {
            this.propBagManager.SuspendPropBagChanges();
            try
            {
                propBag["Shading"].Browsable = LineSymbol.Line3DStyle != LineSymbol3DStyle.PixelLine;
                propBag["Metallic"].Browsable = propBag["Roughness"].Browsable = LineSymbol.Line3DStyle != LineSymbol3DStyle.PixelLine && LineSymbol.Shading;

                propBag["Line3DSizeUnit"].Browsable = LineSymbol.Line3DStyle != LineSymbol3DStyle.PixelLine;
                propBag["Line3DSizeMeter"].Browsable = LineSymbol.Line3DStyle != LineSymbol3DStyle.PixelLine &&
                                                       LineSymbol.Line3DSizeUnit == SizeUnit.Meter;
                propBag["Line3DSizeScene"].Browsable = LineSymbol.Line3DStyle != LineSymbol3DStyle.PixelLine &&
                                                       LineSymbol.Line3DSizeUnit == SizeUnit.Scene;
            }
            finally
            {
                this.propBagManager.ResumePropBagChanges();
            }
        }

        /// <summary>
        /// Nothing needs doing before an edit; the method exists because IProperties declares it.
        /// </summary>
        public void PropValueEditing(PropBag.APropSpec propSpec)
        {
        }


        private void RefreshGUI()
        {
            UpdatePreview();
            // Reads Name again so the box shows the symbol's current name after the edit.
            this.textBox_PointSymbolName.Text = LineSymbol.Name;
        }

        /// <summary>
        /// Requires that a symbol has been loaded, because LineSymbol is dereferenced.
        /// </summary>
        public LineSymbol3D GetLineSymbol()
        {
            return LineSymbol.GetLineSymbol();
        }

        private void UpdatePreview()
        {
            // Does nothing before InitializePreviewer. Refresh repaints the viewer at once, and
            // its OnPaint presents the new frame.
            if (previewer != null)
            {
                previewer.SetLineSymbol(LineSymbol.GetLineSymbol(), true);
                previewViewerControl1.Refresh();
            }
        }

        private void button_Save_Click(object sender, EventArgs e)
        {
            // Saving needs listHelper, so SetDefaultSymbols must have run first.
            listHelper.SaveSymbol(GetLineSymbol());
        }

        private void textBox_PointSymbolName_Validating(object sender, CancelEventArgs e)
        {
            // Validating can fire before any symbol is loaded, or while LoadLineSymbol has cleared
            // it.
            if (LineSymbol == null)
                return;
            LineSymbol.Name = textBox_PointSymbolName.Text;
            UpdatePreview();
        }

        private void textBox_Category_Validating(object sender, CancelEventArgs e)
        {
            if (LineSymbol == null)
                return;
            LineSymbol.Category = textBox_Category.Text;
            UpdatePreview();
            // Reads the name back in case changing the category changed it.
            textBox_PointSymbolName.Text = LineSymbol.Name;
        }


        private void trackBarAzimuth_Scroll(object sender, EventArgs e)
        {
            if (LineSymbol != null)
            {
                // The azimuth is stored directly in degrees from the slider's -180..180 range.
                LineSymbol.PreviewAzimuth = trackBarAzimuth.Value;
                UpdatePreview();
                textBox_PointSymbolName.Text = LineSymbol.Name;
            }
        }

        private void trackBarElevation_Scroll(object sender, EventArgs e)
        {
            if (LineSymbol != null)
            {
                // Negated back from the slider, so slider value 30 stores PreviewElevation -30.
                this.LineSymbol.PreviewElevation = -trackBarElevation.Value;
                this.UpdatePreview();
                this.textBox_PointSymbolName.Text = this.LineSymbol.Name;
            }
        }

    }
}
