/*
 * Collects what a batch print needs: a set of layers, optional label text layers, an optional
 * fixed map scale, and a zoom or center choice for each map control on the layout. The constructor
 * fills the grid from the layout's map control layers, and the two select buttons fill the layer
 * arrays and show their names. OK checks the input, builds a BatchPrintLayers, asks the user to
 * confirm the page count, optionally prepares file output, and then prints through the layout
 * viewer. After printing it resets and disposes the batch object and refreshes both managers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Rendering.Printing;
using QUARONEX.LibViewer.ViewerForms;
using RootWrappedObjectNode = QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes.RootWrappedObjectNode;

namespace QUARONEX.LibViewer.Forms
{
    public partial class BatchPrintLayersForm : Form
    {
        /// <summary>
        /// Stays null until the layer picker returns OK, and OK refuses to go on while it is null.
        /// </summary>
        private BaseLayer[] layers;
        /// <summary>
        /// May stay null. It is passed unchanged to BatchPrintLayers.
        /// </summary>
        private TextLayer[] labelLayers;
        private readonly LayoutViewerForm layoutViewerForm;
        private readonly MapViewerManager parentManager;
        private readonly MapViewerManager layoutMapViewerManager;

        public BatchPrintLayersForm(MapViewerManager layoutMapViewerManager, MapViewerManager parentManager, bool printToFile, LayoutViewerForm layoutViewerForm)
        {
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);

            this.layoutMapViewerManager = layoutMapViewerManager;
            this.parentManager = parentManager;
            this.layoutViewerForm = layoutViewerForm;

            // Only MapControlLayer elements get a grid row; other graphics elements are skipped.
            // OK reads this same list back through DataSource, so the checkbox edits land in these
            // wrapper objects.
            var dataSource = new List<BatchPrintMapControlLayerPositioning>();
            foreach (var layer in layoutMapViewerManager.GraphicsElementLayers)
            {
                var mapControlLayer = layer as MapControlLayer;
                if (mapControlLayer != null)
                    dataSource.Add(new BatchPrintMapControlLayerPositioning(mapControlLayer));
            }
            // Keeps only the three designer columns, which bind to Name, Zoom and Center through
            // DataPropertyName.
            dataGridView_maps.AutoGenerateColumns = false;
            dataGridView_maps.DataSource = dataSource;
            // Prefilled from settings, but the text is only parsed when checkBoxMinScale is
            // checked.
            textBoxMinScale.Text = parentManager.OtherSettings.SpecificMapScale.ToString();

            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
            checkBox_PrintToFile.Checked = printToFile;
        }
        
        // ReSharper disable once UnusedParameter.Local
        private void button_SelectLayer_Click(object sender, System.EventArgs e)
        {
            var rootNode = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(parentManager.LayerGroup, new LayerClassifier());
            // The previous array is handed to the picker before it is cleared below.
            var form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, rootNode, SelectFromTreeMode.PredicateMultiple, 2, 1000, layers);
            // Cleared before the dialog result is known, so cancelling the picker leaves no layers
            // and an empty text box. OK then blocks until a new choice is made.
            layers = null;
            textBox_Layer.Text = string.Empty;
            if (form.ShowDialogEx() == DialogResult.OK)
            {
                layers = form.SelectedObjects.Cast<BaseLayer>().ToArray();
                // Names are appended with a trailing separator, e.g. layers A and B give "A; B; ".
                foreach (var layer in layers)
                    textBox_Layer.Text += layer.Name + "; ";
            }
        }
        
        private void button_OK_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (layers == null)
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    return;
                }

                int? specificMapScale = null;
                if (checkBoxMinScale.Checked)
                {
                    int mapScale;
                    // Empty or non-integer text, e.g. "1:5000", fails the parse and aborts with a
                    // warning. An unchecked box leaves the scale null.
                    if (!int.TryParse(textBoxMinScale.Text, out mapScale))
                    {
                        MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                        return;
                    }
                    specificMapScale = mapScale;
                }
                BatchPrintLayers batchPrintLayers = new BatchPrintLayers(layoutMapViewerManager, layers, labelLayers, specificMapScale);
                var printToFile = checkBox_PrintToFile.Checked;
                // Zoom takes precedence: a row with both boxes ticked goes only into
                // ZoomedMapControlLayer, and a row with neither ticked is left out.
                foreach (BatchPrintMapControlLayerPositioning value in (List<BatchPrintMapControlLayerPositioning>)dataGridView_maps.DataSource)
                {
                    if (value.Zoom)
                        batchPrintLayers.ZoomedMapControlLayer.Add(value.MapControlLayer);
                    else
                    if (value.Center)
                        batchPrintLayers.CenteredMapControlLayer.Add(value.MapControlLayer);
                }

                // The page count is shown before anything is printed. Answering No leaves the
                // dialog without printing.
                if ((MessageBoxEx.Show(batchPrintLayers.PageCount + " " + ResLibViewerStrings.Pages_will_be_printed_ + "\r\n" + ResLibViewerStrings.Continue,
                    ResLibViewerStrings.Batch_Print_Layers,
                    MessageBoxExButtons.YesNo, MessageBoxExIcon.Information)
                    == MessageBoxExResult.Yes))
                {
                    PrintToFileSettings printSettings = null;
                    if (printToFile)
                    {
                        // A null result returns here, before Initialize runs.
                        printSettings = batchPrintLayers.PreparePrintToFile();
                        if (printSettings == null)
                            return;
                    }
                    
                    try
                    {
                        // Initialize must run before StartPrinting. The finally block restores the
                        // map and disposes the batch object even if printing throws; that
                        // exception then reaches the outer catch.
                        batchPrintLayers.Initialize();
                        parentManager.ClearFeatureSelection();
                        layoutViewerForm.StartPrinting(printSettings, batchPrintLayers);
                    }
                    finally
                    {
                        batchPrintLayers.ResetMap();
                        batchPrintLayers.Dispose();
                    }
                    // Refreshes only after the map has been reset, so both views show the restored
                    // state.
                    parentManager.RefreshMaps(MapRefresh.Selection);
                    layoutMapViewerManager.RefreshMaps(MapRefresh.Everything);
                    // Only non-null when printing to a file.
                    printSettings?.OpenResult();

                    if (parentManager.OtherSettings.CloseToolWindowsOnSuccess)
                        Close();
                }
                return;
            }
            catch (System.Exception exception)
            {
                // Any failure from validation through printing is only logged, and the dialog
                // stays open.
                exception.LogError();
            }
        }

        private void button_cancel_Click(object sender, System.EventArgs e)
        {
            // Set before Close so the caller sees Cancel.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void dataGridView_maps_MouseUp(object sender, MouseEventArgs e)
        {
            dataGridView_maps.EndEdit(); // Required for single mouse clicks on checkboxes.
            // Repaints the grid so a toggled checkbox shows at once.
            dataGridView_maps.Invalidate(true);
        }

        private void checkBoxMinScale_CheckedChanged(object sender, System.EventArgs e)
        {
            // The box and its label are enabled or disabled together, following the checkbox.
            textBoxMinScale.Enabled = labelMinScale.Enabled =
                    checkBoxMinScale.Checked;
        }

        private void buttonSelectLayerLabels_Click(object sender, System.EventArgs e)
        {
            // Label layers come from the layout's graphics group, and only objects whose exact
            // type is TextLayer qualify, so subclasses are excluded.
            var rootNode = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(layoutMapViewerManager.GraphicsGroup, new PredicateLayerClassifier(l => l.GetType() == typeof(TextLayer)));
            var form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, rootNode, SelectFromTreeMode.PredicateMultiple, 0, 1000, labelLayers);
            // Same clearing as the layer picker. OK never requires label layers.
            labelLayers = null;
            textBoxLabelLayers.Text = string.Empty;
            if (form.ShowDialogEx() == DialogResult.OK)
            {
                labelLayers = form.SelectedObjects.Cast<TextLayer>().ToArray();
                foreach (var layer in labelLayers)
                    textBoxLabelLayers.Text += layer.Name + "; ";
            }
        }
    }
}
