/*
 * Displays one raster band's histogram as a polygon inside a MapControl and, when a transfer
 * function is supplied, overlays that function, the histogram stretched through it, and color-ramp
 * previews. The constructor loads the band stats and builds the number format and stats label.
 * Init(manager) must run next: it creates the layers and stores the manager, whose
 * HistExaggeration, TargetRange and TargetMin later methods read. SetHistogram records the first
 * and last non-empty bins plus the maximum and total counts, and SetStretchedHistogram reuses
 * those fields, so it must follow SetHistogram. UpdateFunction redraws everything after the
 * transfer function changes and then raises NewTransferFunction.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Layer;
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibViewer.HistogramViewer
{
	/// <summary>
	/// This control visualizes a given histogram and allows to change the function between histogram and color ramp. 
	/// It uses the MapControl as visualization control.
	/// If it is shown with the HistogramViewer tool, the result of the function is shown in 2 ways.
	/// For a quick preview it uses an imediate drawing of the transferfunction column of each displayed pixel and for a definitive 
	/// result it uses the MapControll to draw the scaled histogram above.
	/// Both are colored with the provided color ramp.
	/// </summary>
	public class HistogramViewerControl : UserControl, INamedItem
	{
		/// <summary>
		/// Display format for band values, rebuilt by SetBandStats whenever the stats object
		/// changes; used for the min/max label and the cursor position label.
		/// </summary>
		string numberFormat;
		readonly ColorRamp colorRamp;
		public readonly BandTransferFunctionSettings TransferFunction;
		public readonly IBandStatsProvider BandStatsProvider;
		public readonly int Band;
		readonly int rasterWidth;
		readonly int rasterHeight;
		/// <summary>
		/// Both totals are reset on each SetHistogram pass and divide bar heights and cumulative
		/// heights; fullCount also feeds the NoData count in the stats label.
		/// </summary>
		double maxCount;	// maximum count of the histogram without background
		double fullCount;	// count of the histogram without background
		/// <summary>
		/// One points-table window per control, reused until it is disposed.
		/// </summary>
		CustomTransformCoordinatesForm customTransformCoordinatesForm = null;
		bool showHistogram;
		public BandStats BandStats { get; private set; }
		/// <summary>
		/// Bin indices left out of the counts, maximum and total; null means no bin is excluded.
		/// </summary>
		readonly UniqueList<int> excludeBins;
		/// <summary>
		/// First and last bins with a positive, non-excluded count; -1 until SetHistogram finds
		/// one, and SetStretchedHistogram draws nothing while it is -1.
		/// </summary>
		int startBin = -1;
		int endBin = -1;
		bool cumulative;

		public PolygonLayer HistogramLayer { get; private set; }
		public PolygonLayer StretchedHistogramLayer { get; private set; }
		public StretchFunctionLayer StretchFunctionLayer { get; private set; }

		public event NewTransferFunctionEventHandler NewTransferFunction;
		public delegate void NewTransferFunctionEventHandler(bool createUndoStep);

		public bool ShowHistogram { get { return showHistogram; } }
		/// <summary>
		/// The flag is set first because SetHistogram only builds geometry while it is true; on
		/// failure it is reset before rethrowing, so the control stays in the disabled state.
		/// </summary>
		public void EnableHistogram(ProcessInfo processInfo)
		{
			try
			{
				showHistogram = true;
				SetHistogram(processInfo);
				SetStretchedHistogram();
				mapControl1.RefreshMap(MapRefresh.Everything);
			}
			catch
			{
				showHistogram = false;
				throw;
			}
		}
		/// <summary>
		/// With the flag cleared, SetHistogram sets the histogram geometry to null and
		/// SetStretchedHistogram clears the stretched layer.
		/// </summary>
		public void DisableHistogram()
		{
			showHistogram = false;
			SetHistogram(ProcessInfo.NoDialog);
			SetStretchedHistogram();
			mapControl1.RefreshMap(MapRefresh.Everything);
		}

		/// <summary>
		/// Lets the designer serialize the flag.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool Cumulative
		{
			get
			{
				return cumulative;
			}
			// Rebuilds both histogram polygons in the chosen form, so the layers from Init must
			// already exist.
			set
			{
				cumulative = value;
				SetHistogram(ProcessInfo.NoDialog);
				SetStretchedHistogram();
				mapControl1.RefreshMap(MapRefresh.Everything);
			}
		}

		/// <summary>
		/// Plain histogram view: with no transfer function and no color ramp, the other constructor
		/// switches to the layout without ramp and preview.
		/// </summary>
		public HistogramViewerControl(IBandStatsProvider stats, int band, int rasterWidth, int rasterHeight)
			: this(null, stats, null, band, null, rasterWidth, rasterHeight)
		{
		}

		public HistogramViewerControl(BandTransferFunctionSettings transferFunction, IBandStatsProvider stats, ColorRamp colorRamp, int band, UniqueList<int> excludeBins = null, int rasterWidth = 0, int rasterHeight = 0)
		{
			InitializeComponent();
			GuiHelpers.FixDpiScalingIssues(this);
			BorderStyle = BorderStyle.FixedSingle;
			this.excludeBins = excludeBins;
			this.TransferFunction = transferFunction;
			BandStatsProvider = stats;
			this.rasterWidth = rasterWidth;
			this.rasterHeight = rasterHeight;
			Band = band;
			labelBand.Text = ToString();
			ProcessInfo processInfo;
			// Stats are fetched from the cache, or computed if none are cached, inside a
			// ProcessInfo scope named after the control text.
			using (ProcessInfo.Create(out processInfo, Text))
			{
				SetBandStats(BandStatsProvider.GetStats(processInfo, true, GetStatsMode.UseOrCreateCache));
			}
			this.colorRamp = colorRamp;
			// With a transfer function, the ramp picture shows the whole color ramp bottom to top;
			// for a height of 100, row i=0 samples 0.0 and is drawn at y=99, and i=99 samples 0.99
			// at y=0.
			if (TransferFunction != null)
			{
				pictureBox_preview.Visible = true;
				pictureBox_ramp.Visible = true;
				pictureBox_ramp.Image = new Bitmap(pictureBox_ramp.Width, pictureBox_ramp.Height, PixelFormat.Format32bppArgb);
				var g = Graphics.FromImage(pictureBox_ramp.Image);
				g.FillRectangle(LibGo.WinForms.Helpers.DrawingHelpers.TranspBrush, 0, 0, pictureBox_ramp.Image.Width, pictureBox_ramp.Image.Height);
				Span<double> cols = stackalloc double[4];
				for (int i = 0; i < pictureBox_ramp.Height; i++)
				{
					this.colorRamp.getColor((double)i / pictureBox_ramp.Height, ref cols);
					var colPen = new Pen(
						Color.FromArgb((byte)cols[3], (byte)cols[0], (byte)cols[1], (byte)cols[2]))
					{ MiterLimit = 0 };
					g.DrawLine(colPen, 0, pictureBox_ramp.Height - 1 - i, pictureBox_ramp.Width - 1, pictureBox_ramp.Height - 1 - i);
				}
				g.Dispose();
			}
			else  // adjust the layout for the usage in plain histogram view
			{
				buttonPointsTable.Visible = false;
				pictureBox_preview.Visible = false;
				pictureBox_ramp.Visible = false;
				// Widens the map over the hidden controls; Width and Height use the old Left and
				// Bottom, so Left must be moved last.
				mapControl1.Width += mapControl1.Left - buttonPointsTable.Left;
				mapControl1.Height += buttonPointsTable.Bottom - mapControl1.Bottom;
				mapControl1.Left = buttonPointsTable.Left;
			}
		}

		/// <summary>
		/// Runs only when the provider returns a different stats object. Ranges under 100 get
		/// decimals: range 5 gives (int)(0.699+2.5)=3, so "0.###"; range 0.01 gives (int)(2+2.5)=4,
		/// so "0.####".
		/// </summary>
		void SetBandStats(BandStats stats)
		{
			if (BandStats != stats)
			{
				BandStats = stats;
				string numberFormat = "0";
				if (BandStats.max - BandStats.min < 100)
				{
					numberFormat += ".";
					var start1 = (int)(Math.Abs(Math.Log10(BandStats.max - BandStats.min)) + 2.5);
					for (int i = 0; i < start1; i++)
					{
						numberFormat += "#";
					}
				}
				this.numberFormat = numberFormat;
				SetStatsLabel();
				// Before Init these targets are null and the null-conditional calls skip them.
				StretchFunctionLayer?.UpdateMinMax(BandStats.min, BandStats.max);
				histogramViewerManager?.UpdateStatsMinMax(BandStats.min, BandStats.max);
			}
		}

		/// <summary>
		/// A "~" prefix marks approximate stats; mean and standard deviation appear only if the
		/// provider can give them.
		/// </summary>
		void SetStatsLabel()
		{
			var stats = new StringWriter();
			string app = BandStats.isApprox ? "~" : "";
			if (BandStatsProvider.CanGetStdDev)
			{
				stats.Write(ResLibGoStrings.Mean + ": " + app + BandStats.mean.ToString("0.##") + "     ");
				stats.Write(ResLibGoStrings.StdDev + ": " + app + BandStats.stdDev.ToString("0.###") + "     ");
			}
			stats.Write(ResLibGoStrings.Min + ": " + app + BandStats.min.ToString(numberFormat) + "     ");
			stats.Write(ResLibGoStrings.Max + ": " + app + BandStats.max.ToString(numberFormat) + "     ");
			// NoData count is width times height minus the counted pixels; the long cast keeps,
			// for example, 50000×50000 = 2.5e9 from overflowing int.
			if (rasterWidth != 0 && rasterHeight != 0 && fullCount != 0)
			{
				stats.Write(ResLibViewerStrings.NoData_Count__ + app + ((long)rasterWidth * rasterHeight - fullCount));
			}
			labelStatsValues.Text = stats.ToString();
		}


		public MapControl MapControl { get => mapControl1; }
		HistogramViewerManager histogramViewerManager;
		/// <summary>
		/// Must be called once before enabling the histogram: registers the map with the manager,
		/// creates the histogram layer, adds the stretched and function layers only when a transfer
		/// function exists, and hooks extent changes to redraw the previews.
		/// </summary>
		public void Init(HistogramViewerManager manager)
		{
			histogramViewerManager = manager;
			mapControl1.Init(manager, null, null, null, null, "MapViewer", 0);
			manager.AddMapControl(this);
			HistogramLayer = new PolygonLayer(manager, "histogram", null, Symbology.GetDefaultPolygonSymbology("histogram", Color.LightBlue, Color.LightBlue));
			manager.AddGraphicsLayers(false, HistogramLayer);
			if (TransferFunction != null)
			{
				StretchedHistogramLayer = new PolygonLayer(manager, "stretchedHistogram", null, 
					Symbology.GetDefaultPolygonSymbology("stretchedHistogram", Color.FromArgb(130, Color.IndianRed), Color.FromArgb(130, Color.IndianRed)));
				manager.AddGraphicsLayers(false, StretchedHistogramLayer);
				// The function layer starts with the constructor's band min and max; SetBandStats
				// updates it later.
				StretchFunctionLayer = new StretchFunctionLayer(manager, "TransferFunction", TransferFunction, BandStats.min, BandStats.max, null);
				manager.AddGraphicsLayers(false, StretchFunctionLayer);
			}
			mapControl1.MapExtentChanged += mapControl1_MapExtentChanged;
		}

		/// <summary>
		/// Panning or zooming changes the visible value range, so both preview pictures are
		/// redrawn.
		/// </summary>
		void mapControl1_MapExtentChanged(MapControl mapControl, RasterInformation mapInfo)
		{
			drawColorRamp();
		}

		/// <summary>
		/// Draws the image for the quick preview. This method is also called if the preview size was changed while tool is enabled.
		/// </summary>
		void drawColorRamp()
		{
			// The preview is built from the transfer function for each pixel column across the
			// visible X extent, so it follows the map's zoom.
			if (colorRamp != null && pictureBox_preview.Height > 0)
			{
				pictureBox_preview.Image = new Bitmap(pictureBox_preview.Width, pictureBox_preview.Height, PixelFormat.Format32bppArgb);
				var g = Graphics.FromImage(pictureBox_preview.Image);
				g.FillRectangle(LibGo.WinForms.Helpers.DrawingHelpers.TranspBrush, 0, 0, pictureBox_preview.Image.Width, pictureBox_preview.Image.Height);
				var bandFun = TransferFunction.Create();
				Color[] cols = bandFun.GetColors(mapControl1.MapInfo.Extent.Min.X, mapControl1.MapInfo.Extent.Max.X, pictureBox_preview.Width, colorRamp);
				double diff;
				for (int xx = 0; xx < pictureBox_preview.Width; xx++)
				{
					var colPen = new Pen(cols[xx])
					{ MiterLimit = 0 };
					g.DrawLine(colPen, xx, 0, xx, pictureBox_ramp.Height - 1);
				}
				g.Dispose();
				pictureBox_ramp.Image = new Bitmap(pictureBox_ramp.Width, pictureBox_ramp.Height, PixelFormat.Format32bppArgb);
				g = Graphics.FromImage(pictureBox_ramp.Image);
				g.FillRectangle(LibGo.WinForms.Helpers.DrawingHelpers.TranspBrush, 0, 0, pictureBox_ramp.Image.Width, pictureBox_ramp.Image.Height);
				// Data units per ramp row; for a Y extent of 0..1 and height 200, diff is 0.005,
				// so row 0 samples 1.0 and row 100 samples 0.5, lining the ramp up with the map's
				// Y axis.
				diff = mapControl1.MapInfo.Extent.Height / pictureBox_ramp.Height;
				for (int yy = 0; yy < pictureBox_ramp.Height; yy++)
				{
					var colPen = new Pen(colorRamp.getColor(mapControl1.MapInfo.Extent.Max.Y - yy * diff).ToColor()) { MiterLimit = 0 };
					g.DrawLine(colPen, 0, yy, pictureBox_ramp.Height - 1, yy);
				}
				g.Dispose();
			}
		}

		/// <summary>
		/// This method calculates the polygon to visualize the histogram features.
		/// </summary>
		public void SetHistogram(ProcessInfo processInfo)
		{
			if (showHistogram)
			{
				var points = new List<DVector2>();

				var polyCumulative = new List<DVector2>();
				// Totals and bin bounds are reset so repeated calls don't accumulate.
				fullCount = maxCount = 0;
				startBin = endBin = -1;
				SetBandStats(BandStatsProvider.GetStats(processInfo, true, GetStatsMode.Approximate));
				Histogram bandStats = BandStats.hist;
				if (bandStats == null)
				{
					// Without a histogram, the method returns and leaves the layer geometry as it
					// was.
					return;
				}

				// First pass: for counts [0,3,0,5,0] with no exclusions, startBin=1, endBin=3,
				// maxCount=5 and fullCount=8.
				for (int i = 0; i < bandStats.BinCount; i++)
				{
					if (excludeBins == null || excludeBins.Contains(i) == false)
					{
						var count = bandStats.GetCount(i);
						fullCount += count;
						if (count > maxCount)
						{
							maxCount = count;
						}
						if (count > 0)
						{
							endBin = i;
							if (startBin == -1)
							{
								startBin = i;
							}
						}
					}
				}
				// Every counted bin is empty, so there is no outline to draw.
				if (startBin == -1)
				{
					return;
				}
				bandStats.GetBinBorder(startBin, out double subStart, out double subEnd);
				// The baseline sits twice the duplicate tolerance below zero, so it stays apart
				// from the height-0 corners of empty bins.
				points.Add(new DVector2(subStart, CoordinatePrecision.DefaultProjectedPrecision.PointsDuplicateTol * -2));
				polyCumulative.Add(new DVector2(subStart, CoordinatePrecision.DefaultProjectedPrecision.PointsDuplicateTol * -2));
				ulong count1 = 0;
				double runningTotal = 0;
				// Second pass: each bin adds its left and right corner, giving a step outline.
				// Counts 3,0,5 with maxCount 5 and exaggeration 1 give heights 0.6, 0, 1 and
				// cumulative heights 0.375, 0.375, 1. Excluded bins inside the range count as 0.
				for (int i = startBin; i <= endBin; i++)
				{
					bandStats.GetBinBorder(i, out subStart, out subEnd);
					count1 = 0;
					if (excludeBins == null || excludeBins.Contains(i) == false)
					{
						count1 = bandStats.GetCount(i);
					}
					else
					{
						bandStats.GetCount(i);
					}
					runningTotal += count1;
					points.Add(new DVector2(subStart, count1 / maxCount * histogramViewerManager.HistExaggeration));
					points.Add(new DVector2(subEnd, count1 / maxCount * histogramViewerManager.HistExaggeration));
					polyCumulative.Add(new DVector2(subStart, runningTotal / fullCount * histogramViewerManager.HistExaggeration));
					polyCumulative.Add(new DVector2(subEnd, runningTotal / fullCount * histogramViewerManager.HistExaggeration));
				}
				bandStats.GetBinBorder(endBin, out double _, out subEnd);
				points.Add(new DVector2(subEnd, CoordinatePrecision.DefaultProjectedPrecision.PointsDuplicateTol * -2));
				polyCumulative.Add(new DVector2(subEnd, CoordinatePrecision.DefaultProjectedPrecision.PointsDuplicateTol * -2));
				// Repeating the first point closes the ring.
				points.Add(points[0]);
				polyCumulative.Add(polyCumulative[0]);

				var histPolygon = new DMultiPolygon(ImmutableArray.Create(points.ToArray()), null);
				var polyCumulativeHist = new DMultiPolygon(ImmutableArray.Create(polyCumulative.ToArray()), null);
				// Refreshed here because fullCount changed and the NoData count depends on it.
				SetStatsLabel();
				if (cumulative == false)
				{
					HistogramLayer.Geometry = histPolygon;
				}
				else
				{
					HistogramLayer.Geometry = polyCumulativeHist;
				}
			}
			else
			{
				HistogramLayer.Geometry = null;
			}
		}

		public void SetStretchedHistogram()
		{
			// The layer exists only when Init ran with a transfer function.
			if (StretchedHistogramLayer != null)
			{
				{
					// Uses startBin and endBin from the last SetHistogram, so that method must run
					// first.
					if (showHistogram && startBin != -1)
					{
						var transferFun = TransferFunction.Create();
						var adjustment = new BandTransferFunctionValueAdjustment(transferFun, 1, 0);
						var points = new List<DVector2>();

						var polyCumulative = new List<DVector2>();
						ProcessInfo processInfo;
						using (ProcessInfo.Create(out processInfo, Text))
						{
							SetBandStats(BandStatsProvider.GetStats(processInfo, true, GetStatsMode.Approximate));
						}
						Histogram bandStats = BandStats.hist;
						bandStats.GetBinBorder(startBin, out var histogramMin, out var _);
						bandStats.GetBinBorder(endBin, out var _, out var histogramMax);
						// Use manager HistExaggeration to normalise the distribution height
						Histogram adjustedHistogram = adjustment.AdjustStats(BandStats, excludeBins, endBin - startBin + 1).hist;
						var range = histogramMax - histogramMin;
						points.Add(new DVector2(histogramMin, CoordinatePrecision.DefaultProjectedPrecision.PointsDuplicateTol * -2));
						polyCumulative.Add(new DVector2(histogramMin, CoordinatePrecision.DefaultProjectedPrecision.PointsDuplicateTol * -2));
						ulong count;
						double subStart;
						double subEnd;
						double runningTotal = 0;
						for (int i = 0; i < adjustedHistogram.BinCount; i++)
						{
							adjustedHistogram.GetBinBorder(i, out subStart, out subEnd);
							// Maps a fraction back to band values: with histogramMin 10 and range
							// 20, a border of 0.25 becomes 15.
							subStart = subStart * range + histogramMin;
							subEnd = subEnd * range + histogramMin;
							count = adjustedHistogram.GetCount(i);
							runningTotal += count;
							// Heights use the same maxCount and fullCount as the raw histogram, so
							// both polygons share one vertical scale.
							points.Add(new DVector2(subStart, count / maxCount * histogramViewerManager.HistExaggeration));
							points.Add(new DVector2(subEnd, count / maxCount * histogramViewerManager.HistExaggeration));
							polyCumulative.Add(new DVector2(subStart, runningTotal / fullCount * histogramViewerManager.HistExaggeration));
							polyCumulative.Add(new DVector2(subEnd, runningTotal / fullCount * histogramViewerManager.HistExaggeration));
						}
						// complete the last bin with 0
						points.Add(new DVector2(points[points.Count - 1].X, 0));
						polyCumulative.Add(new DVector2(polyCumulative[polyCumulative.Count - 1].X, 0));
						// Baseline corner at the right end, matching the start corner at
						// histogramMin.
						points.Add(new DVector2(histogramMax, CoordinatePrecision.DefaultProjectedPrecision.PointsDuplicateTol * -2));
						polyCumulative.Add(new DVector2(histogramMax, CoordinatePrecision.DefaultProjectedPrecision.PointsDuplicateTol * -2));
						points.Add(points[0]);
						polyCumulative.Add(polyCumulative[0]);

						var histPolygon = new DMultiPolygon(ImmutableArray.Create(points.ToArray()), null);
						var polyCumulativeHist = new DMultiPolygon(ImmutableArray.Create(polyCumulative.ToArray()), null);
						if (cumulative == false)
						{
							StretchedHistogramLayer.Geometry = histPolygon;
						}
						else
						{
							StretchedHistogramLayer.Geometry = polyCumulativeHist;
						}
					}
					else
					{
						StretchedHistogramLayer.Geometry = null;
					}
				}
			}
		}

		/// <summary>
		/// Gets stats from BandStatsProvider.
		/// </summary>
		/// <param name="withHist">If true and stats do not provide histogram this method calculates histogram.</param>
		/// <param name="statsMode">The mode used to get the stats.</param>
		/// <returns>The current band stats.</returns>
		public BandStats GetStats(ProcessInfo processInfo, bool withHist, GetStatsMode statsMode)
		{
			// Also refreshes the number format, label and min/max listeners when the provider
			// returns a different stats object.
			SetBandStats(BandStatsProvider.GetStats(processInfo, withHist, statsMode));
			return BandStats;
		}

		public void RefreshFunction(DVector2[] bandTransferFunction)
		{
			// Points are replaced only when they differ, which avoids redundant redraws and
			// events; the change creates no undo step.
			if (TransferFunction.Create().IsSame(bandTransferFunction) == false)
			{
				TransferFunction.points.Clear();
				TransferFunction.points.AddRange(bandTransferFunction);
				UpdateFunction(false);
			}
		}

		public string ItemName
		{
			get
			{
				// Shown to the user as a 1-based band number.
				return QUARONEX.LibGo.ResLibGoStrings.Band + " " + (Band + 1).ToString();
			}
		}

		public override string ToString()
		{
			return ItemName;
		}

		void buttonPointsTable_Click(object sender, EventArgs e)
		{
			try
			{
				// A closed or disposed window is recreated; a hidden or minimized one is shown
				// again, restored and focused. Errors are logged rather than thrown to the UI
				// event loop.
				if (customTransformCoordinatesForm == null || customTransformCoordinatesForm.IsDisposed)
				{
					customTransformCoordinatesForm = new CustomTransformCoordinatesForm(this, histogramViewerManager.TargetRange, histogramViewerManager.TargetMin);
					customTransformCoordinatesForm.ShowOnTopOf(FindForm());
				}
				else
				{
					if (customTransformCoordinatesForm.Visible == false)
					{
						customTransformCoordinatesForm.Show(FindForm());
					}
					customTransformCoordinatesForm.Focus();
					if (customTransformCoordinatesForm.WindowState == FormWindowState.Minimized)
					{
						customTransformCoordinatesForm.WindowState = FormWindowState.Normal;
					}
				}
			}
			catch (Exception ex)
			{
				GlobalLog.LogError(ex);
			}
		}

		/// <summary>
		/// Updates all visual parts of this view like map control drawing and the color ramp.
		/// </summary>
		public void UpdateFunction(bool createUndo)
		{
			// Drawing stays suspended while several redraws run, and finally resumes it even when
			// a step fails.
			mapControl1.Main.SuspendDrawing();
			try
			{
				// Runs before the redraw steps, each of which builds a function from
				// TransferFunction.
				TransferFunction.ChangedSettings();
				mapControl1.RefreshMap(MapRefresh.Everything);
				drawColorRamp();
				SetStretchedHistogram();

				if (customTransformCoordinatesForm != null && !customTransformCoordinatesForm.IsDisposed)
				{
					customTransformCoordinatesForm.UpdatePoints();
				}
				// Raised last, after every view is updated; errors in listeners are logged with
				// the rest.
				NewTransferFunction?.Invoke(createUndo);
			}
			catch (Exception ex)
			{
				GlobalLog.LogError(ex);
			}
			finally
			{
				mapControl1.Main.ResumeDrawing();
			}
		}

		public void SetPosLabel(DVector2 v)
		{
			// In the plain view the label shows the cursor's bin range and count; in cumulative
			// mode the counts of all earlier bins are added, so bins [2,4,1] with the cursor in
			// bin 2 give 7 and the label "< end".
			if (TransferFunction == null)
			{
				var bandStats = BandStatsProvider.TryGetStats(true, GetStatsMode.Approximate);
				if (bandStats?.hist != null)
				{
					var bin = bandStats.hist.GetBinIdx(v.X);
					var count = bandStats.hist.GetCount(bin);
					bandStats.hist.GetBinBorder(bin, out var start, out var end);
					string strTr;
					if (cumulative == true)
					{
						for (int i = 0; i < bin; i++)
						{
							count += bandStats.hist.GetCount(i);
						}
						strTr = "< " + end.ToString(numberFormat);
					}
					else
					{
						strTr = "[" + start.ToString(numberFormat) + "; " + end.ToString(numberFormat) + "[";
					}
					label_pos.Text = QUARONEX.LibGo.ResLibGoStrings.Value + ": " + strTr + "   " + QUARONEX.LibGo.ResLibGoStrings.Count + ": " + count.ToString();
				}
				else
				{
					label_pos.Text = v.X.ToString(numberFormat);
				}
			}
			else
			{
				// X is rounded to the displayed precision first, so the mapped value matches the
				// shown number; a transfer result of 0.5 with TargetRange 200 and TargetMin 10
				// gives 110.
				double d = double.Parse(v.X.ToString(numberFormat));
				var val = Round.Int(TransferFunction.Create().Transfer(d) * histogramViewerManager.TargetRange + histogramViewerManager.TargetMin);
				label_pos.Text = v.X.ToString(numberFormat) + " -> " + val.ToString();
			}
		}

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.PictureBox pictureBox_preview;
		private System.Windows.Forms.PictureBox pictureBox_ramp;
		private System.Windows.Forms.Label label_pos;
		private MapControl mapControl1;
		private System.Windows.Forms.Label labelBand;
		private System.Windows.Forms.Button buttonPointsTable;
		private System.Windows.Forms.Label labelStatsValues;
		private System.Windows.Forms.ToolTip toolTip1;

		protected override void Dispose(bool disposing)
		{
			// components owns the tooltip created in InitializeComponent.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout, with positions and sizes taken from the resources; the constructor
		/// later changes the layout for the plain histogram view.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HistogramViewerControl));
			this.label_pos = new System.Windows.Forms.Label();
			this.pictureBox_preview = new System.Windows.Forms.PictureBox();
			this.pictureBox_ramp = new System.Windows.Forms.PictureBox();
			this.labelBand = new System.Windows.Forms.Label();
			this.buttonPointsTable = new System.Windows.Forms.Button();
			this.mapControl1 = new MapControl();
			this.labelStatsValues = new System.Windows.Forms.Label();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox_preview)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox_ramp)).BeginInit();
			this.SuspendLayout();
			// 
			// label_pos
			// 
			resources.ApplyResources(this.label_pos, "label_pos");
			this.label_pos.Name = "label_pos";
			// 
			// pictureBox_preview
			// 
			resources.ApplyResources(this.pictureBox_preview, "pictureBox_preview");
			this.pictureBox_preview.BackColor = System.Drawing.Color.White;
			this.pictureBox_preview.Cursor = System.Windows.Forms.Cursors.Cross;
			this.pictureBox_preview.Name = "pictureBox_preview";
			this.pictureBox_preview.TabStop = false;
			// 
			// pictureBox_ramp
			// 
			resources.ApplyResources(this.pictureBox_ramp, "pictureBox_ramp");
			this.pictureBox_ramp.BackColor = System.Drawing.Color.White;
			this.pictureBox_ramp.Cursor = System.Windows.Forms.Cursors.Cross;
			this.pictureBox_ramp.Name = "pictureBox_ramp";
			this.pictureBox_ramp.TabStop = false;
			// 
			// labelBand
			// 
			resources.ApplyResources(this.labelBand, "labelBand");
			this.labelBand.Name = "labelBand";
			// 
			// buttonPointsTable
			// 
			resources.ApplyResources(this.buttonPointsTable, "buttonPointsTable");
			this.buttonPointsTable.Image = ResLibViewerImages.table;
			this.buttonPointsTable.Name = "buttonPointsTable";
			this.toolTip1.SetToolTip(this.buttonPointsTable, resources.GetString("buttonPointsTable.ToolTip"));
			this.buttonPointsTable.UseVisualStyleBackColor = true;
			this.buttonPointsTable.Click += new System.EventHandler(this.buttonPointsTable_Click);
			// 
			// mapControl1
			// 
			this.mapControl1.AllowDrop = true;
			resources.ApplyResources(this.mapControl1, "mapControl1");
			this.mapControl1.BackColor = System.Drawing.Color.White;
			this.mapControl1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.mapControl1.Name = "mapControl1";
			this.mapControl1.ShowGrid = false;
			// 
			// labelStatsValues
			// 
			resources.ApplyResources(this.labelStatsValues, "labelStatsValues");
			this.labelStatsValues.Name = "labelStatsValues";
			// 
			// HistogramViewerControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.labelStatsValues);
			this.Controls.Add(this.buttonPointsTable);
			this.Controls.Add(this.labelBand);
			this.Controls.Add(this.mapControl1);
			this.Controls.Add(this.pictureBox_preview);
			this.Controls.Add(this.pictureBox_ramp);
			this.Controls.Add(this.label_pos);
			this.Name = "HistogramViewerControl";
			((System.ComponentModel.ISupportInitialize)(this.pictureBox_preview)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox_ramp)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
