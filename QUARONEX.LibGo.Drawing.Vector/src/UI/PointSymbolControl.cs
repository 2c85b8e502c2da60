/*
 * Edits a point symbol made of stacked layers, listing each layer as a preview row in a grid, the
 * selected layer's properties in a property grid, and the whole symbol in a preview picture with
 * name and category boxes. SetDefaultSymbols connects a library list whose selection feeds
 * LoadMultiPointSymbol, which stores the symbol in the shared MultiPointSymbol field and rebinds
 * the grid. Selecting a row builds a PropBag for that layer, and each property edit comes back
 * through PropValueEdited to redraw the previews. The add, delete and move handlers each unbind
 * the grid, change the layer list and reload it. All handlers dereference MultiPointSymbol, so a
 * symbol must be loaded before the user can act.
 */
#region using

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUARONEX;
using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.Helpers;

#endregion

namespace QUARONEX.LibGo.Drawing.Vector.UI
{
	/// <summary>
	/// Implementing IProperties provides PropValueEditing and PropValueEdited, and the control
	/// passes itself to each PropBag it builds for a layer.
	/// </summary>
	public class PointSymbolControl : UserControl, IProperties
	{
		/// <summary>
		/// The grid uses this object directly as its data source, so its layer list is the row
		/// list. It is null until the first LoadMultiPointSymbol call.
		/// </summary>
		public MultiPointSymbolSettings MultiPointSymbol;
		private readonly PropBagManager propBagManager;

		/// <summary>
		/// Set only by a non-null SetDefaultSymbols argument. Its AllowNewFiles flag controls the
		/// Image menu item, the Save panel and the Image property.
		/// </summary>
		private SymbolLists DefaultSymbolLists;
		/// <summary>
		/// Null until SetDefaultSymbols runs, so Save only works after that call.
		/// </summary>
		private SymbolListHelper<MultiPointSymbol> listHelper;

		private IContainer components;
		private Button button_downPointSymbol;
		private Button button_upPointSymbol;
		private Button button_deletePointSymbol;
		private Button button_addPointSymbol;
		private PropertyGrid propertyGrid_PointSymbolProperties;
		private DoubleBufferedDataGridView dataGridView_pointsymbols;
		private DataGridViewImageColumn col_Image;
		private PictureBox pictureBox_PointSymbolPreview;
		private Button button_save;
		private TextBox textBox_PointSymbolName;
		private ContextMenuStrip contextMenuStrip_Options;
		private ToolStripMenuItem toolStripMenuItem_Symbol;
		private ToolStripMenuItem toolStripMenuItem_Image;
		private ToolStripMenuItem toolStripMenuItem_Simple;
		private SplitContainer splitContainer_outer;
		private SplitContainer splitContainer_inner;
		private Label label2;
		private Panel panel_preview;
		private Panel panel_symbols;
		private SymbolListControl symbolListControl1;
		private TextBox textBox_Category;
		private Label label4;
		private Label label1;
		private Panel panelSave;
		
		/// <inheritdoc />
		public PointSymbolControl()
		{
			InitializeComponent();
			// Created after InitializeComponent because it needs the property grid to exist.
			propBagManager = new PropBagManager(propertyGrid_PointSymbolProperties, null, false, false);
		}


		/// <summary>
		/// Enlarges the property grid's description area once the control has loaded.
		/// </summary>
		private void PointSymbolControl_Load(object sender, EventArgs e)
		{
			GuiHelpers.ResizeDescriptionArea(propertyGrid_PointSymbolProperties, 5);
		}

		/// <summary>
		/// Exposes the library list box inside the symbol list control to callers.
		/// </summary>
		public ImagedListBox ListBox => symbolListControl1.listBox_defaultSymbols;

