/*
 * Sets each pixel to a height taken from the nearest of a set of 3D lines. The pixel is converted
 * to map coordinates and every line is searched for its nearest segment. The best hit supplies a
 * segment index and a parameter along that segment. The height then comes either from the line's
 * own interpolation on that segment or from an interpolation that also uses the vertices before
 * and after it. The written value goes to the optional error updater and the mask raster is
 * marked, while pixels with no hit stay untouched.
 */
using System.Collections.Generic;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors
{
    public sealed class SetToNearestLineHeightPixelProcessor : IPixelProcessor
    {
        private readonly IBandPixels band;

        private readonly PixelErrorUpdater? errorUpdater;
        private readonly IPixelProcessor? maskPixelProcessor;
        private readonly List<DLine> lines;
        private readonly bool hermiteInterpolation;
        public SetToNearestLineHeightPixelProcessor(IBandPixels band, RasterPixels? mask,
            int?[]? maskValue, PixelErrorUpdater? errorUpdater, List<DLine> lines, bool hermiteInterpolation)
        {
            this.band = band;

            List<BandValSetter> maskList = new List<BandValSetter>();
            BandValSetter.CreateSetToConst(maskList, mask, maskValue);
            maskPixelProcessor = SetToConstPixelProcessor.CreateSimple(maskList);
            this.errorUpdater = errorUpdater;
            this.lines = lines;
            this.hermiteInterpolation = hermiteInterpolation;
        }

        public RasterInformation RasterInfo => band.Info;

        public void ProcessPixel(int x, int y)
        {
            DVector2 projPos = this.band.Info.PixelToMap(x, y);
            DVector2 nearestSegmentPoint;
            DLine? bestLine = null;
            int bestSegmentIndex = -1;
            double bestDistance = double.MaxValue;
            double bestSegmentParameter = 0;

            // The running best distance is passed into each search, and any non-null index is
            // taken as a closer hit and replaces the best.
            foreach (var line in lines)
            {
                int? sIdx = line.getNearestSegment(projPos, bestDistance, out nearestSegmentPoint,
                    out double dist,
                    out double s);
                if (sIdx != null)
                {
                    bestLine = line;
                    bestSegmentIndex = sIdx.Value;
                    bestDistance = dist;
                    bestSegmentParameter = s;
                }
            }
            if(bestLine != null)
            {
                double height;
                if (hermiteInterpolation)
                {
                    var a = bestLine.getV3(bestSegmentIndex);
                    var b = bestLine.getV3(bestSegmentIndex + 1);
                    DVector3 prevV;
                    // At the ends of the line the missing neighbour is replaced by the segment's
                    // own end vertex, so the first and last segments still get four points.
                    if (bestSegmentIndex > 0)
                    {
                        prevV = bestLine.getV3(bestSegmentIndex - 1);
                    }
                    else
                    {
                        prevV = a;
                    }
                    DVector3 nextV;
                    if (bestSegmentIndex + 2 < bestLine.PointCount)
                    {
                        nextV = bestLine.getV3(bestSegmentIndex + 2);
                    }
                    else
                    {
                        nextV = b;
                    }

                    height = Vector.Helpers.LineInterpolationHelpers.InterpolateWithNeighbours(prevV, a, b, nextV, bestSegmentParameter).Z;
                }
                else
                {
                    height = bestLine.GetHeight(bestSegmentIndex, bestSegmentParameter);
                }
                
                if(errorUpdater != null)
                {
                    // The value is read back after the write so the error uses what the band
                    // actually stored for the computed height.
                    double oldVal = band.GetDouble(x, y);
                    band.SetDouble(x, y, height);
                    errorUpdater.UpdateError(x, y, oldVal, band.GetDouble(x, y));
                }
                else
                {
                    band.SetDouble(x, y, height);
                }

                maskPixelProcessor?.ProcessPixel(x, y);
            }
        }
    }
}
