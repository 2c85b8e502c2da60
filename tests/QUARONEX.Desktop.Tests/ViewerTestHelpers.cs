using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.Rendering;

/// <summary>
/// What the module test classes share: the module's command clicked as in Express (a toolbar button the
/// customisation adds), small rasters written by the test (RaLe, the library's own format), the layer dialogs
/// answered as the user answers them.
/// </summary>
internal static class ViewerTestHelpers
{
    /// <summary>Clicks the command and returns the form it opened.</summary>
    public static TForm Open<TForm, TCommand>(ViewerFixture viewer) where TForm : Form where TCommand : ButtonBaseCommand
    {
        var command = viewer.Viewer.ArrangeableCommands.Values.OfType<TCommand>().First();
        command.AddGuiElements(new ToolStrip());
        command.Button.PerformClick();
        return Application.OpenForms.OfType<TForm>().Last(f => f.Visible);
    }

    /// <summary>Replaces the viewer's raster and feature layers by the rasters at paths; returns their layers.</summary>
    public static RasterLayer[] Show(ViewerFixture viewer, params string[] paths)
    {
        var main = viewer.Viewer;
        main.RemoveLayers(main.AllLayers.Where(l => l is RasterLayer || l is BaseFeatureLayer).ToArray());
        var layers = paths.Select(p => RasterLayer.CreateRasterLayer(p, main)).ToArray();
        main.AddLayers(layers);
        return layers;
    }

    /// <summary>A 5 x 5 float raster of 10 m cells (or cell) from (1000, 2000) (or x0, y0), no-data -9999, without a spatial
    /// reference unless given; value(band, x, y).</summary>
    public static string WriteRaster(string path, Func<int, int, int, double> value, int bands = 1, double x0 = 1000, double y0 = 2000,
        QUARONEX.LibGo.CoordinateSystems.ISpatRef? spatRef = null, double cell = 10)
    {
        using var raster = RasterCreator.CreateRaster(path,
            new RasterInformation(5, 5, RasterPixelType.PT_FLOAT, -9999, bands, new DVector2(x0, y0), new DVector2(cell, cell), spatRef));
        using var pixels = raster.GetPixels();
        for (int b = 0; b < bands; b++)
            for (int y = 0; y < 5; y++)
                for (int x = 0; x < 5; x++)
                    pixels[b].SetDouble(x, y, value(b, x, y));
        return path;
    }

    /// <summary>A GeoJSON file of rectangles (x0, y0, x1, y1) in UTM zone 32 (EPSG:32632) with a text field NAME and a
    /// number field VAL, added to the viewer.</summary>
    public static FeatureLayer AddPolygons(ViewerFixture viewer, string path, params (string Name, double Val, double X0, double Y0, double X1, double Y1)[] polygons)
    {
        var features = polygons.Select(p =>
        {
            string X(double v) => v.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string ring = string.Join(",", new[] { (p.X0, p.Y0), (p.X1, p.Y0), (p.X1, p.Y1), (p.X0, p.Y1), (p.X0, p.Y0) }.Select(c => "[" + X(c.Item1) + "," + X(c.Item2) + "]"));
            return "{\"type\":\"Feature\",\"properties\":{\"NAME\":\"" + p.Name + "\",\"VAL\":" + X(p.Val) + "},\"geometry\":{\"type\":\"MultiPolygon\",\"coordinates\":[[[" + ring + "]]]}}";
        });
        return AddGeoJson(viewer, path, features.ToArray());
    }

    /// <summary>Points (x, y) with the number field VAL in EPSG:32632 (multi-points if multi), added to the viewer.</summary>
    public static FeatureLayer AddPoints(ViewerFixture viewer, string path, bool multi, params (double Val, double X, double Y)[] points)
    {
        string X(double v) => v.ToString(System.Globalization.CultureInfo.InvariantCulture);
        return AddGeoJson(viewer, path, points.Select(p =>
            "{\"type\":\"Feature\",\"properties\":{\"VAL\":" + X(p.Val) + "},\"geometry\":{\"type\":\"" + (multi ? "MultiPoint" : "Point")
            + "\",\"coordinates\":" + (multi ? "[[" : "[") + X(p.X) + "," + X(p.Y) + (multi ? "]]" : "]") + "}}").ToArray());
    }

