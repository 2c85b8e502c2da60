/*
 * Maps raster band values to an output from 0 to 1 through a piecewise linear curve whose control
 * points are ordered by X. The points round-trip through a "x;y;x;y;" text form in invariant
 * culture: WriteToString produces it for XML export and ImportPoints parses it back. ImportFromXml
 * falls back to a default 0 to 255 curve when parsing fails. Transfer evaluates the curve, and
 * GetColors and Transform sample it evenly over a value range to pick colors from a ColorRamp.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Xml;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;

public sealed partial class BandTransferFunction : IXmlExportable
{
    /// <summary>
    /// Control points; the binary search in Transfer assumes ascending X. The params constructor
    /// stores the caller's array rather than a copy, so the caller and this function share it.
    /// </summary>
    public readonly DVector2[] points;

    /// <summary>
    /// A missing, empty, too short or unparseable value yields the default curve built from a null
    /// BandStats; parse errors are logged rather than thrown.
    /// </summary>
    public static BandTransferFunction ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
    {
        string funcString = null;

        if (XmlHelper.TryGetValueFromXml(importSettings, xmlNode, ref funcString, errorLogger) && !string.IsNullOrEmpty(funcString))
        {
            try
            {
                DVector2[] pointsFromString = ImportPoints(funcString);

                if (pointsFromString != null)
                {
                    return new BandTransferFunction(pointsFromString);
                }
            }
            catch (Exception ex)
            {
                errorLogger.LogException(ex, "Could not parse BandTransferFunction.");
            }
        }

        return new BandTransferFunction((BandStats)null);
    }

    /// <summary>
    /// Returns null for empty input or for fewer than four numbers (two points). Empty entries are
    /// dropped, so the trailing separator that WriteToString adds is harmless: "0;0;255;1;" gives
    /// (0,0) and (255,1). An odd count of numbers makes splitStr[i + 1] run past the array and
    /// throw.
    /// </summary>
    public static DVector2[] ImportPoints(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return null;
        }

        string[] splitStr = str.Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);

        if (splitStr.Length >= 4)
        {
            List<DVector2> points = new List<DVector2>(splitStr.Length / 2);

            for (int i = 0; i < splitStr.Length; i += 2)
            {
                points.Add(new DVector2(double.Parse(splitStr[i], CultureInfo.InvariantCulture), double.Parse(splitStr[i + 1], CultureInfo.InvariantCulture)));
            }

            return points.ToArray();
        }

        return null;
    }

    /// <summary>
    /// Without stats, or for a constant band where min equals max, maps 0 to 255 onto 0 to 1;
    /// otherwise the band's min maps to 0 and its max to 1.
    /// </summary>
    public BandTransferFunction(BandStats stats)
    {
        if (stats == null || stats.min == stats.max)
        {
            this.points = new DVector2[]{
                new DVector2(0.0, 0.0),
                new DVector2(255.0, 1.0)
            };
        }
        else
        {
            this.points = new DVector2[]{
                new DVector2(stats.min, 0.0),
                new DVector2(stats.max, 1.0)
            };
        }
    }

    public BandTransferFunction(params DVector2[] points)
    {
        this.points = points;
    }

    public override string ToString()
    {
        return ResLibGoStrings.Custom_Transfer;
    }

    public void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
    {
        XmlHelper.exportToNode(exportSettings, xmlNode, this.WriteToString());
    }

    /// <summary>
    /// The default "R" format writes doubles that parse back to the same values, so an export
    /// followed by an import keeps IsSame true.
    /// </summary>
    public string WriteToString(string format = "R")
    {
        var writer = new StringWriter();

        foreach (var p in points)
        {
            writer.Write(p.X.ToString(format, CultureInfo.InvariantCulture));
            writer.Write(";");
            writer.Write(p.Y.ToString(format, CultureInfo.InvariantCulture));
            writer.Write(";");
        }

        return writer.ToString();
    }

    /// <summary>
    /// Values at or beyond either end point are clamped to that point's Y. Requires at least one
    /// point.
    /// </summary>
    public double Transfer(double val)
    {
        int start = 0;
        int end = points.Length - 1;

        if (val <= points[start].X)
        {
            return points[start].Y;
        }
        else if (val >= points[end].X)
        {
            return points[end].Y;
        }

        // binary search
        int mid = (start + end) / 2;

        // Finds the first point whose X is at or above val. Since val lies strictly inside the
        // range, that index is at least 1 and points[mid - 1].X is below val, so the interpolation
        // below never divides by zero. Example: points (0,0), (10,0.5), (20,1) and val 15 end with
        // mid 2, giving 0.5 + 0.5 * 0.5 = 0.75.
        while (start < end)
        {
            if (val <= points[mid].X)
            {
                end = mid;
            }
            else
            {
                start = mid + 1;
            }

            mid = (start + end) / 2;
        }

        // We have two points left [mid-1]-[mid], interpolate between them
        DVector2 p1 = points[mid - 1];
        DVector2 p2 = points[mid];

        double fact = (val - p1.X) / (p2.X - p1.X);

        return p1.Y + fact * (p2.Y - p1.Y);
    }

    /// <summary>
    /// Samples count evenly spaced values from vMin to vMax, so count must be at least 2; with 0,
    /// 255 and 256 the step is 1. The ramp fills temp as red, green, blue, alpha.
    /// </summary>
    public Color[] GetColors(double vMin, double vMax, int count, ColorRamp colorRamp)
    {
        Color[] colors = new Color[count];
        Span<double> temp = stackalloc double[4];

        double distance = (vMax - vMin) / (count - 1);

        for (int i = 0; i < count; i++)
        {
            double val = (i * distance) + vMin;

            val = this.Transfer(val);
            colorRamp.getColor(val, in temp);
            colors[i] = Color.FromArgb((byte)temp[3], (byte)temp[0], (byte)temp[1], (byte)temp[2]);
        }

        return colors;
    }

    /// <summary>
    /// Samples across the span of the control points, from the first X to the last.
    /// </summary>
    public ColorRamp Transform(int count, ColorRamp colorRamp)
    {
        return this.Transform(points[0].X, points[points.Length - 1].X, count, colorRamp);
    }

    public ColorRamp Transform(double vMin, double vMax, int count, ColorRamp colorRamp)
    {
        byte[] colors = new byte[4 * count];

        double distance = (vMax - vMin) / (count - 1);

        Span<double> temp = stackalloc double[4];

        for (int i = 0; i < count; i++)
        {
            double val = (i * distance) + vMin;

            val = this.Transfer(val);
            colorRamp.getColor(val, in temp);

            // Stores each entry in blue, green, red, alpha byte order for the ColorRamp built from
            // the array.
            colors[4 * i] = (byte)temp[2];
            colors[(4 * i) + 1] = (byte)temp[1];
            colors[(4 * i) + 2] = (byte)temp[0];
            colors[(4 * i) + 3] = (byte)temp[3];
        }

        return new ColorRamp(colors);
    }

    /// <summary>
    /// True when the function has exactly these control points.
    /// </summary>
    public bool IsSame(DVector2[] otherPoints)
    {
        // Compares element by element in order, so the same points in a different order do not
        // match.
        return otherPoints != null && points.AsSpan().SequenceEqual(otherPoints);
    }

    public bool IsSame(BandTransferFunction other)
    {
        if (other == null)
        {
            return false;
        }

        return IsSame(other.points);
    }
}
