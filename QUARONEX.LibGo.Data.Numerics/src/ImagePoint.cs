/*
 * Holds per-photo image measurements for an adjustment. ImagePointSettings is a bare settings
 * record, while ImagePoint keeps a measured coordinate with its standard deviations plus per-axis
 * value slots that callers fill in. Standard deviations set through the properties are floored at
 * 0.001.
 */
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Numerics;

public class ImagePointSettings
{
    public string ImagePointID;//Punktname
    public string PhotoID;//unique Bezeichner des Bildes
    public string Type;
    public double Stddev_X;
    public double Stddev_Y;
    public ImagePointSettings()
    {
    }
}
public class ImagePoint
{
    /// <summary>
    /// Welche Zeile des Blockausgleichs bin ich Besitzer
    /// </summary>
    public int INDEX_IN_L { get; set; } = -1;
    /// <summary>
    /// The start coordinate and Coord both receive the given value; the standard deviation keeps
    /// the 0.2, 0.2 default.
    /// </summary>
    public ImagePoint(string imagePointID, string photoID, string type, DVector2 coord)
    {
        POINT_ID = imagePointID;
        PHOTO_ID = photoID;
        TYPE = type;
        coordStart = coord;
        this.Coord = coord;
    }
    /// <summary>
    /// Stores stddev as given, without the 0.001 floor that the X_STDDEV and Y_STDDEV setters
    /// apply.
    /// </summary>
    public ImagePoint(string imagePointID, string photoID, string type, DVector2 coord, DVector2 stddev)
    {
        POINT_ID = imagePointID;
        PHOTO_ID = photoID;
        TYPE = type;
        coordStart = coord;
        this.Coord = coord;
        coordStddev = stddev;
    }
    public string POINT_ID { get; }
    public string TYPE { get; set; }
    /// <summary>
    /// unique PhotoID
    /// </summary>
    public string PHOTO_ID { get; }
    /// <summary>
    /// Get-only, so like coordStart it keeps the constructor value.
    /// </summary>
    public DVector2 Coord {get; }
    private DVector2 coordStart;
    /// <summary>
    /// Default used by the four-argument constructor.
    /// </summary>
    private DVector2 coordStddev = new DVector2(0.2, 0.2);
    public double X_START { get { return this.coordStart.X; } }
    public double Y_START { get { return this.coordStart.Y; } }
    /// <summary>
    /// Values at or below 0.001 are raised to 0.001: 0 and -1 both become 0.001, while 0.002 stays
    /// as set.
    /// </summary>
    public double X_STDDEV { get { return this.coordStddev.X; } set { this.coordStddev.X = value; if (this.coordStddev.X <= 0.001) { this.coordStddev.X = 0.001; } } }
    public double Y_STDDEV { get { return this.coordStddev.Y; } set { this.coordStddev.Y = value; if (this.coordStddev.Y <= 0.001) { this.coordStddev.Y = 0.001; } } }
    /// <summary>
    /// Per-axis slots, read and written through the V_, NV_, R_, GF_ and GRZW_ properties with no
    /// checks.
    /// </summary>
    private DVector2 v;
    private DVector2 nv;
    private DVector2 r;
    private DVector2 gf;
    private DVector2 grzw;

    public double V_X { get { return this.v.X; } set { this.v.X = value; } }
    public double V_Y { get { return this.v.Y; } set { this.v.Y = value; } }
    public double NV_X { get { return this.nv.X; } set { this.nv.X = value; } }
    public double NV_Y { get { return this.nv.Y; } set { this.nv.Y = value; } }
    public double R_X { get { return this.r.X; } set { this.r.X = value; } }
    public double R_Y { get { return this.r.Y; } set { this.r.Y = value; } }
    public double GF_X { get { return this.gf.X; } set { this.gf.X = value; } }
    public double GF_Y { get { return this.gf.Y; } set { this.gf.Y = value; } }
    public double GRZW_X { get { return this.grzw.X; } set { this.grzw.X = value; } }
    public double GRZW_Y { get { return this.grzw.Y; } set { this.grzw.Y = value; } }

    /// <summary>
    /// Written through X_STDDEV_APOST and Y_STDDEV_APOST, without the floor that applies to the
    /// input deviations.
    /// </summary>
    private DVector2 coordStddevApost;
    public double X_STDDEV_APOST { get { return this.coordStddevApost.X; } set { this.coordStddevApost.X = value; } }
    public double Y_STDDEV_APOST { get { return this.coordStddevApost.Y; } set { this.coordStddevApost.Y = value; } }

}
