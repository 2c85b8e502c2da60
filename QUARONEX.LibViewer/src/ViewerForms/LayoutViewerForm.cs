/*
 * Hosts a page layout editor: a layer tree beside a MapControl, three tool strips and a status
 * bar. After construction, Init must be called. It binds the MapControl to the
 * LayoutViewerManager, attaches a tool or command object to each toolbar item, optionally loads a
 * project and zooms to the full page. Most user actions are passed to that manager, which the form
 * disposes once it has closed. StartPrinting either builds a file printer or asks the printer
 * dialog for a device, then runs the print while the manager is locked and parent drawing is
 * suspended. ShowMessage and a timer show a status text that clears itself.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.MapTools;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.Rendering.Printing;

namespace QUARONEX.LibViewer.ViewerForms;

public partial class LayoutViewerForm : Form
{
	/// <summary>
	/// Assigned only in Init; every handler and InitTools read it, so they need Init to have run
	/// first.
	/// </summary>
	private LayoutViewerManager manager;
	/// <summary>
	/// One timer serves all messages, so a new message replaces the countdown of the one before.
	/// </summary>
	private readonly Timer showMessageTimer;

	public QUARONEX.LibViewer.Layer.LayoutLayer LayoutLayer { get; private set; }
	public MapControl MapControl => this.mapControl;

	/// <summary>
	/// Unlike most tools created in InitTools, these commands are kept in fields; pageScaleCommand
	/// is read by the extent-changed handler.
	/// </summary>
	public QUARONEX.LibViewer.MapCommands.UndoCommand undoCommand;
	public QUARONEX.LibViewer.MapCommands.RedoCommand redoCommand;
	internal QUARONEX.LibViewer.MapCommands.LastExtentCommand lastExtentCommand;
	internal QUARONEX.LibViewer.MapCommands.NextExtentCommand nextExtentCommand;
	internal QUARONEX.LibViewer.MapCommands.ZoomToFullExtentCommand zoomToFullExtentCommand;
	internal QUARONEX.LibViewer.MapCommands.PageScaleCommand pageScaleCommand;

	public LayoutViewerForm()
	{
		this.InitializeComponent();
			
		// Runs after InitializeComponent because it works on the controls that call creates.
		GuiHelpers.FixDpiScalingIssues(this);

		this.showMessageTimer = new Timer();
		this.showMessageTimer.Tick += this.showMessageTimer_Tick;
	}

	public void Init(LayoutViewerManager manager, string printProject, FormLocationAndSize formLocationAndSize)
	{
		this.manager = manager;
		this.LayoutLayer = manager.LayoutLayer;
			
		GuiHelpers.CheckFormIconAndTabOrder(this, TabOrderManager.TabScheme.RightDown);

		// The map control gets the tree and its three node controls, so the tree lists the layers
		// of this map control.
		this.mapControl.Init(this.manager, this._tree, this._nodeCheckBox, this._nodeStateIcon, this._nodeTextBox, "LayoutViewer", 0);

		manager.AddMapControl(this.mapControl);

		new GuiHelpers.SaveFormLocationAndSizeHelper(this, formLocationAndSize);

		// The handler uses pageScaleCommand, which is only assigned in InitTools below.
		this.mapControl.MapExtentChanged += this.mapControl_MapExtentChanged;
			
		// The help button is shown only when a help topic exists for this form's type.
		this.toolStripButton_Help.Available = HelpTopicProvider.ActiveHelp.HasHelpTopic(this.GetType());
			
		this.InitTools();

		// A null or empty project path skips loading, leaving the manager's current layout in
		// place.
		if (!string.IsNullOrEmpty(printProject))
		{
			manager.LoadProject(printProject);
		}

		manager.ZoomToFullExtent(this.mapControl);
		// Called after the initial zoom, so the full-page extent is where the extent queue starts.
		manager.ResetExtentQueue();
	}

	/// <summary>
	/// Keeps the page scale combo box in step with each new map extent.
	/// </summary>
	private void mapControl_MapExtentChanged(MapControl mapControl, LibGo.Raster.RasterInformation mapInfo)
	{
		this.pageScaleCommand.UpdateCurrentScale();
	}

	/// <summary>
	/// Once the form is shown, the three strips are moved into the top panel, each first reset to
	/// the origin.
	/// </summary>
	protected override void OnShown(EventArgs e)
	{
		base.OnShown(e);
			
		this.myToolStrip_Print.Location = new Point(0, 0);
		this.myToolStrip_Graphics.Location = new Point(0, 0);
		this.myToolStrip_Main.Location = new Point(0, 0);
			
		this.toolStripPanel_Top.Controls.Add(this.myToolStrip_Graphics);
		this.toolStripPanel_Top.Controls.Add(this.myToolStrip_Main);
		this.toolStripPanel_Top.Controls.Add(this.myToolStrip_Print);
	}

	/// <summary>
	/// Clears the text and stops, so each ShowMessage call fires this at most once.
	/// </summary>
	private void showMessageTimer_Tick(object sender, EventArgs e)
	{
		this.toolStripStatusLabelMessage.Text = string.Empty;
		this.showMessageTimer.Stop();
	}

	/// <summary>
	/// Timer.Interval must be positive, so timeMs is clamped to at least 1; for example, timeMs 0
	/// gives 1 ms and the text is cleared on the next tick.
	/// </summary>
	public void ShowMessage(string msg, int timeMs)
	{
		this.showMessageTimer.Stop();
		this.toolStripStatusLabelMessage.Text = msg;
		this.showMessageTimer.Interval = Math.Max(1, timeMs);
		this.showMessageTimer.Start();
	}

	private void InitTools()
	{
		// Open and both save buttons are visible only when the "AddData" extension is enabled;
		// several tools below are also given "AddData" as their last argument.
		this.toolStripButton_OpenPrintTemplate.Visible = this.manager.AppConfig.IsExtensionEnabled("AddData");
		this.toolStripButton_Save.Visible = this.manager.AppConfig.IsExtensionEnabled("AddData");
		this.toolStripButton_SaveAs.Visible = this.manager.AppConfig.IsExtensionEnabled("AddData");
			
		// Besides its button, the pan tool is registered with the map as its other tool under the
		// InstantPan key setting.
		var instantPanTool = new PanTool(this.manager, false, this.toolStripButton_Pan, null);
		this.mapControl.Main.SetOtherTool(instantPanTool, this.manager.SpecialKeyControls.InstantPan);

		new ZoomInTool(this.manager, false, this.toolStripButton_ZoomIn, null);
		new ZoomOutTool(this.manager, false, this.toolStripButton_ZoomOut, null);
		this.lastExtentCommand = new LastExtentCommand(this.manager, false, this.toolStripButton_lastExtent, null);
		this.nextExtentCommand = new NextExtentCommand(this.manager, false, this.toolStripButton_nextExtent, null);
		this.zoomToFullExtentCommand = new ZoomToFullExtentCommand(this.manager, false, this.toolStripButton_FullExtent, null);

		new MapControlLayerPanTool(this.manager, false, this.toolStripButton_MapControlLayer, null);
		new MapControlLayerZoomInTool(this.manager, false, this.toolStripButton_ZoomInMapControlLayer, null);
		new MapControlLayerZoomOutTool(this.manager, false, this.toolStripButton_ZoomOutMapControlLayer, null);

		new GraphicsEditTool(this.manager, false, this.toolStripButton_EditGraphicsTool, null);
		new GraphicsRotationTool(this.manager, false, this.toolStripButton_rotate, null);
		new GraphicsPointTool(this.manager, false, this.toolStripButton_DrawPoint, null);
		new GraphicsLineTool(this.manager, false, this.toolStripButton_DrawLine, null);
		new GraphicsRectangleTool(this.manager, false, this.toolStripButton_DrawRectangle, null);
		new GraphicsPolygonTool(this.manager, false, this.toolStripButton_DrawPolygon, null);

		new GraphicsEllipseTool(this.manager, false, this.toolStripButton_DrawCircle, null);
		new GraphicsLabelTool(this.manager, false, this.toolStripButton_AddTextLabel, null);
		new GraphicsTextBlockTool(this.manager, false, this.toolStripButton_AddTextBlock, null);
		new GraphicsImageTool(this.manager, false, this.toolStripButton_AddImage, null);
		new AddMapControlLayerTool(this.manager, false, this.toolStripButton_AddMap, null);
		new AddLegendLayerTool(this.manager, false, this.toolStripButton_AddLegend, null);
		new AddGridCommand(this.manager, false, this.toolStripButton_AddGrid, null, 0.01);
		new GraphicsFeatureAttributeTool(this.manager, false, this.toolStripButton_AddFeatureAttributeLayer, null, "AddData");
		new GraphicsFeatureAttributeBlockTool(this.manager, false, this.toolStripButton_AddFeatureAttributeBlock, null, "AddData");
		new NorthArrowTool(this.manager, false, this.toolStripButton_AddNorthArrow, null);
			
		new ShowGraphicsSymbologyPropertiesCommand(this.manager, false, this.toolStripButton_GraphicsSymbology, null);

		this.undoCommand = new UndoCommand(this.manager, false, this.toolStripButton_Undo, null);
		this.redoCommand = new RedoCommand(this.manager, false, this.toolStripButton_Redo, null);
		new FeatureSelectInLayoutTool(this.manager, false, this.toolStripButtonSelectFeatures, null, "AddData");
		new ClearFeatureSelectionInLayoutCommand(this.manager, false, this.toolStripButtonClearFeatureSelection, null, "AddData");

		// Print commands receive the form itself rather than the manager.
		new PrintCommand(this, false, this.toolStripButton_Print, null);
		new PrintToFileCommand(this, false, this.toolStripButton_ExportPrint, null);
		new PosterPrintCommand(this, false, this.toolStripButton_PosterPrint, null);
		new BatchPrintCommand(this, false, this.toolStripButton_BatchPrintFeatureClass, null, "AddData");
		new BatchPrintLayersCommand(this, false, this.toolStripMenuItemBatchPrintLayers, null, "AddData");

		// Only this command is bound to a combo box instead of a button.
		this.pageScaleCommand = new PageScaleCommand(this.manager, false, this.toolStripComboBox_pageScale);

		this.manager.SepVisManager.AddToolStrip(this.myToolStrip_Graphics);
		this.manager.SepVisManager.AddToolStrip(this.myToolStrip_Main);
		this.manager.SepVisManager.AddToolStrip(this.myToolStrip_Print);
	}

	/// <summary>
	/// The manager receives the closing event args before the base class raises FormClosing.
	/// </summary>
	protected override void OnFormClosing(FormClosingEventArgs e)
	{
		this.manager.OnClosing(e);
		base.OnFormClosing(e);
	}

	/// <summary>
	/// The map is told it has closed before the manager is disposed; after this the manager must
	/// not be used.
	/// </summary>
	protected override void OnFormClosed(FormClosedEventArgs e)
	{
		this.mapControl.Main.OnMapClosed(this.mapControl);
		this.manager.Dispose();
		base.OnFormClosed(e);
	}

	protected override void OnResizeBegin(EventArgs e)
	{
		this.mapControl.OnResizeBegin(e);
		base.OnResizeBegin(e);
	}

	protected override void OnResizeEnd(EventArgs e)
	{
		this.mapControl.OnResizeEnd(e);
		base.OnResizeEnd(e);
	}

	private void toolStripButton_ShowTOC_Click(object sender, EventArgs e)
	{
		// CheckOnClick has already flipped Checked when Click runs, so an unchecked button
		// collapses the tree panel.
		this.splitContainer1.Panel1Collapsed = !this.toolStripButton_ShowTOC.Checked;
	}

	private void toolStripButton_PageSetup_Click(object sender, EventArgs e)
	{
		// The dialog starts from the layout's current paper size, orientation and rasterize flags;
		// Cancel changes nothing.
		var frm = new SelectPaperSizeForm(this.LayoutLayer.PaperSize, this.LayoutLayer.Landscape, this.LayoutLayer.RasterizeAll, this.LayoutLayer.RasterizeMapControlLayer);
		if (frm.ShowDialogEx(this) == DialogResult.OK)
		{
			// Applies the new paper and flags, zooms to the whole page, then marks the project as
			// changed.
			this.manager.ApplyPaperSize(frm.SelectedPaperSize, frm.Landscape);
			this.LayoutLayer.RasterizeAll = frm.RasterizeAll;
			this.LayoutLayer.RasterizeMapControlLayer = frm.RasterizeMaps;
				
			this.manager.ZoomToFullExtent(this.mapControl);

			this.manager.ProjectWasChanged();
		}
	}


	private void toolStripButton_Save_Click(object sender, EventArgs e)
	{
		this.manager.SaveProject(false);
	}

	private void toolStripButton_SaveAs_Click(object sender, EventArgs e)
	{
		this.manager.SaveProject(true);
	}

	private void toolStripButton_OpenPrintTemplate_Click(object sender, EventArgs e)
	{
		// The open-projects tab setting is passed as its integer value.
		this.manager.OpenRecentProject(true, (int)this.manager.OtherSettings.OpenProjectsTab);
	}

	private void toolStripButton_Help_Click(object sender, EventArgs e)
	{
		HelpTopicProvider.ActiveHelp.ShowHelpTopic(this, this.GetType());
	}

	public void StartPrinting(PrintToFileSettings printToFile, IBatchPrintObjects batchPrintObjects)
	{
		// A checked grid layer triggers a prompt. Any answer other than No leaves the loop and
		// prints; No returns without printing. Only the first checked grid is asked about.
		foreach (var node in this.manager.GraphicsGroup.NodeAndRealSubNodes)
		{
			if (node is GridLayer && this.mapControl.LayerNodeStates.IsFullyChecked(node))
			{
				if (MessageBoxEx.Show(ResLibViewerStrings.There_is_a_Grid_Layer_enabled_which_will_be_printed + Environment.NewLine + ResLibViewerStrings.Continue, ResLibViewerStrings.Printing, MessageBoxExButtons.YesNo, MessageBoxExIcon.Question) != MessageBoxExResult.No)
					break;

				return;
			}
		}

		IDocumentPrinter printer = null;

		var settings = DrawMapSettings.CreateDefault(this.mapControl, false, null);

		// A non-null printToFile writes files at its Dpi and path; otherwise printing goes through
		// the printer dialog.
		if (printToFile != null)
		{
			printer = MapPrintHelpers.CreateFilePrinter(settings, batchPrintObjects, printToFile.SinglePageFiles, this.LayoutLayer.PageExtent, printToFile.Dpi, this.LayoutLayer.RasterizeAll, this.LayoutLayer.RasterizeMapControlLayer, this.LayoutLayer.GetPaperSize(), this.LayoutLayer.Landscape, printToFile.FileOrFolderPath, printToFile.FileExtension, RasterCreationOptions.Default, printToFile.ReferenceMapControlLayer, true);
		}
		else
		{
			PrintDocument document = new PrintDocument();
			// StandardPrintController prints without the framework's own progress dialog.
			document.PrintController = new StandardPrintController();
			document.DefaultPageSettings.PaperSize = this.LayoutLayer.GetPaperSize();
			document.DefaultPageSettings.Landscape = this.LayoutLayer.Landscape;

			PrintDialog dialog = new PrintDialog();
			dialog.UseEXDialog = true;
			dialog.Document = document;

			if (dialog.ShowDialogEx() == DialogResult.OK)
			{
				// PrintDocument paper sizes are in hundredths of an inch, so the layout's inch
				// sizes are multiplied by 100 with a tolerance of 1; for example, a layout 8.27
				// wide gives 827 and matches a device width of 826 to 828.
				if (this.LayoutLayer.Landscape == document.DefaultPageSettings.Landscape && Math.Abs(this.LayoutLayer.PaperSize.Width * 100 - document.DefaultPageSettings.PaperSize.Width) <= 1 && Math.Abs(this.LayoutLayer.PaperSize.Height * 100 - document.DefaultPageSettings.PaperSize.Height) <= 1)
				{
					this.manager.SetMapExtent(this.mapControl.MapInfo.Extent, this.mapControl);
					printer = new NormalDocumentPrinter(settings, batchPrintObjects, document, this.LayoutLayer.PageExtent, -1, this.LayoutLayer.RasterizeAll, this.LayoutLayer.RasterizeMapControlLayer);
				}
				else
				{
					// The size or orientation differs, so the device's paper is applied to the
					// layout and the user is asked to check it; printer stays null and nothing
					// prints.
					this.manager.ApplyPaperSize(NamedPaperSize.GetPaperSize(document.DefaultPageSettings.PaperSize.Width / 100.0, document.DefaultPageSettings.PaperSize.Height / 100.0), document.DefaultPageSettings.Landscape);
					this.manager.ZoomToFullExtent(this.mapControl);
					MessageBoxEx.Show(ResLibViewerStrings.Settings_changed__please_recheck_your_layout, ResLibViewerStrings.Printing, MessageBoxExButtons.OK, MessageBoxExIcon.Info);
				}
			}
		}

		// printer is null when the dialog was cancelled or the paper settings were changed.
		if (printer != null)
		{
			// Lock and suspended drawing are undone in reverse order in finally, even if printing
			// throws; exceptions are logged and not rethrown.
			this.manager.EnterLock();
			this.manager.ParentManager.SuspendDrawing();

			try
			{
				using (var pi = ProcessInfo.Create(out var processInfo, ResLibViewerStrings.Printing, true))
					printer.Print(processInfo);
			}
			catch (Exception e)
			{
				GlobalLog.LogError(e);
			}
			finally
			{
				this.manager.ParentManager.ResumeDrawing();
				this.manager.ExitLock();
			}
		}
	}

	public void UpdateGui()
	{
		// The status bar shows the name of the layout's current paper size.
		this.toolStripStatusLabelPageInfo.Text = this.LayoutLayer.PaperSize.Name;
	}
}
