using System.Windows.Forms;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Drawing.Raster.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.HistogramViewer;
using QUARONEX.LibViewer.MapCommands;
using static ViewerTestHelpers;

/// <summary>
/// What the other project, symbology and inspect tests leave out: File &gt; Save, the histogram viewer's contrast, and the
/// coordinates of a selected feature (Show Coordinates).
/// </summary>
[Collection("Viewer")]
public class ViewerSaveContrastCoordinatesTests(ViewerFixture viewer)
{
    /// <summary>
    /// File &gt; Save: the project saved as p, its layer's transparency then set to 30 and saved with the Save
    /// command (no file dialog: the project keeps its file), reopens from p with 30.
    /// </summary>
    [Fact]
    public void SaveWritesTheChangeToTheProjectsFile()
    {
        viewer.Run(() =>
        {
            var m = viewer.Viewer;
            m.RemoveLayers(m.AllLayers.Where(l => l is QUARONEX.LibViewer.Layer.BaseFeatureLayer || l is QUARONEX.LibViewer.Layer.RasterLayer).ToArray());
            var layer = AddPolygons(viewer, Path.Combine(TempDir(), "parcels.geojson"), ("a", 1, 0, 0, 10, 20));
            string path = Path.Combine(TempDir(), "p" + m.ProjectExtension);
            m.SaveProjectAs(path);
            layer.LayerTransparency = 30;
            m.ArrangeableCommands.Values.OfType<SaveProjectCommand>().First().OnClick(null, EventArgs.Empty);
            m.LoadProject(path);
            Assert.NotSame(layer, m.FeatureLayers.Single());
            Assert.Equal(30, m.FeatureLayers.Single().LayerTransparency);
        });
    }

    /// <summary>
    /// A raster of 0..40 stretched by the user function 0..40; contrast -50 in the histogram viewer's
    /// brightness/contrast form widens the function by 1.5 about its middle 20, to -10..50.
    /// </summary>
    [Fact]
    public void ContrastWidensTheTransferFunction()
    {
        string path = WriteRaster(Path.Combine(TempDir(), "c.rale"), (_, x, _) => 10 * x);
        viewer.Run(() =>
        {
            var layer = Show(viewer, path)[0];
            layer.RendererType = RendererType.Direct;
            layer.StretchType = StretchType.FixedUserFunction;
            layer.StretchFunctions = new RasterTransferFunctions([new BandTransferFunction(new DVector2(0, 0), new DVector2(40, 1))]);
            using (AnswerMessageBoxes([]))
                layer.ShowCustomStretchEditor();
            var histogram = Application.OpenForms.OfType<HistogramViewerForm>().Single();
            Ui.Find<CheckBox>(histogram, "checkBoxImmediateUpdate").Checked = true;
            Ui.WhenShown<BrightnessContrastForm>(f =>
            {
                var contrast = Ui.Find<TextBox>(f, "textBox_contrast");
                contrast.Text = "-50";
                contrast.Focus();
                Ui.Find<TextBox>(f, "textBox_brightness").Focus();
                Ui.Find<Button>(f, "button_OK").PerformClick();
            });
            Ui.Find<Button>(histogram, "button_brightContr").PerformClick();
            Ui.Rethrow();
            histogram.Close();
            Assert.Equal([-10.0, 50.0], layer.StretchFunctions.Transfers[0].points.Select(p => Math.Round(p.X, 6)));
        });
    }

    /// <summary>
    /// Show Coordinates with parcel a (0 0 - 10 20) selected lists its corners; with a and b selected it is
    /// refused (one feature has to be selected).
    /// </summary>
    [Fact]
    public void ShowCoordinatesListsTheSelectedFeaturesVertices()
    {
        viewer.Run(() =>
        {
            viewer.Viewer.RemoveLayers(viewer.Viewer.AllLayers.Where(l => l is QUARONEX.LibViewer.Layer.BaseFeatureLayer).ToArray());
            var layer = AddPolygons(viewer, Path.Combine(TempDir(), "parcels.geojson"), ("a", 1, 0, 0, 10, 20), ("b", 2, 30, 0, 40, 10));
            var command = viewer.Viewer.ArrangeableCommands.Values.OfType<ShowSelectedFeaturesCoordinatesCommand>().Single();

            var answered = new List<string>();
            layer.SetFeatureSelection(false, false, layer.ToArray());
            using (AnswerMessageBoxes(answered))
                command.OnClick(null, EventArgs.Empty);
            Assert.Equal([ResLibViewerStrings.One_feature_has_to_be_selected_], answered);

            layer.SetFeatureSelection(false, false, layer.Where(f => (string)f["NAME"] == "a").ToArray());
            command.OnClick(null, EventArgs.Empty);
            var form = Application.OpenForms.OfType<CoordinatesForm>().Single(f => !f.IsDisposed);
            var table = (System.Data.DataTable)Ui.Find<DataGridView>(form, "dataGridView1").DataSource!;
            var corners = table.Rows.Cast<System.Data.DataRow>().Select(r => ((double)r["X"], (double)r["Y"])).Distinct().Order().ToArray();
            form.Close();
            Assert.Equal([(0.0, 0.0), (0.0, 20.0), (10.0, 0.0), (10.0, 20.0)], corners);
        });
    }
}
