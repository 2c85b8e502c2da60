/*
 * Queues polygons for inverse-distance interpolation of DEM pixels, each with an exponent, extra
 * support points, a cap on how many support points are used, and a flag for using only the extra
 * points. AddEntry splits a multipolygon into one entry per component. AddPolygonVertices turns
 * the vertices of a densified polygon's rings into 3D points a caller can pass as extra support
 * points. The constructors fix the priority at 50, which sorts before steps using 70.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Raster.Algorithms.Interpolators;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.ProcessRasterSteps
{
    /// <summary>
    /// </summary>
    public partial class InterpolateRasterStep : ProcessRasterStep
    {
        public const int MAX_SP_COUNT = 2000;
        private class InterpolateRasterEntry
        {
            /// <summary>
            /// Stored by reference, so every entry created by one AddEntry call shares the same
            /// collection instance, and later changes to it are visible to them.
            /// </summary>
            public readonly ICollection<DVector3> AdditionalSPs;

            public readonly double InvDistExp;
            public readonly DMultiPolygon Polygon;

            /// <summary>
            /// AddEntry passes -1 when the caller gives no cap.
            /// </summary>
            public readonly int MaxUsedSPCount;
            public readonly bool UseOnlyAdditionalSPs;

            public InterpolateRasterEntry(DMultiPolygon poly, double invDistExp, ICollection<DVector3> additionalSPs, int maxUsedSPCount, bool UseOnlyAdditionalSPs)
            {
                this.Polygon = poly;
                this.InvDistExp = invDistExp;
                this.AdditionalSPs = additionalSPs;
                this.MaxUsedSPCount = maxUsedSPCount;
                this.UseOnlyAdditionalSPs = UseOnlyAdditionalSPs;
            }
        }

        private readonly List<InterpolateRasterEntry> entries;
        private readonly int?[] maskValue;

        /// <summary>
        /// Priority 50 is fixed here; smaller priorities run earlier.
        /// </summary>
        public InterpolateRasterStep(string name, params int?[] maskValue)
            : base(name, 50)
        {
            entries = new List<InterpolateRasterEntry>();
            this.maskValue = maskValue;
        }

        public InterpolateRasterStep(params int?[] maskValue)
            : this(string.Empty, maskValue)
        {
        }

        public int EntryCount => entries.Count;

        /// <summary>
        /// Appends the vertices of every exterior and interior ring except the final stored point
        /// of each ring. For example, a ring stored with 5 points adds 4 points.
        /// </summary>
        public static void AddPolygonVertices(DMultiPolygon densifiedPoly, List<DVector3> additionalSPs)
        {
            foreach (var dp in densifiedPoly.Polygons)
            {
                // A ring with no points gives -1 here and adds nothing.
                int lastIndex = dp.ExRing.Points.Length - 1;
                for (int j = 0; j < lastIndex; j++)
                {
                    additionalSPs.Add(dp.ExRing.getV3(j));
                }
                foreach (var inRing in dp.InRings)
                {
                    lastIndex = inRing.Points.Length - 1;
                    for (int j = 0; j < lastIndex; j++)
                    {
                        additionalSPs.Add(inRing.getV3(j));
                    }
                }
            }
        }

        /// <summary>
        /// A multipolygon with more than one polygon is split into one entry per component, each
        /// newly wrapped. A single-polygon or empty multipolygon is stored as the given object. For
        /// example, 3 components give 3 entries that share additionalSPs and all settings.
        /// </summary>
        public void AddEntry(DMultiPolygon poly, double invDistExp, ICollection<DVector3> additionalSPs, int maxUsedSPCount = -1, bool useOnlyAdditionalSPs = false)
        {
            if (poly.Polygons.Length > 1)
            {
                foreach (var p in poly.Polygons)
                {
                    entries.Add(new InterpolateRasterEntry(new DMultiPolygon(p), invDistExp, additionalSPs, maxUsedSPCount, useOnlyAdditionalSPs));
                }
            }
            else
            {
                entries.Add(new InterpolateRasterEntry(poly, invDistExp, additionalSPs, maxUsedSPCount, useOnlyAdditionalSPs));
            }
        }
    }
}
