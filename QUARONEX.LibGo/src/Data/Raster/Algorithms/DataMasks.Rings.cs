using System;
using System.Collections.Generic;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers.BorderInfo;

namespace QUARONEX.LibGo.Data.Raster.Algorithms;

/// <summary>
/// Masks with a one-pixel border and the tracing of pixel-region outlines. A ring runs along pixel
/// edges with the traced pixels on its right-hand side (rows growing downward); it starts at the
/// corner below-right of pixel (x, y) going startStep and ends back there.
/// </summary>
public static partial class DataMasks
{
    /// <summary>
    /// Int mask one pixel larger on each side than the band: goodVal where the band equals
    /// searchVal, badVal elsewhere, borderVal on the added border; two bands when borderVal &gt; 0.
    /// </summary>
    public static DataRaster createBorderedIntMask<TBandData>(IBand data, double searchVal, int goodVal, int badVal, int borderVal)
        where TBandData : struct, IBandData<int>
        => createBorderedMask<TBandData>(data, v => v == searchVal ? goodVal : badVal, borderVal);

    /// <summary>
    /// As createBorderedIntMask, with greaterOrEqualVal where the band is at least threshold and
    /// smallerVal elsewhere.
    /// </summary>
    public static DataRaster createThresholdBorderedIntMask<TBandData>(IBand data, double threshold, int greaterOrEqualVal, int smallerVal, int borderVal)
        where TBandData : struct, IBandData<int>
        => createBorderedMask<TBandData>(data, v => v >= threshold ? greaterOrEqualVal : smallerVal, borderVal);

    private static DataRaster createBorderedMask<TBandData>(IBand data, Func<double, int> maskValue, int borderVal)
        where TBandData : struct, IBandData<int>
    {
        var info = data.Info;
        var maskInfo = new RasterInformation(info.Width + 2, info.Height + 2, RasterPixelType.PT_LONG, null, borderVal > 0 ? 2 : 1,
            info.Origin - info.CellSize, info.CellSize, info.SpatRef);
        var mask = RasterCreator.CreateTmpRaster<int, TBandData>(maskInfo);
        try
        {
            using var src = data.GetPixels();
            using var dst = mask[0].GetPixels();
            for (int y = 0; y < maskInfo.Height; y++)
                for (int x = 0; x < maskInfo.Width; x++)
                {
                    bool inner = x > 0 && y > 0 && x <= info.Width && y <= info.Height;
                    dst[x, y] = inner ? maskValue(src.GetDouble(x - 1, y - 1)) : borderVal;
                }
            return mask;
        }
        catch
        {
            mask.Discard();
            throw;
        }
    }

    /// <summary>
    /// Outline of the region isSet marks (see the class remarks); weed keeps only the corners.
    /// start and end give the pixel range the ring encloses.
    /// </summary>
    public static List<DVector2> ComputeRing(RasterInformation info, Func<int, int, bool> isSet, bool weed, int x, int y, Step startStep, out Index2 start, out Index2 end)
        => traceRing(info, (px, py) => px >= 0 && py >= 0 && px < info.Width && py < info.Height && isSet(px, py), weed, x, y, startStep, null, out start, out end);

