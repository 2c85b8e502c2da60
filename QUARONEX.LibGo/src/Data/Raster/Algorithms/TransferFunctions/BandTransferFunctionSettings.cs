/*
 * Editable control points (x, y) for one band's transfer function. AddPoint and MovePoint keep
 * them sorted by X with unique X values and clamp Y to [0, 1]. Every edit through these methods
 * drops the cached BandTransferFunction and tells the parent settings to drop theirs, and Create
 * rebuilds lazily. Changing the public points list directly skips that invalidation.
 */
using System.Collections.Generic;
using System.Linq;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;

public sealed class BandTransferFunctionSettings
{
    public List<DVector2> points = new List<DVector2>();
    private readonly RasterTransferFunctionsSettings parent;
    private BandTransferFunction transferFunction = null;

    public BandTransferFunctionSettings(RasterTransferFunctionsSettings parent, BandTransferFunction func)
    {
        this.parent = parent;
        if (func != null)
        {
            points.AddRange(func.points);
            transferFunction = func;
        }
        else
        {
            // Without a function the default is a straight ramp from (0, 0) to (255, 1).
            points.Add(new DVector2(0, 0));
            points.Add(new DVector2(255, 1));
        }
    }

    /// <summary>
    /// Returns the point's new index. Example: X values [0, 50, 100, 200] with index 1 moved to X
    /// 150 removes 50 and 100 and gives [0, 150, 200], index 1. Moving index 2 to X 20 removes 100
    /// and 50 and gives [0, 20, 200], index 1.
    /// </summary>
    public int MovePoint(int movingIx, DVector2 newPos)
    {
        if (newPos.Y > 1)
        {
            newPos.Y = 1;
        }
        else if (newPos.Y < 0)
        {
            newPos.Y = 0;
        }

        double x = points[movingIx].X;
        if (x == newPos.X)
        {
            points[movingIx] = newPos;
        }
        else
        {
            if (x < newPos.X)
            {
                while (movingIx < points.Count && points[movingIx].X <= newPos.X)
                {
                    points.RemoveAt(movingIx);
                }
                points.Insert(movingIx, newPos);
            }
            else
            {
                while (movingIx >= 0 && points[movingIx].X >= newPos.X)
                {
                    points.RemoveAt(movingIx);
                    movingIx--;
                }
                movingIx++;
                points.Insert(movingIx, newPos);
            }
        }

        ChangedSettings();
        return movingIx;
    }

    public int AddPoint(DVector2 v)
    {
        if (v.Y > 1)
        {
            v.Y = 1;
        }
        else if (v.Y < 0)
        {
            v.Y = 0;
        }

        // Scanning from the end, points with the same X are removed until a smaller X is reached,
        // so the new point replaces any point at its X.
        for (int i = points.Count - 1; i >= 0; i--)
        {
            if (v.X == points[i].X)
            {
                points.RemoveAt(i);
                continue;
            }

            if (v.X > points[i].X)
            {
                break;
            }
        }

        for (int i = 0; i < points.Count; i++)
        {
            if (v.X < points[i].X)
            {
                points.Insert(i, v);
                ChangedSettings();
                return i;
            }
        }

        points.Add(v);
        ChangedSettings();
        return points.Count - 1;
    }

    public void ChangedSettings()
    {
        this.transferFunction = null;
        parent?.ChangedSettings();
    }

    public BandTransferFunction Create()
    {
        if (transferFunction is null)
        {
            // If any Y is non-finite, it uses the BandStats constructor with null instead of the
            // points.
            if (points.Any(p => !double.IsFinite(p.Y)))
            {
                transferFunction = new BandTransferFunction((BandStats)null);
            }
            else
            {
                transferFunction = new BandTransferFunction(points.ToArray());
            }
        }
        return transferFunction;
    }

    public void RemoveAt(int i)
    {
        points.RemoveAt(i);
        ChangedSettings();
    }

    public void Clear()
    {
        points.Clear();
        ChangedSettings();
    }
}
