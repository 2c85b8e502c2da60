/*
 * Builds a raster calculation from a form. Raster layers picked in the grid become named input
 * parameters, the expression tabs hold the formulas, and the output grid comes from the spatial
 * reference, extent, cell size, pixel type and no-data fields. generateRasterCalculatorCreator
 * turns this form state into a RasterCalculatorCreator, and loadVCRF fills the form back from a
 * saved definition. Calculate then either saves a .vcrf definition (or an in-memory one when no
 * path is given) and adds it as a layer, or computes a raster file in a background run. The two
 * band counts, the parameter-name counter and the tab pages are shared state: every handler that
 * changes band settings goes back through setAdvancedBandCount, setBandIndexOptions and
 * setExpressionTabs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms
{
	public partial class AdvancedRasterCalculatorForm : Form
	{
		/// <summary>
		/// Single-letter parameter names, handed out in this order by GetNextParameterName. Some
		/// letters (i, j, l, o) are left out. With 19 letters, the twentieth name becomes "input0".
		/// </summary>
		private static readonly char[] paramChars = new char[] { 'a','b','c','d','e','f','g','h', 'k','m','n','p','q','r','s','t','u','v','w' };
		/// <summary>
		/// Viewer manager that supplies the layer tree, the map spatial reference, layer naming,
		/// background runs and the target for new layers.
		/// </summary>
		private readonly MapViewerManager main;
		public AdvancedRasterCalculatorForm(MapViewerManager main)
		{
			// DisplayMember and ValueMember are set before DataSource, so the combo binds straight
			// away and SelectedValue is a RasterPixelType, which is what GetPixelType casts to.
			InitializeComponent();
			GuiHelpers.FixDpiScalingIssues(this);
			this.main = main;
			comboBox_PixelType.DisplayMember = "Name";
			comboBox_PixelType.ValueMember = "Value";
			comboBox_PixelType.DataSource = QUARONEX.LibGo.PropertyBag.Localization.LocalizedEnums.Default.GetEnumLocalization<RasterPixelType>().GetSomeLocVals(DataRaster.SupportedPixelTypes);
			extentControl1.Initialize(main);
			// Each extent change recomputes the "columns x rows" size shown in txtRasterSize.
			extentControl1.ExtentChanged += ExtentControl1_ExtentChanged;
			// The output fragment (named: output, one expression for all bands: output[band]) heads the list;
			// setExpressionTabs switches it between the two.
			var nl = Environment.NewLine;
			// Category keys are compared case-insensitively, so fragments whose categories differ
			// only in case share one list group.
			groups = new Dictionary<string, ListViewGroup>(StringComparer.InvariantCultureIgnoreCase);
			// CursorIndex puts the caret after the leading line break plus "output = " (9
			// characters), just before the ';'. For the unnamed form, 7 characters ("output[") put
			// it inside the brackets.
			outputFunctionInfoNamed = new CodeFragment("Output", "output = expression;", nl + "output = ;" + nl, "output_expression", nl.Length + 9);
			outputFunctionInfoUnnamed = new CodeFragment("Output", "output[band] = expression;", nl + "output[] = ;" + nl, "output_expression", nl.Length + 7);
			// The output item is created first so it heads the list. It is kept so that
			// setExpressionTabs can swap its Tag and Text later.
			outputItem = createCodeFragmentListViewItem(outputFunctionInfoNamed);
			var fragments = new CodeFragments();
			fragments.AddCommonFragments();
			// Public static fields and methods of RasterCalculatorFunction, inherited ones
			// included because of FlattenHierarchy, are offered as insertable fragments.
			fragments.AddFieldsOfType(typeof(RasterCalculatorFunction), System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.FlattenHierarchy);
			fragments.AddMethodsOfType(typeof(RasterCalculatorFunction), System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.FlattenHierarchy);
			foreach (var fragment in fragments)
				createCodeFragmentListViewItem(fragment);
			QUARONEX.LibGo.WinForms.Helpers.HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
		}
		/// <summary>
		/// -1 means no name has been given out yet, because GetNextParameterName increments before
		/// reading. Index 0 gives "a", 18 gives "w", 19 gives "input0" and 20 gives "input1".
		/// </summary>
		private int paramIndex = -1;
		private string GetNextParameterName()
		{
			paramIndex++;
			if (paramIndex < paramChars.Length)
				return paramChars[paramIndex].ToString();
			return "input" + (paramIndex - paramChars.Length);
		}
		private void resetParameterNames()
		{
			paramIndex = -1;
		}
		/// <summary>
		/// Jumps to the last letter so the next name is "input0". For example, after "a" and "b"
		/// have been used, the next name is "input0" rather than "c". Once past the letters, this
		/// does nothing.
		/// </summary>
		private void skipCharacterParameterNames()
		{
			if (paramIndex < paramChars.Length - 1)
				paramIndex = paramChars.Length - 1;
		}
		/// <summary>
		/// Value of the grid's raster column; the grid shows its Name through ToString. Exactly one
		/// source is set: Layer for rows added from the map, FilePath for rows loaded from a .vcrf.
		/// generateRasterCalculatorCreator and GetRasterProperties branch on Layer being null.
		/// </summary>
		private class RasterEntry
		{
			public readonly string FilePath;
			public readonly string Name;
			public readonly RasterLayer Layer;
			public readonly int BandCount;
			public RasterEntry(string filePath)
			{
				FilePath = filePath;
				Name = PathEx.GetFileName(filePath);
				// The raster's info is opened only to read its band count. Any exception reaches
				// the caller; loadVCRF logs it.
				var info = QUARONEX.LibGo.Data.Raster.RasterCreator.OpenRasterInfo(filePath);
				BandCount = info.BandCount;
			}
			public RasterEntry(RasterLayer layer)
			{
				Layer = layer;
				Name = layer.Name;
				BandCount = layer.BandCount;
			}
			public override string ToString()
			{
				return Name;
			}

		}

		/// <summary>
		/// Largest band count among the input rasters, shown in the band-count box while
		/// band-specific mode is off.
		/// </summary>
		private int simpleBandCount = 0;
		/// <summary>
		/// Output band count in band-specific mode. It can be edited through the band-count box and
		/// decides how many expression tabs exist when separate expressions are on.
		/// </summary>
		private int advancedBandCount = 0;

		private void ExtentControl1_ExtentChanged(object sender, Extent? extent)
		{
			computeRasterSize(extent);
		}

		private readonly CodeFragment outputFunctionInfoNamed;
		private readonly CodeFragment outputFunctionInfoUnnamed;
		private ListViewItem outputItem = null;
		private readonly Dictionary<string, ListViewGroup> groups;

		/// <summary>
		/// Category groups are created lazily, with a localized header. The fragment itself is
		/// stored in Tag, and listView1_MouseDoubleClick reads it from there to insert its code.
		/// </summary>
		private ListViewItem createCodeFragmentListViewItem(CodeFragment fragment)
		{
			ListViewGroup group;
			if (!groups.TryGetValue(fragment.Category, out group))
			{
				group = new ListViewGroup(QUARONEX.LibViewer.Helpers.LocalizedExpressions.Localized.GetCategory(fragment.Category), HorizontalAlignment.Center);
				groups.Add(fragment.Category, group);
				listView1.Groups.Add(group);
			}
			var item = new ListViewItem(group)
			{
				Text = fragment.Name,
				ToolTipText = QUARONEX.LibViewer.Helpers.LocalizedExpressions.Localized.GetDescription(fragment.LocalizationKey),
				Tag = fragment
			};
			listView1.Items.Add(item);
			return item;
		}

		private void dataGridView_variables_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			// Only the displayed value changes: without named inputs a row shows its position, for
			// example "input[2]" for the third row, while the stored name stays in the cell.
			if ((e.ColumnIndex == Column_ParameterName.Index) && !checkBox_NamedInput.Checked)
				e.Value = "input[" + e.RowIndex + "]";
		}

		private void checkBox_BandSpecific_CheckedChanged(object sender, EventArgs e)
		{
			// The band column and band-count box only make sense in band-specific mode. Separate
			// expressions additionally need more than one output band.
			label_BandCount.Enabled = textBox_BandCount.Enabled = Column_Band.Visible = checkBox_BandSpecific.Checked;
			checkBox_SeparateExpr.Enabled = checkBox_BandSpecific.Checked && (advancedBandCount > 1);
			// Band options are rebuilt before the tabs, because the "same" option depends on the
			// separate-expression setting.
			setBandIndexOptions();
			setExpressionTabs();
			// The box switches to the count that belongs to the new mode.
			textBox_BandCount.Text = (checkBox_BandSpecific.Checked ? advancedBandCount : simpleBandCount).ToString();
		}

		private void textBox_BandCount_Validated(object sender, EventArgs e)
		{
			if (checkBox_BandSpecific.Checked)
			{
				try
				{
					// A non-number or a too-large number makes int.Parse throw; that exception and
					// the explicit one for values below 1 restore the previous count in the catch.
					int bandCount = int.Parse(textBox_BandCount.Text);
					if (bandCount < 1)
						throw new Exception();
					setAdvancedBandCount(bandCount, true);
				}
				catch
				{
					textBox_BandCount.Text = advancedBandCount.ToString();
				}
			}
		}

		private void checkBox_SingleOut_CheckedChanged(object sender, EventArgs e)
		{
			// Toggling separate expressions changes the tab count and whether rows may offer the
			// -1 "same" band option.
			setExpressionTabs();
			if (checkBox_BandSpecific.Checked)
				setBandIndexOptions();
		}

		private void setAdvancedBandCount(int bandCount, bool restrict = true)
		{
			if (bandCount != advancedBandCount)
			{
				// The field is updated before separate expressions are unchecked, so the
				// CheckedChanged handler that runs from the next line already sees the new count.
				advancedBandCount = bandCount;

				// With restrict, more than 10 bands starts with one shared expression instead of
				// one tab per band. loadVCRF passes false so a stored layout is kept.
				if (restrict && (advancedBandCount > 10))
					checkBox_SeparateExpr.Checked = false;
				checkBox_SeparateExpr.Enabled = checkBox_BandSpecific.Checked && (advancedBandCount > 1);

				setExpressionTabs();
			}
		}

		private void setBandIndexOptions()
		{
			foreach (DataGridViewRow row in dataGridView_variables.Rows)
				setBandIndexOptions(row);
		}

		/// <summary>
		/// Options are (value, label) pairs with 0-based values shown 1-based, so 0 shows as "Band
		/// 1". The -1 entry labelled "same" is offered only with separate expressions and a
		/// multi-band raster. For a 3-band raster with separate expressions the values are -1, 0, 1
		/// and 2; without them, 0, 1 and 2.
		/// </summary>
		private void setBandIndexOptions(DataGridViewRow row)
		{
			bool singleOut = checkBox_SeparateExpr.Checked;
			var rasterEntry = (RasterEntry)row.Cells[Column_Raster.Index].Value;
			var options = new List<Tuple<int, string>>();
			if (singleOut && rasterEntry.BandCount > 1)
				options.Add(new Tuple<int, string>(-1, ResLibViewerStrings.AdvancedRasterCalculator_Same));
			for (int i = 0; i < rasterEntry.BandCount; i++)
				options.Add(new Tuple<int,string>(i, ResLibViewerStrings.Band + " " + (i + 1).ToString()));
			((DataGridViewComboBoxCell)row.Cells[Column_Band.Index]).DataSource = options;
			// When -1 is no longer offered, a -1 cell is moved to the first band so its value
			// stays among the options.
			if (!singleOut || (rasterEntry.BandCount == 1))
				if ((int)row.Cells[Column_Band.Index].Value == -1)
					row.Cells[Column_Band.Index].Value = 0;
		}

		private void setExpressionTabs()
		{
			// One tab is used unless band-specific mode, more than one band and separate
			// expressions all apply.
			if (!checkBox_BandSpecific.Checked || advancedBandCount == 1 || !checkBox_SeparateExpr.Checked)
			{
				while (tabControl1.TabPages.Count > 1)
					tabControl1.TabPages.RemoveAt(tabControl1.TabPages.Count - 1);
				tabControl1.TabPages[0].Text = ResLibViewerStrings.Expression;
			}
			else
			{
				tabControl1.TabPages[0].Text = ResLibViewerStrings.Expression + " " + ResLibViewerStrings.Band + " 1";
				// Surplus tabs are removed from the end, and their text goes with them. For a
				// count of 3, tabs "Expression Band 1" to "Expression Band 3" remain.
				while (tabControl1.TabPages.Count > advancedBandCount)
					tabControl1.TabPages.RemoveAt(tabControl1.TabPages.Count - 1);
				while (tabControl1.TabPages.Count < advancedBandCount)
				{
					var tp = new TabPage(ResLibViewerStrings.Expression + " " + ResLibViewerStrings.Band + " " + (tabControl1.TabPages.Count + 1).ToString());
					// New tabs copy the first tab's look, and its Ctrl+A handling through
					// textBox_funct1_KeyDown.
					tp.Padding = tabPage1.Padding;
					tp.UseVisualStyleBackColor = tabPage1.UseVisualStyleBackColor;
					var textBox = new TextBox()
					{
						Font = textBox_funct1.Font,
						Multiline = true,
						AcceptsTab = true,
						WordWrap = false,
						ScrollBars = ScrollBars.Vertical,
						Dock = DockStyle.Fill,
						HideSelection = false
					};
					textBox.KeyDown += textBox_funct1_KeyDown;
					textBox.SetTabStopWidth(4);
					tp.Controls.Add(textBox);
					tabControl1.TabPages.Add(tp);
				}
			}

			// The unnamed output[band] fragment is offered exactly when one expression writes
			// several bands, which is the same condition generateRasterCalculatorCreator uses for
			// outBands. Text already typed is not changed.
			var expr = (checkBox_BandSpecific.Checked && !checkBox_SeparateExpr.Checked && (advancedBandCount > 1) ? outputFunctionInfoUnnamed : outputFunctionInfoNamed);
			outputItem.Tag = expr;
			outputItem.Text = expr.Name;
		}

		private void button_add_Click(object sender, EventArgs e)
		{
			var root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers.RasterLayerClassifier(null), null);
			// Between 1 and 100 raster layers can be picked from the map's layer tree.
			var selDlg = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, SelectFromTreeMode.Multiselect, 1, 100);
			if (selDlg.ShowDialogEx() == DialogResult.OK)
			{
				if (selDlg.SelectedObjects.Length != 0)
				{
					// Local copies are used so the fields change only once, after all rows are
					// added. An advanced count of -1 means "take it from the first added raster".
					int advancedBandCount;
					int simpleBandCount;
					if (dataGridView_variables.Rows.Count == 0)
					{
						resetParameterNames();
						advancedBandCount = -1;
						simpleBandCount = 0;
					}
					else
					{
						advancedBandCount = this.advancedBandCount;
						simpleBandCount = this.simpleBandCount;
					}
					// More than 9 rasters (19 / 2, rounded down) switch straight to inputN names.
					// For example, 10 rasters get input0 to input9.
					if (selDlg.SelectedObjects.Length > paramChars.Length / 2)
						skipCharacterParameterNames();
					foreach (var selectedRaster in selDlg.SelectedObjects.Cast<RasterLayer>())
					{
						// Rows are added inside this loop, so this is true only for the first
						// raster into an empty grid. That raster defines the output grid.
						if (dataGridView_variables.Rows.Count == 0)
						{
							extentControl1.SetExtent(null);
							extentControl1.DefaultExtent = null;
							extentControl1.SpatialReference = null;
							Extent rasterExtent;
							ISpatRef spatRef;
							double cellSize;
							GetRasterProperties(selectedRaster, out rasterExtent, out spatRef, out cellSize);
							setSpatRef(spatRef);
							// The cell size is written before the extent, because SetExtent raises
							// ExtentChanged and computeRasterSize reads the cell-size box.
							textBox_cellsize.Text = cellSize.ToString("R");
							extentControl1.DefaultExtent = rasterExtent;
							extentControl1.SetExtent(rasterExtent);
							checkBox_UseNoDataValue.Checked = selectedRaster.RasterLevels.FullRasterInfo.HasNoDataVal;
							// Setting the pixel type raises SelectedIndexChanged, which may
							// replace the no-data text with the type's default. The raster's own
							// no-data value is therefore written after it.
							comboBox_PixelType.SelectedValue = selectedRaster.RasterLevels.FullRasterInfo.PixelType;
							if (selectedRaster.RasterLevels.FullRasterInfo.NullableNoDataValue.HasValue)
								textBox_NoDataValue.Text = selectedRaster.RasterLevels.FullRasterInfo.NullableNoDataValue.Value.ToString("R");
						}
						if (advancedBandCount == -1)
							advancedBandCount = selectedRaster.BandCount;
						simpleBandCount = Math.Max(simpleBandCount, selectedRaster.BandCount);
						// A multi-band raster in band-specific mode can become one row per band
						// (band j) after a Yes. Otherwise it becomes one row with band -1, which
						// setBandIndexOptions turns into 0 when "same" is not offered.
						if ((selectedRaster.BandCount > 1) && checkBox_BandSpecific.Checked && (MessageBoxEx.Show(string.Format(ResLibViewerStrings.Add_all_bands_of__0__separately_, selectedRaster.Name), Text, MessageBoxExButtons.YesNo, MessageBoxExIcon.Question) == MessageBoxExResult.Yes))
						{
							if (selectedRaster.BandCount > paramChars.Length / 2)
								skipCharacterParameterNames();
							for (int j = 0; j < selectedRaster.BandCount; j++)
							{
								// Cell values follow the column order: name, raster, band index,
								// resampling (cubic convolution by default).
								var row = dataGridView_variables.Rows[dataGridView_variables.Rows.Add(GetNextParameterName(), new RasterEntry(selectedRaster), j, ResamplingTypes.CubicConvolution)];
								setBandIndexOptions(row);
							}
						}
						else
						{
							var row = dataGridView_variables.Rows[dataGridView_variables.Rows.Add(GetNextParameterName(), new RasterEntry(selectedRaster), -1, ResamplingTypes.CubicConvolution)];
							setBandIndexOptions(row);
						}
					}
					// The count goes through setAdvancedBandCount only when it is known and has
					// changed, so the tabs and the separate-expression option follow it.
					if ((advancedBandCount != -1) && (advancedBandCount != this.advancedBandCount))
						setAdvancedBandCount(advancedBandCount, true);
					this.simpleBandCount = simpleBandCount;
					textBox_BandCount.Text = (checkBox_BandSpecific.Checked ? this.advancedBandCount : this.simpleBandCount).ToString();
				}
			}
		}

		private void button_remove_Click(object sender, EventArgs e)
		{
			foreach (DataGridViewRow row in dataGridView_variables.SelectedRows)
				dataGridView_variables.Rows.Remove(row);
			// Starts at 1, so an empty grid reports 1 here, whereas button_add_Click starts from
			// 0. The advanced count is left unchanged.
			int simpleBandCount = 1;
			foreach (DataGridViewRow row in dataGridView_variables.Rows)
			{
				var raster = (RasterEntry)row.Cells[Column_Raster.Index].Value;
				simpleBandCount = Math.Max(simpleBandCount, raster.BandCount);
			}
			this.simpleBandCount = simpleBandCount;
			textBox_BandCount.Text = (checkBox_BandSpecific.Checked ? advancedBandCount : simpleBandCount).ToString();
			Extent rasterExtent;
			ISpatRef spatRef;
			double cellSize;
			// The default extent follows the first remaining row. Rows loaded from a .vcrf have no
			// Layer, so they clear it, as an empty grid does.
			if (GetRasterProperties(null, out rasterExtent, out spatRef, out cellSize))
			{
				try
				{
					// The raster's extent is projected into the output spatial reference when the
					// two differ and can be transformed. If the projection throws, the default
					// extent is cleared.
					if (!SpatRefHelpers.IsEqualOrCannotTransform(spatRef, extentControl1.SpatialReference))
						rasterExtent = GeometryHelpers.ProjectExtent(rasterExtent, spatRef, extentControl1.SpatialReference);
					extentControl1.DefaultExtent = rasterExtent;
				}
				catch
				{
					extentControl1.DefaultExtent = null;
				}
			}
			else
			{
				extentControl1.DefaultExtent = null;
			}
		}

		/// <summary>
		/// Makes spatRef the result's spatial reference (the extent control projects its extent into it) and shows
		/// it; null (a cancelled selection, a raster without one) leaves the current one.
		/// </summary>
		private void setSpatRef(ISpatRef spatRef)
		{
			if (spatRef == null)
			{
				return;
			}
			extentControl1.SpatialReference = spatRef;
			textBox_SpatRef.Text = SpatRefHelpers.GetSpatRefWkt(spatRef);
		}

		private void button_selSpatRef_Click(object sender, EventArgs e)
		{
			var result = SelectSpatialReferenceForm.SelectSpatialReference(extentControl1.SpatialReference, main);
			setSpatRef(result);
		}

		/// <summary>
		/// Cells are square: the single box value is used for both X and Y. Parsing uses the
		/// current culture and throws on bad text; computeRasterSize catches that, and a Calculate
		/// click logs it.
		/// </summary>
		private DVector2 GetCellSize()
		{
			double cellSize = double.Parse(textBox_cellsize.Text);
			return new DVector2(cellSize, cellSize);
		}

		private RasterPixelType GetPixelType()
		{
			return (RasterPixelType)comboBox_PixelType.SelectedValue;
		}

		private void computeRasterSize(Extent? extent)
		{
			try
			{
				if (extent.HasValue)
				{
					var cellSize = GetCellSize();
					// Cell counts are rounded to the nearest whole number, the same way
					// generateRasterCalculatorCreator does. A 1000 x 1015 extent with cell size 30
					// gives (int)(33.33 + 0.5) = 33 by (int)(33.83 + 0.5) = 34, shown as "33x34".
					int cellsPerRow = (int)((extent.Value.Width / cellSize.X) + 0.5);
					int cellsPerCol = (int)((extent.Value.Height / cellSize.Y) + 0.5);
					txtRasterSize.Text = cellsPerRow + "x" + cellsPerCol;
				}
				else
				{
					txtRasterSize.Text = null;
				}
			}
			catch
			{
				txtRasterSize.Text = null;
			}
		}

		/// <summary>
		/// Returns null when no-data is unchecked or the box is blank. A non-numeric text throws.
		/// </summary>
		private double? GetNoDataValue()
		{
			if (checkBox_UseNoDataValue.Checked && (textBox_NoDataValue.Text != null) && (textBox_NoDataValue.Text.Trim().Length > 0))
				return double.Parse(textBox_NoDataValue.Text);
			return null;
		}

		private bool GetRasterProperties(RasterLayer layer, out Extent extent, out ISpatRef spatRef, out double cellSize)
		{
			// With no layer given, the first row's layer is used. That is null for file-based
			// rows, so the method then returns false.
			if ((layer == null) && (dataGridView_variables.RowCount > 0))
				layer = ((RasterEntry)dataGridView_variables.Rows[0].Cells[Column_Raster.Index].Value).Layer;
			if (layer != null)
			{
				// A raster without a spatial reference, or with a custom transformation, skew or
				// RPCs in use, is described by its projected levels in the map's spatial
				// reference. Any other raster uses its own grid and reference.
				if (((layer.SpatialReference == null) || (layer.CustomTransformation != null) || (layer.RasterLevels.FullRasterInfo.Skew != null)) ||
				    (layer.UseRpc && (layer.RasterLevels.FullRasterInfo.RpcParameters != null)))
				{
					spatRef = main.SpatialReference;
					extent = layer.ProjectedLevels.FullRasterInfo.Extent;
					cellSize = layer.ProjectedLevels.FullRasterInfo.MinCellSize;
				}
				else
				{
					spatRef = layer.SpatialReference;
					extent = layer.RasterLevels.FullRasterInfo.Extent;
					cellSize = layer.RasterLevels.FullRasterInfo.MinCellSize;
				}
				return true;
			}
			else
			{
				extent = Extent.Empty;
				spatRef = null;
				// On false the outputs are an empty extent, a null reference and -1 as the cell
				// size.
				cellSize = -1;
				return false;
			}
		}

		private void comboBox_PixelType_SelectedIndexChanged(object sender, EventArgs e)
		{
			double? noDataValue;
			try
			{
				// Unchecked no-data gives null here, so it also ends up with the type's default
				// text.
				noDataValue = GetNoDataValue();
				if (noDataValue.HasValue)
				{
					double newValue = RasterInformation.GetValidValue(GetPixelType(), noDataValue.Value);
					// The value is kept only if GetValidValue returns it unchanged for the new
					// type. NaN is compared by IsNaN because NaN never equals itself.
					if ((double.IsNaN(newValue) != double.IsNaN(noDataValue.Value)) || (!double.IsNaN(newValue) && (newValue != noDataValue.Value)))
						noDataValue = null;
				}
			}
			catch
			{
				noDataValue = null;
			}
			if (!noDataValue.HasValue)
				noDataValue = QUARONEX.LibGo.Raster.RasterHelpers.GetDefaultNoDataValue(GetPixelType());
			// "R" writes a form that parses back to the same double.
			textBox_NoDataValue.Text = noDataValue.Value.ToString("R");
		}

		private void checkBox_UseNoDataValue_CheckedChanged(object sender, EventArgs e)
		{
			textBox_NoDataValue.Enabled = checkBox_UseNoDataValue.Checked;
		}

		private RasterCalculatorCreator generateRasterCalculatorCreator(bool useLevels)
		{
			var creator = new RasterCalculatorCreator();
			var inputs = new List<RasterCalculatorParameter>();
			foreach (DataGridViewRow row in dataGridView_variables.Rows)
			{
				var name = (string)row.Cells[Column_ParameterName.Index].Value;
				var file = (RasterEntry)row.Cells[Column_Raster.Index].Value;
				// Without band-specific mode every parameter gets band -1, whatever the band cell
				// holds.
				int bandIndex = (checkBox_BandSpecific.Checked ? (int)row.Cells[Column_Band.Index].Value : -1);
				var resampling = (ResamplingTypes)row.Cells[Column_Resampling.Index].Value;
				RasterCalculatorParameter parameter;
				var ral = file.Layer;
				if (ral != null)
				{
					PointCoordTransformInfo transInfo = null;
					// A layer's custom transformation is passed converted to the map's spatial
					// reference. A level-usage offer is passed only when useLevels is true.
					if (ral?.CustomTransformation != null)
						transInfo = ral.CustomTransformation.CreateWithTransformedToPoints(main.SpatialReference);
					parameter = new RasterCalculatorParameter(ral.RasterLevels.GetFullRaster(), bandIndex, resampling, name, transInfo
						, null, ral.UseRpc, ral.GetRpcDem(), true, ral.RpcDemIsGeoidal, true, useLevels ? ral.GetRasterLevelsUsageOffer() : null);
				}
				else
				{
					// Rows loaded from a .vcrf only carry the path, name, band and resampling.
					parameter = new RasterCalculatorParameter
					{
						FilePath = file.FilePath,
						BandIndex = bandIndex,
						ResamplingType = resampling,
						ParameterName = name
					};
				}
				inputs.Add(parameter);
			}

			creator.BandSpecificExpressions = checkBox_BandSpecific.Checked;

			Extent? extent = extentControl1.GetExtent();
			// A missing or empty extent stops here with a warning, and the null return makes
			// button_Calculate_Click return without output.
			if (!extent.HasValue || extent.Value.isEmpty)
			{
				MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, button_Calculate.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
				return null;
			}
			var cellSize = GetCellSize();
			int cellsPerRow = (int)((extent.Value.Width / cellSize.X) + 0.5);
			int cellsPerCol = (int)((extent.Value.Height / cellSize.Y) + 0.5);

			creator.Origin = new Setting<DVector2>(extent.Value.Min);
			creator.CellSize = new Setting<DVector2>(cellSize);
			creator.Size = new Setting<System.Drawing.Size>(new System.Drawing.Size(cellsPerRow, cellsPerCol));
			creator.PixelType = new Setting<RasterPixelType>(GetPixelType());
			creator.NoDataValue = new Setting<double?>(GetNoDataValue());
			creator.SpatRef = new Setting<ISpatRef>(extentControl1.SpatialReference);

			// True only when one shared expression writes more than one band in band-specific
			// mode. For example, 3 bands with separate expressions unchecked give one tab with one
			// expression writing 3 bands to output[band]. With separate expressions checked they
			// give 3 tabs, each writing 1 band.
			bool separateBandExpressions = checkBox_BandSpecific.Checked && !checkBox_SeparateExpr.Checked && (advancedBandCount > 1);
			var namedOutputVar = checkBox_NamedInput.Checked;
			var singleOutputVar = !separateBandExpressions;
			int outBands = separateBandExpressions ? advancedBandCount : 1;
			// One expression per tab, in tab order; each tab's only control is its text box.
			for (int i = 0; i < tabControl1.TabCount; i++)
			{
				var textBox = (TextBox)tabControl1.TabPages[i].Controls[0];
				creator.Expressions.Add(new RasterCalculatorExpression(null, textBox.Text, inputs, namedOutputVar, outBands, singleOutputVar));
			}
			return creator;
		}

		private void button_Calculate_Click(object sender, EventArgs e)
		{
			string filePath = textBox_file.Text;
			if (string.IsNullOrWhiteSpace(filePath))
				filePath = null;
			// No path or a .vcrf path saves a definition instead of computing pixels. Levels are
			// always allowed on this branch, since the full-resolution option is disabled for it.
			if ((filePath == null) || filePath.EndsWith(".vcrf", StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					var creator = generateRasterCalculatorCreator(true);
					if (creator == null)
						return;

					// A calculator is built and disposed at once so an invalid definition throws
					// here, before anything is saved or added.
					creator.CreateRasterCalculator(null).Dispose(); // just to check if everything is valid
					string name = null;
					if (filePath == null)
						name = main.SuggestLayerName("Calculation Result");
					RasterLayer newLayer = RasterLayer.CreateRasterLayer(creator.Save(filePath), main, name);
					main.AddLayers(newLayer);
				}
				catch (OperationCanceledException)
				{
				}
				catch (Exception ex)
				{
					GlobalLog.LogError(ex);
				}
			}
			else
			{
				try
				{
					var useLevels = !checkBoxFromFullResolution.Checked;
					var creator = generateRasterCalculatorCreator(useLevels);
					if (creator == null)
						return;

					string title = Text;
					var dataRaster = main.Run(title, processInfo =>
					{
						DataRaster retval = null;
						bool successful = false;
						RasterCalculator rasterCalculator = null;
						try
						{
							// The marquee progress bar covers only building the calculator;
							// ComputeRaster reports through processInfo.
							using (processInfo.Pbc?.Create(title, ProgressStyle.Marquee))
								rasterCalculator = creator.CreateRasterCalculator(null);
							try
							{
								retval = rasterCalculator.ComputeRaster(processInfo, filePath, RasterCreationOptions.Default, null);
								// A run that returns a raster but was cancelled still counts as
								// failed.
								successful = !processInfo.Canceled;
							}
							finally
							{
								// Partial results are discarded and, when a path was given, their
								// files are deleted, so a failed or cancelled run leaves no
								// output.
								if (!successful && (retval != null))
								{
									retval.Discard();
									retval = null;
									if (!string.IsNullOrEmpty(filePath))
										QUARONEX.LibGo.Helpers.FileHelpers.DeleteRasterFiles(filePath);
								}
							}
							return retval;
						}
						finally
						{
							rasterCalculator?.Dispose();
						}
					}, true);
					if (dataRaster != null)
					{
						RasterLayer layer;
						// A temporary raster becomes the layer directly. A file result is disposed
						// and reopened from its path.
						if (dataRaster.IsTempRaster)
						{
							layer = RasterLayer.CreateRasterLayer(dataRaster, main, main.SuggestLayerName("Calculation Result"));
						}
						else
						{
							dataRaster.Dispose();
							layer = RasterLayer.CreateRasterLayer(filePath, main);
						}
						main.AddLayers(layer);
					}
				}
				catch (OperationCanceledException)
				{
				}
				catch (Exception ex)
				{
					GlobalLog.LogError(ex);
				}
			}
		}

		private void checkBox_NamedInput_CheckedChanged(object sender, EventArgs e)
		{
			Column_ParameterName.ReadOnly = !checkBox_NamedInput.Checked;
			// Refresh reruns CellFormatting, so the name column switches between the stored names
			// and "input[n]".
			dataGridView_variables.Refresh();
		}

		private void textBox_BandCount_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Enter moves focus to the next control, which raises Validated and applies the typed
			// count.
			if (e.KeyChar == '\r')
			{
				e.Handled = true;
				ProcessTabKey(true);
			}
		}

		private void dataGridView_variables_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			// Cancelling suppresses the grid's default error dialog for a cell value it rejects.
			e.Cancel = true;
		}

		private void dataGridView_variables_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.RowIndex >= 0)
			{
				string parameterName;
				// The name inserted is the one the expression must use: the stored name, or the
				// positional "input[n]". The caret goes after it.
				if (checkBox_NamedInput.Checked)
					parameterName = (string)dataGridView_variables.Rows[e.RowIndex].Cells[Column_ParameterName.Index].Value;
				else
					parameterName = "input[" + e.RowIndex + "]";
				if (!string.IsNullOrEmpty(parameterName))
					AddCodeFragment(parameterName, parameterName.Length);
			}
		}

		/// <summary>
		/// Replaces the selection in the current tab with code and puts the caret cursorIndex
		/// characters into the inserted code. For example, the output fragment inserted into an
		/// empty box loses both line breaks and becomes "output = ;", with the caret at 11 - 2 = 9,
		/// just before the ';'.
		/// </summary>
		private void AddCodeFragment(string code, int cursorIndex)
		{
			if (string.IsNullOrEmpty(code))
				return;
			var textbox = (TextBox)tabControl1.SelectedTab.Controls[0];
			string text = textbox.Text;
			string before = text.Substring(0, textbox.SelectionStart);
			string after = text.Substring(textbox.SelectionStart + textbox.SelectionLength);
			if (code.StartsWith(Environment.NewLine))
			{
				// A leading line break is dropped when the caret is at the start of the text or of
				// a line (only spaces or tabs after the last break). The caret index then moves
				// back by its two characters.
				if ((before.Length == 0) || before.TrimEnd(' ', '\t').EndsWith(Environment.NewLine))
				{
					code = code.Substring(2);
					cursorIndex -= 2;
				}
			}
			if (code.EndsWith(Environment.NewLine))
			{
				// A trailing line break is dropped when nothing follows or a line break already
				// follows.
				if ((after.Length == 0) || after.StartsWith(Environment.NewLine))
					code = code.Substring(0, code.Length - 2);
			}
			if (before.Length > 0)
			{
				// A space is added between two word characters so tokens don't merge, and the
				// caret shifts by one with it. For example, "a" followed by "b" becomes "a b".
				if (NeedsWhiteSpace(before[before.Length - 1], code[0]))
				{
					code = " " + code;
					cursorIndex++;
				}
			}
			if (after.Length > 0)
			{
				// The trailing space comes after the caret position, so cursorIndex stays as it
				// is.
				if (NeedsWhiteSpace(after[0], code[code.Length - 1]))
					code = code + " ";
			}
			textbox.Text = before + code + after;
			textbox.SelectionLength = 0;
			textbox.SelectionStart = before.Length + cursorIndex;
			textbox.Focus();
		}

		private static bool NeedsWhiteSpace(char a, char b)
		{
			return NeedsWhiteSpace(a) && NeedsWhiteSpace(b);
		}

		private static bool NeedsWhiteSpace(char a)
		{
			// Letters, digits and '.' count as word characters.
			return char.IsLetterOrDigit(a) || (a == '.');
		}

		private void listView1_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			var item = listView1.GetItemAt(e.X, e.Y);
			if (item != null)
			{
				var fragment = item.Tag as CodeFragment;
				if (fragment != null)
					AddCodeFragment(fragment.Code, fragment.CursorIndex);
			}
		}

		private void textBox_funct1_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Control && (e.KeyCode == Keys.A))
			{
				// Ctrl+A selects all text in expression boxes, including the tabs added at run
				// time.
				e.Handled = true;
				((TextBox)sender)?.SelectAll();
			}
		}

		private void button_browse_Click(object sender, EventArgs e)
		{
			// The save dialog also offers the .vcrf type, which switches Calculate to saving a
			// definition.
			KnownFileExtension[] knownExts = { new KnownFileExtension(".vcrf", "Virtual Calculated Raster File", true) };
			var path = BrowseHelpers.BrowseSaveRaster(main, GuiHelpers.RasterOutputRestoreKey, "CalculationResult", knownExts, Array.Empty<string>());
			if (!string.IsNullOrEmpty(path))
				textBox_file.Text = path;
		}

		private void button_Open_Click(object sender, EventArgs e)
		{
			string filePath = GuiHelpers.BrowseFile("RasterCalculatorExpression/VCRF|*.rce;*.vcrf", 0, null, "RasterCalculatorExpressions", null);
			if (!string.IsNullOrEmpty(filePath))
			{
				// A .vcrf replaces the whole form; any other file replaces only the current tab's
				// text.
				if (filePath.EndsWith(".vcrf", StringComparison.OrdinalIgnoreCase))
				{
					loadVCRF(filePath);
				}
				else
				{
					var sr = new System.IO.StreamReader(filePath);
					tabControl1.SelectedTab.Controls[0].Text = sr.ReadToEnd();
					sr.Close();
					sr.Dispose();
				}
			}
		}

		private void button_Save_Click(object sender, EventArgs e)
		{
			// Only the current tab's expression is saved.
			string filePath = GuiHelpers.BrowseSaveFile("RasterCalculatorExpression|*.rce", "rce", null, "RasterCalculatorExpressions", null);
			if (!string.IsNullOrEmpty(filePath))
			{
				var sw = new System.IO.StreamWriter(filePath);
				sw.Write(tabControl1.SelectedTab.Controls[0].Text);
				sw.Close();
				sw.Dispose();
			}
		}

		private void button_OpenVCRF_Click(object sender, EventArgs e)
		{
			string filePath = GuiHelpers.BrowseFile("Virtual Calculated Raster File (VCRF)|*.vcrf", 0, null, "VCRF", null);
			if (!string.IsNullOrEmpty(filePath))
				loadVCRF(filePath);
		}

		/// <summary>
		/// Fills the form from a .vcrf definition, the reverse of generateRasterCalculatorCreator:
		/// its rasters as parameter rows, the output settings that are set, and the expressions,
		/// one tab each; the path becomes the output file.
		/// </summary>
		private void loadVCRF(string filePath)
		{
			try
			{
				var creator = RasterCalculatorCreator.LoadFromFilePath(filePath, out _);
				var expressions = creator.Expressions;
				// Parameters of all expressions are merged, with repeats removed by Distinct. A
				// null list counts as empty.
				var parameters = expressions.SelectMany(x => x.Parameters ?? new List<RasterCalculatorParameter>()).Distinct().ToList();
				dataGridView_variables.Rows.Clear();
				resetParameterNames();
				// Rows are cleared first, so the band-specific handler's per-row updates find
				// nothing to do.
				checkBox_BandSpecific.Checked = creator.BandSpecificExpressions;
				checkBox_NamedInput.Checked = expressions.Count > 0 && expressions[0].ProcessAllBands;
				simpleBandCount = 0;
				foreach (var parameter in parameters)
				{
					// Rows refer to the file path, not a map layer, and opening it reads its band
					// count.
					var entry = new RasterEntry(parameter.FilePath);
					simpleBandCount = Math.Max(simpleBandCount, entry.BandCount);
					// A stored name is kept; a missing one gets the next generated name.
					setBandIndexOptions(dataGridView_variables.Rows[dataGridView_variables.Rows.Add(parameter.ParameterName ?? GetNextParameterName(), entry, parameter.BandIndex, parameter.ResamplingType)]);
				}
				if (creator.SpatRef.IsSet)
					setSpatRef(creator.SpatRef.Value);
				if (creator.CellSize.IsSet)
					textBox_cellsize.Text = creator.CellSize.Value.X.ToString("R");
				// The extent is rebuilt from the grid as origin + cell size * size. For example,
				// origin (100, 200), cell 10 and size 50 x 40 give 100, 200 to 600, 600.
				if (creator.Origin.IsSet && creator.CellSize.IsSet && creator.Size.IsSet)
					extentControl1.SetExtent(new Extent(creator.Origin.Value.X, creator.Origin.Value.Y, creator.Origin.Value.X + creator.CellSize.Value.X * creator.Size.Value.Width, creator.Origin.Value.Y + creator.CellSize.Value.Y * creator.Size.Value.Height));
				if (creator.PixelType.IsSet)
					comboBox_PixelType.SelectedValue = creator.PixelType.Value;
				if (creator.NoDataValue.IsSet)
				{
					checkBox_UseNoDataValue.Checked = creator.NoDataValue.Value.HasValue;
					if (creator.NoDataValue.Value.HasValue)
						textBox_NoDataValue.Text = creator.NoDataValue.Value.Value.ToString("R");
				}
				// Several expressions are one per band; one expression giving several bands is the
				// single expression of all bands.
				checkBox_SeparateExpr.Checked = expressions.Count > 1;
				// Several expressions set the band count to their number, one expression to its
				// OutputBandCount, and none to 1. Restrict is false, so more than 10 bands keep
				// separate tabs.
				setAdvancedBandCount(expressions.Count > 1 ? expressions.Count : (expressions.Count == 1 ? expressions[0].OutputBandCount : 1), false);
				setExpressionTabs();
				// Only as many expressions as there are tabs are filled in, in order.
				for (int i = 0; i < expressions.Count && i < tabControl1.TabCount; i++)
					tabControl1.TabPages[i].Controls[0].Text = expressions[i].Expression;
				textBox_BandCount.Text = (checkBox_BandSpecific.Checked ? advancedBandCount : simpleBandCount).ToString();
				textBox_file.Text = filePath;
			}
			catch (Exception ex)
			{
				GlobalLog.LogError(ex);
			}
		}

		private void button_mapSpatRef_Click(object sender, EventArgs e)
		{
			if (main.SpatialReference != null)
				setSpatRef(main.SpatialReference);
		}

		private void textBox_extent_Leave(object sender, EventArgs e)
		{
			computeRasterSize(extentControl1.GetExtent());
		}

		private void listView1_Resize(object sender, EventArgs e)
		{
			// The tile width follows the list width minus 23 DPI-scaled pixels, never below 5.
			listView1.TileSize = new System.Drawing.Size(Math.Max(5, (int)(listView1.Width - (23 * GuiHelpers.DpiScaling))), listView1.TileSize.Height);
		}

		private void textBox_file_TextChanged(object sender, EventArgs e)
		{
			// Full resolution applies only when a raster file is computed. An empty or .vcrf path
			// disables and unchecks it, and button_Calculate_Click reads it as useLevels =
			// !Checked.
			checkBoxFromFullResolution.Enabled = (!string.IsNullOrWhiteSpace(textBox_file.Text) && !textBox_file.Text.EndsWith(".vcrf", StringComparison.OrdinalIgnoreCase));
			if (!checkBoxFromFullResolution.Enabled)
				checkBoxFromFullResolution.Checked = false;
		}
	}
}
