using System.Data.SQLite;
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.MapTools;

/// <summary>
/// Viewer jobs 10 to 13 (issue 23) in the running CyraVel: a layer of a SQLite file that the test makes (three
/// parcels with a value field and their outline as WKT), driven through the menus and forms the user clicks.
/// </summary>
[Collection("Viewer")]
public class ViewerJobs23Tests(ViewerFixture viewer)
{
    /// <summary>
    /// Job 10: the attribute table's context menu opens Select by Attribute ("VAL &gt; 10" selects parcels 2 and 3)
    /// and the Field calculator (VAL + 100 on the selection); the edit, saved with Save Edits, reads back from the
    /// file as 5, 115, 125.
    /// </summary>
    [Fact]
    public void AttributeTableSelectsByAttributeAndFieldCalculatorWritesTheSelection()
    {
        string file = MakeParcels();
        viewer.Run(() =>
        {
            var answered = new List<string>();
            using var answering = AnswerMessageBoxes(answered);
            var layer = LoadParcels(file);
            layer.ShowAttributeTable();
            var table = FindControl<FeatureAttributeTableForm>();
            var menu = Ui.Find<DataGridView>(table, "dataGridView1").ContextMenuStrip!;

            menu.Items["toolStripMenuItem_selectByAttribute"]!.PerformClick();
            var select = Application.OpenForms.OfType<SelectByAttributeForm>().Single();
            Ui.Find<TextBox>(select, "textBox_query").Text = "VAL > 10";
            Ui.Find<Button>(select, "button_ok").PerformClick();
            select.Close();
            Assert.Equal(["b", "c"], layer.SelectedFeatures.Select(f => (string)f["NAME"]).Order());
            Assert.Equal("2 / 3", Ui.Find<Label>(table, "label_count").Text);

            Ui.WhenShown<FieldCalculatorForm>(form =>
            {
                var field = Ui.Find<ComboBox>(form, "comboBox_field");
                field.SelectedItem = field.Items.Cast<System.Data.DataColumn>().Single(c => c.ColumnName == "VAL");
                Ui.Find<ComboBox>(form, "comboBox_Operation").SelectedItem = ResLibViewerStrings.Add;
                Ui.Find<ComboBox>(form, "comboBox_OtherField").Text = "100";
                Ui.Find<Button>(form, "button_ok").PerformClick();
                form.Close();
            });
            menu.Items["toolStripMenuItem_fieldCalculator"]!.PerformClick();
            Assert.Contains(answered, m => m.Contains('2'));

            SaveFeatureEditingCommand.SaveEditing(layer);
        });
        Assert.Equal([5.0, 115.0, 125.0], ReadValues(file));
    }

    /// <summary>A where clause that does not parse is logged and leaves the selection as it was.</summary>
    [Fact]
    public void InvalidWhereClauseKeepsTheSelection()
    {
        string file = MakeParcels();
        viewer.Run(() =>
        {
            var layer = LoadParcels(file);
            layer.SetFeatureSelection(false, false, layer.FeatureTable.GetFeatures("NAME = 'a'"));
            layer.ShowSelectByAttributeForm();
            var select = Application.OpenForms.OfType<SelectByAttributeForm>().Single(f => !f.IsDisposed);
            Ui.Find<TextBox>(select, "textBox_query").Text = "VAL >> 'x";
            Ui.Find<Button>(select, "button_ok").PerformClick();
            select.Close();
            Assert.Equal(["a"], layer.SelectedFeatures.Select(f => (string)f["NAME"]));
        });
    }

