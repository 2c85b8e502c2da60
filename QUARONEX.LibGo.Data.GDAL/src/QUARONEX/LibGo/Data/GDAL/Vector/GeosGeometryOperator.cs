/*
 * Implements the geometry operator interface on top of GEOS. Each DGeometry argument is converted
 * with GetGeos under the caller's check mode, one GEOS predicate or operation runs, and any
 * geometry result is converted back with FromGeos using the first input's spatial reference. Every
 * temporary GEOS object is scoped by using blocks or try/finally, so native handles are released
 * whether the operation returns or throws. Polygon repair rebuilds each polygon as its exterior
 * ring minus the union of its holes, then unions the repaired parts. Cascaded union can split
 * sorted polygons into work items for worker threads, pooling their partial results into one list
 * that is unioned at the end.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Threading;
using QUARONEX.LibGo.Vector;
using OSGeo.GDAL;

namespace QUARONEX.LibGo.Data.GDAL.Vector {
    public class GeosGeometryOperator : IGeometryOperator {
        /// <summary>
        /// Set once by the constructor, 300 unless the caller passes another value.
        /// </summary>
        public int Priority { get; }
        /// <summary>
        /// Read only by ComputeUnionCascaded; when false the polygons are always converted one by
        /// one on the calling thread.
        /// </summary>
        public bool UseMultithreading { get; set; } = true;
        /// <summary>
        /// Multiplies the worker thread count to give the number of cascaded-union work items,
        /// which is then capped at half the polygon count.
        /// </summary>
        public int UnionMultithreadingFactor { get; set; } = 1;

        public GeosGeometryOperator(int priority = 300) {
            Priority = priority;
        }

        public bool IntersectsWithAtLeastLine(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other) {
            using (GeosGeometry geos1 = first.GetGeos(geoOpCheckMode))
            using (GeosGeometry geos2 = other.GetGeos(geoOpCheckMode)) {
                // The DE-9IM string orders its cells interior, boundary and exterior of the first
                // geometry against those of the other. The first pattern needs disjoint interiors
                // (cell 1 is F) and boundaries sharing a line (cell 5 is 1). The second needs
                // interiors sharing an area. Two squares sharing a full edge give F***1**** and
                // pass; squares touching at one corner have a boundary cell of 0 and fail unless
                // their interiors overlap.
                string relate = geos1.Relate(geos2);
                return GeosGeometry.PatternMatch(relate, "F***1****") ||
                       GeosGeometry.PatternMatch(relate, "2********");
            }
        }

        /// <summary>
        /// The pattern is a nine-character DE-9IM mask where '*' matches any value; GEOS does the
        /// matching.
        /// </summary>
        public bool RelatePattern(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other, string pattern) {
            using (GeosGeometry geos1 = first.GetGeos(geoOpCheckMode))
            using (GeosGeometry geos2 = other.GetGeos(geoOpCheckMode))
                return geos1.RelatePattern(geos2, pattern);
        }

        /// <summary>
        /// Returns the raw nine-character DE-9IM matrix, which callers can test with their own
        /// patterns.
        /// </summary>
        public string Relate(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other) {
            using (GeosGeometry geos1 = first.GetGeos(geoOpCheckMode))
            using (GeosGeometry geos2 = other.GetGeos(geoOpCheckMode))
                return geos1.Relate(geos2);
        }

        public bool EqualsTopologically(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other) {
            using (GeosGeometry geos1 = first.GetGeos(geoOpCheckMode))
            using (GeosGeometry geos2 = other.GetGeos(geoOpCheckMode))
                return geos1.Equals(geos2);
        }

        public bool Contains(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other) {
            using (GeosGeometry geos1 = first.GetGeos(geoOpCheckMode))
            using (GeosGeometry geos2 = other.GetGeos(geoOpCheckMode))
                return geos1.Contains(geos2);
        }

        public bool Crosses(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other) {
            using (GeosGeometry geos1 = first.GetGeos(geoOpCheckMode))
            using (GeosGeometry geos2 = other.GetGeos(geoOpCheckMode))
                return geos1.Crosses(geos2);
        }

        public bool Disjoint(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other) {
            using (GeosGeometry geos1 = first.GetGeos(geoOpCheckMode))
            using (GeosGeometry geos2 = other.GetGeos(geoOpCheckMode))
                return geos1.Disjoint(geos2);
        }

        public bool Intersects(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other) {
            using (GeosGeometry geos1 = first.GetGeos(geoOpCheckMode))
            using (GeosGeometry geos2 = other.GetGeos(geoOpCheckMode))
                return geos1.Intersects(geos2);
        }

        public bool Overlaps(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other) {
            using (GeosGeometry geos1 = first.GetGeos(geoOpCheckMode))
            using (GeosGeometry geos2 = other.GetGeos(geoOpCheckMode))
                return geos1.Overlaps(geos2);
        }

        public bool Touches(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other) {
            using (GeosGeometry geos1 = first.GetGeos(geoOpCheckMode))
            using (GeosGeometry geos2 = other.GetGeos(geoOpCheckMode))
                return geos1.Touches(geos2);
        }

        public bool Within(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other) {
            using (GeosGeometry geos1 = first.GetGeos(geoOpCheckMode))
            using (GeosGeometry geos2 = other.GetGeos(geoOpCheckMode))
                return geos1.Within(geos2);
        }

        /// <summary>
        /// Asks GEOS whether the two geometries lie within dist of each other, without returning
        /// the distance itself.
        /// </summary>
        public bool DistanceWithin(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other, double dist) {
            using (GeosGeometry geos1 = first.GetGeos(geoOpCheckMode))
            using (GeosGeometry geos2 = other.GetGeos(geoOpCheckMode))
                return geos1.DistanceWithin(geos2, dist);
        }
        
        /// <summary>
        /// Runs MakeValid on the whole multipolygon only when GEOS reports it invalid, then reduces
        /// the result to its polygon parts. Valid input is returned as the same instance. No rings
        /// are rebuilt and Z values are not restored, unlike MakeValidPolygon.
        /// </summary>
        public DMultiPolygon MakeValidPolygonNotWorking(DMultiPolygon polygon) {
            using (GeosGeometry geo = polygon.GetGeos()) {
                if (!geo.IsValid()) {
                    using (GeosGeometry geoValid = geo.MakeValid()) {
                        return DGeometry.GetPolygonComponents(geoValid.FromGeos(GeoOpCheckModeBase.Nothing, polygon.SpatRef));
                    }
                }
            }

            return polygon;
        }
        /// <summary>
        /// A valid polygon is returned as the same instance with no copy. Otherwise each part is
        /// rebuilt by ConstructValidMultiPolygon and converted back with no checks, and the caller
        /// receives a new DMultiPolygon.
        /// </summary>
        public DMultiPolygon MakeValidPolygon(DMultiPolygon polygon) {
            using (GeosGeometry geo = polygon.GetGeos()) {
                if (geo.IsValid())
                    return polygon;

                // Unclear if self intersection along multi polygons is possible? If so the code below should work...
                using (GeosGeometry geoNewValid = ConstructValidMultiPolygon(polygon)) {
                    DMultiPolygon mp = DGeometry.GetPolygonComponents(geoNewValid.FromGeos(GeoOpCheckModeBase.Nothing, polygon.SpatRef));
                    // The rebuilt geometry can come back without heights even when the input had
                    // them, so Z values are copied from the original. A null result skips this
                    // step and is returned as null.
                    if ((mp != null) && polygon.IsZAware && (!mp.IsZAware)) {
                        mp = mp.CopyHeightsFrom(polygon);
                    }
                    return mp;
                }
            }
        }

        /// <summary>
        /// Returns a new GEOS geometry that the caller owns and must dispose, as MakeValidPolygon
        /// does with its using block. A single polygon skips the collection and the union.
        /// Otherwise every part is repaired on its own, then unary-unioned so overlapping parts
        /// merge into one area. The per-part geometries are disposed in the finally block even when
        /// a step throws.
        /// </summary>
        private static GeosGeometry ConstructValidMultiPolygon(DMultiPolygon multiPoly) {
            if (multiPoly.Polygons.Length == 1) {
                return ConstructValidPolygon(multiPoly.Polygons[0]);
            }
            
            List<GeosGeometry> validatedPolygons = new List<GeosGeometry>(multiPoly.Polygons.Length);
            try {
                foreach (DSinglePolygon singlePoly in multiPoly.Polygons) {
                    validatedPolygons.Add(ConstructValidPolygon(singlePoly));
                }
                using (GeosGeometry multiPolyValid = GeosGeometry.CreateCollection(GeosGeomTypes.GEOS_GEOMETRYCOLLECTION, validatedPolygons)) {
                    GeosGeometry uPoly = multiPolyValid.UnaryUnion();
                    // The union of individually valid parts may still be invalid. In that case it
                    // is repaired once more, and the unrepaired union is disposed before being
                    // replaced.
                    if (!uPoly.IsValid()) {
                        GeosGeometry validUni = uPoly.MakeValid();
                        uPoly.Dispose();
                        uPoly = validUni;
                    }
                    return uPoly;
                }
            }
            finally {
                foreach (GeosGeometry geo in validatedPolygons) {
                    geo.Dispose();
                }
            }
        }

        /// <summary>
        /// A polygon already confirmed valid is converted as is. Otherwise the exterior ring
        /// becomes its own polygon and every hole becomes a polygon; the holes are merged and
        /// subtracted from it. Example: a 0..10 square with holes 2..5 and 4..7 that overlap gives
        /// one merged hole 2..7 cut from the square. Overlapping rings cannot form a valid polygon,
        /// but the difference can.
        /// </summary>
        private static GeosGeometry ConstructValidPolygon(DSinglePolygon singlePoly) {
            GeosGeometry singlePolyValid;
            if (singlePoly.IsConfirmedValid()) {
                singlePolyValid = singlePoly.GetGeos(GeoOpCheckModeBase.Nothing);
            }
            else {
                singlePolyValid = new DSinglePolygon(singlePoly.ExRing).GetGeos(GeoOpCheckModeBase.Nothing);
                if (singlePoly.InRings.Length > 0) {
                    GeosGeometry totalHoleGeometry;
                    // A single hole needs no union, so it is converted directly.
                    if (singlePoly.InRings.Length == 1) {
                        totalHoleGeometry = new DSinglePolygon(singlePoly.InRings[0]).GetGeos(GeoOpCheckModeBase.Nothing);
                    }
                    else {
                        List<GeosGeometry> holePolys = new List<GeosGeometry>(singlePoly.InRings.Length);
                        try {
                            foreach (DRing inRing in singlePoly.InRings) {
                                GeosGeometry inPolyValid = new DSinglePolygon(inRing).GetGeos(GeoOpCheckModeBase.Nothing);
                                holePolys.Add(inPolyValid);
                            }

                            // Unioning the hole polygons merges overlapping or touching holes, so
                            // the subtraction removes each area only once.
                            using (GeosGeometry holes = GeosGeometry.CreateCollection(GeosGeomTypes.GEOS_GEOMETRYCOLLECTION, holePolys)) {
                                totalHoleGeometry = holes.UnaryUnion();
                                if (!totalHoleGeometry.IsValid()) {
                                    GeosGeometry valid = totalHoleGeometry.MakeValid();
                                    totalHoleGeometry.Dispose();
                                    totalHoleGeometry = valid;
                                }
                            }
                        }
                        finally {
                            foreach (GeosGeometry geo in holePolys) {
                                geo.Dispose();
                            }
                        }
                    }
                    // Difference returns a new geometry, so both inputs are disposed only after it
                    // exists, and the variable is then repointed at the result.
                    GeosGeometry difference = singlePolyValid.Difference(totalHoleGeometry);
                    totalHoleGeometry.Dispose();
                    singlePolyValid.Dispose();
                    singlePolyValid = difference;
                }
                // The difference can still be invalid, for example when the exterior ring crosses
                // itself. A last MakeValid covers such cases.
                if (!singlePolyValid.IsValid()) {
                    GeosGeometry valid = singlePolyValid.MakeValid();
                    singlePolyValid.Dispose();
                    singlePolyValid = valid;
                }
            }
            return singlePolyValid;
        }

        /// <summary>
        /// Erodes by shrink with a negative buffer, then grows by buffer; quadSegs sets the
        /// segments per quarter circle on rounded corners. With shrink 2 and buffer 2, a strip 3
        /// units wide vanishes, because eroding each side by 2 exceeds its width. Wider areas come
        /// back with rounded corners. When both values are zero the input is returned unchanged
        /// without calling GEOS.
        /// </summary>
        public DGeometry ComputeShrinkedAndBuffered(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, double shrink, double buffer, int quadSegs = 8) {
            if ((shrink == 0.0d) && (buffer == 0.0d)) {
                return first;
            }
            using (GeosGeometry geos1 = first.GetGeos(geoOpCheckMode)) {
                GeosGeometry geoShrinked, geoShrinkedThenBuffered;
                if (shrink != 0.0d) {
                    geoShrinked = geos1.Buffer(-shrink, quadSegs);
                }
                else {
                    // When shrink is zero this aliases geos1, which the using block already owns.
                    geoShrinked = geos1;
                }
                try {
                    if (buffer != 0.0d)
                        geoShrinkedThenBuffered = geoShrinked.Buffer(buffer, quadSegs);
                    else
                        geoShrinkedThenBuffered = geoShrinked;
                    try {
                        return geoShrinkedThenBuffered.FromGeos(geoOpCheckMode, first.SpatRef);
                    }
                    finally {
                        // The ReferenceEquals checks stop an aliased geometry from being disposed
                        // twice. Only geometries that a Buffer call actually created are released
                        // here.
                        if (!ReferenceEquals(geoShrinkedThenBuffered, geoShrinked)) {
                            geoShrinkedThenBuffered?.Dispose();
                        }
                    }
                }
                finally {
                    if (!ReferenceEquals(geoShrinked, geos1)) {
                        geoShrinked?.Dispose();
                    }
                }
            }
        }
        
        /// <summary>
        /// A zero distance or null input returns the input unchanged. A negative distance shrinks
        /// areal geometries instead of growing them.
        /// </summary>
        public DGeometry ComputeBuffered(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, double distance, int quadSegs = 8) {
            if ((distance == 0.0d) || (first == null)) {
                return first;
            }
            using (GeosGeometry geos1 = first.GetGeos(geoOpCheckMode))
            using (GeosGeometry geoBuffered = geos1.Buffer(distance, quadSegs))
                return geoBuffered.FromGeos(geoOpCheckMode, first.SpatRef);
        }
        
        public DGeometry ComputeBufferedSquared(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, double distance) {
            if ((distance == 0.0d) || (first == null)) {
                return first;
            }
            // Square caps extend line ends by the distance. Mitre joins keep sharp corners unless
            // the mitre would exceed 5 times the distance, and such corners are bevelled. 8 is the
            // quarter-circle segment count.
            using (GeosGeometry geos1 = first.GetGeos(geoOpCheckMode))
            using (GeosGeometry geosBuffered = geos1.BufferWithStyle(distance, 8, GeosBufferCapStyle.GEOSBUF_CAP_SQUARE, GeosBufferJoinStyle.GEOSBUF_JOIN_MITRE, 5))
                return geosBuffered.FromGeos(geoOpCheckMode, first.SpatRef);
        }

        public DGeometry ComputeMinimumRotatedRectangle(GeoOpCheckModeBase geoOpCheckMode, DGeometry first) {
            using (GeosGeometry geos1 = first.GetGeos(geoOpCheckMode))
            using (GeosGeometry geoRotRect = geos1.MinimumRotatedRectangle())
                return geoRotRect.FromGeos(geoOpCheckMode, first.SpatRef);
        }
        
        /// <summary>
        /// GEOS fills center and radius, while the returned geometry is the circle's polygon
        /// approximation in the input's spatial reference.
        /// </summary>
        public DGeometry ComputeMinimumBoundingCircle(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, out DVector2 center, out double radius) {
            using (GeosGeometry geos1 = first.GetGeos(geoOpCheckMode))
            using (GeosGeometry geoMinCir = geos1.MinimumBoundingCircle(out center, out radius))
                return geoMinCir.FromGeos(geoOpCheckMode, first.SpatRef);
        }

        public DPoint ComputeCentroid(GeoOpCheckModeBase geoOpCheckMode, DGeometry first) {
            using (GeosGeometry geos1 = first.GetGeos(geoOpCheckMode))
            using (GeosGeometry geoCen = geos1.Centroid())
                return DGeometry.ToPoint(geoCen.FromGeos(geoOpCheckMode, first.SpatRef), true, true);
        }
        
        public DGeometry ComputeConvexHull(GeoOpCheckModeBase geoOpCheckMode, DGeometry first) {
            using (GeosGeometry geos1 = first.GetGeos(geoOpCheckMode))
            using (GeosGeometry geos2 = geos1.ConvexHull())
                return geos2.FromGeos(geoOpCheckMode, first.SpatRef);
        }

        public DGeometry ComputeDifference(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other) {
            using (GeosGeometry geos1 = first.GetGeos(geoOpCheckMode))
            using (GeosGeometry geos2 = other.GetGeos(geoOpCheckMode))
            using (GeosGeometry geosDiff = geos1.Difference(geos2))
                return geosDiff.FromGeos(geoOpCheckMode, first.SpatRef);
        }

        public double ComputeDistance(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other) {
            // cartesian distance, so assume we are in the 'flat earth'
            using (GeosGeometry geos1 = first.GetGeos(geoOpCheckMode))
            using (GeosGeometry geos2 = other.GetGeos(geoOpCheckMode))
                return geos1.Distance(geos2);
        }

        public DGeometry ComputeIntersection(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other) {
            using (GeosGeometry geos1 = first.GetGeos(geoOpCheckMode))
            using (GeosGeometry geos2 = other.GetGeos(geoOpCheckMode))
            using (GeosGeometry geosIntersectSet = geos1.Intersection(geos2))
                return geosIntersectSet.FromGeos(geoOpCheckMode, first.SpatRef);
        }
        
        public DGeometry ComputeSymmetricDifference(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other) {
            using (GeosGeometry geos1 = first.GetGeos(geoOpCheckMode))
            using (GeosGeometry geos2 = other.GetGeos(geoOpCheckMode))
            using (GeosGeometry geosIntersectSet = geos1.SymmetricDifference(geos2))
                return geosIntersectSet.FromGeos(geoOpCheckMode, first.SpatRef);
        }

        public DGeometry ComputeUnion(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other) {
            using (GeosGeometry geos1 = first.GetGeos(geoOpCheckMode))
            using (GeosGeometry geos2 = other.GetGeos(geoOpCheckMode))
            using (GeosGeometry geosUnionResult = geos1.Union(geos2)) {
                return geosUnionResult.FromGeos(geoOpCheckMode, first.SpatRef);
            }
        }

        /// <summary>
        /// Computes the union by applying the union operation in a cascading fashion.
        /// </summary>
        public DMultiPolygon ComputeUnionCascaded(GeoOpCheckModeBase geoOpCheckMode, DSinglePolygon[] polygons) {
            // Fewer than three polygons skip the cascaded path. An empty or null array throws, one
            // polygon is converted to a multipolygon, and two use the plain binary union.
            if (polygons == null || polygons.Length == 0) {
                throw new ArgumentException("No polygons provided!");
            }
            if (polygons.Length == 1) {
                return polygons[0].ToMultiPolygon(true, true);
            }
            if (polygons.Length == 2) {
                return DGeometry.GetPolygonComponents(ComputeUnion(geoOpCheckMode, polygons[0], polygons[1]));
            }
            // Captured before sorting, because Array.Sort reorders the caller's array in place.
            // The result takes this polygon's spatial reference.
            DSinglePolygon part0 = polygons[0];
            
            // Sorts by the sum X+Y of each extent's minimum corner, so polygons near each other
            // tend to be neighbours in the array. Example: a minimum corner of (1,2) has key 3 and
            // sorts before (0,5) with key 5.
            Array.Sort(polygons, (polyA, polyB) => {
                DVector2 minA = polyA.Extent.Min;
                DVector2 minB = polyB.Extent.Min;
                // This does not use pythagorean distance
                return (minA.X + minA.Y).CompareTo(minB.X + minB.Y);
            });
            List<GeosGeometry> geosList = new List<GeosGeometry>(polygons.Length);
            try {
                // Example: with 8 worker threads and a factor of 1, 20 polygons exceed 16 and give
                // min(8, 10) = 8 work items. 16 polygons stay on the sequential path.
                if (UseMultithreading && polygons.Length > 2 * ApplicationInfo.WorkerThreadCount) {
                    int parts = Math.Min(UnionMultithreadingFactor * ApplicationInfo.WorkerThreadCount, polygons.Length / 2);
                    GeosUnionCascadedWorkItem[] workItems = new GeosUnionCascadedWorkItem[parts];
                    int lastCount = 0;
                    for (int x = 0; x < parts; x++) {
                        // lastCount is passed by reference to each constructor in turn, so
                        // successive work items share one running counter over the sorted array.
                        workItems[x] = new GeosUnionCascadedWorkItem(parts, polygons, ref lastCount);
                    }
                    
                    GeosUnionCascadedWorker worker = new GeosUnionCascadedWorker(geoOpCheckMode);
                    // Partial GEOS results from the workers are appended to geosList, so the
                    // finally block disposes them with the rest.
                    GeosAccumulateResultsWorker receiver = new GeosAccumulateResultsWorker(geosList);

                    ThreadSafeItemsWorker<GeosUnionCascadedWorkItem> safeWorker =
                        new ThreadSafeItemsWorker<GeosUnionCascadedWorkItem>(worker, receiver);
                    // This call blocks while the work items run on up to WorkerThreadCount
                    // threads, and geosList is only read after it returns.
                    safeWorker.RunWorkItems(workItems, ApplicationInfo.WorkerThreadCount);
                }
                else {
                    foreach (DSinglePolygon singlePoly in polygons) {
                        geosList.Add(singlePoly.GetGeos(geoOpCheckMode));
                    }
                }
                // The final unary union merges either the raw polygons or the workers' partial
                // results into one geometry.
                using (GeosGeometry geosCollection = GeosGeometry.CreateCollection(GeosGeomTypes.GEOS_GEOMETRYCOLLECTION, geosList))
                using (GeosGeometry unionCascaded = geosCollection.UnaryUnion())
                    return DGeometry.GetPolygonComponents(unionCascaded.FromGeos(geoOpCheckMode, part0.SpatRef));
            }
            finally {
                foreach (GeosGeometry geo in geosList) {
                    geo.Dispose();
                }
            }
        }
        
        /// <summary>
        /// A single multipolygon is returned as the same instance. Otherwise all inputs are wrapped
        /// in one collection carrying the first one's spatial reference and Z flag, and unioned in
        /// one GEOS call.
        /// </summary>
        public DMultiPolygon ComputeUnaryUnionPolygon(ProcessInfo processInfo, GeoOpCheckModeBase geoOpCheckMode, List<DMultiPolygon> polygons)
        {
            if (polygons == null || polygons.Count == 0)
            {
                throw new ArgumentException("No polygons provided!");
            }
            if (polygons.Count == 1) {
                return polygons[0];
            }

            // The using block ties GEOS cancellation to processInfo for the length of the union
            // and releases it afterwards.
            using (GeosContext.Get().WithCancellation(processInfo)) {
                DMultiPolygon part0 = polygons[0];
                using (GeosGeometry geosCollection = new DGeometryCollection(polygons.Cast<DGeometry>().ToImmutableArray(), part0.SpatRef, part0.IsZAware).GetGeos(geoOpCheckMode))
                using (GeosGeometry unaryUnion = geosCollection.UnaryUnion()) {
                    return DGeometry.GetPolygonComponents(unaryUnion.FromGeos(geoOpCheckMode, part0.SpatRef));
                }
            }
        }
        
        /// <summary>
        /// A single plain geometry is returned unchanged. A single collection is still unioned so
        /// that its members merge. The result is not reduced to polygons and may be of any geometry
        /// type.
        /// </summary>
        public DGeometry ComputeUnaryUnion(ProcessInfo processInfo, GeoOpCheckModeBase geoOpCheckMode, List<DGeometry> geometries) {
            if (geometries == null || geometries.Count == 0) {
                throw new ArgumentException("No geometries provided!");
            }
            if (geometries.Count == 1 && geometries[0].GeoType != GeometryType.GeometryCollection) {
                return geometries[0];
            }
            DGeometry part0 = geometries[0];
            using (GeosContext.Get().WithCancellation(processInfo)) {
                using (GeosGeometry geosCollection = new DGeometryCollection(geometries.ToImmutableArray(), part0.SpatRef, part0.IsZAware).GetGeos(geoOpCheckMode))
                using (GeosGeometry unaryUnion = geosCollection.UnaryUnion()) {
                    return unaryUnion.FromGeos(geoOpCheckMode, part0.SpatRef);
                }
            }
        }
        
        /// <summary>
        /// nearestA lies on first and nearestB lies on other.
        /// </summary>
        public void NearestPoints(GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other, out DVector2 nearestA, out DVector2 nearestB) {
            using (GeosGeometry geos1 = first.GetGeos(geoOpCheckMode))
            using (GeosGeometry geos2 = other.GetGeos(geoOpCheckMode))
                geos1.NearestPoints(geos2, out nearestA, out nearestB);
        }
        
        /// <summary>
        /// There is no single-item shortcut, so even one geometry is cloned and unioned. Each
        /// prepared geometry's GEOS object is cloned so the union never touches the prepared
        /// geometries' own objects. The clones are disposed in the finally block, and the result is
        /// wrapped as a new prepared geometry carrying the first input's spatial reference.
        /// </summary>
        public IPreparedGeometry ComputeUnaryUnion(GeoOpCheckModeBase geoOpCheckMode, List<IPreparedGeometry> geometries) {
            if (geometries == null || geometries.Count == 0) {
                throw new ArgumentException("No geometries provided!");
            }
            
            IPreparedGeometry part0 = geometries[0];
            List<GeosGeometry> geometriesList = new List<GeosGeometry>(geometries.Count);
            foreach (IPreparedGeometry geometry in geometries) {
                geometriesList.Add(GeosPreparedGeometryImpl.GetGeosPrepared(geometry).GetGeosGeometryClone());
            }
            try {
                using (GeosGeometry collection = GeosGeometry.CreateCollection(GeosGeomTypes.GEOS_GEOMETRYCOLLECTION, geometriesList))
                    return new GeosPreparedGeometryImpl(validateOutput(collection.UnaryUnion(), geoOpCheckMode), geoOpCheckMode, part0.SpatRef);
            }
            finally {
                foreach (GeosGeometry geo in geometriesList) {
                    geo.Dispose();
                }
            }
        }
        public DGeometryCollection ComputeDelaunayTriangulation(GeoOpCheckModeBase geoCheckBase, DMultiPoint mp, double tolerance) {
            using (GeosGeometry geos = mp.GetGeos(geoCheckBase)) {
                using (GeosGeometry geosResult = geos.GEOSDelaunayTriangulation(tolerance, false)) {
                    // A null result from FromGeos passes through as null, because the conditional
                    // access skips the conversion.
                    return geosResult.FromGeos(geoCheckBase, mp.SpatRef)?.ToGeometryCollection(false, false);
                }
            }
        }

        public DGeometryCollection ComputeVoronoiDiagram(GeoOpCheckModeBase geoCheckBase, DMultiPoint mp, Extent? extent, double tolerance) {
            using (GeosGeometry geos = mp.GetGeos(geoCheckBase)) {
                // With an extent, the envelope is a polygon of that extent in the point set's
                // spatial reference.
                using (GeosGeometry geosEnvelope = (extent == null ? null : new DMultiPolygon(extent.Value, mp.SpatRef)).GetGeos()) {
                    // With PRESERVE_ORDER, GEOS returns the cells in the same order as the input
                    // points.
                    using (GeosGeometry geosResult = geos.VoronoiDiagram(geosEnvelope, tolerance, GEOSVoronoiFlags.GEOS_VORONOI_PRESERVE_ORDER)) {
                        return geosResult.FromGeos(geoCheckBase, mp.SpatRef)?.ToGeometryCollection(false, false);
                    }
                }
            }
        }

        /// <summary>
        /// Takes ownership of geo. When the OutputValidate flag is set and geo is invalid, geo is
        /// disposed and a repaired copy is returned, so callers must use only the returned object.
        /// In every other case the same object is returned.
        /// </summary>
        internal static GeosGeometry validateOutput(GeosGeometry geo, GeoOpCheckModeBase geoCheckBase) {
            if (geoCheckBase.HasFlag(GeoOpCheckModeBase.OutputValidate)) {
                if (!geo.IsValid()) {
                    GeosGeometry geoValid = geo.MakeValid();
                    geo.Dispose();
                    return geoValid;
                }
            }
            return geo;
        }
        
        /// <summary>
        /// Wraps the DGeometry in a GEOS prepared geometry for repeated predicate tests against it
        /// under the given check mode.
        /// </summary>
        public IPreparedGeometry CreatePreparedGeometry(GeoOpCheckModeBase geoOpCheckMode, DGeometry geometry) {
            return new GeosPreparedGeometryImpl(geometry, geoOpCheckMode);
        }
    }
}
