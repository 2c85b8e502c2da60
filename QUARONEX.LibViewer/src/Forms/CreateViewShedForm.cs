/*
 * Collects the inputs for a viewshed run and writes byte rasters that mark which cells are visible
 * from one or more eye points. The inputs are the eye points, a terrain source (the manager's DEM
 * mosaic or a chosen raster layer), an extent, a cell size, a target elevation and a quality
 * level. The constructor seeds the controls from the manager's settings and subscribes to its
 * spatial-reference and DEM events, and OnFormClosing removes those subscriptions. Edits to the
 * cell size or the extent refresh the displayed raster size. The start handler validates the
 * inputs, logs each point's height above ground, computes one raster per point, merges them when
 * there are several, adds the results as two-colour layers, and deletes the written files on
 * failure.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Raster.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms
{
	public class CreateViewShedForm : Form
	{
		/// <summary>
		/// Manager that supplies layers, settings, spatial reference, DEM mosaic and point heights;
		/// this form subscribes to two of its events for as long as it is open.
		/// </summary>
		private readonly MapViewerManager main;

		/// <summary>
		/// Terrain layer used when the raster-layer radio button is checked; only a non-null
		/// selection in setRasterLayer replaces it.
		/// </summary>
		private RasterLayer rasterLayer;

		/// <summary>
		/// Eye point layers chosen in the selection dialog; null until the first selection, which
		/// the start handler rejects.
		/// </summary>
		private PointLayer[] pointLayers;

		#region Designer Code
		private IContainer components;
		private Button button_start;
		private Button btnShowHelp;
		private TextBox textBox_targetElevation;
		private Button button_SelectRasterLayer;
		private TextBox textBox_SelectRasterLayer;
		private Button button_cancel;
		private Label label12;
		private Button buttonSelectPointLayers;
		private TextBox textBoxPointLayers;
		private Button button_browse;
		private Label label15;
		private TextBox textBox_file;
		private Label label9;
		private CheckBox checkBoxIndividualResults;
		private TextBox txtRasterSize;
		private Label label18;
		private Label labelPyramidLevel;
		private ToolTip toolTip1;
		private RadioButton radioButton_InputRasterLayer;
		private RadioButton radioButton_InputDEM;
		private Label label1;
		private ComboBox comboBox_Quality;
		private Label label2;
		private ExtentControl extentControl1;
		private TextBox textBox_cellsize;
		private Label label3;
		private TextBox textBox_SpatRef;
		private Label label8;
		private Label label4;

		#endregion

		public CreateViewShedForm(MapViewerManager main)
		{
			InitializeComponent();

			this.FixDpiScalingIssues();

			this.main = main;

			this.textBox_targetElevation.Text = this.main.ViewingSettings.TargetHeight.ToString();

			// The extent control must be initialized before setCellsizeAndRasterSize runs, because
			// writing the cell size text fires CellsizeChangedEvent, which reads the extent.
			extentControl1.Initialize(this.main, null, null, null);
			extentControl1.ExtentChanged += ExtentControl1_ExtentChanged;

			initializeQualityDropbox();

			textBox_SpatRef.Text = main.SpatialReference?.Name.ToString();
			// Both handlers are removed in OnFormClosing so the manager stops calling into a
			// closed form.
			this.main.SpatialReferenceChangedEvent += SpatialReferenceChangedEvent;
			this.main.DemsChangedEvent += DEMsChangedEvent;

			setCellsizeAndRasterSize();

			HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, this.GetType());
		}

		private void initializeQualityDropbox()
		{
			// The combo binds to localized ViewshedQuality entries; the start handler casts
			// SelectedValue back to ViewshedQuality.
			this.comboBox_Quality.DisplayMember = nameof(LocVal<int>.Name);
			this.comboBox_Quality.ValueMember = nameof(LocVal<int>.Value);
			this.comboBox_Quality.DataSource = LocalizedEnums.Default.GetEnumLocalization<ViewshedQuality>().GetLocVals();
			this.comboBox_Quality.SelectedValue = main.ViewingSettings.ViewshedQuality;
		}

		/// <summary>
		/// Shows the output grid as ceiling(extent / cell size) per axis, e.g. a 1000 x 250 extent
		/// with cell size 30 gives "34 x 9". A null extent, a cell size of zero or less, or text
		/// that does not parse clears the display.
		/// </summary>
		private void computeRasterSize()
		{
			try
			{
				Extent? extent = extentControl1.GetExtent();
				double cellSize = double.Parse(this.textBox_cellsize.Text);
				if (extent != null && cellSize > 0)
				{
					int width = (int)Math.Ceiling(extent.Value.Width / cellSize);
					int height = (int)Math.Ceiling(extent.Value.Height / cellSize);

					this.txtRasterSize.Text = width + " x " + height;
				}
				else
				{
					this.txtRasterSize.Text = null;
				}
			}
			catch
			{
				this.txtRasterSize.Text = null;
			}
		}

		private void setRasterLayer(RasterLayer layer)
		{
			if (layer != null)
			{
				this.textBox_SelectRasterLayer.Text = layer.NameInTOC;
				this.rasterLayer = layer;
				// The "R" round-trip format writes the double so that double.Parse later reads
				// back the same value.
				this.textBox_cellsize.Text = rasterLayer.ProjectedLevels.FullRasterInfo.MinCellSize.ToString("R");
				computeRasterSize();
			}
			else
				this.textBox_SelectRasterLayer.Text = null;
		}

		private void button_start_Click(object sender, EventArgs e)
		{
			Extent extent;
			// The checks run in order and each failure shows a warning and returns before any file
			// is created or drawing is suspended.
			if (extentControl1.GetExtent() is { } coordExtent)
				extent = coordExtent;
			else
			{
				MessageBoxEx.Show(ResLibViewerStrings.Invalid_Extent_entered, this.Text, icon: (MessageBoxExIcon.Warning | MessageBoxExIcon.Error));
				return;
			}

			if (pointLayers == null || pointLayers.Length == 0)
			{
				MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, icon: (MessageBoxExIcon.Warning | MessageBoxExIcon.Error));
				return;
			}

			// An eye point whose Z equals -32768 stops the run with the missing-elevation message.
			if (pointLayers.Any(p => p.Point3D.Z == -32768d))
			{
				MessageBoxEx.Show(ResLibViewerStrings.Eye_Point_has_No_Elevation_Data, this.Text, icon: (MessageBoxExIcon.Warning | MessageBoxExIcon.Error));
				return;
			}

			SharedUsageOffer<ManagedRasterLevels> terrainModel;
			if (radioButton_InputDEM.Checked)
			{
				// The mosaic is requested in WGS84 geographic coordinates; null means no DEM is
				// available.
				terrainModel = main.GetDemMosaic(SpatRefHelpers.GcsWgs84);
				if (terrainModel == null)
				{
					MessageBoxEx.Show(ResLibViewerStrings.No_DEM_in_TOC_, this.Text, icon: (MessageBoxExIcon.Warning | MessageBoxExIcon.Error));
					return;
				}
			}
			else if (rasterLayer != null)
			{
				terrainModel = rasterLayer.GetRasterLevelsUsageOffer();
			}
			else
			{
				MessageBoxEx.Show(ResLibViewerStrings.Select_DEM_first, this.Text, icon: (MessageBoxExIcon.Warning | MessageBoxExIcon.Error));
				return;
			}

			if (string.IsNullOrWhiteSpace(this.textBox_file.Text))
			{
				MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, icon: (MessageBoxExIcon.Warning | MessageBoxExIcon.Error));
				return;
			}

			double targetElevation, cellSize;
			try
			{
				targetElevation = double.Parse(this.textBox_targetElevation.Text);
				cellSize = double.Parse(textBox_cellsize.Text);
			}
			catch
			{
				MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, icon: (MessageBoxExIcon.Warning | MessageBoxExIcon.Error));
				return;
			}

			var quality = (ViewshedQuality)this.comboBox_Quality.SelectedValue;
			// If the quality has no entry in the table, TryGetValue leaves qualitySettings at its
			// default value.
			ViewShed.ViewshedQualities.TryGetValue(quality, out var qualitySettings);

			// Pixel value 0 is drawn red as not visible and 1 lime as visible; every layer created
			// below shares these rules.
			var colorRules = new OrderedListDictionary<double, ColorWithName>(2);
			colorRules.Add(0, new ColorWithName(new ARGB(Color.Red), ResLibViewerStrings.Not_visible));
			colorRules.Add(1, new ColorWithName(new ARGB(Color.Lime), ResLibViewerStrings.Visible));

			var newLayers = new List<RasterLayer>();
			var viewshedFiles = new List<DataRaster>();
			// Drawing stays suspended while rasters are written and layers added; the finally
			// block resumes it on every path.
			main.SuspendDrawing();
			try
			{
				using (ProcessInfo.Create(out var pInfo,
					ResLibGoStrings.Creating_ViewShed_Raster,
					cancellation: true))
				using (var outerPbc = (pointLayers.Length > 1) ? pInfo.Pbc?.Create(
					ResLibGoStrings.Creating_ViewShed_Raster,
					ProgressStyle.Normal) : null)
				{
					// In raster-layer mode, band 0 of the full raster is read once, together with
					// the layer's transform. In DEM mode both are null and heights come from
					// main.TryGetPointHeight. This loop only logs heights and does not affect the
					// results.
					using (var debugHeightRaster = (radioButton_InputRasterLayer.Checked) ? rasterLayer.RasterLevels.GetFullRaster()[0].GetPixels() : null)
					using (var coordinateTransform = debugHeightRaster != null ? rasterLayer.BwTransform : null)
					{
						foreach (var pointLayer in pointLayers)
						{
							var point3D = pointLayer.Point3D;
							var vec2 = point3D.getVec2();

							// NaN stays when no ground height is found, so the logged difference
							// is NaN as well.
							double groundHeight = double.NaN;
							if (debugHeightRaster == null)
							{
								if (main.TryGetPointHeight(vec2, out var pointHeight))
									groundHeight = pointHeight;
							}
							else
							{
								// The point is moved into the raster's coordinate system before
								// being converted to fractional pixel coordinates for bilinear
								// sampling.
								if (coordinateTransform != null)
									vec2 = coordinateTransform.Transform(vec2);

								double v2 = debugHeightRaster.GetBilinear(debugHeightRaster.Info.MapToDPixelX(vec2.X), debugHeightRaster.Info.MapToDPixelY(vec2.Y));
								if (v2 != terrainModel.Resource.FullRasterInfo.DoubleNoDataValue)
									groundHeight = v2;
							}

							pInfo.LogInfo($"{pointLayer.Name}:\t{point3D.Z - groundHeight:0.00} m {ResLibViewerStrings.AboveGround}");
						}
					}

					// All per-point rasters and the merged one share this grid: one byte band,
					// origin at extent.Min, square cells of cellSize, and the map's spatial
					// reference.
					int rasterHeight = (int)Math.Ceiling(extent.Height / cellSize);
					var info = new RasterInformation(
						(int)Math.Ceiling(extent.Width / cellSize),
						rasterHeight,
						RasterPixelType.PT_UCHAR,
						null,
						1,
						extent.Min,
						new DVector2(cellSize, cellSize),
						main.SpatialReference);

					foreach (var pointLayer in pointLayers)
					{
						var point3D = pointLayer.Point3D;
						double minAngle = 0;
						double maxAngle = 360;
						double maxRadius = double.MaxValue;
						// Only points flagged UseForViewShed supply a sector and a maximum
						// distance; any other point sees the full 0 to 360 circle with an
						// unbounded radius.
						if (pointLayer.UseForViewShed)
						{
							minAngle = pointLayer.MinViewShedAngle;
							maxAngle = pointLayer.MaxViewShedAngle;
							var mvd = pointLayer.MaxViewDistance;
							if (mvd.HasValue)
							{
								mvd = pointLayer.MaxViewDistance;
								maxRadius = mvd.Value;
							}
						}

						string resultFilePath = null;
						if (pointLayers.Length == 1)
							resultFilePath = this.textBox_file.Text;
						else if (checkBoxIndividualResults.Checked)
						{
							string fileNamePart = FileHelpers.CleanFileName(pointLayer.Name) + "_" + Path.GetFileNameWithoutExtension(this.textBox_file.Text);

							resultFilePath = FileHelpers.getFreeFilePath(Path.GetDirectoryName(this.textBox_file.Text), fileNamePart, Path.GetExtension(this.textBox_file.Text), false);
						}

						var viewShedPoint = new ViewShedPoint(pos: new DPoint(point3D, main.SpatialReference),
							minAngle: minAngle,
							maxAngle: maxAngle,
							maxViewDistance: maxRadius);
						// Every raster is kept in viewshedFiles so it can be merged, turned into a
						// layer, or deleted if something fails.
						var viewShedRaster = (DataRaster<byte>)RasterCreator.CreateRaster(resultFilePath, info);
						viewshedFiles.Add(viewShedRaster);

						ViewShed.CalculateWithBorder(pInfo, viewShedPoint, targetElevation, terrainModel, viewShedRaster, qualitySettings, 10000, false);

						// Each point adds 1/(n+1) to the outer bar, e.g. 0.25 each for 3 points,
						// which leaves the last quarter for the merge.
						outerPbc?.IncrementProgress(1.0 / (pointLayers.Length + 1));
						pInfo.ThrowIfCancellationRequested();
					}

					// The merge is a per-cell OR. Each part pixel is mapped through map
					// coordinates to the final raster, and a final cell becomes 1 when any part
					// has 1 there.
					if (pointLayers.Length > 1)
					{
						using (var pbcCombine = pInfo.Pbc?.Create(
							ResLibGoStrings.Creating_ViewShed_Raster,
							ProgressStyle.Normal))
						using (var finalRaster = RasterCreator.CreateRaster(textBox_file.Text, info))
						using (var final = finalRaster[0].GetPixels())
						{
							// Progress advances per row across all parts, e.g. three parts of 9
							// rows give steps of 1/27.
							double pbcStep = 1.0 / viewshedFiles.Sum(v => v.Height);

							foreach (var oo in viewshedFiles)
							{
								// Each part is disposed as soon as its rows are merged.
								using var viewShedRaster = oo;
								using var part = viewShedRaster[0].GetPixels();
								for (int y = 0; y < viewShedRaster.Height; y++)
								{
									for (int x = 0; x < viewShedRaster.Width; x++)
									{
										var map = viewShedRaster.PixelToMap(x, y);
										var finalPixel = finalRaster.MapToPixel(map);

										if (final.GetByte(finalPixel.X, finalPixel.Y) != 1 && part.GetByte(x, y) == 1)
											final.SetByte(finalPixel.X, finalPixel.Y, 1);
									}
									pbcCombine?.IncrementProgress(pbcStep);
									pInfo.ThrowIfCancellationRequested();
								}
							}
						}
						outerPbc?.IncrementProgress(1.0 / (pointLayers.Length + 1));
					}
				}

				// The paths are captured before the rasters are disposed, because the files are
				// reopened below as layers.
				var filesToCreate = viewshedFiles.Select(p => p.FilePath).ToList();

				viewshedFiles.ForEach(v => v.Dispose());

				// Per-point layers are added only for several points with individual results
				// requested.
				if (pointLayers.Length > 1 && checkBoxIndividualResults.Checked)
				{
					foreach (string bmp in filesToCreate)
					{
						var indivTarget = RasterLayer.CreateRasterLayer(bmp, main);
						indivTarget.RendererType = RendererType.UniqueValue;
						indivTarget.UniqueValueColors = new UniqueValueColors(colorRules, true);
						indivTarget.Transparency = 65;
						indivTarget.UpdatePropertyVisibility();

						newLayers.Add(indivTarget);
					}
				}

				// The result at the chosen file path is added last: the merged raster for several
				// points, or the single point's raster.
				var target = RasterLayer.CreateRasterLayer(this.textBox_file.Text, main);
				target.RendererType = RendererType.UniqueValue;
				target.UniqueValueColors = new UniqueValueColors(colorRules, true);
				target.Transparency = 65;
				target.UpdatePropertyVisibility();

				newLayers.Add(target);

				main.AddLayers(newLayers.ToArray());

				// Every new layer except the last one is unchecked in all map controls, so only
				// the final result is shown at first.
				for (int i = 0; i < newLayers.Count - 1; i++)
				{
					main.MapControls.ForEach(m => m.SetChecked(newLayers[i], false));
				}

				// On success the form closes only when the manager's settings ask for it.
				if (main.OtherSettings.CloseToolWindowsOnSuccess)
					this.Close();
			}
			catch (Exception ex)
			{
				// discard files in case of exception
				try
				{
					// first of all, discard all file handles to be able to delete them
					viewshedFiles.ForEach(v => v.Discard());
					// Both the per-point files and the main output file are deleted. Cleanup
					// errors are swallowed so that the original exception still gets handled.
					viewshedFiles.ForEach(v => FileHelpers.DeleteRasterFiles(v.FilePath));
					FileHelpers.DeleteRasterFiles(textBox_file.Text);
				}
				catch { }

				// Cancellation through ThrowIfCancellationRequested ends the run silently; any
				// other exception is logged.
				if (ex is not OperationCanceledException)
				{
					GlobalLog.LogError(ex);
				}
			}
			finally
			{
				main.ResumeDrawing();
			}
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			this.main.SpatialReferenceChangedEvent -= SpatialReferenceChangedEvent;
			this.main.DemsChangedEvent -= DEMsChangedEvent;

			base.OnFormClosing(e);
		}

		private void button_SelectLayer_Click(object sender, System.EventArgs e)
		{
			// The tree lists only single-band rasters from the layer group, with the current
			// raster layer passed in as the preselection.
			var rasterRoot = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new SingleBandRasterClassifier(), null);

			var window = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, rasterRoot, SelectFromTreeMode.Single, 1, 100, rasterLayer);

			if (window.ShowDialogEx() == DialogResult.OK)
			{
				this.setRasterLayer(window.SelectedObject as RasterLayer);
			}
		}

		private void button_cancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void buttonSelectPointLayers_Click(object sender, EventArgs e)
		{
			// Only PointLayers flagged UseForViewShed from the graphics group are offered, and
			// several may be picked; the current selection is passed back in.
			var rasterRoot = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.GraphicsGroup, new PredicateLayerClassifier(l => l is PointLayer pl && pl.UseForViewShed), null);

			var window = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, rasterRoot, SelectFromTreeMode.Multiple, 1, 100, pointLayers);

			if (window.ShowDialogEx() == DialogResult.OK)
			{
				this.setPointLayers(window.SelectedObjects);
			}
		}

		/// <summary>
		/// Rebuilds the list and the "name; name; " text from the dialog result. If Cast meets a
		/// non-PointLayer, the error is logged, pointLayers keeps its old value and the text may be
		/// partly filled.
		/// </summary>
		private void setPointLayers(object[] selectedObjects)
		{
			try
			{
				this.textBoxPointLayers.Text = string.Empty;
				var layers = new List<PointLayer>();
				foreach (var item in selectedObjects.Cast<PointLayer>())
				{
					layers.Add(item);

					this.textBoxPointLayers.Text += item.Name + "; ";
				}

				this.pointLayers = layers.ToArray();
				// Individual results only make sense with more than one point, so the checkbox is
				// enabled only then.
				this.checkBoxIndividualResults.Enabled = pointLayers.Length > 1;
			}
			catch (Exception ex)
			{
				GlobalLog.LogError(ex);
			}
		}

		private void button_browse_Click(object sender, EventArgs e)
		{
			// The point layers are passed to the save dialog only when exactly one is selected; an
			// empty or null result leaves the path unchanged.
			var newFile = BrowseHelpers.BrowseSaveRaster(
				main,
				GuiHelpers.RasterOutputRestoreKey,
				"ViewShed",
				pointLayers != null && pointLayers.Length == 1 ? pointLayers : null);

			if (!string.IsNullOrEmpty(newFile))
				this.textBox_file.Text = newFile;
		}

		private void radioButton_Input_CheckedChanged(object sender, EventArgs e)
		{
			// Only radioButton_InputDEM is wired to this handler; it fires on both check and
			// uncheck, so it covers switching in either direction.
			this.textBox_SelectRasterLayer.Enabled = this.button_SelectRasterLayer.Enabled = radioButton_InputRasterLayer.Checked;
			setCellsizeAndRasterSize();
		}

		/// <summary>
		/// Raster-layer mode takes that layer's smallest cell size, but only while the layer is
		/// still in the table of contents. DEM mode takes the smallest across all DEM layers, e.g.
		/// 10 for DEMs of 10 and 30. Otherwise the text is cleared, which also clears the raster
		/// size through TextChanged.
		/// </summary>
		private void setCellsizeAndRasterSize()
		{
			double? cellSize = null;
			if (radioButton_InputRasterLayer.Checked)
			{
				if (rasterLayer?.IsCurrentlyInToc ?? false)
				{
					cellSize = rasterLayer.ProjectedLevels.FullRasterInfo.MinCellSize;
				}
			}
			else if (radioButton_InputDEM.Checked && main.DemLayers.Any())
			{
				cellSize = main.DemLayers.Min(p => p.ProjectedLevels.FullRasterInfo.MinCellSize);
			}

			this.textBox_cellsize.Text = cellSize?.ToString("R");
		}

		private void ExtentControl1_ExtentChanged(object sender, Extent? extent)
		{
			computeRasterSize();
		}

		private void SpatialReferenceChangedEvent(MapViewerManager manager, ISpatRef newSpatRef)
		{
			// The name is refreshed and the cell size re-derived, since projected cell sizes are
			// read again under the new reference.
			if (newSpatRef != null)
				this.textBox_SpatRef.Text = newSpatRef?.Name.ToString();
			else
				this.textBox_SpatRef.Text = null;

			setCellsizeAndRasterSize();
		}

		/// <summary>
		/// Adding or removing DEMs can change the smallest DEM cell size, so it is recomputed.
		/// </summary>
		private void DEMsChangedEvent(MapViewerManager manager)
		{
			setCellsizeAndRasterSize();
		}

		private void CellsizeChangedEvent(object sender, EventArgs e)
		{
			computeRasterSize();
		}

		#region Designer Generated Code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateViewShedForm));
			button_start = new Button();
			btnShowHelp = new Button();
			textBox_targetElevation = new TextBox();
			button_SelectRasterLayer = new Button();
			textBox_SelectRasterLayer = new TextBox();
			button_cancel = new Button();
			label12 = new Label();
			buttonSelectPointLayers = new Button();
			textBoxPointLayers = new TextBox();
			button_browse = new Button();
			label15 = new Label();
			textBox_file = new TextBox();
			label9 = new Label();
			checkBoxIndividualResults = new CheckBox();
			txtRasterSize = new TextBox();
			label18 = new Label();
			toolTip1 = new ToolTip(components);
			labelPyramidLevel = new Label();
			radioButton_InputRasterLayer = new RadioButton();
			radioButton_InputDEM = new RadioButton();
			label1 = new Label();
			comboBox_Quality = new ComboBox();
			label2 = new Label();
			extentControl1 = new ExtentControl();
			textBox_cellsize = new TextBox();
			label3 = new Label();
			textBox_SpatRef = new TextBox();
			label8 = new Label();
			label4 = new Label();
			SuspendLayout();
			// 
			// button_start
			// 
			resources.ApplyResources(button_start, "button_start");
			button_start.Name = "button_start";
			button_start.UseVisualStyleBackColor = true;
			button_start.Click += button_start_Click;
			// 
			// btnShowHelp
			// 
			resources.ApplyResources(btnShowHelp, "btnShowHelp");
			btnShowHelp.Cursor = Cursors.Hand;
			btnShowHelp.FlatAppearance.BorderSize = 0;
			btnShowHelp.FlatAppearance.MouseDownBackColor = Color.Transparent;
			btnShowHelp.FlatAppearance.MouseOverBackColor = Color.Transparent;
			btnShowHelp.Image = ResLibViewerImages.help_unselected;
			btnShowHelp.Name = "btnShowHelp";
			btnShowHelp.TabStop = false;
			btnShowHelp.UseVisualStyleBackColor = false;
			// 
			// textBox_targetElevation
			// 
			resources.ApplyResources(textBox_targetElevation, "textBox_targetElevation");
			textBox_targetElevation.Name = "textBox_targetElevation";
			// 
			// button_SelectRasterLayer
			// 
			resources.ApplyResources(button_SelectRasterLayer, "button_SelectRasterLayer");
			button_SelectRasterLayer.Image = ResLibViewerImages.select_layer_small;
			button_SelectRasterLayer.Name = "button_SelectRasterLayer";
			button_SelectRasterLayer.UseVisualStyleBackColor = true;
			button_SelectRasterLayer.Click += button_SelectLayer_Click;
			// 
			// textBox_SelectRasterLayer
			// 
			resources.ApplyResources(textBox_SelectRasterLayer, "textBox_SelectRasterLayer");
			textBox_SelectRasterLayer.BackColor = Color.FromArgb(235, 240, 245);
			textBox_SelectRasterLayer.Name = "textBox_SelectRasterLayer";
			textBox_SelectRasterLayer.ReadOnly = true;
			// 
			// button_cancel
			// 
			resources.ApplyResources(button_cancel, "button_cancel");
			button_cancel.Name = "button_cancel";
			button_cancel.UseVisualStyleBackColor = true;
			button_cancel.Click += button_cancel_Click;
			// 
			// label12
			// 
			resources.ApplyResources(label12, "label12");
			label12.Name = "label12";
			// 
			// buttonSelectPointLayers
			// 
			resources.ApplyResources(buttonSelectPointLayers, "buttonSelectPointLayers");
			buttonSelectPointLayers.Image = ResLibViewerImages.select_layer_small;
			buttonSelectPointLayers.Name = "buttonSelectPointLayers";
			buttonSelectPointLayers.UseVisualStyleBackColor = true;
			buttonSelectPointLayers.Click += buttonSelectPointLayers_Click;
			// 
			// textBoxPointLayers
			// 
			resources.ApplyResources(textBoxPointLayers, "textBoxPointLayers");
			textBoxPointLayers.BackColor = Color.FromArgb(235, 240, 245);
			textBoxPointLayers.Name = "textBoxPointLayers";
			textBoxPointLayers.ReadOnly = true;
			// 
			// button_browse
			// 
			resources.ApplyResources(button_browse, "button_browse");
			button_browse.Name = "button_browse";
			button_browse.UseVisualStyleBackColor = true;
			button_browse.Click += button_browse_Click;
			// 
			// label15
			// 
			resources.ApplyResources(label15, "label15");
			label15.Name = "label15";
			// 
			// textBox_file
			// 
			resources.ApplyResources(textBox_file, "textBox_file");
			textBox_file.Name = "textBox_file";
			// 
			// label9
			// 
			resources.ApplyResources(label9, "label9");
			label9.Name = "label9";
			// 
			// checkBoxIndividualResults
			// 
			resources.ApplyResources(checkBoxIndividualResults, "checkBoxIndividualResults");
			checkBoxIndividualResults.Name = "checkBoxIndividualResults";
			checkBoxIndividualResults.UseVisualStyleBackColor = true;
			// 
			// txtRasterSize
			// 
			txtRasterSize.BackColor = Color.FromArgb(235, 240, 245);
			resources.ApplyResources(txtRasterSize, "txtRasterSize");
			txtRasterSize.Name = "txtRasterSize";
			txtRasterSize.ReadOnly = true;
			// 
			// label18
			// 
			resources.ApplyResources(label18, "label18");
			label18.Name = "label18";
			// 
			// labelPyramidLevel
			// 
			resources.ApplyResources(labelPyramidLevel, "labelPyramidLevel");
			labelPyramidLevel.Name = "labelPyramidLevel";
			// 
			// radioButton_InputRasterLayer
			// 
			resources.ApplyResources(radioButton_InputRasterLayer, "radioButton_InputRasterLayer");
			radioButton_InputRasterLayer.Name = "radioButton_InputRasterLayer";
			radioButton_InputRasterLayer.UseVisualStyleBackColor = true;
			// 
			// radioButton_InputDEM
			// 
			resources.ApplyResources(radioButton_InputDEM, "radioButton_InputDEM");
			radioButton_InputDEM.Checked = true;
			radioButton_InputDEM.Name = "radioButton_InputDEM";
			radioButton_InputDEM.TabStop = true;
			radioButton_InputDEM.UseVisualStyleBackColor = true;
			radioButton_InputDEM.CheckedChanged += radioButton_Input_CheckedChanged;
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// comboBox_Quality
			// 
			comboBox_Quality.FormattingEnabled = true;
			resources.ApplyResources(comboBox_Quality, "comboBox_Quality");
			comboBox_Quality.Name = "comboBox_Quality";
			// 
			// label2
			// 
			resources.ApplyResources(label2, "label2");
			label2.Name = "label2";
			// 
			// extentControl1
			// 
			extentControl1.BorderStyle = BorderStyle.FixedSingle;
			resources.ApplyResources(extentControl1, "extentControl1");
			extentControl1.Name = "extentControl1";
			// 
			// textBox_cellsize
			// 
			resources.ApplyResources(textBox_cellsize, "textBox_cellsize");
			textBox_cellsize.Name = "textBox_cellsize";
			textBox_cellsize.TextChanged += CellsizeChangedEvent;
			// 
			// label3
			// 
			resources.ApplyResources(label3, "label3");
			label3.Name = "label3";
			// 
			// textBox_SpatRef
			// 
			resources.ApplyResources(textBox_SpatRef, "textBox_SpatRef");
			textBox_SpatRef.Name = "textBox_SpatRef";
			textBox_SpatRef.ReadOnly = true;
			// 
			// label8
			// 
			resources.ApplyResources(label8, "label8");
			label8.Name = "label8";
			// 
			// label4
			// 
			resources.ApplyResources(label4, "label4");
			label4.Name = "label4";
			// 
			// CreateViewShedForm
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(label4);
			Controls.Add(label8);
			Controls.Add(textBox_SpatRef);
			Controls.Add(label3);
			Controls.Add(textBox_cellsize);
			Controls.Add(extentControl1);
			Controls.Add(label2);
			Controls.Add(comboBox_Quality);
			Controls.Add(label1);
			Controls.Add(radioButton_InputDEM);
			Controls.Add(radioButton_InputRasterLayer);
			Controls.Add(txtRasterSize);
			Controls.Add(label18);
			Controls.Add(checkBoxIndividualResults);
			Controls.Add(button_browse);
			Controls.Add(label15);
			Controls.Add(textBox_file);
			Controls.Add(buttonSelectPointLayers);
			Controls.Add(textBoxPointLayers);
			Controls.Add(label12);
			Controls.Add(label9);
			Controls.Add(button_cancel);
			Controls.Add(button_SelectRasterLayer);
			Controls.Add(textBox_SelectRasterLayer);
			Controls.Add(textBox_targetElevation);
			Controls.Add(btnShowHelp);
			Controls.Add(button_start);
			Controls.Add(labelPyramidLevel);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "CreateViewShedForm";
			ResumeLayout(false);
			PerformLayout();
		}
		#endregion

	}
}
