/*
 * Builds a multi-band raster from an ordered list of bands taken from raster layers. The
 * constructor seeds the list from the map's selected layers, the Add, Remove, Up, Down and Invert
 * buttons edit it, and the list box is rebound after each edit. Start checks every source layer
 * again, builds one output grid from the union of their extents and the reference layer's cell
 * size and projection, and then writes a VRT, a VRF or a real raster, depending on the file
 * extension. The shared `layers` list sets the output band order: entry i becomes band i.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms
{
	public class CreateBandStackForm : Form
	{
		#region

		private MapViewerManager main;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button button_browse;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox textBox_file;
		private System.Windows.Forms.Button button_start;
		private System.Windows.Forms.Button btnShowHelp;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button button_cancel;
		private System.Windows.Forms.CheckBox checkBox_UseNoDataValue;
		private System.Windows.Forms.TextBox textBox_NoDataValue;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox comboBox_resamplingType;
		private System.Windows.Forms.Button buttonInvert;
		private System.Windows.Forms.Button buttonRemove;
		private System.Windows.Forms.Button buttonAdd;
		private System.Windows.Forms.Button buttonDown;
		private System.Windows.Forms.Button buttonUp;
		private System.Windows.Forms.ListBox listBox1;
		private System.Windows.Forms.ToolTip toolTip1;
		/// <summary>
		/// Ordered output bands, used as the list box's DataSource; a layer can appear several
		/// times, once per band entry.
		/// </summary>
		private List<RasterLayerBand> layers = new List<RasterLayerBand>();

		#endregion

		#region Init

		public CreateBandStackForm(MapViewerManager main)
		{
			InitializeComponent();
			this.FixDpiScalingIssues();
			this.main = main;
			// The check runs without messages, so a selection that doesn't match opens the form
			// with an empty list instead of an error; `layers` is still empty here, so the first
			// selected raster is the reference.
			if (CheckRasters(main.LayerSelection.SelectedLayers.OfType<RasterLayer>(), false))
			{
				// Each layer contributes the entries produced by RasterLayerBand.CreateFromLayer.
				layers.AddRange(main.LayerSelection.SelectedLayers.OfType<RasterLayer>().SelectMany(RasterLayerBand.CreateFromLayer));
			}
			listBox1.DataSource = layers;

			comboBox_resamplingType.Items.Add(ResamplingTypes.Nearest_Neighbour);
			comboBox_resamplingType.Items.Add(ResamplingTypes.Average);
			comboBox_resamplingType.Items.Add(ResamplingTypes.Bilinear);
			comboBox_resamplingType.SelectedIndex = 0;
			HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, this.GetType());
		}

		/// <summary>
		/// Compares each new layer with the first listed band's raster, or with the first new layer
		/// when the list is empty, and stops at the first failure. If both are empty the loop never
		/// runs, so the null reference is never used and the result is true.
		/// </summary>
		private bool CheckRasters(IEnumerable<RasterLayer> newLayers, bool showMessage)
		{
			var firstSpatRef = layers.FirstOrDefault()?.RasterLayer.RasterInfo;
			if (firstSpatRef == null)
				firstSpatRef = newLayers.FirstOrDefault()?.RasterInfo;

			foreach (var layer in newLayers)
			{
				if (!firstSpatRef.SpatRef.IsEqualOrCannotTransform(layer.RasterLevels.FullRasterInfo.SpatRef))
				{
					if (showMessage)
						MessageBoxEx.Show(ResLibGoStrings.All_Rasters_must_have_the_same_Spatial_Reference, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
					return false;
				}

				// Rasters with skew or RPC geometry are refused, so every source lies on a plain
				// axis-aligned grid.
				if (layer.RasterLevels.FullRasterInfo.Skew != null || layer.UseRpc)
				{
					if (showMessage)
						MessageBoxEx.Show(ResLibViewerStrings.The_raster_has_a_skew_and_can_t_be_used_in_this_function__Please_rectify_the_raster_by_using_the_export_function_first_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
					return false;
				}
			}
			return true;
		}
		#endregion

		private void button_browse_Click(object sender, EventArgs e)
		{
			var fileExtensions = RasterCreator.GetSupportedFileExtensions();
			var filter = fileExtensions.GetCreateFileFilter();
			string defaultExtension = "tif";
			// The virtual formats are appended only when the creator's own list lacks them, so no
			// filter appears twice; "vrf" becomes the default extension only in that case.
			if (!fileExtensions.CanCreate(".vrf"))
			{
				if (!string.IsNullOrEmpty(filter))
					filter += "|";
				filter += "Virtual(*.vrf)|*.vrf";
				defaultExtension = "vrf";
			}
			if (!fileExtensions.CanCreate(".vrt"))
			{
				if (!string.IsNullOrEmpty(filter))
					filter += "|";
				filter += "Virtual(*.vrt)|*.vrt";
			}
			string outputPath = BrowseHelpers.BrowseSaveFile(filter, defaultExtension, main, GuiHelpers.RasterOutputRestoreKey, "Stack", layers.FirstOrDefault()?.RasterLayer);
			// A cancelled dialog returns an empty path and leaves the current text unchanged.
			if (!string.IsNullOrEmpty(outputPath))
			{
				textBox_file.Text = outputPath;
			}
		}

		private void button_start_Click(object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty(textBox_file.Text))
			{
				MessageBoxEx.Show(ResLibViewerStrings.No_file_path_specified, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
				return;
			}
			if (layers.Count == 0)
			{
				MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
				return;
			}

			string file = textBox_file.Text;
			// The extension, checked without regard to case, picks the writer below: VRT, VRF, or
			// a real raster for anything else.
			bool isVrt = file.EndsWith(".vrt", StringComparison.InvariantCultureIgnoreCase);
			bool isVrf = file.EndsWith(".vrf", StringComparison.InvariantCultureIgnoreCase);
			RasterInformation ri = null;
			QUARONEX.LibGo.Vector.Extent extent = QUARONEX.LibGo.Vector.Extent.Empty;

			RasterInformation firstInfo = layers.First().RasterLayer.RasterInfo;
			// Distinct checks each layer once, even when several of its bands are listed.
			foreach (var layer in layers.Select(p => p.RasterLayer).Distinct())
			{
				if (!firstInfo.SpatRef.IsEqualOrCannotTransform(layer.RasterLevels.FullRasterInfo.SpatRef))
				{
					MessageBoxEx.Show(ResLibGoStrings.All_Rasters_must_have_the_same_Spatial_Reference, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
					return;
				}
				if (layer.RasterLevels.FullRasterInfo.Skew != null || layer.UseRpc)
				{
					MessageBoxEx.Show(ResLibViewerStrings.The_raster_has_a_skew_and_can_t_be_used_in_this_function__Please_rectify_the_raster_by_using_the_export_function_first_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
					return;
				}
				if (isVrt | isVrf)
				{
					// Virtual outputs only point at source files, so temporary rasters, catalog
					// layers and rasters with confidential paths are refused, and a VRT also needs
					// a GDAL-read source.
					if (layer.RasterLevels.IsTempRaster || layer is BaseRasterCatalogLayer)
					{
						MessageBoxEx.Show(ResLibViewerStrings.Cannot_use_temporary_rasters_within_virtual_rasters_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
						return;
					}
					if (layer.RasterLevels.IsSecretFilePath)
					{
						MessageBoxEx.Show(ResLibViewerStrings.Cannot_use_rasters_with_confidential_connection_information_within_virtual_rasters_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
						return;
					}
					if (isVrt && layer.RasterLevels.RasterReaderWriter.ReaderType != RasterReaderType.GDAL)
					{
						MessageBoxEx.Show(string.Format(ResLibViewerStrings.Can_not_create_VRT_with__0__, layer.Name), Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
						return;
					}
				}
				extent.Union(layer.RasterLevels.FullRasterInfo.Extent);
				// The reference info is replaced whenever a later layer has a smaller cell in X or
				// in Y. It supplies the cell size, pixel type and projection of the output.
				if (ri == null || ri.CellSize.X > layer.RasterLevels.FullRasterInfo.CellSize.X || ri.CellSize.Y > layer.RasterLevels.FullRasterInfo.CellSize.Y)
				{
					ri = layer.RasterLevels.FullRasterInfo;
				}
			}
			// The grid starts at the union's minimum corner, snapped using the reference cell size
			// and origin.
			var origin = RasterHelpers.GetSnappedOrigin(extent.Min, ri.CellSize, ri.Origin);
			// Cells are counted from the snapped origin and a partial cell at the edge is rounded
			// up so the whole union extent is covered. A width of 1005 from the origin with 10 m
			// cells gives 101 columns.
			int cells = (int)Math.Ceiling((extent.Max.X - origin.X) / ri.CellSize.X);
			int rows = (int)Math.Ceiling((extent.Max.Y - origin.Y) / ri.CellSize.Y);
			// Any parse error in the no-data box cancels the run before anything is written.
			double? noDataValue;
			try
			{
				noDataValue = GetNoDataValue();
			}
			catch (Exception ex) when (ex is FormatException || ex is OverflowException)
			{
				MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
				return;
			}
			// One output band per list entry, so the band count equals layers.Count.
			RasterInformation newInfo = new RasterInformation(cells, rows, ri.PixelType, noDataValue, layers.Count, origin, ri.CellSize, ri.SpatRef);

			// Drawing is suspended and the lock taken before writing; the finally block releases
			// both even when writing throws. Exceptions are logged only, without a message to the
			// user.
			main.SuspendDrawing();
			main.EnterLock();
			try
			{
				using (ProcessInfo.Create(out var pi, this.Text))
				{
					using (var pb = pi.Pbc?.Create(this.Text))
					{
						if (isVrt)
						{
							// Sources and band indices are passed as parallel arrays in list
							// order. For .vrt the resampling is always Nearest_Neighbour, because
							// the text-change handler forces it.
							var vrt = new VRTDataset(file, newInfo, layers.Select(p => p.RasterLayer.RasterLevels.GetFullRaster()).ToArray(),
								layers.Select(p => p.Band).ToArray(), (ResamplingTypes)comboBox_resamplingType.SelectedItem);
							vrt.Save(file);
						}
						else if (isVrf)
						{
							List<VRFItem> items = new List<VRFItem>();
							int bandIndex = 0;
							foreach (var layerA in layers)
							{
								// Source paths are stored relative to the output file's folder,
								// and target bands are numbered from 0 in list order.
								items.Add(new VRFItem() { FilePath = PathEx.GetParentPath(file).RelativePathTo(layerA.RasterLayer.FilePath), SourceBand = layerA.Band, TargetBand = bandIndex++ });
							}
							var vrf = new VRFDataset(newInfo, items.ToArray(), (ResamplingTypes)comboBox_resamplingType.SelectedItem);
							vrf.Save(file);
						}
						else
						{
							DataRaster newRaster = RasterCreator.CreateRaster(file, newInfo, RasterCreationOptions.Default);
							// BandCount equals layers.Count, so layers[i] supplies band i.
							for (int i = 0; i < newRaster.BandCount; i++)
							{
								// A source whose cell size and cell borders match the new grid is
								// copied unchanged at the pixel offset of its upper-left corner.
								// Any other source is resampled over the full index extent with
								// the chosen method.
								if (RasterHelpers.HasIdenticalCellSizeAndCellBorders(newRaster, layers[i].RasterLayer.RasterLevels.FullRasterInfo))
								{
									newRaster[i].InsertData(ProcessInfo.NoDialog, layers[i].RasterLayer.RasterLevels.GetFullRaster()[layers[i].Band],
										false, newRaster.MapToPixel(layers[i].RasterLayer.RasterLevels.FullRasterInfo.Extent.UpperLeft), false);
								}
								else
								{
									newRaster[i].InsertResampled(ProcessInfo.NoDialog, layers[i].RasterLayer.RasterLevels.GetFullRaster()[layers[i].Band],
										(ResamplingTypes)comboBox_resamplingType.SelectedItem, 0, false, newRaster.getFullIndexExtent(), false);
								}
								// Progress is reported before each band finishes; with 4 bands the
								// last value shown is 3/4 = 0.75.
								if (pb != null)
									pb.SetProgress(i / (double)newRaster.BandCount);
							}
							// The new raster is disposed before the optional layer below opens the
							// same file.
							newRaster.Dispose();
						}
					}
				}
				// Reached only when writing succeeded; a failure jumps to the catch, so no layer
				// is offered.
				if (MessageBoxEx.Show(ResLibViewerStrings.Add_new_Layer_to_Map, Text, MessageBoxExButtons.YesNo, MessageBoxExIcon.Question) == MessageBoxExResult.Yes)
				{
					BaseLayer newLayer = RasterLayer.CreateRasterLayer(file, main);
					main.AddLayers(new[] { newLayer });
				}
				if (main.OtherSettings.CloseToolWindowsOnSuccess)
					Close();
			}
			catch (Exception ex)
			{
				GlobalLog.LogError(ex);
			}
			finally
			{
				main.ExitLock();
				main.ResumeDrawing();
			}
		}

		/// <summary>
		/// Returns null when the checkbox is disabled or unchecked or the text is blank, such as "
		/// ". Otherwise double.Parse uses the current culture and may throw FormatException or
		/// OverflowException, which the start handler catches.
		/// </summary>
		private double? GetNoDataValue()
		{
			if (checkBox_UseNoDataValue.Enabled && checkBox_UseNoDataValue.Checked && textBox_NoDataValue.Text != null && textBox_NoDataValue.Text.Trim().Length > 0)
			{
				return double.Parse(textBox_NoDataValue.Text);
			}
			return null;
		}

		private void button_cancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			Close();
		}

		private void checkBox_UseNoDataValue_CheckedChanged(object sender, EventArgs e)
		{
			this.textBox_NoDataValue.Enabled = checkBox_UseNoDataValue.Enabled && checkBox_UseNoDataValue.Checked;
		}

		/// <summary>
		/// A .vrt target locks resampling to Nearest_Neighbour; any other extension unlocks the
		/// combo box and keeps its last choice.
		/// </summary>
		private void textBox_file_TextChanged(object sender, EventArgs e)
		{
			if (textBox_file.Text.EndsWith(".vrt", StringComparison.InvariantCultureIgnoreCase))
			{
				this.comboBox_resamplingType.SelectedItem = ResamplingTypes.Nearest_Neighbour;
				this.comboBox_resamplingType.Enabled = false;
			}
			else
				this.comboBox_resamplingType.Enabled = true;
		}

		/// <summary>
		/// Selected entries are processed top-down. An entry moves up only if the slot above isn't
		/// already claimed in newSelection, so a selected block at the top stays together. Example:
		/// selection {0,1,3} gives 0 staying, 1 staying because 0 is taken, and 3 moving to 2, so
		/// the new selection is {0,1,2}.
		/// </summary>
		private void buttonUp_Click(object sender, EventArgs e)
		{
			List<int> newSelection = new List<int>();
			foreach (int index in listBox1.SelectedIndices.Cast<int>().OrderBy(p => p))
			{
				if (index > 0 && !newSelection.Contains(index - 1))
				{
					var temp = layers[index];
					int newIndex = index - 1;
					layers.RemoveAt(index);
					layers.Insert(newIndex, temp);
					newSelection.Add(newIndex);
				}
				else
				{
					newSelection.Add(index);
				}
			}
			// Resetting through null makes the list box rebind to the reordered list, since a
			// plain List raises no change events; the same pattern follows every edit.
			listBox1.DataSource = null;
			listBox1.DataSource = layers;
			listBox1.SelectedIndices.Clear();
			newSelection.ForEach(listBox1.SelectedIndices.Add);
		}

		/// <summary>
		/// Mirror of buttonUp, processed bottom-up. With 4 entries, selection {2,3} stays in place:
		/// 3 is already last and 2 finds 3 taken.
		/// </summary>
		private void buttonDown_Click(object sender, EventArgs e)
		{
			List<int> newSelection = new List<int>();
			foreach (int index in listBox1.SelectedIndices.Cast<int>().OrderByDescending(p => p))
			{
				if (index < layers.Count - 1 && !newSelection.Contains(index + 1))
				{
					var temp = layers[index];
					int newIndex = index + 1;
					layers.RemoveAt(index);
					layers.Insert(newIndex, temp);
					newSelection.Add(newIndex);
				}
				else
				{
					newSelection.Add(index);
				}
			}
			listBox1.DataSource = null;
			listBox1.DataSource = layers;
			listBox1.SelectedIndices.Clear();
			newSelection.ForEach(listBox1.SelectedIndices.Add);
		}

		/// <summary>
		/// Fills the no-data controls from a layer: its own no-data value after transformation, or
		/// the default for its pixel type. "R" formatting gives a string that parses back to the
		/// same double.
		/// </summary>
		private void SetNoDataGui(RasterLayer rasterLayer)
		{
			if (rasterLayer != null)
			{
				checkBox_UseNoDataValue.Checked = rasterLayer.RasterLevels.FullRasterInfo.HasNoDataVal;
				double? noDataVal = DataRaster.GetTransformedNoDataValue(rasterLayer.RasterLevels.GetFullRaster())
					?? RasterHelpers.GetDefaultNoDataValue(rasterLayer.RasterLevels.FullRasterInfo.PixelType);
				textBox_NoDataValue.Text = noDataVal.Value.ToString("R");
			}
		}

		/// <summary>
		/// Offers only raster layers, with multiple selection. If any chosen layer fails the check,
		/// with messages shown, none of them is added.
		/// </summary>
		private void buttonAdd_Click(object sender, EventArgs e)
		{
			var form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer,
				BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new RasterLayerClassifier(null)), SelectFromTreeMode.MultiSelect);
			if (form.ShowDialogEx() == DialogResult.OK)
			{
				var items = form.SelectedObjects.Cast<RasterLayer>();
				if (!CheckRasters(items, true))
					return;
				// The no-data controls are filled from the first chosen layer only when the list
				// was empty, before the new entries are added.
				if (!layers.Any())
					SetNoDataGui(items.FirstOrDefault());
				// The entries just added, from indexBase to the end, become the new selection.
				int indexBase = layers.Count;
				layers.AddRange(items.SelectMany(RasterLayerBand.CreateFromLayer));
				listBox1.DataSource = null;
				listBox1.DataSource = layers;
				listBox1.SelectedIndices.Clear();
				for (int i = indexBase; i < layers.Count; i++)
					listBox1.SelectedIndices.Add(i);
			}
		}

		private void buttonRemove_Click(object sender, EventArgs e)
		{
			// The selection is copied first, because removing entries changes SelectedItems while
			// it is being walked.
			foreach (RasterLayerBand o in listBox1.SelectedItems.Cast<RasterLayerBand>().ToList())
			{
				layers.Remove(o);
			}
			listBox1.DataSource = null;
			listBox1.DataSource = layers;
		}

		private void buttonInvert_Click(object sender, EventArgs e)
		{
			if (layers.Count > 0)
			{
				// The selection is kept by item rather than by index, so the same bands stay
				// selected after the order is reversed.
				var sel = listBox1.SelectedItems.Cast<RasterLayerBand>().ToList();
				layers.Reverse();
				listBox1.DataSource = null;
				listBox1.DataSource = layers;
				listBox1.SelectedIndices.Clear();
				sel.ForEach(listBox1.SelectedItems.Add);
			}
		}

		private void listBox1_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			// A double-click with no selected entry does nothing.
			var layer = listBox1.SelectedItem as RasterLayerBand;
			if (layer != null)
				layer.RasterLayer.OnNodeLabelAltClick(main.GetActiveMapControl());
		}

		/// <summary>
		/// Disposing the components container also disposes the tooltip created with it.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateBandStackForm));
			this.button_browse = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.textBox_file = new System.Windows.Forms.TextBox();
			this.button_start = new System.Windows.Forms.Button();
			this.btnShowHelp = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.button_cancel = new System.Windows.Forms.Button();
			this.checkBox_UseNoDataValue = new System.Windows.Forms.CheckBox();
			this.textBox_NoDataValue = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.comboBox_resamplingType = new System.Windows.Forms.ComboBox();
			this.buttonInvert = new System.Windows.Forms.Button();
			this.buttonRemove = new System.Windows.Forms.Button();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.buttonDown = new System.Windows.Forms.Button();
			this.buttonUp = new System.Windows.Forms.Button();
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// button_browse
			// 
			resources.ApplyResources(this.button_browse, "button_browse");
			this.button_browse.Name = "button_browse";
			this.button_browse.UseVisualStyleBackColor = true;
			this.button_browse.Click += new System.EventHandler(this.button_browse_Click);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// textBox_file
			// 
			resources.ApplyResources(this.textBox_file, "textBox_file");
			this.textBox_file.Name = "textBox_file";
			this.textBox_file.TextChanged += new System.EventHandler(this.textBox_file_TextChanged);
			// 
			// button_start
			// 
			resources.ApplyResources(this.button_start, "button_start");
			this.button_start.Name = "button_start";
			this.button_start.UseVisualStyleBackColor = true;
			this.button_start.Click += new System.EventHandler(this.button_start_Click);
			// 
			// btnShowHelp
			// 
			resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
			this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnShowHelp.FlatAppearance.BorderSize = 0;
			this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.Image = global::QUARONEX.LibViewer.ResLibViewerImages.help_unselected;
			this.btnShowHelp.Name = "btnShowHelp";
			this.btnShowHelp.TabStop = false;
			this.btnShowHelp.UseVisualStyleBackColor = false;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// button_cancel
			// 
			resources.ApplyResources(this.button_cancel, "button_cancel");
			this.button_cancel.Name = "button_cancel";
			this.button_cancel.UseVisualStyleBackColor = true;
			this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
			// 
			// checkBox_UseNoDataValue
			// 
			resources.ApplyResources(this.checkBox_UseNoDataValue, "checkBox_UseNoDataValue");
			this.checkBox_UseNoDataValue.Name = "checkBox_UseNoDataValue";
			this.checkBox_UseNoDataValue.UseVisualStyleBackColor = true;
			this.checkBox_UseNoDataValue.CheckedChanged += new System.EventHandler(this.checkBox_UseNoDataValue_CheckedChanged);
			// 
			// textBox_NoDataValue
			// 
			resources.ApplyResources(this.textBox_NoDataValue, "textBox_NoDataValue");
			this.textBox_NoDataValue.Name = "textBox_NoDataValue";
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// comboBox_resamplingType
			// 
			resources.ApplyResources(this.comboBox_resamplingType, "comboBox_resamplingType");
			this.comboBox_resamplingType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_resamplingType.FormattingEnabled = true;
			this.comboBox_resamplingType.Name = "comboBox_resamplingType";
			// 
			// buttonInvert
			// 
			resources.ApplyResources(this.buttonInvert, "buttonInvert");
			this.buttonInvert.Image = global::QUARONEX.LibViewer.ResLibViewerImages.refresh;
			this.buttonInvert.Name = "buttonInvert";
			this.toolTip1.SetToolTip(this.buttonInvert, resources.GetString("buttonInvert.ToolTip"));
			this.buttonInvert.UseVisualStyleBackColor = true;
			this.buttonInvert.Click += new System.EventHandler(this.buttonInvert_Click);
			// 
			// buttonRemove
			// 
			resources.ApplyResources(this.buttonRemove, "buttonRemove");
			this.buttonRemove.Image = global::QUARONEX.LibViewer.ResLibViewerImages.Minus;
			this.buttonRemove.Name = "buttonRemove";
			this.toolTip1.SetToolTip(this.buttonRemove, resources.GetString("buttonRemove.ToolTip"));
			this.buttonRemove.UseVisualStyleBackColor = true;
			this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
			// 
			// buttonAdd
			// 
			resources.ApplyResources(this.buttonAdd, "buttonAdd");
			this.buttonAdd.Image = global::QUARONEX.LibViewer.ResLibViewerImages.add;
			this.buttonAdd.Name = "buttonAdd";
			this.toolTip1.SetToolTip(this.buttonAdd, resources.GetString("buttonAdd.ToolTip"));
			this.buttonAdd.UseVisualStyleBackColor = true;
			this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			// 
			// buttonDown
			// 
			resources.ApplyResources(this.buttonDown, "buttonDown");
			this.buttonDown.Image = global::QUARONEX.LibViewer.ResLibViewerImages.Down;
			this.buttonDown.Name = "buttonDown";
			this.toolTip1.SetToolTip(this.buttonDown, resources.GetString("buttonDown.ToolTip"));
			this.buttonDown.UseVisualStyleBackColor = true;
			this.buttonDown.Click += new System.EventHandler(this.buttonDown_Click);
			// 
			// buttonUp
			// 
			resources.ApplyResources(this.buttonUp, "buttonUp");
			this.buttonUp.Image = global::QUARONEX.LibViewer.ResLibViewerImages.Up;
			this.buttonUp.Name = "buttonUp";
			this.toolTip1.SetToolTip(this.buttonUp, resources.GetString("buttonUp.ToolTip"));
			this.buttonUp.UseVisualStyleBackColor = true;
			this.buttonUp.Click += new System.EventHandler(this.buttonUp_Click);
			// 
			// listBox1
			// 
			resources.ApplyResources(this.listBox1, "listBox1");
			this.listBox1.FormattingEnabled = true;
			this.listBox1.Name = "listBox1";
			this.listBox1.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.listBox1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listBox1_MouseDoubleClick);
			// 
			// CreateBandStackForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.buttonInvert);
			this.Controls.Add(this.buttonRemove);
			this.Controls.Add(this.buttonAdd);
			this.Controls.Add(this.buttonDown);
			this.Controls.Add(this.buttonUp);
			this.Controls.Add(this.listBox1);
			this.Controls.Add(this.comboBox_resamplingType);
			this.Controls.Add(this.checkBox_UseNoDataValue);
			this.Controls.Add(this.textBox_NoDataValue);
			this.Controls.Add(this.button_cancel);
			this.Controls.Add(this.btnShowHelp);
			this.Controls.Add(this.button_browse);
			this.Controls.Add(this.textBox_file);
			this.Controls.Add(this.button_start);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label2);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CreateBandStackForm";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

	}

}