		/// <summary>
		/// Each call builds a new list helper with DPI-scaled 32×32 icons and single selection.
		/// </summary>
		public void SetDefaultSymbols(SymbolLists defaultSymbolLists)
		{
			if (defaultSymbolLists != null)
			{
				this.DefaultSymbolLists = defaultSymbolLists;
				// A library that accepts no new files can't take image layers or saved symbols.
				if (!DefaultSymbolLists.AllowNewFiles)
				{
					if (contextMenuStrip_Options.Items.Contains(this.toolStripMenuItem_Image))
						contextMenuStrip_Options.Items.Remove(this.toolStripMenuItem_Image);
					panelSave.Visible = false;
				}
			}

			 // Runs even when the argument is null, reusing any lists from an earlier call; with
			 // no lists, new files are allowed.
			 listHelper = new SymbolListHelper<MultiPointSymbol>(
				symbolListControl1
				, DefaultSymbolLists?.MultiPointSymbols, 
				GuiHelpers.GetDpiScaledSize(32, 32), 
				DefaultSymbolLists == null || DefaultSymbolLists.AllowNewFiles,
				SelectionMode.One,
				true, ToolStripTextDirection.Vertical270
				);
			// Picking a library symbol replaces the symbol being edited.
			listHelper.SelectedSymbolChanged += ListHelperOnSelectedSymbolChanged;
		}

		private void ListHelperOnSelectedSymbolChanged(MultiPointSymbol selectedSymbol)
		{
			LoadMultiPointSymbol(selectedSymbol);
		}

		public void LoadMultiPointSymbol(MultiPointSymbol multiPointSymbol)
		{
			// Wraps the plain symbol in an editable settings object before loading it.
			LoadMultiPointSymbol(new MultiPointSymbolSettings(multiPointSymbol));
		}

		public void LoadMultiPointSymbol(MultiPointSymbolSettings multiPointSymbol)
		{
			this.MultiPointSymbol = multiPointSymbol;
			// Leaves col_Image, bound to each layer's Preview, as the only column, with no columns
			// generated from the layer properties.
			this.dataGridView_pointsymbols.AutoGenerateColumns = false;
			// The grid is unbound first, and only rebound when there are layers, so an empty
			// symbol shows no rows instead of binding an empty list.
			this.dataGridView_pointsymbols.DataSource = null;
			// The layer being edited may have been removed or replaced, so the property grid is
			// cleared and refilled only by a new row selection.
			this.propBagManager.UnloadProperties();
			if (this.MultiPointSymbol.SymbolSettings.Count > 0)
			{
				this.dataGridView_pointsymbols.DataSource = this.MultiPointSymbol;
			}

			// The preview is drawn at the picture box's current size.
			this.pictureBox_PointSymbolPreview.Image = MultiPointSymbol.GetPreview(
				this.pictureBox_PointSymbolPreview.Width,
				this.pictureBox_PointSymbolPreview.Height
			);
			this.textBox_PointSymbolName.Text = this.MultiPointSymbol.Name;
			this.textBox_Category.Text = this.MultiPointSymbol.Category;
			
			// Null until SetDefaultSymbols has been called.
			listHelper?.LoadCategoryAndSelectSymbol(MultiPointSymbol.GetMultiSymbol());
		}

		/// <summary>
		/// Zero selected rows, as happens while the grid is unbound, clear the property grid. Grid
		/// MultiSelect is off, so only one row can be selected.
		/// </summary>
		private void dataGridView_pointsymbols_SelectionChanged(object sender, EventArgs e)
		{
			if (this.dataGridView_pointsymbols.SelectedRows.Count == 1)
			{
				PointSymbolSettings symbol = (PointSymbolSettings) this.dataGridView_pointsymbols.SelectedRows[0].DataBoundItem;
				PropBag propBag = new PropBag();
				// The layer's properties are wrapped with this control passed in, so edits come
				// back through the IProperties callbacks.
				propBag.addProperties(symbol, this, "LineSymbol", new PropGridAttribute());
				propBag.Localize(Symbology.LocalizedProperties);

				// Simple layers get the library lists on their brush and pen, so those values can
				// be picked from the default symbols.
				if (symbol is SimplePointSymbolSettings)
				{
					propBag["FillBrush"].setAttribute(new SymbologyListsAttribute(this.DefaultSymbolLists));
					propBag["LinePen"].setAttribute(new SymbologyListsAttribute(this.DefaultSymbolLists));
				}
				// Visibility is set before loading, so the grid first appears with the final set
				// of properties.
				adjustPropertyVisibility(propBag);
				this.propBagManager.LoadProperties(propBag);
			}
			else
			{
				this.propBagManager.UnloadProperties();
			}
		}