    public static FeatureLayer AddGeoJson(ViewerFixture viewer, string path, string[] features)
    {
        File.WriteAllText(path, """{"type":"FeatureCollection","crs":{"type":"name","properties":{"name":"EPSG:32632"}},"features":["""
            + string.Join(",", features) + "]}");
        var layer = Assert.IsAssignableFrom<FeatureLayer>(viewer.Viewer.LoadLayers(MapViewerManager.LoadLayerMode.All, path));
        viewer.Viewer.AddLayers(layer);
        return layer;
    }

    /// <summary>The map of the first viewer drawn over extent into width x height pixels; colours by pixel.</summary>
    public static unsafe Color[,] Draw(ViewerFixture viewer, Extent extent, int width, int height)
    {
        var mc = viewer.Viewer.MapControls.OfType<MapControl>().First();
        var info = new DrawMapInfo(extent, width, height, viewer.Viewer.SpatialReference, extent, 96f);
        using var target = DrawMapHelpers.DrawMapToBitmap(DrawMapSettings.CreateDefault(mc, false), info, true, false);
        using var data = target.Bitmap.GetData(ImageLockMode.ReadOnly);
        var colours = new Color[width, height];
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
            {
                byte* p = data.DataPointer + y * data.Stride + x * 4;
                colours[x, y] = Color.FromArgb(p[3], p[2], p[1], p[0]);
            }
        return colours;
    }

    public static double ReadPixel(string path, int x, int y, int band = 0)
    {
        using var raster = RasterCreator.OpenRasterFromFile(path, false);
        using var pixels = raster[band].GetPixels();
        return pixels.GetDouble(x, y);
    }

    public static string TempDir() => Directory.CreateTempSubdirectory("cyravel-modules-").FullName;

    /// <summary>Once a layer dialog (SelectFromTreeForm) shows, picks objects in it and clicks OK.</summary>
    public static void PickInDialog(params object[] objects)
    {
        Ui.WhenShown<SelectFromTreeForm>(dialog =>
        {
            dialog.Controls.OfType<SelectFromTreeControl>().Single().setSelectedObjects(objects);
            Ui.Find<Button>(dialog, "button_OK").PerformClick();
        });
    }

    /// <summary>Answers every message box while the returned timer runs: with answer's button when it has one,
    /// else its default button; collects the messages.</summary>
    public static IDisposable AnswerMessageBoxes(List<string> messages, QUARONEX.LibGo.Helpers.MessageBoxExResult? answer = null)
    {
        var timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (_, _) =>
        {
            foreach (var box in Application.OpenForms.OfType<MessageBoxExForm>().Where(f => f.Visible).ToList())
            {
                messages.Add(box.Message);
                var button = AllButtons(box).FirstOrDefault(b => b.Tag is WinFormsMessageBoxButton { MessageBoxExResult: var r } && r == answer)
                    ?? box.AcceptButton as Button;
                if (button != null)
                    button.PerformClick();
                else
                    box.Close();
            }
        };
        timer.Start();
        return timer;
    }

    /// <summary>Once the system's Open File dialog (Wine's) shows on this thread, types path as the file name and
    /// presses OK, as the user does.</summary>
    public static void ChooseFileInDialog(string path) => WhenSystemDialogShown((dialog, controls) =>
    {
        // the file name box: comdlg32's combo box cmb13 (1148) or edit edt1 (1152)
        var name = controls.FirstOrDefault(h => GetDlgCtrlID(h) == 1148 && ClassOf(h) == "ComboBox");
        if (name == IntPtr.Zero)
            name = controls.FirstOrDefault(h => GetDlgCtrlID(h) == 1152 && ClassOf(h) == "Edit");
        if (name == IntPtr.Zero)
            return false;
        SendMessage(name, 0x000C /* WM_SETTEXT */, IntPtr.Zero, path);
        PostMessage(dialog, 0x0111 /* WM_COMMAND */, (IntPtr)1 /* IDOK */, IntPtr.Zero);
        return true;
    });

