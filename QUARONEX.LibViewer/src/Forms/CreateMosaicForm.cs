/*
 * Collects raster layers, an output path, a resampling type and an optional no-data value, then
 * writes them as one mosaic: a .vrt or .vrf virtual dataset, or any other format through
 * RasterAlgorithms.CreateMosaic. CheckRasters requires that layers match the reference layer in
 * spatial reference and band count and have no skew or RPC model. It runs silently on the initial
 * selection and with messages when Start is pressed. The layer added and removed handlers keep the
 * no-data check box and text box in step with the list, and GetNoDataValue reads them back when
 * the grid is built. The output grid uses the union extent, the finest cell size on each axis, the
 * widest pixel type, and the band count and spatial reference of the first listed layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibGo.Data.Raster.Algorithms;

namespace QUARONEX.LibViewer.Forms
{
	/// <summary>
	/// Summary description for MosaicForm.
	/// </summary>
	public class CreateMosaicForm : Form
	{
		/// <summary>
		/// Supplies the layer group and the current selection, holds the settings read after a
		/// successful run, and is suspended and locked while the output is written.
		/// </summary>
		private readonly MapViewerManager main;
        private System.ComponentModel.IContainer components;
		private Button button_browse;
		private Label label2;
		private TextBox textBox_file;
		private Button button_start;
		private Button btnShowHelp;
		private Label label1;
		private ComboBox comboBox_resamplingType;
		private Label label3;
		private Button button_cancel;
		private TextBox textBox_NoDataValue;
		private Label label9;
		private CheckBox checkBox_UseNoDataValue;
	    private SelectAndSortLayersUserControl selectAndSortLayersUserControl1;

		/// <summary>
		/// InitializeComponent has to run first, because CheckRasters reads the layer list of the
		/// user control that it creates. The field main must be set before Initialize receives it.
		/// </summary>
		public CreateMosaicForm(MapViewerManager main)
		{
			InitializeComponent();

            GuiHelpers.FixDpiScalingIssues(this);

			this.main = main;

		    // The currently selected raster layers are checked silently here; no message is shown
		    // while the form is being built.
		    selectAndSortLayersUserControl1.Initialize(this.main, this.main.LayerGroup,
		                                                new RasterLayerClassifier(), 
                                                        CheckRasters(this.main.LayerSelection.SelectedLayers.OfType<RasterLayer>(), false));
		    // These handlers seed or reset the no-data fields as layers come and go.
		    selectAndSortLayersUserControl1.LayerAddedEvent += SelectAndSortLayersUserControl1_LayerAddedEvent;
		    selectAndSortLayersUserControl1.LayerRemovedEvent += SelectAndSortLayersUserControl1_LayerRemovedEvent;

			// load resampling types.
            comboBox_resamplingType.Items.Add(ResamplingTypes.NearestNeighbour);
            comboBox_resamplingType.Items.Add(ResamplingTypes.Cubic);
            comboBox_resamplingType.Items.Add(ResamplingTypes.Bicubic);
			// Index 0 is NearestNeighbour, the first item added, so it is the default.
			comboBox_resamplingType.SelectedIndex = 0;

			// init help
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
		}

        /// <summary>
        /// Returns true only if every layer in newLayers passes the spatial reference, band count
        /// and skew checks against the reference raster. When Start is pressed, newLayers is the
        /// control's own list, so the first layer is also compared with itself.
        /// </summary>
        private bool CheckRasters(IEnumerable<RasterLayer> newLayers, bool showMessage)
        {
            // The reference raster is the first layer already in the list, or else the first new
            // layer. If both are empty, the loop below never runs, so the null reference is never
            // read.
            var firstRaster = selectAndSortLayersUserControl1.Layers.OfType<RasterLayer>().FirstOrDefault()?.RasterInfo ??
                              newLayers.FirstOrDefault()?.RasterInfo;

            // The first failing check returns at once, so a call shows at most one message.
            foreach (var layer in newLayers)
            {
                // check spatref
                if (!SpatRefHelpers.IsEqualOrCannotTransform(firstRaster.SpatRef, layer.RasterLevels.FullRasterInfo.SpatRef))
                {
                    if (showMessage)
                    {
                        MessageBoxEx.Show(ResLibGoStrings.All_Rasters_must_have_the_same_Spatial_Reference, Text);
                    }
                    return false;
                }

                // check band count
                if (firstRaster.BandCount != layer.RasterInfo.BandCount)
                {
                    if (showMessage)
                    {
                        MessageBoxEx.Show(ResLibGoStrings.All_Rasters_must_have_the_same_band_count, Text);
                    }
                    return false;
                }

                // check for skew
                if (layer.RasterLevels.FullRasterInfo.Skew != null || layer.UseRpc)
                {
                    if (showMessage)
                    {
                        MessageBoxEx.Show(ResLibViewerStrings.The_raster_has_a_skew_and_can_t_be_used_in_this_function__Please_rectify_the_raster_by_using_the_export_function_first_, Text);
                    }
                    return false;
                }
            }

            // An empty newLayers also reaches this point and counts as valid.
            return true;
        }

		/// <summary>
		/// Removing layers never clears the no-data fields while at least one layer is left.
		/// </summary>
		private void SelectAndSortLayersUserControl1_LayerRemovedEvent()
		{
            // Once the last layer is removed, the no-data settings are reset so the next added
            // layer seeds them again.
            if (!selectAndSortLayersUserControl1.Layers.Any())
            {
                checkBox_UseNoDataValue.Checked = false;
                textBox_NoDataValue.Text = string.Empty;
            }
		}

	    /// <summary>
	    /// Every listed layer is cast to RasterLayer, so a layer of any other type would make Cast
	    /// throw InvalidCastException.
	    /// </summary>
	    private void SelectAndSortLayersUserControl1_LayerAddedEvent()
	    {
            // An existing no-data choice is never overwritten. Only the first layer that has a
            // no-data value seeds the text box.
            if (!checkBox_UseNoDataValue.Checked)
            {
                // check if any layer has a NoDataValue
                var layer = selectAndSortLayersUserControl1.Layers.Cast<RasterLayer>().FirstOrDefault(l => l.NoDataValue.HasValue);
                if (layer != null)
                {
                    // The "R" format round-trips, so double.Parse in GetNoDataValue gets back the
                    // same value.
                    textBox_NoDataValue.Text = layer.NoDataValue.Value.ToString("R");
                    checkBox_UseNoDataValue.Checked = true;
                }
            }

            // As a fallback, the background value is filled in without checking the box, so
            // GetNoDataValue still returns null until the user enables it.
            if (string.IsNullOrWhiteSpace(textBox_NoDataValue.Text))
            {
                // The fallback runs only while the text box is blank. A value typed by the user or
                // seeded from a layer is therefore kept.
                textBox_NoDataValue.Text = selectAndSortLayersUserControl1.Layers.Cast<RasterLayer>().FirstOrDefault()?.BackGroundValue.ToString();
            }
        }

		#region Control Events

		/// <summary>
		/// Builds the save-dialog filter from the creatable raster formats. A Virtual entry for
		/// .vrf or .vrt is added only when the creator does not already list that extension, so no
		/// extension appears twice. Entries are joined with "|" as the WinForms filter syntax
		/// requires.
		/// </summary>
		private void button_browse_Click(object sender, EventArgs e)
		{
			KnownFileExtensions known = RasterCreator.GetSupportedFileExtensions();
            string createDialogString = known.GetCreateFileFilter();

			// add virtual raster formats
			if (!known.CanCreate(".vrf"))
			{
				if (!string.IsNullOrEmpty(createDialogString))
				{
					createDialogString += "|";
				}
				createDialogString += "Virtual(*.vrf)|*.vrf";
			}
			if (!known.CanCreate(".vrt"))
			{
				if (!string.IsNullOrEmpty(createDialogString))
				{
					createDialogString += "|";
				}
				createDialogString += "Virtual(*.vrt)|*.vrt";
			}

			// get path
			string outFile = BrowseHelpers.BrowseSaveFile(createDialogString, "tif", main, GuiHelpers.RasterOutputRestoreKey, "Mosaic");
			// An empty result, such as a cancelled dialog, leaves the current path unchanged.
			if (!string.IsNullOrEmpty(outFile))
			{
				textBox_file.Text = outFile;
			}
		}

		/// <summary>
		/// Checks the path, the layer list, layer consistency and the no-data value in that order.
		/// Each failed check shows a message and returns before drawing is suspended. It then
		/// builds the output grid, collects the source rasters, and writes a VRT, a VRF or a mosaic
		/// file.
		/// </summary>
		private void button_start_Click(object sender, EventArgs e)
		{
			// check settings...
            if (string.IsNullOrEmpty(textBox_file.Text))
            {
                MessageBoxEx.Show(ResLibViewerStrings.No_file_path_specified, Text, icon: MessageBoxExIcon.Error);
                return;
            }

            if (!selectAndSortLayersUserControl1.Layers.Any())
            {
                MessageBoxEx.Show(ResLibViewerStrings.Properties_No_Layers_Selected, Text, icon: MessageBoxExIcon.Error);
                return;
            }

            // The whole list is checked again with messages on. The reference raster is the first
            // listed layer.
            if (!CheckRasters(selectAndSortLayersUserControl1.Layers.Cast<RasterLayer>(), true))
            {
                return;
            }

            // calc size and get
            {
                // The cell size starts at MaxValue so the first layer always replaces it. The
                // finest size on each axis wins, e.g. X sizes 0.5 and 2 give 0.5.
                var cellSize = new DVector2(double.MaxValue, double.MaxValue);
                Extent extent = Extent.Empty;
                RasterPixelType pixelType = RasterPixelType.PT_UNKNOWN;
	            // First() cannot throw here, because the Any() check above returned early on an
	            // empty list.
	            RasterInformation firstRasterInformation = selectAndSortLayersUserControl1.Layers.Cast<RasterLayer>().First().RasterInfo;
                foreach (var layer in selectAndSortLayersUserControl1.Layers.Cast<RasterLayer>())
                {
	                if (cellSize.X > layer.RasterInfo.CellSize.X)
	                {
		                cellSize.X = layer.RasterInfo.CellSize.X;
	                }
                    if (cellSize.Y > layer.RasterInfo.CellSize.Y)
                    {
                        cellSize.Y = layer.RasterInfo.CellSize.Y;
                    }
                    // The extent starts empty and grows to cover every layer's extent.
                    extent.Union(in layer.RasterInfo.Extent);

                    // The widest pixel type is kept, based on the enum order, so every input fits
                    // in the output.
                    if (layer.RasterInfo.PixelType > pixelType)
                    {
                        pixelType = layer.RasterInfo.PixelType;
                    }
                }
				// A null value means the output has no no-data value.
				double? noDataValue;
				try
				{
					noDataValue = GetNoDataValue();   // the NoDataValue will be mapped using this function...
				}
				catch (Exception ex) when (ex is FormatException || ex is OverflowException)
				{
					MessageBoxEx.Show(ResLibViewerStrings.Invalid_NoData_Value_, Text);
					return;
				}
                if (noDataValue != null)
                {
                    // The no-data value must fit the chosen output pixel type. For a type holding
                    // only 0..255, a value of 300 is rejected.
                    RasterHelpers.GetPossibleMinMax(pixelType, null, out var min, out var max);
                    // The bounds come from the output pixel type computed above, not from each
                    // input layer's own type.
                    if ((noDataValue < min) || (noDataValue > max))
                    {
                        MessageBoxEx.Show(ResLibViewerStrings.Invalid_NoData_Value_, Text);
                        return;
                    }
                }

	            string file = textBox_file.Text;
	            // Matching is case-insensitive. Any other extension goes through CreateMosaic.
	            bool isVrt = file.EndsWith(".vrt", StringComparison.InvariantCultureIgnoreCase);
	            bool isVrf = file.EndsWith(".vrf", StringComparison.InvariantCultureIgnoreCase);

                // init
	            List<DataRaster> inRasters = new List<DataRaster>();
                List<string> dataSources = new List<string>();
                foreach (var layer in selectAndSortLayersUserControl1.Layers.Cast<RasterLayer>())
                {
	                // The full-resolution raster is taken for every layer. A layer rejected below
	                // ends the whole run before anything is written.
	                DataRaster singleSrc = layer.RasterLevels.GetFullRaster();
					// These restrictions apply only to virtual output. A normal mosaic file
					// accepts temporary, catalog and confidential sources.
					if (isVrt || isVrf)
					{
						// Virtual rasters store references to source paths, so temporary, catalog
						// and confidential sources cannot be written into them.
						if (layer.RasterLevels.IsTempRaster || (layer is BaseRasterCatalogLayer))
						{
							MessageBoxEx.Show(ResLibViewerStrings.Cannot_use_temporary_rasters_within_virtual_rasters_, Text, icon: MessageBoxExIcon.Error);
							return;
						}
						else if (layer.RasterLevels.IsSecretFilePath)
						{
							MessageBoxEx.Show(ResLibViewerStrings.Cannot_use_rasters_with_confidential_connection_information_within_virtual_rasters_, Text, icon: MessageBoxExIcon.Error);
							return;
						}
						else if (isVrt && layer.RasterLevels.RasterReaderWriter.ReaderType != RasterReaderType.GDAL)
						{
							MessageBoxEx.Show(string.Format(ResLibViewerStrings.Can_not_create_VRT_with__0__, layer.Name), Text, icon: MessageBoxExIcon.Error);
							return;
						}
					}

                    inRasters.Add(singleSrc);
                    dataSources.Add(layer.DataSource);
                }
                // Both lists are reversed together so that inRasters[i] and dataSources[i] stay
                // the same layer. The output order is the reverse of the list order in the
                // control.
                inRasters.Reverse();
                dataSources.Reverse();

                // Passed to both the VRT and the mosaic writer. The VRF path does not use it.
                int[] outBands = null;   // NULL will take all bands on   multi-band sources
	            // The grid size is the union extent divided by the finest cell size, e.g. width
	            // 1000 at cell 0.5 gives 2000 columns.
	            RasterInformation info = new RasterInformation(Round.Int(extent.Width / cellSize.X), 
	                                                           Round.Int(extent.Height / cellSize.Y), 
	                                                           pixelType,
	                                                           noDataValue,
	                                                           firstRasterInformation.BandCount,
	                                                           extent.Min,
	                                                           cellSize,
	                                                           firstRasterInformation.SpatRef);

                // These calls are paired with ExitLock and ResumeDrawing in the finally block,
                // which release them in reverse order even when writing fails.
                main.SuspendDrawing();
                main.EnterLock();

                try
                {
                    if (isVrt)
                    {
                        // For VRT output the combo box is locked to NearestNeighbour, so the cast
                        // always yields that type here.
                        VRTDataset vrtSrc = new VRTDataset(file, info, inRasters.ToArray(), outBands, (ResamplingTypes) comboBox_resamplingType.SelectedItem);
                        vrtSrc.Save(file);
	                }
                    else if (isVrf)
                    {
                        List<VRFItem> vrfItems = new List<VRFItem>();
                        // Each VRF item stores the source path relative to the output file's
                        // folder, in the same reversed order as inRasters.
                        foreach (string source in dataSources)
                        {
                            VRFItem vrfItem = new VRFItem
                                              {
                                                  FilePath = PathEx.RelativePathTo(PathEx.GetParentPath(file), source)
                                              };
                            vrfItems.Add(vrfItem);
                        }

                        // VRF output uses ProjectionQuality.Low, while the mosaic file path below
                        // uses Medium.
                        VRFDataset vrfSrc = new VRFDataset(info, vrfItems.ToArray(), (ResamplingTypes) comboBox_resamplingType.SelectedItem, ProjectionQuality.Low);
                        vrfSrc.Save(file);
                    }
                    else
                    {
                        using (ProcessInfo.Create(out ProcessInfo proc, Text))
                        {
                            // The returned raster is disposed at once; only the written file is
                            // used afterwards.
                            RasterAlgorithms.CreateMosaic(proc, info, inRasters, outBands, file, ProjectionQuality.Medium, (ResamplingTypes) comboBox_resamplingType.SelectedItem, 0.7, RasterCreationOptions.Default).Dispose();
                        }
                    }

                    // The new layer is opened from the written file, so this runs only after the
                    // save succeeds.
                    if (MessageBoxEx.Show(ResLibViewerStrings.Add_new_Layer_to_Map, Text, MessageBoxExButtons.YesNo, 
					    MessageBoxExIcon.Question) == MessageBoxExResult.Yes)
				    {
					    // The layer is opened from the file path just written. This works the same
					    // for .vrt, .vrf and plain raster output.
					    RasterLayer newLayer = RasterLayer.CreateRasterLayer(file, main);
					    main.AddLayers(newLayer);
				    }

				    // The form stays open after success unless this viewer setting is on.
				    if (main.OtherSettings.CloseToolWindowsOnSuccess)
				    {
					    Close();
				    }
				}
				catch (Exception err)
				{
					// A failure is only logged. No message box is shown, the form stays open, and
					// the finally block still releases the lock and drawing.
					GlobalLog.LogError(err);
				}
                finally
                {
                    main.ExitLock();
                    main.ResumeDrawing();
                }
            }
		}

		/// <summary>
		/// Parses with double.Parse in the current culture. A FormatException or OverflowException
		/// goes up to button_start_Click, which catches both and shows the invalid-value message.
		/// </summary>
		private double? GetNoDataValue()
		{
			// Null means no no-data value: either the box is off or disabled, or the text is
			// blank.
			if (checkBox_UseNoDataValue.Enabled && checkBox_UseNoDataValue.Checked)
			{
				// Text made only of whitespace counts as blank and gives null, not a parse error.
				if (textBox_NoDataValue.Text != null && textBox_NoDataValue.Text.Trim().Length > 0)
				{
					return double.Parse(textBox_NoDataValue.Text);
				}
				else
				{
					return null;
				}
			}
            else
            {
                return null;
            }
		}

		/// <summary>
		/// Sets DialogResult to Cancel before closing, so a caller that shows the form modally can
		/// see that it was cancelled.
		/// </summary>
		private void button_cancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// The text box is editable only while the check box is on. Unchecking it keeps the text,
		/// but GetNoDataValue then returns null.
		/// </summary>
		private void checkBox_UseNoDataValue_CheckedChanged(object sender, EventArgs e)
		{
			textBox_NoDataValue.Enabled = checkBox_UseNoDataValue.Checked;
		}

		/// <summary>
		/// Runs on every edit, whether typed or set by the browse dialog. Leaving .vrt re-enables
		/// the combo box but keeps the NearestNeighbour choice until the user changes it.
		/// </summary>
		private void textBox_file_TextChanged(object sender, EventArgs e)
		{
            // force to nearest neighbour for VRT
            if (textBox_file.Text.EndsWith(".vrt", StringComparison.InvariantCultureIgnoreCase))
            {
                comboBox_resamplingType.SelectedItem = ResamplingTypes.NearestNeighbour;
                comboBox_resamplingType.Enabled = false;
            }
            else
            {
                comboBox_resamplingType.Enabled = true;
            }
		}

		#endregion

		#region Windows Code

		/// <summary>
		/// Disposes the components container when disposing is true, then lets the base form
		/// dispose its controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates the controls, applies their layout and text from the form's resources, and wires
		/// the click, text-changed and checked-changed events to the handlers above.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateMosaicForm));
            this.button_browse = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.textBox_file = new System.Windows.Forms.TextBox();
            this.button_start = new System.Windows.Forms.Button();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBox_resamplingType = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.button_cancel = new System.Windows.Forms.Button();
            this.textBox_NoDataValue = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.checkBox_UseNoDataValue = new System.Windows.Forms.CheckBox();
            this.selectAndSortLayersUserControl1 = new QUARONEX.LibViewer.Controls.SelectAndSortLayersUserControl();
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
            // comboBox_resamplingType
            // 
            resources.ApplyResources(this.comboBox_resamplingType, "comboBox_resamplingType");
            this.comboBox_resamplingType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_resamplingType.FormattingEnabled = true;
            this.comboBox_resamplingType.Name = "comboBox_resamplingType";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // button_cancel
            // 
            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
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
            // checkBox_UseNoDataValue
            // 
            resources.ApplyResources(this.checkBox_UseNoDataValue, "checkBox_UseNoDataValue");
            this.checkBox_UseNoDataValue.Name = "checkBox_UseNoDataValue";
            this.checkBox_UseNoDataValue.UseVisualStyleBackColor = true;
            this.checkBox_UseNoDataValue.CheckedChanged += new System.EventHandler(this.checkBox_UseNoDataValue_CheckedChanged);
            // 
            // selectAndSortLayersUserControl1
            // 
            resources.ApplyResources(this.selectAndSortLayersUserControl1, "selectAndSortLayersUserControl1");
            this.selectAndSortLayersUserControl1.Name = "selectAndSortLayersUserControl1";
            // 
            // CreateMosaicForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.selectAndSortLayersUserControl1);
            this.Controls.Add(this.checkBox_UseNoDataValue);
            this.Controls.Add(this.textBox_NoDataValue);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.comboBox_resamplingType);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_browse);
            this.Controls.Add(this.textBox_file);
            this.Controls.Add(this.button_start);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateMosaicForm";
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