		/// <summary>
		/// Called after any property edit; refreshes the row previews and preview image, then
		/// reapplies visibility since the symbol type may have changed.
		/// </summary>
		public void PropValueEdited(PropBag.APropSpec propSpec)
		{
			this.RefreshGUI();
			// The PropBag may be null, in which case only the refresh runs.
			if (propSpec?.PropBag != null)
				adjustPropertyVisibility(propSpec.PropBag);
		}

		private void adjustPropertyVisibility(PropBag propBag)
		{
			// Reads SelectedRows[0] without a check, so callers must ensure exactly one row is
			// selected.
			var selectedSimplePointSymbol = this.dataGridView_pointsymbols.SelectedRows[0].DataBoundItem 
				as SimplePointSymbolSettings;
			if (selectedSimplePointSymbol != null)
			{
				bool isRegularPolygon = selectedSimplePointSymbol.SymbolType ==  SimplePointSymbolType.RegularPolygon;

				// Batches the visibility changes; finally resumes even if a property name lookup
				// throws.
				this.propBagManager.SuspendPropBagChanges();
				try
				{
					// Regular polygons use one size value, shown under the width property as
					// "Size", with a vertex count; other shapes use width and height.
					propBag["VertexCount"].Browsable = isRegularPolygon;
					propBag["SymbolHeight"].Browsable = !isRegularPolygon;
					propBag["SymbolWidth"].DisplayName = isRegularPolygon ? 
						ResSymbologyProperties.SymbolSize_DisplayName : 
						ResSymbologyProperties.SymbolWidth_DisplayName;
					// A cross has no area to fill, so its brush is hidden.
					propBag["FillBrush"].Browsable = selectedSimplePointSymbol.SymbolType != SimplePointSymbolType.Cross;
				}
				finally
				{
					this.propBagManager.ResumePropBagChanges();
				}
			}

			// Checked separately because a row is either a simple or an image layer, so at most
			// one branch applies.
			if (this.dataGridView_pointsymbols.SelectedRows[0].DataBoundItem 
				 is ImagePointSymbolSettings)
			{
				// The image can only be replaced while the library accepts new files, matching the
				// removal of the Image menu item.
				propBag["Image"].Browsable = DefaultSymbolLists == null || DefaultSymbolLists.AllowNewFiles;
			}
		}

		/// <summary>
		/// Nothing happens before an edit; all refresh work is done in PropValueEdited.
		/// </summary>
		public void PropValueEditing(PropBag.APropSpec propSpec)
		{
		}


		/// <summary>
		/// Updates the symbol list, the preview and the name box from the point symbol.
		/// </summary>
		private void RefreshGUI()
		{
			// Repaints the rows so each row's Preview image reflects the edit. The category box is
			// not touched here.
			this.dataGridView_pointsymbols.Refresh();
			this.pictureBox_PointSymbolPreview.Image = MultiPointSymbol.GetPreview(
				this.pictureBox_PointSymbolPreview.Width,
				this.pictureBox_PointSymbolPreview.Height);
			this.textBox_PointSymbolName.Text = MultiPointSymbol.Name;
		}

		private void button_addPointSymbol_Click(object sender, EventArgs e)
		{
			// Opens the layer type menu at the button's right edge.
			this.contextMenuStrip_Options.Show(
				this.button_addPointSymbol,
				this.button_addPointSymbol.Width, 0);
		}

		/// <summary>
		/// Deletion is ignored unless exactly one row is selected. After the reload, the grid's
		/// default selection decides which layer the property grid shows.
		/// </summary>
		private void button_deletePointSymbol_Click(object sender, EventArgs e)
		{
			if (dataGridView_pointsymbols.SelectedRows.Count == 1)
			{
				PointSymbolSettings symbol = (PointSymbolSettings) this.dataGridView_pointsymbols.SelectedRows[0].DataBoundItem;
				// The grid is detached before the layer list changes; LoadMultiPointSymbol rebinds
				// it and rebuilds the rows in the new order.
				this.dataGridView_pointsymbols.DataSource = null;
				this.MultiPointSymbol.RemoveSymbol(symbol);
				LoadMultiPointSymbol(this.MultiPointSymbol);
			}
		}

