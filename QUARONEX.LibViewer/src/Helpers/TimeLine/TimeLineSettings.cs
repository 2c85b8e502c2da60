/*
 * Settings for a time line diagram: window size and axis options, plus per-series line styles and
 * per-set point styles matched to the data by list position. Colors are hex strings that GetColor
 * turns into a System.Drawing.Color.
 */
namespace QUARONEX.LibViewer.Helpers.TimeLine;

public class TimeLineSettings
{
    public List<TimeLineSetting> LineSettings { get; set; }
    public List<PointSettings> PointSettings { get; set; }
    public double XAxisPosition { get; set; }
    public double AxisRatio { get; set; }

    public int WindowWidth { get; set; }
    public int WindowHeight { get; set; }
}

public class TimeLineSetting : PointSettings
{
    public bool Smoothing { get; set; } = true;
    public int SmoothingMaxDistance { get; set; } = 10;
    public int SmoothingSidePoints { get; set; } = 7;
    public int SmoothingOrder { get; set; } = 3;
}

public class PointSettings
{
    public string Name { get; set; }
    public string Color { get; set; }
    public System.Drawing.Color GetColor() => QUARONEX.LibGo.Drawing.ColorHelpers.GetColorFromHex(this.Color).ToColor();
}
