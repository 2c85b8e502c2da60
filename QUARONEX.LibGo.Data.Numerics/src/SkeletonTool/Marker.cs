/*
 * Pairs a result geometry with the smallest width it stands for, either as a polygon marker or as
 * a line marker; a null geometry means no result. Merge folds overlapping polygon markers together
 * in one pass. Each incoming marker is united with every kept marker it overlaps, and those kept
 * markers are replaced by the union, which keeps the smallest width among them.
 */
using QUARONEX.LibGo.Vector;
using System;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Data.Numerics.SkeletonTool
{
    public struct PolygonMarker
    {
        public DMultiPolygon resultPolygon;
        public double minWidth;

        /// <summary>
        /// Example: A (width 10), then B (width 6) overlapping A, then C apart from both, gives
        /// [A∪B with width 6, C]. Overlap is tested against the incoming marker only, not against
        /// the union as it grows.
        /// </summary>
        public static List<PolygonMarker> Merge(List<PolygonMarker> markerGeometry)
        {
            var finalList = new List<PolygonMarker>();

            foreach (var marker in markerGeometry)
            {
                var overlappedList = new List<PolygonMarker>();
                foreach (var final in finalList)
                {
                    if (GeometryOperator.Overlaps(marker.resultPolygon, final.resultPolygon, GeoOpCheckMode.FullCheck))
                    {
                        overlappedList.Add(final);
                    }
                }
                if (overlappedList.Count > 0)
                {
                    var mergedMarker = marker;
                    foreach (var merge in overlappedList)
                    {
                        mergedMarker.resultPolygon = GeometryOperator.ComputeUnion(mergedMarker.resultPolygon, merge.resultPolygon, GeoOpCheckMode.FullCheckExceptionOnInvalid).GetPolygonComponents();
                        if (merge.minWidth < mergedMarker.minWidth)
                        {
                            mergedMarker.minWidth = merge.minWidth;
                        }
                    }
                    foreach (var delete in overlappedList)
                    {
                        // Remove compares the structs field by field and drops the first equal
                        // entry.
                        finalList.Remove(delete);
                    }
                    finalList.Add(mergedMarker);

                }
                else
                {
                    finalList.Add(marker);
                }
            }

            return finalList;
        }

        public PolygonMarker(DMultiPolygon poly, double w)
        {
            resultPolygon = poly;
            minWidth = w;
        }

        public readonly bool IsValid()
        {
            return resultPolygon != null;
        }
    }
    public struct LineMarker
    {
        public DGeometry resultPolyline;
        public double minWidth;

        public LineMarker(DGeometry line, double w)
        {
            resultPolyline = line;
            minWidth = w;
        }

        public readonly bool IsValid()
        {
            return resultPolyline != null;
        }
    }
}
