/*
 * Shows one histogram control per raster band in a flow panel and, when transfer settings are
 * given, lets the user reshape each band's transfer function with tools and preset buttons. A
 * single HistogramViewerManager, created in each constructor and disposed on closing, owns the
 * controls, the shared target range, the extent history and the toolbar tools. The preset handlers
 * share one sequence: pick the controls to change from comboBoxSetFunction, gather band statistics
 * and return on any error, call newTransferFunction(true), then replace each control's points and
 * call UpdateFunction(false). newTransferFunction forwards to the NewTransferFunction event only
 * when immediate update is on or its checkbox is hidden. buttonUpdate raises that event by hand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.MapTools;
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibViewer.HistogramViewer
{
	public partial class HistogramViewerForm : Form, IHistogramViewerForm
	{
		/// <summary>
		/// Help topic used by the constructor that edits transfer functions.
		/// </summary>
		public const string HelpTopicCustomStretch = "HistogramViewerCustomStretch";

		/// <summary>
		/// Help topic used by the view-only constructor.
		/// </summary>
		public const string HelpTopicHistogram = "HistogramViewerHistogram";

		/// <summary>
		/// Static, so the grid checkbox state carries over to forms opened later. It is applied
		/// only when TransferFunctions is set.
		/// </summary>
		private static bool showGrid;

		/// <summary>
		/// Owns the histogram controls that the histograms property returns.
		/// </summary>
		private readonly HistogramViewerManager manager;

		/// <summary>
		/// Used in the window title and in the default export file name.
		/// </summary>
		private readonly string histName;

		public delegate void NewTransferFunctionEventHandler(RasterTransferFunctionsSettings rasterTransferFunctions, bool createUndoStep);

		/// <summary>
		/// Null when the view-only constructor is used. InitToolsAndLayerStates decides on this
		/// whether the editing tools are offered.
		/// </summary>
		public RasterTransferFunctionsSettings TransferFunctions { get; }

		public MapCommands.LastExtentCommand LastExtentCommand { get; private set; }

		public MapCommands.NextExtentCommand NextExtentCommand { get; private set; }

		public MapCommands.ZoomToFullExtentCommand ZoomToFullExtentCommand { get; private set; }

		/// <summary>
		/// With no manager this returns a new empty list, so loops over it run zero times. Handlers
		/// that narrow the set take a ToList copy first.
		/// </summary>
		private List<HistogramViewerControl> histograms
		{
			get { return manager?.HistogramViewerControls ?? new List<HistogramViewerControl>(); }
		}

		/// <summary>
		/// Control height in unscaled pixels when more than one control is shown. The grow and
		/// shrink buttons change it in steps of 20.
		/// </summary>
		private int histHeight = 260;

		/// <summary>
		/// Readonly, but the constructors combine it over the bands. One band without a standard
		/// deviation hides button_stddev.
		/// </summary>
		private readonly bool validStdDev = true;

		private readonly bool canGetHist = true;

		public Form Form => this;

		public event NewTransferFunctionEventHandler NewTransferFunction;

		/// <summary>
		/// View-only variant: one control per listed band, no transfer functions, so the editing
		/// and preset controls are hidden.
		/// </summary>
		public HistogramViewerForm(string name, IRasterStatsProvider stats, IEnumerable<int> bands, int rasterWidth, int rasterHeight)
		{
			InitializeComponent();
			GuiHelpers.FixDpiScalingIssues(this);
			if (!string.IsNullOrEmpty(name))
			{
				Text = ResLibGoStrings.Histogram + ": " + name;
			}

			histName = name;

			// Target minimum 0 with a range of 255.
			manager = new HistogramViewerManager(this, 0, 255);
			foreach (var band in bands)
			{
				var histCtrl = new HistogramViewerControl(stats.GetBandStatsProvider(band), band, rasterWidth, rasterHeight);
				histCtrl.Init(manager);
				flowLayoutPanel1.Controls.Add(histCtrl);
			}

			comboBoxApplyToOther.Visible =
				button_ApplyToAllChannels.Visible =

					toolStripButtonExport.Visible = toolStripButtonImport.Visible = panel_options.Visible = false;

			// Grow and shrink only matter when the controls are stacked.
			toolStripButtonGrow.Visible = toolStripButtonShrink.Visible = histograms.Count > 1;
			// Setting Checked raises checkBox_show_Hist_CheckedChanged, which shows the cumulative
			// option and enables the histogram on each control already added.
			checkBox_show_Hist.Checked = true;

			checkBox_show_Hist.Visible = false;

			// The cumulative box takes the place of the hidden show checkbox.
			checkBox_cumulative.Location = checkBox_show_Hist.Location;

			if (histograms.Count > 2)
				Height = (int)(923 * GuiHelpers.DpiScaling);

			InitToolsAndLayerStates();

			HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, HelpTopicHistogram);
		}

		public HistogramViewerForm(string name, RasterTransferFunctionsSettings rasterTransferFunctions, IRasterStatsProvider stats, int[] bandMapping,
			ColorRamp colorRamp, double targetMax = 255, double targetMin = 0, int rasterWidth = 0, int rasterHeight = 0)
		{
			InitializeComponent();
			GuiHelpers.FixDpiScalingIssues(this);
			if (!string.IsNullOrEmpty(name))
			{
				Text = ResLibGoStrings.Histogram + ": " + name;
			}

			histName = name;

			TransferFunctions = rasterTransferFunctions;

			// The manager gets the target minimum and the span. With the defaults 0 and 255 that
			// gives a minimum of 0 and a range of 255.
			manager = new HistogramViewerManager(this, targetMin, targetMax - targetMin);
			// Without a colour ramp each band of the transfer settings may get its own control,
			// built with a ramp made here.
			if (colorRamp == null)
			{
				for (var i = 0; i < rasterTransferFunctions.bandTransferSettings.Length; i++)
				{
					// Without a mapping every band is shown. With a mapping only the bands it
					// references are shown.
					var useBand = bandMapping == null;
					// For each mapping slot j from 0 to 3 that points at band i, slots 0 to 2
					// write 255 to index 6 - j, and slot 3 clears index 3. Example: bandMapping[2]
					// == i writes index 4. bandMapping must hold at least four entries.
					var colorRampData = new byte[] { 0, 0, 0, 255, 0, 0, 0, 255 };
					byte colorRampColor = 255;
					if (bandMapping != null)
					{
						for (byte j = 0; j < 4; j++)
						{
							if (bandMapping[j] == i)
							{
								useBand = true;
								if (j < 3)
									colorRampData[6 - j] = colorRampColor;
								else
									colorRampData[3] = 0;
							}
						}
					}
					else
					{
						// Without a mapping indices 4, 5 and 6 are all set.
						colorRampData[6] = colorRampColor;
						colorRampData[5] = colorRampColor;
						colorRampData[4] = colorRampColor;
					}
					if (useBand)
					{
						var cr = new ColorRamp(colorRampData);
						var bandStats = stats.GetBandStatsProvider(i);
						var histCtrl = new HistogramViewerControl(rasterTransferFunctions.bandTransferSettings[i], bandStats, cr, i, null, rasterWidth, rasterHeight);
						histCtrl.NewTransferFunction += newTransferFunction;
						histCtrl.Init(manager);
						flowLayoutPanel1.Controls.Add(histCtrl);
						// Combined over all shown bands: one band that cannot give the value turns
						// the feature off.
						validStdDev &= bandStats.CanGetStdDev;
						canGetHist &= bandStats.CanGetHist;
					}
				}
			}
			else
			{
				// With a given ramp only one control is made, for the band in mapping slot 0, or
				// band 0 when there is no mapping.
				int zeroBand = bandMapping != null ? bandMapping[0] : 0;
				var bandStats = stats.GetBandStatsProvider(zeroBand);
				var histCtrl = new HistogramViewerControl(rasterTransferFunctions.bandTransferSettings[zeroBand], bandStats, colorRamp, zeroBand, null, rasterWidth, rasterHeight);
				histCtrl.NewTransferFunction += newTransferFunction;
				histCtrl.Init(manager);
				flowLayoutPanel1.Controls.Add(histCtrl);
				validStdDev = bandStats.CanGetStdDev;
				canGetHist = bandStats.CanGetHist;
			}
			// Only the cache is read here, so opening the form computes nothing. If any control
			// lacks a cached histogram, or has no stats at all, the show checkbox starts
			// unchecked.
			var histDataAvailable = true;
			if (canGetHist)
			{
				foreach (var h in histograms)
				{
					if (h.BandStatsProvider.TryGetStats(true, GetStatsMode.CacheOnly)?.hist == null)
					{
						histDataAvailable = false;
						break;
					}
				}
			}

			button_stddev.Visible = validStdDev;
			button_equalize.Visible = canGetHist;
			checkBox_show_Hist.Visible = canGetHist;
			// Turning this on raises the show handler, which enables the histograms right away.
			checkBox_show_Hist.Checked = canGetHist && histDataAvailable;
			// The immediate-update option is offered only when histograms cannot be obtained. The
			// manual update button is visible only while immediate update is off.
			checkBoxImmediateUpdate.Visible = !canGetHist;
			buttonUpdate.Visible = !canGetHist && !checkBoxImmediateUpdate.Checked;

			if (histograms.Count < 2)
			{
				comboBoxApplyToOther.Visible = comboBoxSetFunction.Visible = false;
				button_ApplyToAllChannels.Visible = false;
				toolStripButtonGrow.Visible = toolStripButtonShrink.Visible = false;
			}
			else
			{
				comboBoxApplyToOther.DataSource = histograms.ToList();
				comboBoxApplyToOther.DisplayMember = "ItemName";

				// "All" comes first. The preset handlers act on a single control only when the
				// selected item is a HistogramViewerControl, so "All" leaves every control
				// affected.
				List<INamedItem> namesList = new List<INamedItem>();
				namesList.Add(new NamedItem(ResLibViewerStrings.All));
				namesList.AddRange(histograms);
				comboBoxSetFunction.DataSource = namesList;
				comboBoxSetFunction.DisplayMember = "ItemName";
			}

			if (histograms.Count > 2)
				Height = (int)(1005 * GuiHelpers.DpiScaling);

			InitToolsAndLayerStates();
			HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, HelpTopicCustomStretch);
		}

		/// <summary>
		/// Needs the controls already added, because it loops over histograms. Tools are bound to
		/// their toolbar buttons and are not stored here, apart from the three extent commands.
		/// </summary>
		private void InitToolsAndLayerStates()
		{
			var panTool = new PanTool(manager, false, toolStripButton_Pan, null);
			// Pan also serves as the instant-pan tool for the manager's special key.
			manager.SetOtherTool(panTool, manager.SpecialKeyControls.InstantPan);
			new ZoomInTool(manager, false, toolStripButton_ZoomIn, null);
			new ZoomOutTool(manager, false, toolStripButton_ZoomOut, null);

			LastExtentCommand = new MapCommands.LastExtentCommand(manager, false, toolStripButton_lastExtent, null);
			NextExtentCommand = new MapCommands.NextExtentCommand(manager, false, toolStripButton_nextExtent, null);
			ZoomToFullExtentCommand = new MapCommands.ZoomToFullExtentCommand(manager, false, toolStripButton_FullExtent, null);
			// With transfer functions the edit tool starts active. Without them pan starts active
			// and the edit, threshold and grid controls are hidden.
			if (TransferFunctions != null)
			{
				var graphicsEditTool = new TransferFunctionTool(manager, toolStripButton_EditFunction, null, manager.TargetRange, manager.TargetMin);
				graphicsEditTool.Activate();
				new TransferFunctionThresholdTool(manager, toolStripButtonThreshold, null);

				checkBoxGrid.Checked = showGrid;
			}
			else
			{
				panTool.Activate();

				toolStripButton_EditFunction.Visible = toolStripButtonThreshold.Visible = false;
				checkBoxGrid.Visible = buttonGridSettings.Visible = false;
			}

			toolStripButton_decExag.Visible = toolStripButton_incExag.Visible = canGetHist;

			manager.SepVisManager.AddToolStrip(myToolStrip1);
			manager.UpdateMapCommands();

			// Each control checks only its own histogram, stretched histogram and function layers,
			// so it never draws another band's layers.
			foreach (var baseLayer in manager.GraphicsGroup.SubNodes)
			{
				foreach (var hist in histograms)
				{
					hist.MapControl.LayerNodeStates.SetChecked(baseLayer, baseLayer == hist.HistogramLayer || baseLayer == hist.StretchedHistogramLayer || baseLayer == hist.StretchFunctionLayer);
				}
			}

			foreach (var histCtrl in histograms)
			{
				histCtrl.MapControl.CoordinateGridSettings.AutomaticStepSize = false;
				// X step is StatsRange / 4 passed through GetNicerNumber. Y step 0.25 gives four
				// rows over the 0 to 1 output of the functions.
				histCtrl.MapControl.CoordinateGridSettings.StepSizeX = MiscHelpers.GetNicerNumber(manager.StatsRange / 4, 2);
				histCtrl.MapControl.CoordinateGridSettings.StepSizeY = 0.25;
				histCtrl.MapControl.CoordinateGridSettings.Symbology.LinePen =
					QUARONEX.LibGo.Drawing.Vector.Symbology.GetDefaultLineSymbology("Grid", System.Drawing.Color.FromArgb(60, 0, 0, 0)).LinePen;
				histCtrl.MapControl.CoordinateGridSettings.UpdatePropertyVisibility();
			}
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// Hidden option panel: the flow panel is stretched to the bottom of that panel.
			// Otherwise, if the combo box is hidden, it is stretched to the bottom of the combo
			// box.
			if (!panel_options.Visible) //it always must be visible at the beginning, change location of flowLayoutPanel1 afterwards
				flowLayoutPanel1.Height = panel_options.Location.Y + panel_options.Height - flowLayoutPanel1.Location.Y;
			else if (!comboBoxApplyToOther.Visible)
				flowLayoutPanel1.Height = comboBoxApplyToOther.Location.Y + comboBoxApplyToOther.Height - flowLayoutPanel1.Location.Y;

			ResizeHists();

			manager.SuspendDrawing();
			// finally makes drawing resume and the extent queue reset even if linking or zooming
			// throws.
			try
			{
				manager.SetMapControlsLinked(true, LinkType.Extent);
				manager.ZoomToFullExtent(manager.GetActiveOrFirstLinkedMapControl());
			}
			finally
			{
				manager.ResumeDrawing();
				manager.ResetExtentQueue();
			}
		}

		/// <summary>
		/// Transfers is indexed by each control's Band, so it needs an entry for every shown band.
		/// </summary>
		public void RefreshFunctions(RasterTransferFunctions transferFunctions)
		{
			foreach (var histCtrl in histograms)
			{
				histCtrl.RefreshFunction(transferFunctions.Transfers[histCtrl.Band].points);
			}
		}

		private void newTransferFunction(bool createUndoStep)
		{
			// When the checkbox is hidden, changes are always forwarded.
			if (!checkBoxImmediateUpdate.Visible || checkBoxImmediateUpdate.Checked)
				NewTransferFunction?.Invoke(TransferFunctions, createUndoStep);
		}

		private void checkBox_show_Hist_CheckedChanged(object sender, EventArgs e)
		{
			if (checkBox_show_Hist.Checked)
			{
				using (ProcessInfo.Create(out var progressInfo, Text))
				{
					try
					{
						checkBox_cumulative.Visible = true;
						foreach (var histCtrl in histograms)
							histCtrl.EnableHistogram(progressInfo);
					}
					catch (Exception exc)
					{
						// Unchecking raises this handler again on its else branch, which hides the
						// cumulative option and disables every histogram.
						progressInfo.LogError(exc);
						checkBox_show_Hist.Checked = false;
					}
				}
			}
			else
			{
				checkBox_cumulative.Visible = false;
				foreach (var histCtrl in histograms)
					histCtrl.DisableHistogram();
			}
		}

		private void checkBox_cumulative_CheckedChanged(object sender, EventArgs e)
		{
			foreach (var histCtrl in histograms)
				histCtrl.Cumulative = checkBox_cumulative.Checked;
		}

		/// <summary>
		/// Static, so the last accepted factor is offered again in later forms.
		/// </summary>
		private static double stdDevFactor = 2.0;

		private void button_stddev_Click(object sender, EventArgs e)
		{
			var getNumberForm = new GetNumberForm(ResLibGoStrings.Factor, stdDevFactor);
			if (getNumberForm.ShowDialogEx() == DialogResult.OK)
			{
				// A factor of zero or less is rejected before anything changes.
				if (getNumberForm.number <= 0)
				{
					MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, ResLibGoStrings.Factor, icon: MessageBoxExIcon.Exclamation);
					return;
				}

				stdDevFactor = getNumberForm.number;

				var hists = histograms.ToList(); //copy
				if (comboBoxSetFunction.SelectedItem is HistogramViewerControl selectedHist)
				{
					hists = new List<HistogramViewerControl>
						{
							selectedHist
						};
				}

				// All statistics are gathered before any function changes, so a failure leaves
				// every control untouched.
				var stats = new BandStats[hists.Count];
				using (ProcessInfo.Create(out var progressInfo, Text))
				{
					try
					{
						for (var i = 0; i < hists.Count; i++)
						{
							var hist = hists[i];
							stats[i] = hist.GetStats(progressInfo, false, GetStatsMode.UseOrCreateCache);
						}
					}
					catch (Exception exc)
					{
						progressInfo.LogError(exc);
						return;
					}
				}

				newTransferFunction(true);
				for (var i = 0; i < hists.Count; i++)
				{
					var hist = hists[i];
					var bandStats = stats[i];
					hist.TransferFunction.points.Clear();
					// Clamped to the band range. Example: mean 100, stdDev 20, factor 2, min 50,
					// max 170 gives p1 = 60 and p2 = 140, so points (60, 0) and (140, 1).
					var p1 = Math.Max(bandStats.mean - stdDevFactor * bandStats.stdDev, bandStats.min);
					var p2 = Math.Min(bandStats.mean + stdDevFactor * bandStats.stdDev, bandStats.max);

					hist.TransferFunction.points.Add(new DVector2(p1, 0));
					hist.TransferFunction.points.Add(new DVector2(p2, 1.0));
					hist.UpdateFunction(false);
				}
			}
		}

		private void button_minmax_Click(object sender, EventArgs e)
		{
			var hists = histograms.ToList(); //copy
			if (comboBoxSetFunction.SelectedItem is HistogramViewerControl hist)
			{
				hists = new List<HistogramViewerControl>
					{
						hist
					};
			}

			// Starting values let the first band's stats replace them. One shared range is then
			// used for all chosen controls. Example: bands 10..200 and 5..180 give 5..200.
			double globalMin = double.MaxValue, globalMax = double.MinValue;
			using (ProcessInfo.Create(out var progressInfo, Text))
			{
				try
				{
					foreach (var histCtrl in hists)
					{
						var stats = histCtrl.GetStats(progressInfo, false, GetStatsMode.UseOrCreateCache);
						globalMin = Math.Min(globalMin, stats.min);
						globalMax = Math.Max(globalMax, stats.max);
					}
				}
				catch (Exception exc)
				{
					progressInfo.LogError(exc);
					return;
				}
			}

			var f = new MinMaxForm(globalMin, globalMax);
			if (f.ShowDialogEx() == DialogResult.OK)
			{
				newTransferFunction(true);
				globalMin = f.Min;
				globalMax = f.Max;
				foreach (var histCtrl in hists)
				{
					histCtrl.TransferFunction.points.Clear();
					histCtrl.TransferFunction.points.Add(new DVector2(globalMin, 0));
					histCtrl.TransferFunction.points.Add(new DVector2(globalMax, 1));
					histCtrl.UpdateFunction(false);
				}
			}
		}

		private void button_equalize_Click(object sender, EventArgs e)
		{
			var hists = histograms.ToList(); //copy
			if (comboBoxSetFunction.SelectedItem is HistogramViewerControl hist)
			{
				hists = new List<HistogramViewerControl>
					{
						hist
					};
			}
			var stats = new BandStats[hists.Count];
			using (ProcessInfo.Create(out var progressInfo, Text))
			{
				try
				{
					for (var i = 0; i < hists.Count; i++)
					{
						var histCtrl = hists[i];
						// CacheOnly: equalisation uses only histograms already computed. A band
						// without one shows an error and stops the loop.
						stats[i] = histCtrl.GetStats(progressInfo, true, GetStatsMode.CacheOnly);
					}
				}
				catch (Exception exc)
				{
					progressInfo.LogError(exc);
					return;
				}
			}

			newTransferFunction(true);
			for (var j = 0; j < hists.Count; j++)
			{
				var histCtrl = hists[j];
				var bandstats = stats[j];
				var histogram = bandstats.hist;
				if (histogram == null)
				{
					MessageBoxEx.Show(ResLibGoStrings.Could_not_compute_histogram, ResLibGoStrings.Histogram, icon: MessageBoxExIcon.Error);
					return;
				}

				histCtrl.TransferFunction.points.Clear();
				// A point is added each time the summed bin width passes a tenth of the value
				// range, so about ten points. Example: range 0..100 with bins 4 wide gives minDiff
				// 10, and the third bin (xDiff 12) adds a point at its middle with the cumulative
				// fraction so far.
				var minDiff = (bandstats.max - bandstats.min) / 10;
				histCtrl.TransferFunction.points.Add(new DVector2(bandstats.min, 0));
				double countSum = 0;
				for (var i = 0; i < histogram.BinCount; i++) countSum += histogram.GetCount(i);
				// An empty histogram falls back to a straight line from min to max.
				if (countSum == 0)
				{
					histCtrl.TransferFunction.points.Add(new DVector2(bandstats.max, 1));
					histCtrl.UpdateFunction(false);
					continue;
				}

				double xDiff = 0, countSumTemp = 0;
				for (var i = 0; i < histogram.BinCount; i++)
				{
					double bMin, bMax;
					histogram.GetBinBorder(i, out bMin, out bMax);
					var count = histogram.GetCount(i);
					countSumTemp += count;
					xDiff += bMax - bMin;
					if (!(xDiff > minDiff))
						continue;
					histCtrl.TransferFunction.points.Add(new DVector2((bMin + bMax) / 2, countSumTemp / countSum));
					xDiff = 0;
				}

				// After the loop countSumTemp equals countSum, so the last point is (max, 1).
				histCtrl.TransferFunction.points.Add(new DVector2(bandstats.max, countSumTemp / countSum));
				histCtrl.UpdateFunction(false);
			}
		}

		/// <summary>
		/// Static starting gamma passed to the dialog.
		/// </summary>
		private static double gamma = 2.8;

		private void button_gamma_Click(object sender, EventArgs e)
		{
			var hists = histograms.ToList(); //copy
			if (comboBoxSetFunction.SelectedItem is HistogramViewerControl hist)
			{
				hists = new List<HistogramViewerControl>
					{
						hist
					};
			}

			double globalMin = double.MaxValue, globalMax = double.MinValue;
			using (ProcessInfo.Create(out var progressInfo, Text))
			{
				try
				{
					foreach (var histCtrl in hists)
					{
						var stats = histCtrl.GetStats(progressInfo, false, GetStatsMode.UseOrCreateCache);
						globalMin = Math.Min(globalMin, stats.min);
						globalMax = Math.Max(globalMax, stats.max);
					}
				}
				catch (Exception exc)
				{
					progressInfo.LogError(exc);
					return;
				}
			}

			var f = new GammaMinMaxForm(gamma, globalMin, globalMax);
			if (f.ShowDialogEx() == DialogResult.OK)
			{
				newTransferFunction(true);
				foreach (var histCtrl in hists)
				{
					histCtrl.TransferFunction.points.Clear();
					// The dialog's min, max and gamma go to GetTransferFunction, whose points
					// replace the current ones.
					histCtrl.TransferFunction.points.AddRange(StretchHelpers.GetTransferFunction(f.Min, f.Max, f.Gamma, 11));
					histCtrl.UpdateFunction(false);
				}
			}
		}

		private void button_brightContr_Click(object sender, EventArgs e)
		{
			// Raised before the dialog opens, whether or not the dialog is later cancelled.
			newTransferFunction(true);

			var hists = histograms.ToList(); //copy
			if (comboBoxSetFunction.SelectedItem is HistogramViewerControl hist)
			{
				hists = new List<HistogramViewerControl>
					{
						hist
					};
			}

			// Copies of the point lists. The dialog edits the controls directly, and cancelling
			// puts these copies back.
			var oldTransferFunctions = new List<List<DVector2>>();
			foreach (var histCtrl in hists)
			{
				oldTransferFunctions.Add(
				new List<DVector2>(histCtrl.TransferFunction.points));
			}

			if (new BrightnessContrastForm(hists).ShowDialogEx(this) != DialogResult.OK)
			{
				for (var i = 0; i < hists.Count; i++)
				{
					hists[i].TransferFunction.points = oldTransferFunctions[i];
					hists[i].UpdateFunction(false);
				}
			}
		}

		private void button_close_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void button_ApplyToAllChannels_Click(object sender, EventArgs e)
		{
			newTransferFunction(true);
			// Each other control gets the chosen control's points. The chosen one stays as it is.
			if (comboBoxApplyToOther.SelectedItem is HistogramViewerControl chosenHist)
			{
				foreach (var histCtrl in histograms)
				{
					if (chosenHist != histCtrl)
					{
						histCtrl.TransferFunction.points.Clear();
						histCtrl.TransferFunction.points.AddRange(chosenHist.TransferFunction.points);
						histCtrl.UpdateFunction(false);
					}
				}
			}
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			manager.Dispose();
			base.OnFormClosing(e);
		}

		private void toolStripButtonExport_Click(object sender, EventArgs e)
		{
			// Default file name is "TransferFunctions", plus "_" and the histogram name when one
			// is set.
			var name = "TransferFunctions";
			if (!string.IsNullOrEmpty(histName))
				name += "_" + histName;
			var filename = GuiHelpers.BrowseSaveFile("TransferFunctions (*.trf)|*.trf", "trf", null, "TransferFunctions", name);
			if (filename != null)
			{
				// The settings are rooted at the target folder, and the functions are written
				// under a "TransferFunctions" element.
				ExportImportSettings settings = new ExportImportSettings(System.IO.Path.GetDirectoryName(filename));
				var doc = XmlHelper.CreateEmptyDoc();
				XmlHelper.exportValue(settings, doc, doc, "TransferFunctions", TransferFunctions.Create());
				doc.Save(filename);
			}
		}

		private void toolStripButtonImport_Click(object sender, EventArgs e)
		{
			var filename = GuiHelpers.BrowseFile("TransferFunctions (*.trf)|*.trf", 1, null, "TransferFunctions");
			if (filename != null)
			{
				var logger = new ImportErrorLogger();
				try
				{
					ExportImportSettings settings;
					var doc = XmlHelper.LoadFromFile(filename, out settings);
					var xmlElem = doc.SelectSingleNode("TransferFunctions");

					var transferFunctions = RasterTransferFunctions.ImportFromXml(settings, xmlElem, logger);
					if (transferFunctions != null)
					{
						// The imported band count must equal the current one, otherwise nothing
						// changes.
						if (transferFunctions.Transfers.Length != TransferFunctions.bandTransferSettings.Length)
						{
							MessageBoxEx.Show(ResLibViewerStrings.Specified_band_mapping_is_not_valid_, Text, icon: MessageBoxExIcon.Exclamation);
							return;
						}

						newTransferFunction(true);
						foreach (var histCtrl in histograms)
							histCtrl.RefreshFunction(transferFunctions.Transfers[histCtrl.Band].points);
					}
				}
				catch (Exception exc)
				{
					// Errors are collected by the logger and reported once in finally.
					logger.LogException(exc);
				}
				finally
				{
					logger.GlobalLogErrorIfAny();
				}
			}
		}

		private void toolStripButton_incExag_Click(object sender, EventArgs e)
		{
			// Each click multiplies the histogram exaggeration by 1.35. The decrease button
			// divides by the same factor, so one of each returns to the start.
			manager.HistExaggeration *= 1.35;
			manager.RefreshMaps(MapRefresh.Everything);
		}

		private void toolStripButton_decExag_Click(object sender, EventArgs e)
		{
			manager.HistExaggeration /= 1.35;
			manager.RefreshMaps(MapRefresh.Everything);
		}

		private void flowLayoutPanel1_Resize(object sender, EventArgs e)
		{
			ResizeHists();
		}

		/// <summary>
		/// The controls are removed and added again in the same order after sizing, inside one
		/// layout suspension. A single control fills the panel height. Several controls each get
		/// histHeight scaled for DPI.
		/// </summary>
		private void ResizeHists()
		{
			flowLayoutPanel1.SuspendLayout();
			flowLayoutPanel1.Controls.Clear();
			foreach (var histCtrl in histograms)
			{
				var oldExtent = histCtrl.MapControl.MapInfo.Extent;
				histCtrl.Width = flowLayoutPanel1.ClientSize.Width - histCtrl.Margin.Left - histCtrl.Margin.Right;
				if (histograms.Count == 1)
					histCtrl.Height = flowLayoutPanel1.ClientSize.Height - histCtrl.Margin.Top - histCtrl.Margin.Bottom;
				else
					histCtrl.Height = (int)(histHeight * GuiHelpers.DpiScaling);

				// Example: StatsRange 255, control width 510 and height 260 give 255 / 510 * 260 =
				// 130.
				histCtrl.MapControl.CellSizeRatio = manager.StatsRange / histCtrl.MapControl.MapControlWidth * histCtrl.MapControl.MapControlHeight;

				// Restoring the earlier extent keeps the visible value range through the resize.
				histCtrl.MapControl.SetMapExtent(oldExtent);
				flowLayoutPanel1.Controls.Add(histCtrl);
			}

			flowLayoutPanel1.ResumeLayout();
			flowLayoutPanel1.PerformLayout();
		}

		private void toolStripButtonGrow_Click(object sender, EventArgs e)
		{
			histHeight += 20;
			ResizeHists();
		}

		private void toolStripButtonShrink_Click(object sender, EventArgs e)
		{
			// 200 is the floor: from 260, three clicks reach 200 and later clicks do nothing.
			if (histHeight > 200)
			{
				histHeight -= 20;
				ResizeHists();
			}
		}

		private void buttonGridSettings_Click(object sender, EventArgs e)
		{
			// Reads the first control's steps. Y is shown multiplied by TargetRange and divided
			// back on OK. Example: 0.25 * 255 shows 63.75.
			GetDVector2Form f = new GetDVector2Form(ResLayerProperties.StepSize_DisplayName,
				new DVector2(histograms[0].MapControl.CoordinateGridSettings.StepSizeX, histograms[0].MapControl.CoordinateGridSettings.StepSizeY * manager.TargetRange));
			if (f.ShowDialogEx(this) == DialogResult.OK)
			{
				var step = f.Vector;
				step.Y /= manager.TargetRange;
				foreach (var histCtrl in histograms)
				{
					histCtrl.MapControl.CoordinateGridSettings.StepSizeX = step.X;
					histCtrl.MapControl.CoordinateGridSettings.StepSizeY = step.Y;
					histCtrl.MapControl.RefreshMap(MapRefresh.Everything);
				}
			}
		}

		private void checkBoxGrid_CheckedChanged(object sender, EventArgs e)
		{
			// Kept in the static field so later forms start the same way.
			showGrid = checkBoxGrid.Checked;
			foreach (var histCtrl in histograms)
				histCtrl.MapControl.ShowGrid = showGrid;
		}

		private void toolStripButton_incWidth_Click(object sender, EventArgs e)
		{
			foreach (var histCtrl in histograms)
			{
				var oldExtent = histCtrl.MapControl.MapInfo.Extent;
				// The ratio changes first, then the new extent is centred on the old centre, so
				// the change happens around the middle of the view.
				histCtrl.MapControl.CellSizeRatio /= 1.35;
				var newExtent = histCtrl.MapControl.MapInfo.Extent;
				var oldExtentCenter = oldExtent.Center;
				newExtent.CenterAt(ref oldExtentCenter);
				histCtrl.MapControl.SetMapExtent(newExtent);
			}
		}

		private void toolStripButton_defWidth_Click(object sender, EventArgs e)
		{
			// The dialog starts from the first control's X extent, widened outward to whole
			// numbers.
			var minMaxForm = new MinMaxForm(Math.Floor(histograms[0].MapControl.MapInfo.Extent.Min.X), Math.Ceiling(histograms[0].MapControl.MapInfo.Extent.Max.X), toolStripButton_defWidth.Text);
			if (minMaxForm.ShowDialogEx() == DialogResult.OK)
			{
				var wnewMin = minMaxForm.Min;
				var wnewMax = minMaxForm.Max;
				foreach (var histCtrl in histograms)
				{
					var oldExtent = histCtrl.MapControl.MapInfo.Extent;
					// Example: an extent 300 wide and a request of 0..100 divide the ratio by 3.
					// The extent is then centred at 50, keeping the old Y centre.
					histCtrl.MapControl.CellSizeRatio /= oldExtent.Width / (wnewMax - wnewMin);
					var newExtent = histCtrl.MapControl.MapInfo.Extent;
					var center = new DVector2((wnewMin + wnewMax) / 2, newExtent.Center.Y);
					newExtent.CenterAt(ref center);
					histCtrl.MapControl.SetMapExtent(newExtent);
				}
			}
		}

		private void toolStripButton_decWidth_Click(object sender, EventArgs e)
		{
			foreach (var histCtrl in histograms)
			{
				var oldExtent = histCtrl.MapControl.MapInfo.Extent;
				// Same as the increase button, with the factor 1.35 applied the other way.
				histCtrl.MapControl.CellSizeRatio *= 1.35;
				var newExtent = histCtrl.MapControl.MapInfo.Extent;
				var oldExtentCenter = oldExtent.Center;
				newExtent.CenterAt(ref oldExtentCenter);
				histCtrl.MapControl.SetMapExtent(newExtent);
			}
		}

		private void checkBoxImmediateUpdate_CheckedChanged(object sender, EventArgs e)
		{
			// Forwards only when the box is now checked, so checking it sends the current
			// functions right away.
			newTransferFunction(false);
			buttonUpdate.Visible = checkBoxImmediateUpdate.Visible && !checkBoxImmediateUpdate.Checked;
		}

		private void buttonUpdate_Click(object sender, EventArgs e)
		{
			// Raised even when immediate update is off. That is what this button is for.
			NewTransferFunction?.Invoke(TransferFunctions, false);
		}
	}
}
