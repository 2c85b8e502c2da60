/*
 * Edits a multi-part 3D point symbol: a grid lists its part symbols, the property grid edits the
 * selected part, and a previewer renders the whole symbol. SetDefaultSymbols builds the list
 * helper, and each pick in that list calls LoadMultiPointSymbol, which rebinds the grid, redraws
 * the preview and syncs the name and category boxes. Add, delete and move all follow the same
 * order: unbind the grid, change MultiPointSymbol, then reload it. MultiPointSymbol,
 * selectedPointSymbol and previewer are shared by every handler. Until InitializePreviewer runs,
 * UpdatePreview draws nothing and the offset editors fall back to a ±100 range.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Numerics;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.UITypeEditors;

namespace QUARONEX.LibGo.Drawing.Vector.UI
{
	public partial class PointSymbol3DControl : UserControl, IProperties
	{
		#region Global Variables
		/// <summary>
		/// Part bound to the single selected grid row; it is passed to the previewer with the whole
		/// symbol and is null when no single row is selected.
		/// </summary>
		PointSymbol3DSettings selectedPointSymbol;
		readonly PropBagManager propBagManager;
		private SymbolLists DefaultSymbolLists = null;
		/// <summary>
		/// Owned by this control; also handed to previewViewerControl1 and disposed in OnDisposed.
		/// </summary>
		IMultiPointSymbol3DPreviewer previewer;
		private SymbolListHelper<MultiPointSymbol3D> listHelper;
		#endregion Global Variables

		#region Properties
		private MultiPointSymbol3DSettings MultiPointSymbol { get; set; }
		public ImagedListBox ListBox => symbolListControl1.listBox_defaultSymbols;
		#endregion Properties
		#region Constructor

		public PointSymbol3DControl()
		{
			InitializeComponent();
			FilePathConverter.RegisterDefaultFolders();
			// Loads and unloads PropBags into propertyGrid_PointSymbolProperties for the selected
			// part.
			this.propBagManager = new PropBagManager(propertyGrid_PointSymbolProperties);
			Disposed += OnDisposed;
		}
		private void OnDisposed(object sender, EventArgs e)
		{
			MiscHelpers.Dispose(ref previewer);
		}

		#endregion Constructor
		#region Event Handlers

		private void PointSymbolControl_Load(object sender, EventArgs e)
		{
			GuiHelpers.ResizeDescriptionArea(propertyGrid_PointSymbolProperties, 5);
		}

		#endregion Event Handlers

		public void InitializePreviewer()
		{
			MultiPointSymbol3DPreviewerProvider provider = MultiPointSymbol3DPreviewerProvider.Instance;
			// Reads previewViewerControl1.Handle, so the viewer's window must exist; the same
			// instance is kept in the field for SetSymbol calls and disposal.
			previewViewerControl1.Previewer =
				previewer = provider.CreatePreviewer(previewViewerControl1.Width, previewViewerControl1.Height, 4, GuiHelpers.DpiScaling, previewViewerControl1.Handle);
		}

		public void SetDefaultSymbols(SymbolLists defaultSymbolLists)
		{
			// A null argument keeps the previous DefaultSymbolLists; if that is also null, the
			// helper gets a null list and new files default to allowed.
			if (defaultSymbolLists != null)
			{
				DefaultSymbolLists = defaultSymbolLists;
				if (!DefaultSymbolLists.AllowNewFiles)
				{
					panelSave.Visible = false;
				}
			}

			// Each selection change in the list loads that symbol through
			// ListHelperOnSelectedSymbolChanged.
			this.listHelper = new SymbolListHelper<MultiPointSymbol3D>(symbolListControl1, DefaultSymbolLists?.MultiPointSymbols3D, GuiHelpers.GetDpiScaledSize(32, 32),
				(DefaultSymbolLists?.AllowNewFiles ?? true), SelectionMode.One, true, ToolStripTextDirection.Vertical270);
			this.listHelper.SelectedSymbolChanged += ListHelperOnSelectedSymbolChanged;

		}

		private void ListHelperOnSelectedSymbolChanged(MultiPointSymbol3D selectedSymbol)
		{
			LoadMultiPointSymbol(selectedSymbol);
		}

		public void LoadMultiPointSymbol(MultiPointSymbol3D multiPointSymbol)
		{
			LoadMultiPointSymbol(new MultiPointSymbol3DSettings(multiPointSymbol));
		}

		public void LoadMultiPointSymbol(MultiPointSymbol3DSettings multiPointSymbol)
		{
			MultiPointSymbol = null;
			// Assigning a TrackBar value outside its range throws, so PreviewAzimuth must lie in
			// -180..180 and PreviewElevation in -90..90.
			trackBarAzimuth.Value = multiPointSymbol.PreviewAzimuth;
			// Elevation is shown negated: a stored elevation of 30 sets the bar to -30.
			trackBarElevation.Value = -multiPointSymbol.PreviewElevation;

			this.MultiPointSymbol = multiPointSymbol;
			dataGridView_pointsymbols.AutoGenerateColumns = false;
			// The grid is rebound only when the symbol has parts, so an empty symbol leaves it
			// unbound with no row selected.
			dataGridView_pointsymbols.DataSource = null;
			propBagManager.UnloadProperties();
			if (MultiPointSymbol.SymbolSettings.Count > 0)
			{
				dataGridView_pointsymbols.DataSource = MultiPointSymbol;
			}
			UpdatePreview();
			textBox_PointSymbolName.Text = MultiPointSymbol.Name;
			textBox_Category.Text = MultiPointSymbol.Category;
			// listHelper is null until SetDefaultSymbols has run, so loading before that skips
			// list sync.
			listHelper?.LoadCategoryAndSelectSymbol(MultiPointSymbol.GetMultiSymbol());
		}

		#region dataGridView_pointsymbols


		private void dataGridView_pointsymbols_SelectionChanged(object sender, EventArgs e)
		{
			// Only a single selected row loads properties; any other count clears the property
			// grid and the highlighted part.
			if (dataGridView_pointsymbols.SelectedRows.Count == 1)
			{
				PointSymbol3DSettings selectedPointSymbol = (PointSymbol3DSettings) dataGridView_pointsymbols.SelectedRows[0].DataBoundItem;
				this.selectedPointSymbol = selectedPointSymbol;
				float maxOffset;
				// The previewer reports maxOffset, which bounds the offset editors below.
				UpdatePreview(out maxOffset);
				PropBag propBag = new PropBag();
				propBag.addProperties(selectedPointSymbol, this, "PointSymbol", new PropGridAttribute());
				propBag.Localize(Symbology.LocalizedProperties);
				if (selectedPointSymbol is SimplePointSymbol3DSettings)
				{
					// Simple parts may choose only these six point types in the property grid.
					List<PointType> types = new List<PointType> {PointType.Box, PointType.Sphere, PointType.Cylinder, PointType.Cone, PointType.Pyramid, PointType.Cross};
					propBag["PointType"].setListConverter(LocalizedEnums.Default.GetEnumLocalization<PointType>().GetRestrictedList(types));
				}

				// With maxOffset 0 (no previewer) the range is ±100; otherwise it is rounded up to
				// two decimals, e.g. 3.141 gives Ceiling(314.1)/100 = 3.15, so offsets range over
				// ±3.15.
				double valMax = 100;
				if (maxOffset > 0)
				{
					valMax = Math.Ceiling(maxOffset*100)/100;
				}
				propBag["OffsetX"].SetAttribute(new NumberEditorInfoAttribute(-valMax, valMax, 2));
				propBag["OffsetY"].SetAttribute(new NumberEditorInfoAttribute(-valMax, valMax, 2));
				propBag["OffsetZ"].SetAttribute(new NumberEditorInfoAttribute(-valMax, valMax, 2));
				adjustPropertyVisibility(propBag);
				propBagManager.LoadProperties(propBag);
			}
			else
			{
				propBagManager.UnloadProperties();
				selectedPointSymbol = null;
				UpdatePreview();
			}
		}
		public void PropValueEdited(PropBag.APropSpec propSpec)
		{
			// Called after each property edit; visibility is recomputed because ScaleUnit,
			// PointType or Shading may have changed.
			RefreshGUI();
			if (propSpec?.PropBag != null)
			{
				adjustPropertyVisibility(propSpec.PropBag);
			}
		}

		private void adjustPropertyVisibility(PropBag propBag)
		{
			// Reads the part from the grid's current selection rather than from
			// selectedPointSymbol.
			PointSymbol3DSettings selectedSymbol = dataGridView_pointsymbols.SelectedRows[0].DataBoundItem as PointSymbol3DSettings;
			if (selectedSymbol != null)
			{
				// Exactly one of the three size properties is shown, matching the part's
				// ScaleUnit.
				propBag["ScaleMeter"].Browsable = (selectedSymbol.ScaleUnit == SizeUnit.Meter);
				propBag["SizeScene"].Browsable = (selectedSymbol.ScaleUnit == SizeUnit.Scene);
				propBag["SizePixel"].Browsable = (selectedSymbol.ScaleUnit == SizeUnit.Pixel);
				SimplePointSymbol3DSettings simpleSettings = selectedSymbol as SimplePointSymbol3DSettings;
				if (simpleSettings != null)
				{
					// Shading is offered only for point types that cast shadows, and Metallic and
					// Roughness only when shading is also turned on.
					bool relevantForShadows = SimplePointSymbol3D.IsPointTypeRelevantForShadows(simpleSettings.PointType);
					propBag["Shading"].Browsable = relevantForShadows;
					bool vis = relevantForShadows && simpleSettings.Shading;
					propBag["Metallic"].Browsable = vis;
					propBag["Roughness"].Browsable = vis;
				}

				if (selectedSymbol is ModelPointSymbol3DSettings)
				{
					// The model file path is editable only when there is no symbol list or it
					// allows new files.
					propBag["ModelFilePath"].Browsable = DefaultSymbolLists == null || DefaultSymbolLists.AllowNewFiles;
				}
			}
		}

		public void PropValueEditing(PropBag.APropSpec propSpec)
		{
		}
		#endregion dataGridView_pointsymbols

		private void RefreshGUI()
		{
			dataGridView_pointsymbols.Refresh();
			UpdatePreview();
			textBox_PointSymbolName.Text = MultiPointSymbol.Name;
		}



		public MultiPointSymbol3D GetMultiPointSymbol()
		{
			return MultiPointSymbol.GetMultiSymbol();
		}

		private void UpdatePreview()
		{
			float maxOffset;
			UpdatePreview(out maxOffset);
		}

		/// <summary>
		/// With a previewer, it fills maxOffset and the three size boxes; without one, maxOffset is
		/// 0 and the boxes keep their text.
		/// </summary>
		private void UpdatePreview(out float maxOffset)
		{
			if (previewer != null)
			{
				string x;
				string y;
				string z;
				previewer.SetSymbol(MultiPointSymbol.GetMultiSymbol(), selectedPointSymbol?.GetPointSymbol(), checkBoxShowOrigin.Checked, true, true, out maxOffset,  out x, out y, out z);
				textBoxSizeX.Text = x;
				textBoxSizeY.Text = y;
				textBoxSizeZ.Text = z;
				previewViewerControl1.Refresh();
			}
			else
			{
				maxOffset = 0;
			}
		}

		#region Add, Delete, Save

		private void button_addPointSymbol_Click(object sender, EventArgs e)
		{
			// When new files are not allowed the menu is skipped and a simple part is added
			// directly.
			if (DefaultSymbolLists != null && !DefaultSymbolLists.AllowNewFiles)
			{
				toolStripMenuItem_Simple_Click(sender, e);
			}
			else
			{
				// Opens the part-type menu at the button's right edge.
				contextMenuStrip_Options.Show(button_addPointSymbol, button_addPointSymbol.Width, 0);
			}
		}
		private void button_deletePointSymbol_Click(object sender, EventArgs e)
		{
			if (dataGridView_pointsymbols.SelectedRows.Count == 1)
			{
				PointSymbol3DSettings toDelete = (PointSymbol3DSettings)dataGridView_pointsymbols.SelectedRows[0].DataBoundItem;
				// The grid is unbound before the collection changes and rebound by
				// LoadMultiPointSymbol.
				dataGridView_pointsymbols.DataSource = null;
				MultiPointSymbol.RemoveSymbol(toDelete);
				LoadMultiPointSymbol(MultiPointSymbol);
			}
		}

		private void moveSelectedPointSymbol(bool down)
		{
			if (dataGridView_pointsymbols.SelectedRows.Count == 1)
			{
				PointSymbol3DSettings settingsToMove = (PointSymbol3DSettings)dataGridView_pointsymbols.SelectedRows[0].DataBoundItem;
				dataGridView_pointsymbols.DataSource = null;
				// MovePointSymbol returns the part's new index, or -1; the row is reselected after
				// the reload, which reloads its properties.
				int selectedRowAfterMove = MultiPointSymbol.MovePointSymbol(settingsToMove, down);
				LoadMultiPointSymbol(MultiPointSymbol);
				if (selectedRowAfterMove > -1)
				{
					dataGridView_pointsymbols.Rows[selectedRowAfterMove].Selected = true;
				}
			}
		}

		private void button_upPointSymbol_Click(object sender, EventArgs e)
		{
			moveSelectedPointSymbol(false);
		}

		private void button_downPointSymbol_Click(object sender, EventArgs e)
		{
			moveSelectedPointSymbol(true);
		}


		private void button_Save_Click(object sender, EventArgs e)
		{
			// Needs listHelper, so SetDefaultSymbols must have been called.
			listHelper.SaveSymbol(GetMultiPointSymbol());
		}
		#endregion Add, Delete, Save

		private void textBox_PointSymbolName_Validating(object sender, CancelEventArgs e)
		{
			if (MultiPointSymbol == null)
				return;
			// Validating runs when focus leaves the box, writing the typed name into the symbol.
			MultiPointSymbol.Name = textBox_PointSymbolName.Text;
			UpdatePreview();
		}

		private void textBox_Category_Validating(object sender, CancelEventArgs e)
		{
			if (MultiPointSymbol == null)
				return;
			MultiPointSymbol.Category = textBox_Category.Text;
			UpdatePreview();
			// Writes MultiPointSymbol.Name back into the name box after the category changes.
			textBox_PointSymbolName.Text = MultiPointSymbol.Name;
		}
		private void toolStripMenuItem_Symbol_Click(object sender, EventArgs e)
		{
			// A null path from the dialog is ignored by AddModelPointSymbol.
			string symbolPath = GuiHelpers.BrowseFile(ModelPointSymbol3DSettings.ModelFileFilter, 1,
				System.IO.Path.Combine(MiscHelpers.ProgramFolder, "Extensions", "View3D", "SymbolModels"), "SymbolModels");
			AddModelPointSymbol(symbolPath);
		}

		private void AddModelPointSymbol(string symbolPath)
		{
			if (symbolPath != null)
			{
				dataGridView_pointsymbols.DataSource = null;
				// Adds a model part at the origin with unit scale, sized in meters, from the
				// chosen file.
				MultiPointSymbol.AddSymbol(ModelPointSymbol3D.Create(Vector3.Zero, Vector3.One, Vector3.Zero, SizeUnit.Meter, 1, 10,  15, 0, 0, true, true, symbolPath));
				LoadMultiPointSymbol(MultiPointSymbol);
				// Selecting the first row fires SelectionChanged, which loads that row's
				// properties.
				dataGridView_pointsymbols.Rows[0].Selected = true;
			}
		}
		private void toolStripMenuItem_Simple_Click(object sender, EventArgs e)
		{
			dataGridView_pointsymbols.DataSource = null;
			// Adds a red sphere part sized in pixels.
			MultiPointSymbol.AddSymbol(SimplePointSymbol3D.Create(Vector3.Zero, Vector3.One, Vector3.Zero, SizeUnit.Pixel, 1, 10,  15, 0, 0, true, true, PointType.Sphere, Color.Red, 0.35f, 0.0f));
			LoadMultiPointSymbol(MultiPointSymbol);
			dataGridView_pointsymbols.Rows[0].Selected = true;

		}

		private void trackBarAzimuth_Scroll(object sender, EventArgs e)
		{
			if (MultiPointSymbol != null)
			{
				MultiPointSymbol.PreviewAzimuth = trackBarAzimuth.Value;
				UpdatePreview();
				textBox_PointSymbolName.Text = MultiPointSymbol.Name;
			}
		}
		private void trackBarElevation_Scroll(object sender, EventArgs e)
		{
			if (MultiPointSymbol != null)
			{
				// Stored elevation is the negated bar value, the inverse of the mapping in
				// LoadMultiPointSymbol.
				MultiPointSymbol.PreviewElevation = -trackBarElevation.Value;
				UpdatePreview();
				textBox_PointSymbolName.Text = MultiPointSymbol.Name;
			}
		}

		private void checkBoxShowOrigin_CheckedChanged(object sender, EventArgs e)
		{
			// Redraws the preview with or without the origin marker.
			UpdatePreview();
		}
	}
}