		private void moveSelectedPointSymbol(bool down)
		{
			if (this.dataGridView_pointsymbols.SelectedRows.Count == 1)
			{
				PointSymbolSettings symbol = (PointSymbolSettings) this.dataGridView_pointsymbols.SelectedRows[0].DataBoundItem;
				this.dataGridView_pointsymbols.DataSource = null;
				// The layer's new position is taken before the reload so the same layer can be
				// reselected afterwards. This lets repeated Up or Down clicks keep moving it.
				int idx = MultiPointSymbol.MovePointSymbol(symbol, down);
				LoadMultiPointSymbol(this.MultiPointSymbol);
				// A negative index leaves the selection as the reload left it.
				if (idx > -1)
				{
					this.dataGridView_pointsymbols.Rows[idx].Selected = true;
				}
			}
		}

		private void button_upPointSymbol_Click(object sender, EventArgs e)
		{
			// false moves the layer up, true moves it down.
			moveSelectedPointSymbol(false);
		}

		private void button_downPointSymbol_Click(object sender, EventArgs e)
		{
			moveSelectedPointSymbol(true);
		}

		private void button_Save_Click(object sender, EventArgs e)
		{
			// Saves the symbol built from the current settings. Name and category have already
			// been committed through the boxes' Validating events.
			this.listHelper.SaveSymbol(MultiPointSymbol.GetMultiSymbol());
		}

		private void textBox_PointSymbolName_Validating(object sender, CancelEventArgs e)
		{
			// Committed on Validating, which runs when focus leaves the box, including when Save
			// is clicked.
			MultiPointSymbol.Name = textBox_PointSymbolName.Text;
		}

		private void textBox_Category_Validating(object sender, CancelEventArgs e)
		{
			MultiPointSymbol.Category = textBox_Category.Text;
			// Name is read back after setting the category, so the box shows the model's value.
			textBox_PointSymbolName.Text = MultiPointSymbol.Name;
		}


		private void toolStripMenuItem_Symbol_Click(object sender, EventArgs e)
		{
			// The form is given null. Cancelling the dialog or returning no font symbol leaves the
			// layers unchanged.
			var selectFontSymbolForm = new SelectFontSymbolForm(null);
			if (selectFontSymbolForm.ShowDialogEx() == DialogResult.OK 
				 && selectFontSymbolForm.fontSymbol != null)
			{
				// Same detach, change, reload order as for delete.
				this.dataGridView_pointsymbols.DataSource = null;
				// The font layer starts at size 32 in black, regular style.
				this.MultiPointSymbol.AddSymbol(
					FontPointSymbol.Create(selectFontSymbolForm.fontSymbol.Character,
						32f, Color.Black, selectFontSymbolForm.fontSymbol.FontFamily,
						FontStyle.Regular, 0.5f, 0.5f, 0)
				);
				LoadMultiPointSymbol(this.MultiPointSymbol);
				// Selecting row 0 raises SelectionChanged, which loads that layer into the
				// property grid.
				this.dataGridView_pointsymbols.Rows[0].Selected = true;
			}
		}

		private void toolStripMenuItem_Image_Click(object sender, EventArgs e)
		{
			// Opens in the Icons folder under the program folder. A null result means the user
			// cancelled, and then the symbol is left as it was.
			string imageUrl = 
				GuiHelpers.BrowseFile(
					ImageLoader.Default.SupportedFormatsFilter, 
					1, 
					MiscHelpers.ProgramFolder + @"\Icons", 
					"PointSymbolImages"
				);
			if (imageUrl != null)
			{
				this.dataGridView_pointsymbols.DataSource = null;
				ImageResource imRes = ImageResource.Create(imageUrl);
				// The image layer starts at the image's own pixel size.
				ImagePointSymbol imSymbol = ImagePointSymbol.Create(
					imRes,
					imRes.Image.Width,
					imRes.Image.Height,
					0.5f,
					0.5f,
					0
				);
				this.MultiPointSymbol.AddSymbol(imSymbol);
				LoadMultiPointSymbol(this.MultiPointSymbol);
				// Selects the first row, whichever layer AddSymbol placed there.
				this.dataGridView_pointsymbols.Rows[0].Selected = true;
			}
		}

