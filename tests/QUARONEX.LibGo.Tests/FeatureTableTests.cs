using System.Data;
using System.Xml;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Tests;

// A CSV layer as a project stores and reopens it: the loader's creation info is exported and read
// back through FeatureTableLoader, which finds the CSV loader by its type.
public class FeatureTableTests
{
    private sealed class Buttons : IHasUndoRedoButtons
    {
        public void SetUndoButtonEnabled(bool enable, string tooltip) { }
        public void SetRedoButtonEnabled(bool enable, string tooltip) { }
    }

    private static FeatureTable Load(string csv, Dictionary<string, Type>? columns = null)
    {
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
        File.WriteAllText(path, csv);
        columns ??= new Dictionary<string, Type> { ["NAME"] = typeof(string), ["X"] = typeof(double), ["Y"] = typeof(double) };
        var loader = new CsvFeatureTableLoader(path, ColumnSeparatorString.Semicolon, ".", "X", "Y", "", columns, null);
        var doc = new XmlDocument();
        var layerNode = doc.AppendChild(doc.CreateElement("Layer"))!;
        layerNode.AppendChild(loader.ExportToXml(new ExportImportSettings((string)null), doc));
        return FeatureTableLoader.ImportLoader(new ExportImportSettings((string)null), layerNode, null).OpenExisting(ProcessInfo.NoDialog);
    }

    [Fact]
    public void Csv_LoadsRowsAndPointGeometries()
    {
        using var table = Load("Name;X;Y\nA;1.5;2\nB;3;4\n");
        var rows = table.Rows.Cast<FeatureRow>().ToList();
        Assert.Equal(["A", "B"], rows.Select(r => (string)r["NAME"]));
        var point = Assert.IsType<DPoint>(rows[0].Geometry);
        Assert.Equal(new DVector2(1.5, 2), point.Vec2);
        Assert.Equal(DataRowState.Unchanged, rows[1].RowState);
    }

    // An unnamed leading column (an index column as many tools write it) keeps its place, so the
    // named columns still read their own fields.
    [Fact]
    public void Csv_UnnamedLeadingColumn_FieldsStayInPlace()
    {
        using var table = Load(";Name;X;Y\n0;A;1.5;2\n");
        var row = Assert.Single(table.Rows.Cast<FeatureRow>());
        Assert.Equal("A", row["NAME"]);
        Assert.Equal(new DVector2(1.5, 2), Assert.IsType<DPoint>(row.Geometry).Vec2);
    }

    [Fact]
    public void Csv_MalformedRowIsSkipped_OthersKeepTheirLineIds()
    {
        using var table = Load("Name;X;Y\nA;1;2\nB;x;4\nC;5;6\n");
        Assert.Equal([0, 2], table.Rows.Cast<FeatureRow>().Select(r => (int)r["FID"]));
    }

    // A CSV table opens read-only (its loader gives no updater), so the edit runs on an in-memory
    // table as the program's temporary layers do.
    [Fact]
    public void GeometryEdit_UndoAndRedo()
    {
        using var table = new TempFeatureTableLoader(GeometryType.Point, false, null).OpenExisting(ProcessInfo.NoDialog);
        var manager = new UndoRedoManager(new Buttons());
        table.UndoRedoManager = manager;
        table.StartEditing();
        var row = table.CreateAndAttachNewFeature();
        row.Geometry = new DPoint(1, 2, null);
        row.Geometry = new DPoint(5, 6, null);

        Assert.True(manager.Undo());
        Assert.Equal(new DVector2(1, 2), ((DPoint)row.Geometry).Vec2);
        Assert.True(manager.Redo());
        Assert.Equal(new DVector2(5, 6), ((DPoint)row.Geometry).Vec2);
    }
    // A work layer keeps lines split where they cross and joins two ends that meet alone.
    [Fact]
    public void WorkLayer_SplitsCrossingLinesAndJoinsMeetingEnds()
    {
        using var table = new TempFeatureTableLoader(GeometryType.Polyline, false, null).OpenExisting(ProcessInfo.NoDialog);
        table.StartEditing();
        DPolyline line(double x1, double y1, double x2, double y2) => new(DLine.Create(new DVector2(x1, y1), new DVector2(x2, y2), null));

        new BaseWorkLayerEditConstraint(table).FillLines(ProcessInfo.NoDialog, [line(0, 0, 10, 0), line(5, -5, 5, 5), line(10, 0, 20, 0)], true);

        var lines = table.ValidFeatures.Select(f => ((DPolyline)f.Geometry).Lines.Single())
            .Select(l => $"{l.StartPoint.X},{l.StartPoint.Y}-{l.EndPoint.X},{l.EndPoint.Y}").Order();
        Assert.Equal(["0,0-5,0", "5,-5-5,0", "5,0-20,0", "5,0-5,5"], lines);
    }
    // Dissolve: the features of a group become one feature; a point repeated by several features is kept once, and
    // a concatenated column keeps each feature's value.
    [Fact]
    public void Dissolve_MergesPointsOnce_ConcatenatesValues()
    {
        using var table = Load("Name;X;Y\nA;1;2\nB;1;2\nC;3;4\n");
        var group = new DissolvedFeatureGroup();
        group.AddRange(table.Rows.Cast<FeatureRow>());

        var stats = new[] { new DissolveColumnStatsInfo(table.Columns["NAME"]!, DissolveStatsOperation.Concatenate) };
        var dissolved = Assert.Single(group.GetDissolvedFeatures(false, stats, GeometryType.MultiPoint, false, null));

        Assert.Equal([new DVector2(1, 2), new DVector2(3, 4)], Assert.IsType<DMultiPoint>(dissolved.Geometry).Points.ToArray());
        Assert.Equal("A;B;C", dissolved.Stats[0]);
    }

    // A mean skips features whose value is null: null and 10 give 10.
    [Fact]
    public void Dissolve_MeanIgnoresNullValues()
    {
        var columns = new Dictionary<string, Type> { ["X"] = typeof(double), ["Y"] = typeof(double), ["V"] = typeof(double) };
        using var table = Load("X;Y;V\n1;2;\n3;4;10\n", columns);
        var group = new DissolvedFeatureGroup();
        group.AddRange(table.Rows.Cast<FeatureRow>());

        var stats = new[] { new DissolveColumnStatsInfo(table.Columns["V"]!, DissolveStatsOperation.Mean) };
        var dissolved = Assert.Single(group.GetDissolvedFeatures(false, stats, GeometryType.MultiPoint, false, null));
        Assert.Equal(10.0, dissolved.Stats[0]);
    }

    // A numeric join column holding null in one row still loads the joined table; the null row
    // stays unjoined.
    [Fact]
    public void Join_NumericKeyWithNull_Loads()
    {
        var columns = new Dictionary<string, Type> { ["NAME"] = typeof(string), ["X"] = typeof(double), ["Y"] = typeof(double), ["ID"] = typeof(int) };
        using var main = Load("Name;X;Y;ID\nA;1;2;1\nB;3;4;\n", columns);
        using var other = Load("Name;X;Y;ID\nC;5;6;1\n", columns);

        var loader = JoinedFeatureTableLoader.Create(main, main.Columns["ID"]!, true, other, other.Columns["ID"]!, false);
        using var joined = loader.OpenExisting(ProcessInfo.NoDialog);
        Assert.Equal(2, joined.Rows.Count);
    }
}
