/*
 * Drives the running viewer through its own menus and forms on a SQLite parcels file that each
 * test builds. Controls are found by type and by their designer names, values are typed into them
 * and buttons or menu items are clicked. The tests then check the layer's selection, the forms'
 * text boxes, the map's labels, or values read back from the file over a new connection. All UI
 * work runs inside viewer.Run, and the file checks come after it, once SaveEditing has written the
 * edits. A form opened by a click is handled by a Ui.WhenShown callback, registered before that
 * click, which also closes the form.
 */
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
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibViewer.GraphicElements;
using static ViewerTestHelpers;

/// <summary>
/// Attributes, selection and measuring in the running CyraVel: a layer of a SQLite file that the test makes (three
/// parcels with a value field and their outline as WKT), driven through the menus and forms the user clicks.
/// </summary>
[Collection("Viewer")]
public class ViewerAttributeAndMeasureTests(ViewerFixture viewer)
{
    /// <summary>
    /// The attribute table's context menu opens Select by Attribute ("VAL &gt; 10" selects parcels 2 and 3)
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
            // The list given here is what the calculator step below searches for a message
            // mentioning 2.
            using var answering = AnswerMessageBoxes(answered);
            var layer = LoadParcels(file);
            layer.ShowAttributeTable();
            var table = FindControl<FeatureAttributeTableForm>();
            // Both commands used in this test are items of the grid's context menu, looked up by
            // item name.
            var menu = Ui.Find<DataGridView>(table, "dataGridView1").ContextMenuStrip!;

            menu.Items["toolStripMenuItem_selectByAttribute"]!.PerformClick();
            var select = Application.OpenForms.OfType<SelectByAttributeForm>().Single();
            // VAL > 10 matches 15 and 25, parcels b and c, so the count label reads 2 of 3.
            Ui.Find<TextBox>(select, "textBox_query").Text = "VAL > 10";
            Ui.Find<Button>(select, "button_ok").PerformClick();
            select.Close();
            Assert.Equal(["b", "c"], layer.SelectedFeatures.Select(f => (string)f["NAME"]).Order());
            Assert.Equal("2 / 3", Ui.Find<Label>(table, "label_count").Text);

            Ui.WhenShown<FieldCalculatorForm>(form =>
            {
                var field = Ui.Find<ComboBox>(form, "comboBox_field");
                // The combo's items are DataColumn objects, so VAL is found by ColumnName and
                // assigned as the item itself.
                field.SelectedItem = field.Items.Cast<System.Data.DataColumn>().Single(c => c.ColumnName == "VAL");
                Ui.Find<ComboBox>(form, "comboBox_Operation").SelectedItem = ResLibViewerStrings.Add;
                // The other-field box takes the text 100 here, the constant added to VAL.
                Ui.Find<ComboBox>(form, "comboBox_OtherField").Text = "100";
                Ui.Find<Button>(form, "button_ok").PerformClick();
                form.Close();
            });
            menu.Items["toolStripMenuItem_fieldCalculator"]!.PerformClick();
            // The calculation ran on the two selected rows, and one answered message must carry
            // that 2.
            Assert.Contains(answered, m => m.Contains('2'));