		/// <summary>
		/// Adds a default blue circle with a black outline straight away, with no dialog.
		/// </summary>
		private void toolStripMenuItem_Simple_Click(object sender, EventArgs e)
		{
			this.dataGridView_pointsymbols.DataSource = null;
			this.MultiPointSymbol.AddSymbol(
				SimplePointSymbol.Create(
					SimplePointSymbolType.Circle, 7f, 3,
					Color.Blue, Color.Black, 1f, 0.5f, 0.5f, 0
				)
			);
			this.LoadMultiPointSymbol(this.MultiPointSymbol);
			this.dataGridView_pointsymbols.Rows[0].Selected = true;
		}

		protected override void Dispose(bool disposing)
		{
			// components holds the context menu, so disposing it also releases the menu.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout. The outer split keeps the library list panel fixed in width and the
		/// inner split keeps the preview panel fixed. The grid is read-only, has no user-added rows
		/// and selects whole single rows, which the handlers' SelectedRows checks rely on. The add
		/// menu lists Simple, Symbol and Image in that order.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(PointSymbolControl));
			this.splitContainer_outer = new SplitContainer();
			this.panel_symbols = new Panel();
			this.symbolListControl1 = new SymbolListControl();
			this.splitContainer_inner = new SplitContainer();
			this.dataGridView_pointsymbols = new DoubleBufferedDataGridView();
			this.col_Image = new DataGridViewImageColumn();
			this.button_addPointSymbol = new Button();
			this.button_deletePointSymbol = new Button();
			this.button_upPointSymbol = new Button();
			this.button_downPointSymbol = new Button();
			this.propertyGrid_PointSymbolProperties = new PropertyGrid();
			this.panel_preview = new Panel();
			this.panelSave = new Panel();
			this.label1 = new Label();
			this.textBox_Category = new TextBox();
			this.button_save = new Button();
			this.textBox_PointSymbolName = new TextBox();
			this.label4 = new Label();
			this.label2 = new Label();
			this.pictureBox_PointSymbolPreview = new PictureBox();
			this.contextMenuStrip_Options = new ContextMenuStrip(this.components);
			this.toolStripMenuItem_Simple = new ToolStripMenuItem();
			this.toolStripMenuItem_Symbol = new ToolStripMenuItem();
			this.toolStripMenuItem_Image = new ToolStripMenuItem();
			((ISupportInitialize) this.splitContainer_outer).BeginInit();
			this.splitContainer_outer.Panel1.SuspendLayout();
			this.splitContainer_outer.Panel2.SuspendLayout();
			this.splitContainer_outer.SuspendLayout();
			this.panel_symbols.SuspendLayout();
			((ISupportInitialize) this.splitContainer_inner).BeginInit();
			this.splitContainer_inner.Panel1.SuspendLayout();
			this.splitContainer_inner.Panel2.SuspendLayout();
			this.splitContainer_inner.SuspendLayout();
			((ISupportInitialize) this.dataGridView_pointsymbols).BeginInit();
			this.panel_preview.SuspendLayout();
			this.panelSave.SuspendLayout();
			((ISupportInitialize) this.pictureBox_PointSymbolPreview).BeginInit();
			this.contextMenuStrip_Options.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer_outer
			// 
			resources.ApplyResources(this.splitContainer_outer, "splitContainer_outer");
			this.splitContainer_outer.FixedPanel = FixedPanel.Panel1;
			this.splitContainer_outer.Name = "splitContainer_outer";
			this.splitContainer_outer.Panel1.Controls.Add(this.panel_symbols);
			this.splitContainer_outer.Panel2.Controls.Add(this.splitContainer_inner);
			// 
			// panel_symbols
			// 
			this.panel_symbols.BorderStyle = BorderStyle.FixedSingle;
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
			this.splitContainer_inner.FixedPanel = FixedPanel.Panel2;
			this.splitContainer_inner.Name = "splitContainer_inner";
			this.splitContainer_inner.Panel1.Controls.Add(this.dataGridView_pointsymbols);
			this.splitContainer_inner.Panel1.Controls.Add(this.button_addPointSymbol);
			this.splitContainer_inner.Panel1.Controls.Add(this.button_deletePointSymbol);
			this.splitContainer_inner.Panel1.Controls.Add(this.button_upPointSymbol);
			this.splitContainer_inner.Panel1.Controls.Add(this.button_downPointSymbol);
			this.splitContainer_inner.Panel1.Controls.Add(this.propertyGrid_PointSymbolProperties);
			this.splitContainer_inner.Panel2.Controls.Add(this.panel_preview);
			// 
			// dataGridView_pointsymbols
			// 
			this.dataGridView_pointsymbols.AllowUserToAddRows = false;
			this.dataGridView_pointsymbols.AllowUserToDeleteRows = false;
			this.dataGridView_pointsymbols.AllowUserToResizeColumns = false;
			this.dataGridView_pointsymbols.AllowUserToResizeRows = false;
			resources.ApplyResources(this.dataGridView_pointsymbols, "dataGridView_pointsymbols");
			this.dataGridView_pointsymbols.BackgroundColor = SystemColors.ControlLight;
			this.dataGridView_pointsymbols.BorderStyle = BorderStyle.Fixed3D;
			this.dataGridView_pointsymbols.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView_pointsymbols.ColumnHeadersVisible = false;
			this.dataGridView_pointsymbols.Columns.AddRange(new DataGridViewColumn[] { this.col_Image });
			this.dataGridView_pointsymbols.EditMode = DataGridViewEditMode.EditProgrammatically;
			this.dataGridView_pointsymbols.MultiSelect = false;
			this.dataGridView_pointsymbols.Name = "dataGridView_pointsymbols";
			this.dataGridView_pointsymbols.ReadOnly = true;
			this.dataGridView_pointsymbols.RowHeadersVisible = false;
			this.dataGridView_pointsymbols.RowTemplate.Height = 32;
			this.dataGridView_pointsymbols.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView_pointsymbols.SelectionChanged += this.dataGridView_pointsymbols_SelectionChanged;
			// 
			// col_Image
			// 
			this.col_Image.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			this.col_Image.DataPropertyName = "Preview";
			resources.ApplyResources(this.col_Image, "col_Image");
			this.col_Image.Name = "col_Image";
			this.col_Image.ReadOnly = true;
			// 
			// button_addPointSymbol
			// 
			resources.ApplyResources(this.button_addPointSymbol, "button_addPointSymbol");
			this.button_addPointSymbol.Image = ResLibGoDrawingVectorImages.Plus;
			this.button_addPointSymbol.Name = "button_addPointSymbol";
			this.button_addPointSymbol.UseVisualStyleBackColor = true;
			this.button_addPointSymbol.Click += this.button_addPointSymbol_Click;
			// 
			// button_deletePointSymbol
			// 
			resources.ApplyResources(this.button_deletePointSymbol, "button_deletePointSymbol");
			this.button_deletePointSymbol.Image = ResLibGoDrawingVectorImages.Minus;
			this.button_deletePointSymbol.Name = "button_deletePointSymbol";
			this.button_deletePointSymbol.UseVisualStyleBackColor = true;
			this.button_deletePointSymbol.Click += this.button_deletePointSymbol_Click;
			// 
			// button_upPointSymbol
			// 
			resources.ApplyResources(this.button_upPointSymbol, "button_upPointSymbol");
			this.button_upPointSymbol.Image = ResLibGoDrawingVectorImages.Up;
			this.button_upPointSymbol.Name = "button_upPointSymbol";
			this.button_upPointSymbol.UseVisualStyleBackColor = true;
			this.button_upPointSymbol.Click += this.button_upPointSymbol_Click;
			// 
			// button_downPointSymbol
			// 
			resources.ApplyResources(this.button_downPointSymbol, "button_downPointSymbol");
			this.button_downPointSymbol.Image = ResLibGoDrawingVectorImages.Down;
			this.button_downPointSymbol.Name = "button_downPointSymbol";
			this.button_downPointSymbol.UseVisualStyleBackColor = true;
			this.button_downPointSymbol.Click += this.button_downPointSymbol_Click;
			// 
			// propertyGrid_PointSymbolProperties
			// 
			resources.ApplyResources(this.propertyGrid_PointSymbolProperties, "propertyGrid_PointSymbolProperties");
			this.propertyGrid_PointSymbolProperties.Name = "propertyGrid_PointSymbolProperties";
			this.propertyGrid_PointSymbolProperties.PropertySort = PropertySort.NoSort;
			this.propertyGrid_PointSymbolProperties.ToolbarVisible = false;
			// 
			// panel_preview
			// 
			this.panel_preview.BorderStyle = BorderStyle.FixedSingle;
			this.panel_preview.Controls.Add(this.panelSave);
			this.panel_preview.Controls.Add(this.label2);
			this.panel_preview.Controls.Add(this.pictureBox_PointSymbolPreview);
			resources.ApplyResources(this.panel_preview, "panel_preview");
			this.panel_preview.Name = "panel_preview";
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
			this.textBox_Category.Validating += this.textBox_Category_Validating;
			// 
			// button_save
			// 
			resources.ApplyResources(this.button_save, "button_save");
			this.button_save.Name = "button_save";
			this.button_save.UseVisualStyleBackColor = true;
			this.button_save.Click += this.button_Save_Click;
			// 
			// textBox_PointSymbolName
			// 
			resources.ApplyResources(this.textBox_PointSymbolName, "textBox_PointSymbolName");
			this.textBox_PointSymbolName.Name = "textBox_PointSymbolName";
			this.textBox_PointSymbolName.Validating += this.textBox_PointSymbolName_Validating;
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// pictureBox_PointSymbolPreview
			// 
			resources.ApplyResources(this.pictureBox_PointSymbolPreview, "pictureBox_PointSymbolPreview");
			this.pictureBox_PointSymbolPreview.BorderStyle = BorderStyle.FixedSingle;
			this.pictureBox_PointSymbolPreview.Name = "pictureBox_PointSymbolPreview";
			this.pictureBox_PointSymbolPreview.TabStop = false;
			// 
			// contextMenuStrip_Options
			// 
			this.contextMenuStrip_Options.Items.AddRange(new ToolStripItem[]
			{
				this.toolStripMenuItem_Simple,
				this.toolStripMenuItem_Symbol,
				this.toolStripMenuItem_Image
			});
			this.contextMenuStrip_Options.Name = "contextMenuStrip_Options";
			this.contextMenuStrip_Options.RenderMode = ToolStripRenderMode.System;
			resources.ApplyResources(this.contextMenuStrip_Options, "contextMenuStrip_Options");
			// 
			// toolStripMenuItem_Simple
			// 
			this.toolStripMenuItem_Simple.Name = "toolStripMenuItem_Simple";
			resources.ApplyResources(this.toolStripMenuItem_Simple, "toolStripMenuItem_Simple");
			this.toolStripMenuItem_Simple.Click += this.toolStripMenuItem_Simple_Click;
			// 
			// toolStripMenuItem_Symbol
			// 
			this.toolStripMenuItem_Symbol.Name = "toolStripMenuItem_Symbol";
			resources.ApplyResources(this.toolStripMenuItem_Symbol, "toolStripMenuItem_Symbol");
			this.toolStripMenuItem_Symbol.Click += this.toolStripMenuItem_Symbol_Click;
			// 
			// toolStripMenuItem_Image
			// 
			this.toolStripMenuItem_Image.Name = "toolStripMenuItem_Image";
			resources.ApplyResources(this.toolStripMenuItem_Image, "toolStripMenuItem_Image");
			this.toolStripMenuItem_Image.Click += this.toolStripMenuItem_Image_Click;
			// 
			// PointSymbolControl
			// 
			this.AutoScaleMode = AutoScaleMode.Inherit;
			this.Controls.Add(this.splitContainer_outer);
			this.Name = "PointSymbolControl";
			resources.ApplyResources(this, "$this");
			this.Load += this.PointSymbolControl_Load;
			this.splitContainer_outer.Panel1.ResumeLayout(false);
			this.splitContainer_outer.Panel2.ResumeLayout(false);
			((ISupportInitialize) this.splitContainer_outer).EndInit();
			this.splitContainer_outer.ResumeLayout(false);
			this.panel_symbols.ResumeLayout(false);
			this.splitContainer_inner.Panel1.ResumeLayout(false);
			this.splitContainer_inner.Panel2.ResumeLayout(false);
			((ISupportInitialize) this.splitContainer_inner).EndInit();
			this.splitContainer_inner.ResumeLayout(false);
			((ISupportInitialize) this.dataGridView_pointsymbols).EndInit();
			this.panel_preview.ResumeLayout(false);
			this.panel_preview.PerformLayout();
			this.panelSave.ResumeLayout(false);
			this.panelSave.PerformLayout();
			((ISupportInitialize) this.pictureBox_PointSymbolPreview).EndInit();
			this.contextMenuStrip_Options.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