    /// <summary>
    /// Outline of a region of the mask (values above 0). Each pixel of the region along the ring
    /// gets regionVal, each pixel outside along it outsideVal. Unless borderInfoMode is None, the
    /// border info holds the mean of rData over those outside pixels (mask pixel (x, y) is rData
    /// pixel (x - 1, y - 1)) and which raster sides the ring touches.
    /// </summary>
    private static List<DVector2> computeRing<TBandData>(Band<int, TBandData> mData, DataRaster? rData, bool weed, BorderInfoMode borderInfoMode,
        int x, int y, int regionVal, int outsideVal, Step startStep, out DRingBorderInfo? borderInfo, out Index2 start, out Index2 end)
        where TBandData : struct, IBandData<int>
    {
        var info = mData.Info;
        using var pix = mData.GetPixels();
        var outside = borderInfoMode != BorderInfoMode.None && rData != null ? new HashSet<Index2>() : null;
        var ring = traceRing(info, (px, py) => pix[px, py] > 0, weed, x, y, startStep, (rx, ry, lx, ly) =>
        {
            pix[rx, ry] = regionVal;
            if (pix[lx, ly] <= 0)
                pix[lx, ly] = outsideVal;
            outside?.Add(new Index2(lx - 1, ly - 1));
        }, out start, out end);

        borderInfo = null;
        if (outside != null)
        {
            var sums = new double[rData!.BandCount];
            int count = 0;
            var bandPixels = new IBandPixels[sums.Length];
            try
            {
                for (int b = 0; b < sums.Length; b++)
                    bandPixels[b] = rData[b].GetPixels();
                foreach (var p in outside)
                {
                    if (p.X < 0 || p.Y < 0 || p.X >= rData.Width || p.Y >= rData.Height)
                        continue;
                    for (int b = 0; b < sums.Length; b++)
                        sums[b] += bandPixels[b].GetDouble(p.X, p.Y);
                    count++;
                }
            }
            finally
            {
                foreach (var bp in bandPixels)
                    bp?.Dispose();
            }
            if (count > 0)
                for (int b = 0; b < sums.Length; b++)
                    sums[b] /= count;
            // Vertices 1 and Size - 1 are the outer edges of the data inside the mask's border.
            int touches = (start.Y <= 1 ? 1 : 0) | (end.Y >= info.Height - 2 ? 2 : 0) | (end.X >= info.Width - 2 ? 4 : 0) | (start.X <= 1 ? 8 : 0);
            borderInfo = new DRingBorderInfo(new PixelVal(sums), count, new DRingBorderInfo.TouchInfo(touches));
        }
        return ring;
    }

    private static List<DVector2> traceRing(RasterInformation info, Func<int, int, bool> isSet, bool weed, int x, int y, Step startStep,
        Action<int, int, int, int>? onEdge, out Index2 start, out Index2 end)
    {
        // Vertex (vx, vy) is the upper-left corner of pixel (vx, vy).
        int vx = x + 1, vy = y + 1;
        int sx = vx, sy = vy;
        int minX = vx, minY = vy, maxX = vx, maxY = vy;
        var step = startStep;
        Step firstStep = Step.Diag;
        Step lastStep = Step.Diag;
        var verts = new List<DVector2>();
        while (true)
        {
            // Straight on while the pixel ahead on the right is set and the one ahead on the left
            // is not; right turn when the right one is not set, left turn when both are.
            getAhead(vx, vy, step, out int rx, out int ry, out int lx, out int ly);
            if (!isSet(rx, ry))
                step = step switch { Step.Right => Step.Down, Step.Down => Step.Left, Step.Left => Step.Up, _ => Step.Right };
            else if (isSet(lx, ly))
                step = step switch { Step.Right => Step.Up, Step.Up => Step.Left, Step.Left => Step.Down, _ => Step.Right };
            getAhead(vx, vy, step, out rx, out ry, out lx, out ly);

            if (firstStep == Step.Diag)
                firstStep = step;
            else if (vx == sx && vy == sy && step == firstStep)
                break;

            if (!weed || step != lastStep)
                verts.Add(new DVector2(info.Extent.Min.X + vx * info.CellSize.X, info.Extent.Max.Y - vy * info.CellSize.Y));
            lastStep = step;
            onEdge?.Invoke(rx, ry, lx, ly);

            switch (step)
            {
                case Step.Right: vx++; break;
                case Step.Left: vx--; break;
                case Step.Down: vy++; break;
                default: vy--; break;
            }
            minX = Math.Min(minX, vx); maxX = Math.Max(maxX, vx);
            minY = Math.Min(minY, vy); maxY = Math.Max(maxY, vy);
        }
        verts.Add(verts[0]);
        start = new Index2(minX, minY);
        end = new Index2(maxX - 1, maxY - 1);
        return verts;
    }

    /// <summary>
    /// The pixels ahead of vertex (vx, vy) in direction step, on its right-hand and left-hand side.
    /// </summary>
    private static void getAhead(int vx, int vy, Step step, out int rx, out int ry, out int lx, out int ly)
    {
        switch (step)
        {
            case Step.Right: rx = vx; ry = vy; lx = vx; ly = vy - 1; break;
            case Step.Down: rx = vx - 1; ry = vy; lx = vx; ly = vy; break;
            case Step.Left: rx = vx - 1; ry = vy - 1; lx = vx - 1; ly = vy; break;
            default: rx = vx; ry = vy - 1; lx = vx - 1; ly = vy - 1; break;
        }
    }
}