    /// <summary>Once the system's Print dialog (Wine's) shows on this thread, picks printer in its printer list and
    /// presses OK, as the user does.</summary>
    public static void ChoosePrinterInDialog(string printer) => WhenSystemDialogShown((dialog, controls) =>
    {
        // the printer list: comdlg32's combo box cmb4 (1139)
        var list = controls.FirstOrDefault(h => GetDlgCtrlID(h) == 1139 && ClassOf(h) == "ComboBox");
        if (list == IntPtr.Zero)
            return false;
        SendMessage(list, 0x014D /* CB_SELECTSTRING */, (IntPtr)(-1), printer);
        PostMessage(dialog, 0x0111 /* WM_COMMAND */, (IntPtr)(1139 | 1 /* CBN_SELCHANGE */ << 16), list);
        PostMessage(dialog, 0x0111 /* WM_COMMAND */, (IntPtr)1 /* IDOK */, IntPtr.Zero);
        return true;
    });

    /// <summary>Once a system dialog (#32770) shows on this thread, calls answer with it and its controls until
    /// answer returns true.</summary>
    private static void WhenSystemDialogShown(Func<IntPtr, List<IntPtr>, bool> answer)
    {
        var timer = new System.Windows.Forms.Timer { Interval = 100 };
        timer.Tick += (_, _) =>
        {
            IntPtr dialog = IntPtr.Zero;
            EnumThreadWindows(GetCurrentThreadId(), (h, _) =>
            {
                if (IsWindowVisible(h) && ClassOf(h) == "#32770") dialog = h;
                return dialog == IntPtr.Zero;
            }, IntPtr.Zero);
            if (dialog == IntPtr.Zero)
                return;
            var controls = new List<IntPtr>();
            EnumChildWindows(dialog, (h, _) => { controls.Add(h); return true; }, IntPtr.Zero);
            if (answer(dialog, controls))
                timer.Dispose();
        };
        timer.Start();
    }

    /// <summary>The context menu (or other drop-down) shown on this thread, null when none is.</summary>
    public static ToolStripDropDown? ShownMenu()
    {
        ToolStripDropDown? menu = null;
        EnumThreadWindows(GetCurrentThreadId(), (h, _) =>
        {
            if (IsWindowVisible(h)) menu = Control.FromHandle(h) as ToolStripDropDown;
            return menu == null;
        }, IntPtr.Zero);
        return menu;
    }

    private static string ClassOf(IntPtr h)
    {
        var name = new System.Text.StringBuilder(64);
        GetClassName(h, name, name.Capacity);
        return name.ToString();
    }

    private delegate bool EnumProc(IntPtr h, IntPtr l);
    [System.Runtime.InteropServices.DllImport("user32.dll")] private static extern bool EnumThreadWindows(uint thread, EnumProc proc, IntPtr l);
    [System.Runtime.InteropServices.DllImport("user32.dll")] private static extern bool EnumChildWindows(IntPtr parent, EnumProc proc, IntPtr l);
    [System.Runtime.InteropServices.DllImport("kernel32.dll")] private static extern uint GetCurrentThreadId();
    [System.Runtime.InteropServices.DllImport("user32.dll")] private static extern bool IsWindowVisible(IntPtr h);
    [System.Runtime.InteropServices.DllImport("user32.dll")] private static extern int GetDlgCtrlID(IntPtr h);
    [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)] private static extern int GetClassName(IntPtr h, System.Text.StringBuilder name, int max);
    [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)] private static extern IntPtr SendMessage(IntPtr h, int msg, IntPtr w, string l);
    [System.Runtime.InteropServices.DllImport("user32.dll")] private static extern bool PostMessage(IntPtr h, int msg, IntPtr w, IntPtr l);

    private static IEnumerable<Button> AllButtons(Control parent)
        => parent.Controls.Cast<Control>().SelectMany(c => (c is Button b ? [b] : Enumerable.Empty<Button>()).Concat(AllButtons(c)));
}