    /// <summary>
    /// Job 11: the Measure tool's form, in metres and square metres, gives the sketched line (0 0, 30 0, 30 40) a
    /// length of 70 m, and the sketched 30 x 40 m rectangle an area of 1200 m² and a perimeter of 140 m.
    /// </summary>
    [Fact]
    public void MeasureToolGivesLengthAndAreaOfTheSketch()
    {
        viewer.Run(() =>
        {
            var tool = viewer.Viewer.ArrangeableCommands.Values.OfType<MeasureTool>().Single();
            tool.OnClick(null, EventArgs.Empty);
            var form = Application.OpenForms.OfType<MeasureForm>().Single(f => !f.IsDisposed);
            var mapInfo = viewer.Viewer.GetActiveOrFirstLinkedMapControl()!.MapInfo;
            DVector3[] corners = [new(0, 0, 0), new(30, 0, 0), new(30, 40, 0), new(0, 40, 0)];

            Ui.Find<RadioButton>(form, "radioButton_length").Checked = true;
            Ui.Find<ComboBox>(form, "comboBox_lenUnit").SelectedValue = UnitLengthAbbr.m;
            foreach (var corner in corners.Take(3))
                tool.AddPoint(mapInfo, corner, SketchSource.Viewer2D);
            Assert.Equal(70.0, double.Parse(Ui.Find<TextBox>(form, "textBox_length").Text), 0.1);
            tool.FinishSketch();

            Ui.Find<RadioButton>(form, "radioButton_area").Checked = true;
            Ui.Find<ComboBox>(form, "comboBox_arUnit").SelectedValue = UnitAreaAbbr.m2;
            Ui.Find<ComboBox>(form, "comboBox_periUnit").SelectedValue = UnitLengthAbbr.m;
            foreach (var corner in corners)
                tool.AddPoint(mapInfo, corner, SketchSource.Viewer2D);
            Assert.Equal(1200.0, double.Parse(Ui.Find<TextBox>(form, "textBox_area").Text), 1.0);
            Assert.Equal(140.0, double.Parse(Ui.Find<TextBox>(form, "textBox_periLength").Text), 0.1);
            tool.FinishSketch();
            form.Close();
        });
    }

    private FeatureLayer LoadParcels(string file)
    {
        var layer = Assert.IsAssignableFrom<FeatureLayer>(viewer.Viewer.LoadLayers(MapViewerManager.LoadLayerMode.All, file));
        viewer.Viewer.AddLayers(layer);
        Assert.Equal(3, layer.FeatureTable.Rows.Count);
        return layer;
    }

    /// <summary>Parcels 1 (10 x 20 m), 2 (30 x 40 m) and 3 (3 x 4 m) with VAL 5, 15, 25.</summary>
    private static string MakeParcels()
    {
        string dir = Path.Combine(Path.GetTempPath(), "ViewerJobs23", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string file = Path.Combine(dir, "parcels.sqlite");
        using var connection = new SQLiteConnection("Data Source=" + file);
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText =
            "CREATE TABLE parcels (id INTEGER PRIMARY KEY, NAME TEXT, VAL REAL, GEO_WKT TEXT);" +
            "INSERT INTO parcels VALUES (1, 'a', 5, 'POLYGON ((0 0, 10 0, 10 20, 0 20, 0 0))');" +
            "INSERT INTO parcels VALUES (2, 'b', 15, 'POLYGON ((20 0, 50 0, 50 40, 20 40, 20 0))');" +
            "INSERT INTO parcels VALUES (3, 'c', 25, 'POLYGON ((60 0, 63 0, 63 4, 60 4, 60 0))');";
        command.ExecuteNonQuery();
        return file;
    }

    private static double[] ReadValues(string file)
    {
        using var connection = new SQLiteConnection("Data Source=" + file);
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = "SELECT VAL FROM parcels ORDER BY id";
        using var reader = command.ExecuteReader();
        var values = new List<double>();
        while (reader.Read())
            values.Add(reader.GetDouble(0));
        return values.ToArray();
    }

    /// <summary>Answers every message box of the viewer with its default button (OK/Yes); returns their messages.</summary>
    private static IDisposable AnswerMessageBoxes(List<string> messages)
    {
        var timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (_, _) =>
        {
            foreach (var box in Application.OpenForms.OfType<MessageBoxExForm>().Where(f => f.Visible).ToList())
            {
                messages.Add(box.Message);
                if (box.AcceptButton is Button ok)
                    ok.PerformClick();
                else
                    box.Close();
            }
        };
        timer.Start();
        return timer;
    }

    private T FindControl<T>() where T : Control
    {
        return Application.OpenForms.Cast<Form>().Prepend(viewer.Manager.Form)
            .SelectMany(f => f.Controls.Find(typeof(T).Name, true)).OfType<T>().First(c => !c.IsDisposed);
    }
}
