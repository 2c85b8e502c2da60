/*
 * Edits a fill brush made of a stack of single-brush layers. A grid lists the layers by their
 * preview image, the property grid edits the selected layer, and the picture box shows the
 * combined result. LoadFillBrush is the hub: picking a symbol, adding, deleting and moving layers
 * all change or replace FillBrush and then call it to rebind the grid and redraw the preview. The
 * control passes itself to each PropBag it builds, and PropValueEdited then redraws and re-filters
 * the visible properties.
 */
namespace QUARONEX.LibGo.Drawing.Vector.UI
{
	using System;
	using QUARONEX.LibGo.Drawing.Vector;
	using QUARONEX.LibGo.PropertyBag;
	using QUARONEX.LibGo.PropertyBag.Helpers;
	using QUARONEX.LibGo.WinForms;
	using QUARONEX.LibGo.WinForms.Helpers;
	using System.Windows.Forms;
	using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;
	using QUARONEX.LibGo.WinForms.Controls;

	public partial class FillSymbolControl : UserControl, IProperties
	{
		/// <summary>
		/// Working copy being edited. Every LoadFillBrush call replaces it, and the form reads it
		/// when the dialog is accepted.
		/// </summary>
		public FillBrushSettings FillBrush;

		private readonly PropBagManager propBagManager;

		/// <summary>
		/// Stays null if SetDefaultSymbols gets null; the null checks below then treat saving and
		/// image picking as allowed.
		/// </summary>
		private SymbolLists DefaultSymbolLists;

		private SymbolListHelper<FillBrush> listHelper;

		public ImagedListBox ListBox => symbolListControl1.listBox_defaultSymbols;

		public FillSymbolControl()
		{
			InitializeComponent();

			propBagManager = new PropBagManager(propertyGrid_BrushProperties, null, false, false);
		}

		private void FillSymbolControl_Load(object sender, EventArgs e)
		{
			GuiHelpers.ResizeDescriptionArea(propertyGrid_BrushProperties, 5);
		}

		public void SetDefaultSymbols(SymbolLists defaultSymbolLists)
		{
			if (defaultSymbolLists != null)
			{
				DefaultSymbolLists = defaultSymbolLists;

				// Hides the name, category and save panel when the lists accept no new files.
				if (!DefaultSymbolLists.AllowNewFiles)
					panelSave.Visible = false;
			}

			// Built even without lists, using a null brush list. Its fourth argument then allows
			// new files, matching the Image check in adjustPropertyVisibility.
			listHelper = new SymbolListHelper<FillBrush>(symbolListControl1, DefaultSymbolLists?.FillBrushes, GuiHelpers.GetDpiScaledSize(32, 32),
				DefaultSymbolLists == null || DefaultSymbolLists.AllowNewFiles, SelectionMode.One, true, ToolStripTextDirection.Vertical270);
			listHelper.SelectedSymbolChanged += ListHelperOnSelectedSymbolChanged;
		}

		private void ListHelperOnSelectedSymbolChanged(FillBrush selectedSymbol)
		{
			LoadFillBrush(selectedSymbol);
		}

		public void LoadFillBrush(FillBrush fillBrush)
		{
			// Wraps a plain brush in editable settings; this is the path used when a symbol is
			// picked from the list.
			LoadFillBrush(new FillBrushSettings(fillBrush));
		}

		public void LoadFillBrush(FillBrushSettings fillBrush)
		{
			FillBrush = fillBrush;

			// The grid is unbound and the property grid emptied first, so no stale layer stays
			// selected or editable while the new brush is bound.
			dataGridView_lines.AutoGenerateColumns = false;
			dataGridView_lines.DataSource = null;
			propBagManager.UnloadProperties();

			// A brush with no layers leaves the grid unbound, so no row is selected and the
			// property grid stays empty.
			if (FillBrush.BrushSettings.Count > 0)
				dataGridView_lines.DataSource = FillBrush;

			pictureBox_BrushPreview.Image = FillBrush.GetPreview(pictureBox_BrushPreview.Width, pictureBox_BrushPreview.Height);

			textBox_brushName.Text = FillBrush.Name;
			textBox_Category.Text = FillBrush.Category;

			// Null-conditional because listHelper exists only after SetDefaultSymbols has run.
			listHelper?.LoadCategoryAndSelectSymbol(FillBrush.GetFillBrush());
		}

		private void dataGridView_lines_SelectionChanged(object sender, EventArgs e)
		{
			// Only a single selected row is edited; zero rows, as after unbinding, clear the
			// property grid.
			if (dataGridView_lines.SelectedRows.Count == 1)
			{
				var propBag = new PropBag();

				// Wraps the layer object itself, so edits in the property grid go straight into
				// FillBrush's settings.
				propBag.addProperties(dataGridView_lines.SelectedRows[0].DataBoundItem, this, "Fillsymbol", new System.Attribute[] { new PropGridAttribute() }, false, false);
				// Gives the point symbol editor the same symbol lists this control uses.
				propBag["PointSymbol"].setAttribute(new SymbologyListsAttribute(DefaultSymbolLists));

				propBag.Localize(Symbology.LocalizedProperties);

				adjustPropertyVisibility(propBag);
				propBagManager.LoadProperties(propBag);
			}
			else
				propBagManager.LoadProperties(null);
		}