            // Saving inside the run writes the edits to the SQLite file, which is read only after
            // the run ends.
            SaveFeatureEditingCommand.SaveEditing(layer);
        });
        // Parcel a was not selected and keeps 5; b and c become 15 + 100 and 25 + 100.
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
            // Parcel a is selected first, so the check after the bad query shows whether that
            // selection survived.
            layer.SetFeatureSelection(false, false, layer.FeatureTable.GetFeatures("NAME = 'a'"));
            layer.ShowSelectByAttributeForm();
            var select = Application.OpenForms.OfType<SelectByAttributeForm>().Single(f => !f.IsDisposed);
            // A malformed clause: a doubled > and an unclosed quote.
            Ui.Find<TextBox>(select, "textBox_query").Text = "VAL >> 'x";
            Ui.Find<Button>(select, "button_ok").PerformClick();
            select.Close();
            Assert.Equal(["a"], layer.SelectedFeatures.Select(f => (string)f["NAME"]));
        });
    }

    /// <summary>
    /// The Measure tool's form, in metres and square metres, gives the sketched line (0 0, 30 0, 30 40) a
    /// length of 70 m, and the sketched 30 x 40 m rectangle an area of 1200 m² and a perimeter of 140 m.
    /// </summary>
    [Fact]
    public void MeasureToolGivesLengthAndAreaOfTheSketch()
    {
        viewer.Run(() =>
        {
            // The Measure tool is taken from the viewer's registered commands; its click opens the
            // MeasureForm found next.
            var tool = viewer.Viewer.ArrangeableCommands.Values.OfType<MeasureTool>().Single();
            tool.OnClick(null, EventArgs.Empty);
            var form = Application.OpenForms.OfType<MeasureForm>().Single(f => !f.IsDisposed);
            var mapInfo = viewer.Viewer.GetActiveOrFirstLinkedMapControl()!.MapInfo;
            // A 30 x 40 rectangle: the first three corners give the two-leg line, all four the
            // polygon.
            DVector3[] corners = [new(0, 0, 0), new(30, 0, 0), new(30, 40, 0), new(0, 40, 0)];

            Ui.Find<RadioButton>(form, "radioButton_length").Checked = true;
            Ui.Find<ComboBox>(form, "comboBox_lenUnit").SelectedValue = UnitLengthAbbr.m;
            foreach (var corner in corners.Take(3))
                tool.AddPoint(mapInfo, corner, SketchSource.Viewer2D);
            // 30 + 40 gives 70 m for the open line; the 0.1 tolerance covers rounding in the text
            // box.
            Assert.Equal(70.0, double.Parse(Ui.Find<TextBox>(form, "textBox_length").Text), 0.1);
            tool.FinishSketch();

            Ui.Find<RadioButton>(form, "radioButton_area").Checked = true;
            Ui.Find<ComboBox>(form, "comboBox_arUnit").SelectedValue = UnitAreaAbbr.m2;
            Ui.Find<ComboBox>(form, "comboBox_periUnit").SelectedValue = UnitLengthAbbr.m;
            foreach (var corner in corners)
                tool.AddPoint(mapInfo, corner, SketchSource.Viewer2D);
            // 30 × 40 = 1200 m² for the rectangle.
            Assert.Equal(1200.0, double.Parse(Ui.Find<TextBox>(form, "textBox_area").Text), 1.0);
            // The perimeter closes the ring back to (0, 0): 30 + 40 + 30 + 40 = 140 m.
            Assert.Equal(140.0, double.Parse(Ui.Find<TextBox>(form, "textBox_periLength").Text), 0.1);
            tool.FinishSketch();
            form.Close();
        });
    }

    /// <summary>
    /// On four parcels (parcel 4, "d", repeats parcel 1's VAL 5): Select with Expression
    /// "[VAL] &gt; 10 &amp;&amp; [NAME] != "c"" selects b; Select duplicate features on VAL selects a and d. Then the attribute
    /// table's Add Field makes the Double field V2, the Field calculator copies VAL into it, and the saved file reads
    /// back 5, 15, 25, 5.
    /// </summary>
    [Fact]
    public void SelectionByExpressionAndDuplicatesAndAddField()
    {
        // Parcel d repeats parcel a's VAL 5, the pair the duplicate search must find.
        string file = MakeParcels("INSERT INTO parcels VALUES (4, 'd', 5, 'POLYGON ((70 0, 71 0, 71 1, 70 1, 70 0))');");
        viewer.Run(() =>
        {
            var answered = new List<string>();
            using var answering = AnswerMessageBoxes(answered);
            // A new project first, so the layers that earlier tests left in the shared viewer are
            // not loaded alongside this one.
            NewProject();
            var layer = LoadParcels(file, 4);
            // Names are sorted so the asserts do not depend on row order.
            string[] Selected() => layer.SelectedFeatures.Select(f => (string)f["NAME"]).Order().ToArray();

            layer.ShowSelectByExpressionForm();
            var expression = Application.OpenForms.OfType<SelectByExpressionForm>().Single(f => !f.IsDisposed);
            // VAL above 10 leaves b (15) and c (25); NAME != "c" drops c, so b alone.
            Ui.Find<TextBox>(expression, "textBox_query").Text = "[VAL] > 10 && [NAME] != \"c\"";
            Ui.Find<Button>(expression, "button_ok").PerformClick();
            expression.Close();
            Assert.Equal(["b"], Selected());

            // The selection is cleared before each query, so each asserted selection comes from
            // that query alone.
            layer.ClearFeatureSelection();
            layer.ShowSelectDuplicatesForm();
            var duplicates = Application.OpenForms.OfType<SelectDuplicateFeaturesForm>().Single(f => !f.IsDisposed);
            var columns = Ui.Find<CheckedListBox>(duplicates, "clbColumns");
            // CheckedListBox checks by index, so the position of the VAL column is looked up among
            // its DataColumn items.
            columns.SetItemChecked(columns.Items.Cast<System.Data.DataColumn>().ToList().FindIndex(c => c.ColumnName == "VAL"), true);
            Ui.Find<Button>(duplicates, "button_ok").PerformClick();
            duplicates.Close();
            // a and d share VAL 5; b and c hold unique values.
            Assert.Equal(["a", "d"], Selected());

            layer.ClearFeatureSelection();
            layer.ShowAttributeTable();
            var menu = Ui.Find<DataGridView>(FindControl<FeatureAttributeTableForm>(), "dataGridView1").ContextMenuStrip!;
            Ui.WhenShown<AddFieldForm>(form =>
            {
                Ui.Find<TextBox>(form, "textBox_name").Text = "V2";
                Ui.Find<ComboBox>(form, "comboBox_type").SelectedValue = FeatureFieldType.Double;
                Ui.Find<Button>(form, "button_ok").PerformClick();
            });
            menu.Items["toolStripMenuItem_addField"]!.PerformClick();
            Ui.Rethrow();
            // V2 must already be in the layer's table, because the calculator below picks it from
            // the field list.
            Assert.NotNull(layer.FeatureTable.FindColumn("V2"));
            Ui.WhenShown<FieldCalculatorForm>(form =>
            {
                var field = Ui.Find<ComboBox>(form, "comboBox_field");
                field.SelectedItem = field.Items.Cast<System.Data.DataColumn>().Single(c => c.ColumnName == "V2");
                Ui.Find<ComboBox>(form, "comboBox_Operation").SelectedItem = ResLibViewerStrings.Copy_From;
                // With Copy From, the other-field box names the source column VAL.
                Ui.Find<ComboBox>(form, "comboBox_OtherField").Text = "VAL";
                Ui.Find<Button>(form, "button_ok").PerformClick();
                form.Close();
            });
            menu.Items["toolStripMenuItem_fieldCalculator"]!.PerformClick();
            Ui.Rethrow();
            SaveFeatureEditingCommand.SaveEditing(layer);
            // Closing the table here keeps later FindControl calls from finding this one instead
            // of their own.
            FindControl<FeatureAttributeTableForm>().FindForm()!.Close();
        });
        // V2 reads back as a copy of VAL: 5, 15, 25, 5.
        Assert.Equal([5.0, 15.0, 25.0, 5.0], ReadValues(file, "V2"));
    }

    /// <summary>The Field calculator's Cube root on VAL gives parcel 4's -8 the root -2, not NaN.</summary>
    [Fact]
    public void FieldCalculatorCubeRootKeepsTheSign()
    {
        // Parcel d's VAL is -8, whose real cube root is -2.
        string file = MakeParcels("INSERT INTO parcels VALUES (4, 'd', -8, 'POLYGON ((70 0, 71 0, 71 1, 70 1, 70 0))');");
        viewer.Run(() =>
        {
            // Message boxes are answered, but none is checked.
            using var answering = AnswerMessageBoxes([]);
            NewProject();
            var layer = LoadParcels(file, 4);
            layer.ShowAttributeTable();
            Ui.WhenShown<FieldCalculatorForm>(form =>
            {
                var field = Ui.Find<ComboBox>(form, "comboBox_field");
                field.SelectedItem = field.Items.Cast<System.Data.DataColumn>().Single(c => c.ColumnName == "VAL");
                Ui.Find<ComboBox>(form, "comboBox_Operation").SelectedItem = ResLibViewerStrings.Cube_root;
                Ui.Find<Button>(form, "button_ok").PerformClick();
                form.Close();
            });
            Ui.Find<DataGridView>(FindControl<FeatureAttributeTableForm>(), "dataGridView1").ContextMenuStrip!.Items["toolStripMenuItem_fieldCalculator"]!.PerformClick();
            Ui.Rethrow();
            SaveFeatureEditingCommand.SaveEditing(layer);
            FindControl<FeatureAttributeTableForm>().FindForm()!.Close();
        });
        // Index 3 is parcel d, because ReadValues orders by id; the 9 is the number of decimal
        // places compared.
        Assert.Equal(-2.0, ReadValues(file)[3], 9);
    }

    /// <summary>
    /// The angle tool, as its label on the map shows, gives the sketch (0 10, 0 0, 10 10) 45.0°.
    /// </summary>
    [Fact]
    public void AngleToolMeasuresTheSketchedAngle()
    {
        string file = MakeParcels();
        viewer.Run(() =>
        {
            NewProject();
            LoadParcels(file);
            var map = viewer.Viewer.GetActiveOrFirstLinkedMapControl()!;
            // The extent -100..100 holds all three sketch points.
            viewer.Viewer.SetMapExtent(new Extent(-100, -100, 100, 100), map);

            var angle = viewer.Viewer.ArrangeableCommands.Values.OfType<MeasureAngleTool>().First();
            angle.OnClick(null, EventArgs.Empty);
            // The middle point (0, 0) is the vertex: one ray points along +y, the other along the
            // diagonal to (10, 10), 45° apart.
            foreach (var (x, y) in new[] { (0, 10), (0, 0), (10, 10) })
                angle.AddPoint(map.MapInfo, new DVector3(x, y, 0), SketchSource.Viewer2D);
            // The expected text uses the current culture's decimal separator, one decimal place
            // and a degree sign.
            Assert.Contains(viewer.Viewer.GraphicElements.OfType<LabelElement>(), l => l.Text == 45.0.ToString("0.0") + "°");
            angle.FinishSketch();
        });
    }

    private void NewProject()
    {
        // CloseWithoutAsking is set only around the New Project click and reset in finally, even
        // if the click throws, so later tests get the viewer's normal setting.
        viewer.Viewer.CloseWithoutAsking = true;
        try { viewer.Viewer.ArrangeableCommands.Values.OfType<NewProjectCommand>().First().OnClick(null, EventArgs.Empty); }
        finally { viewer.Viewer.CloseWithoutAsking = false; }
    }

    private FeatureLayer LoadParcels(string file, int count = 3)
    {
        // LoadLayers must return a FeatureLayer for the file, or the assert fails; the layer is
        // then added to the map.
        var layer = Assert.IsAssignableFrom<FeatureLayer>(viewer.Viewer.LoadLayers(MapViewerManager.LoadLayerMode.All, file));
        viewer.Viewer.AddLayers(layer);
        // The row count shows the whole table was loaded; a caller that inserted extra rows passes
        // its own count.
        Assert.Equal(count, layer.FeatureTable.Rows.Count);
        return layer;
    }

    /// <summary>Parcels 1 (10 x 20 m), 2 (30 x 40 m) and 3 (3 x 4 m) with VAL 5, 15, 25.</summary>
    private static string MakeParcels(string moreRows = "")
    {
        // A new GUID folder on every call, so no two tests ever share a file.
        string dir = Path.Combine(Path.GetTempPath(), "ViewerAttributeAndMeasureTests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string file = Path.Combine(dir, "parcels.sqlite");
        using var connection = new SQLiteConnection("Data Source=" + file);
        connection.Open();
        using var command = connection.CreateCommand();
        // All statements run in one ExecuteNonQuery, with moreRows appended after the three
        // parcels; NAME, VAL and GEO_WKT are the columns the tests read.
        command.CommandText =
            "CREATE TABLE parcels (id INTEGER PRIMARY KEY, NAME TEXT, VAL REAL, GEO_WKT TEXT);" +
            "INSERT INTO parcels VALUES (1, 'a', 5, 'POLYGON ((0 0, 10 0, 10 20, 0 20, 0 0))');" +
            "INSERT INTO parcels VALUES (2, 'b', 15, 'POLYGON ((20 0, 50 0, 50 40, 20 40, 20 0))');" +
            "INSERT INTO parcels VALUES (3, 'c', 25, 'POLYGON ((60 0, 63 0, 63 4, 60 4, 60 0))');" + moreRows;
        command.ExecuteNonQuery();
        // The connection is disposed on return, before the viewer opens the file.
        return file;
    }

    private static double[] ReadValues(string file, string field = "VAL")
    {
        using var connection = new SQLiteConnection("Data Source=" + file);
        connection.Open();
        using var command = connection.CreateCommand();
        // ORDER BY id returns values in parcel order, so index 0 is parcel 1; field is one of the
        // table's column names.
        command.CommandText = "SELECT " + field + " FROM parcels ORDER BY id";
        using var reader = command.ExecuteReader();
        var values = new List<double>();
        while (reader.Read())
            values.Add(reader.GetDouble(0));
        return values.ToArray();
    }


    private T FindControl<T>() where T : Control
    {
        // Searches the main form first, then every open form, recursively for controls whose Name
        // equals the type's name; it finds a control only if its designer gave it that name, and
        // First throws when none is left undisposed.
        return Application.OpenForms.Cast<Form>().Prepend(viewer.Manager.Form)
            .SelectMany(f => f.Controls.Find(typeof(T).Name, true)).OfType<T>().First(c => !c.IsDisposed);
    }
}
