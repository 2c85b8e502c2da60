/*
 * A dialog that collects up to three feature layers and an output path, then writes one GPX file
 * from them. Each picker button builds a layer tree from the manager's layer group, filtered by
 * geometry type, and stores the confirmed layer in its own field. Nothing is exported until Create
 * is clicked. Create reads the checkbox and turns each stored layer into either its selected
 * features or all of its rows. It then passes the three results, together with the map's spatial
 * reference, to the export call. Failures during Create are logged, and the dialog stays open.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using System.ComponentModel;

namespace QUARONEX.LibViewer.Forms
{
    /// <summary>
    /// Dialog that exports up to three chosen layers (points as waypoints, polylines as tracks and
    /// routes) to one GPX file. Any of the three may be left unset.
    /// </summary>
    public class CreateGpxForm : Form
    {
        /// <summary>
        /// Source of the layer group for the pickers and of the spatial reference and
        /// close-on-success setting used by Create. It is also passed to the save-file browse
        /// helper.
        /// </summary>
        private readonly MapViewerManager main;
        /// <summary>
        /// These three fields stay null until a picker confirms a feature layer. Create reads them
        /// only when it runs, so picking or clearing a layer later has no effect until the next
        /// Create.
        /// </summary>
        private FeatureLayer? wayPointsLayer;
        private FeatureLayer? tracksLayer;
        private FeatureLayer? routesLayer;

        private IContainer? components;

        private TextBox textBox_SelectedWayPoints;
        private Button button_SelectWayPoints;
        private CheckBox checkBox_selected;

        private Button button_browse;
        private Label label2;
        private TextBox textBox_file;
        private Label label1;
        private TextBox textBox_SelectedTracks;
        private Button button_SelectTracks;
        private Label label3;
        private TextBox textBox_SelectedRoutes;
        private Button button_SelectRoutes;
        private Label label4;
        private Button btnShowHelp;
        private Button button_create;
        private Button button_cancel;

        public CreateGpxForm(MapViewerManager main)
        {
            this.InitializeComponent();

            // Runs after InitializeComponent so the controls it adjusts already exist.
            GuiHelpers.FixDpiScalingIssues(this);

            this.main = main;

            // The help button is set up by this form's type, so the help topic follows the
            // concrete dialog class.
            LibGo.WinForms.Helpers.HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
        }

        private void button_SelectWayPoints_Click(object sender, EventArgs e)
        {
            // Only point layers are offered for waypoints.
            var root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new TypedFeatureLayerClassifier(new() { GeometryType.Point }));

            var form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, wayPointsLayer);

            // Any other result, such as a cancelled picker, leaves both the stored layer and its
            // text box unchanged.
            if (form.ShowDialogEx() == DialogResult.OK)
            {
                // A confirmed selection that is not a feature layer becomes null and clears the
                // shown name.
                wayPointsLayer = form.SelectedObject as FeatureLayer;

                if (wayPointsLayer != null)
                    textBox_SelectedWayPoints.Text = wayPointsLayer.NameInTOC;
                else
                    textBox_SelectedWayPoints.Text = null;
            }
        }

        private void button_SelectTracks_Click(object sender, EventArgs e)
        {
            // Only polyline layers are offered for tracks, the same filter that routes use.
            var root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new TypedFeatureLayerClassifier(new() { GeometryType.Polyline }));

            var form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, tracksLayer);

            if (form.ShowDialogEx() == DialogResult.OK)
            {
                tracksLayer = form.SelectedObject as FeatureLayer;

                if (tracksLayer != null)
                    textBox_SelectedTracks.Text = tracksLayer.NameInTOC;
                else
                    textBox_SelectedTracks.Text = null;
            }
        }

        private void button_SelectRoutes_Click(object sender, EventArgs e)
        {
            // Routes and tracks offer the same polyline layers, so one layer can be chosen for
            // both.
            var root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new TypedFeatureLayerClassifier(new() { GeometryType.Polyline }));

            var form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, routesLayer);

            if (form.ShowDialogEx() == DialogResult.OK)
            {
                routesLayer = form.SelectedObject as FeatureLayer;

                if (routesLayer != null)
                    textBox_SelectedRoutes.Text = routesLayer.NameInTOC;
                else
                    textBox_SelectedRoutes.Text = null;
            }
        }

        private void button_browse_Click(object sender, EventArgs e)
        {
            // A cancelled browse returns empty, so the previous path is kept.
            var fullPath = BrowseHelpers.BrowseSaveFile("GPX|*.gpx", "gpx", main, "GPXFiles", "Track");

            if (!string.IsNullOrEmpty(fullPath))
            {
                textBox_file.Text = fullPath;
            }
        }

        private void button_create_Click(object sender, EventArgs e)
        {
            try
            {
                // Only an empty path is rejected here. The path itself is left to the export call
                // to accept or fail on.
                if (string.IsNullOrEmpty(textBox_file.Text))
                {
                    // The warning returns before any export, so the chosen layers and the path
                    // stay as they were for a retry.
                    MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    return;
                }

                IEnumerable<FeatureRow>? wayPoints;

                // The selected-only option applies to each layer on its own. An unset layer still
                // yields null here rather than an empty selection.
                if (checkBox_selected.Checked && wayPointsLayer != null)
                {
                    // Once the checkbox is on, a layer with no selected features still takes this
                    // branch. It contributes whatever SelectedFeatures yields, not the whole
                    // layer.
                    wayPoints = wayPointsLayer.SelectedFeatures;
                }
                else
                {
                    // Reached when the checkbox is off or no layer was picked. The whole layer is
                    // passed as its feature rows, or null if none was chosen.
                    wayPoints = wayPointsLayer;
                }

                IEnumerable<FeatureRow>? tracks;

                // The same rule as for waypoints: the checkbox applies only when a tracks layer is
                // set.
                if (checkBox_selected.Checked && tracksLayer != null)
                {
                    tracks = tracksLayer.SelectedFeatures;
                }
                else
                {
                    tracks = tracksLayer;
                }

                IEnumerable<FeatureRow>? routes;

                if (checkBox_selected.Checked && routesLayer != null)
                {
                    routes = routesLayer.SelectedFeatures;
                }
                else
                {
                    routes = routesLayer;
                }

                // Exports in the map's spatial reference. No check is made that any of the three
                // sources is set.
                FeatureTableLoader.CreateNewGpxDataset(textBox_file.Text, main.SpatialReference, wayPoints, tracks, routes);

                // This is reached only if the export returned without throwing, so the message
                // never follows a failed write.
                MessageBoxEx.Show(ResLibViewerStrings.Finished, Text);

                // The dialog closes only after a successful export and only when this setting is
                // on.
                if (main.OtherSettings.CloseToolWindowsOnSuccess)
                    Close();
            }
            catch (Exception ex)
            {
                // Any exception from the export or the messages above is caught here and not
                // rethrown. The dialog stays open with its inputs intact.
                GlobalLog.LogError(ex);
            }
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            // Create never sets DialogResult, so only this button gives callers an explicit Cancel
            // result.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Benutzte Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            // components stays null when the designer added no components.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base dispose runs whether or not components exist, so the controls added to this
            // form are released there.
            base.Dispose(disposing);
        }

        #region from WindowsFormsDesigner

        /// <summary>
        /// The resource manager applies the layout and texts stored for this form type. The three
        /// name boxes are read-only, so only the picker handlers change them. The checkbox has no
        /// handler and is read only when Create runs.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(CreateGpxForm));
            textBox_SelectedWayPoints = new TextBox();
            button_SelectWayPoints = new Button();
            checkBox_selected = new CheckBox();
            button_browse = new Button();
            label2 = new Label();
            textBox_file = new TextBox();
            label1 = new Label();
            textBox_SelectedTracks = new TextBox();
            button_SelectTracks = new Button();
            label3 = new Label();
            textBox_SelectedRoutes = new TextBox();
            button_SelectRoutes = new Button();
            label4 = new Label();
            btnShowHelp = new Button();
            button_create = new Button();
            button_cancel = new Button();
            SuspendLayout();
            // 
            // textBox_SelectedWayPoints
            // 
            textBox_SelectedWayPoints.BackColor = Color.FromArgb(235, 240, 245);
            resources.ApplyResources(textBox_SelectedWayPoints, "textBox_SelectedWayPoints");
            textBox_SelectedWayPoints.Name = "textBox_SelectedWayPoints";
            textBox_SelectedWayPoints.ReadOnly = true;
            // 
            // button_SelectWayPoints
            // 
            button_SelectWayPoints.Image = ResLibViewerImages.select_layer_small;
            resources.ApplyResources(button_SelectWayPoints, "button_SelectWayPoints");
            button_SelectWayPoints.Name = "button_SelectWayPoints";
            button_SelectWayPoints.UseVisualStyleBackColor = true;
            button_SelectWayPoints.Click += button_SelectWayPoints_Click;
            // 
            // checkBox_selected
            // 
            resources.ApplyResources(checkBox_selected, "checkBox_selected");
            checkBox_selected.Name = "checkBox_selected";
            checkBox_selected.UseVisualStyleBackColor = true;
            // 
            // button_browse
            // 
            resources.ApplyResources(button_browse, "button_browse");
            button_browse.Name = "button_browse";
            button_browse.UseVisualStyleBackColor = true;
            button_browse.Click += button_browse_Click;
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // textBox_file
            // 
            resources.ApplyResources(textBox_file, "textBox_file");
            textBox_file.Name = "textBox_file";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // textBox_SelectedTracks
            // 
            textBox_SelectedTracks.BackColor = Color.FromArgb(235, 240, 245);
            resources.ApplyResources(textBox_SelectedTracks, "textBox_SelectedTracks");
            textBox_SelectedTracks.Name = "textBox_SelectedTracks";
            textBox_SelectedTracks.ReadOnly = true;
            // 
            // button_SelectTracks
            // 
            button_SelectTracks.Image = ResLibViewerImages.select_layer_small;
            resources.ApplyResources(button_SelectTracks, "button_SelectTracks");
            button_SelectTracks.Name = "button_SelectTracks";
            button_SelectTracks.UseVisualStyleBackColor = true;
            button_SelectTracks.Click += button_SelectTracks_Click;
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // textBox_SelectedRoutes
            // 
            textBox_SelectedRoutes.BackColor = Color.FromArgb(235, 240, 245);
            resources.ApplyResources(textBox_SelectedRoutes, "textBox_SelectedRoutes");
            textBox_SelectedRoutes.Name = "textBox_SelectedRoutes";
            textBox_SelectedRoutes.ReadOnly = true;
            // 
            // button_SelectRoutes
            // 
            button_SelectRoutes.Image = ResLibViewerImages.select_layer_small;
            resources.ApplyResources(button_SelectRoutes, "button_SelectRoutes");
            button_SelectRoutes.Name = "button_SelectRoutes";
            button_SelectRoutes.UseVisualStyleBackColor = true;
            button_SelectRoutes.Click += button_SelectRoutes_Click;
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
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
            // button_create
            // 
            resources.ApplyResources(button_create, "button_create");
            button_create.Name = "button_create";
            button_create.UseVisualStyleBackColor = true;
            button_create.Click += button_create_Click;
            // 
            // button_cancel
            // 
            resources.ApplyResources(button_cancel, "button_cancel");
            button_cancel.Name = "button_cancel";
            button_cancel.UseVisualStyleBackColor = true;
            button_cancel.Click += button_cancel_Click;
            // 
            // CreateGpxForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(button_cancel);
            Controls.Add(btnShowHelp);
            Controls.Add(button_create);
            Controls.Add(textBox_SelectedRoutes);
            Controls.Add(button_SelectRoutes);
            Controls.Add(label4);
            Controls.Add(textBox_SelectedTracks);
            Controls.Add(button_SelectTracks);
            Controls.Add(label3);
            Controls.Add(textBox_SelectedWayPoints);
            Controls.Add(button_SelectWayPoints);
            Controls.Add(checkBox_selected);
            Controls.Add(button_browse);
            Controls.Add(label2);
            Controls.Add(textBox_file);
            Controls.Add(label1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "CreateGpxForm";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