		public void PropValueEdited(PropBag.APropSpec propSpec)
		{
			// Visibility is recomputed because editing FillBrushType or ReplaceColors shows or
			// hides other properties.
			RefreshGUI();

			if (propSpec?.PropBag != null)
				adjustPropertyVisibility(propSpec.PropBag);
		}

		/// <summary>
		/// Expects exactly one selected row. Example: a TextureFillBrush layer with ReplaceColors
		/// false shows Image (when new files are allowed), ImageDPI, WrapMode, ReplaceColors and
		/// Rotation, and hides the colour-replacement pairs.
		/// </summary>
		private void adjustPropertyVisibility(PropBag propBag)
		{
			var brushSetting = dataGridView_lines.SelectedRows[0].DataBoundItem as SingleFillBrushSettings;

			if (brushSetting != null)
			{
				var fillType = brushSetting.FillBrushType;

				// The Browsable changes are made between suspend and resume; finally resumes even
				// if a lookup throws.
				propBagManager.SuspendPropBagChanges();

				try
				{
					propBag["HatchStyle"].Browsable = fillType == FillBrushType.HatchFillBrush;
					propBag["ForeColor"].Browsable = fillType == FillBrushType.HatchFillBrush;
					propBag["BackColor"].Browsable = fillType == FillBrushType.HatchFillBrush || fillType == FillBrushType.PointSymbolFillBrush;
					propBag["Color"].Browsable = fillType == FillBrushType.SolidFillBrush;
					propBag["Image"].Browsable = fillType == FillBrushType.TextureFillBrush && (DefaultSymbolLists == null || DefaultSymbolLists.AllowNewFiles);
					propBag["ImageDPI"].Browsable = fillType == FillBrushType.TextureFillBrush;
					propBag["WrapMode"].Browsable = fillType == FillBrushType.TextureFillBrush || fillType == FillBrushType.PointSymbolFillBrush;
					propBag["PointSymbol"].Browsable = fillType == FillBrushType.PointSymbolFillBrush;
					propBag["Margin"].Browsable = fillType == FillBrushType.PointSymbolFillBrush;
					propBag["ReplaceColors"].Browsable = fillType == FillBrushType.TextureFillBrush;
					propBag["ReplaceColor1"].Browsable = fillType == FillBrushType.TextureFillBrush && brushSetting.ReplaceColors;
					propBag["NewColor1"].Browsable = fillType == FillBrushType.TextureFillBrush && brushSetting.ReplaceColors;
					propBag["ReplaceColor2"].Browsable = fillType == FillBrushType.TextureFillBrush && brushSetting.ReplaceColors;
					propBag["NewColor2"].Browsable = fillType == FillBrushType.TextureFillBrush && brushSetting.ReplaceColors;

					propBag["Rotation"].Browsable = true;
				}
				finally
				{
					propBagManager.ResumePropBagChanges();
				}
			}
		}

		public void PropValueEditing(PropBag.APropSpec propSpec)
		{
		}

		private void RefreshGUI()
		{
			dataGridView_lines.Refresh();
			pictureBox_BrushPreview.Image = FillBrush.GetPreview(pictureBox_BrushPreview.Width, pictureBox_BrushPreview.Height);
			textBox_brushName.Text = FillBrush.Name;
		}

		private void button_addLine_Click(object sender, EventArgs e)
		{
			var s = this.dataGridView_lines;

			// Unbinds before the layer list changes; LoadFillBrush rebinds it.
			s.DataSource = null;
			FillBrush.AddBrush();
			LoadFillBrush(FillBrush);
			// Selecting row 0 raises SelectionChanged, which loads that layer into the property
			// grid.
			dataGridView_lines.Rows[0].Selected = true;
		}

		private void button_deleteLine_Click(object sender, EventArgs e)
		{
			if (dataGridView_lines.SelectedRows.Count == 1)
			{
				var selectedBrush = (SingleFillBrushSettings)dataGridView_lines.SelectedRows[0].DataBoundItem;

				dataGridView_lines.DataSource = null;
				FillBrush.RemoveBrush(selectedBrush);
				LoadFillBrush(FillBrush);
			}
		}

		private void moveSelectedBrush(bool down)
		{
			if (dataGridView_lines.SelectedRows.Count == 1)
			{
				var selectedBrush = (SingleFillBrushSettings)dataGridView_lines.SelectedRows[0].DataBoundItem;

				dataGridView_lines.DataSource = null;
				// MoveBrush returns the row to select after the move, or -1 for none.
				var focusRowIndex = FillBrush.MoveBrush(selectedBrush, down);
				LoadFillBrush(FillBrush);

				if (focusRowIndex > -1)
					dataGridView_lines.Rows[focusRowIndex].Selected = true;
			}
		}

		private void button_upLine_Click(object sender, EventArgs e)
		{
			moveSelectedBrush(false);
		}

		private void button_downLine_Click(object sender, EventArgs e)
		{
			moveSelectedBrush(true);
		}

		private void button_Save_Click(object sender, EventArgs e)
		{
			// Saves a plain brush built from the current settings into the symbol lists.
			listHelper.SaveSymbol(FillBrush.GetFillBrush());
		}

		private void textBox_lineName_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Validating runs as focus leaves the box, so typed text reaches the brush only then.
			FillBrush.Name = textBox_brushName.Text;
		}

		private void textBox_Category_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			FillBrush.Category = textBox_Category.Text;
			// Refreshes the name box from FillBrush after the category change.
			textBox_brushName.Text = FillBrush.Name;
		}
	}
}
