/*
 * Static entry point for geometry predicates and constructions on DGeometry, mostly as extension
 * methods, that hands the real work to one process-wide IGeometryOperator chosen by priority. Each
 * operation first resolves its GeoOpCheckMode, where Default-style marker flags are OR-ed with
 * stored defaults. The resolved mode then decides whether inputs are made valid, filtered through
 * a VertexCleaner, and given missing vertices at self-intersections or at places shared with the
 * other geometry. Many two-geometry operations return early on null inputs or on extents that are
 * apart, so those cases never reach the operator. Calls into the operator carry only the three
 * base flags, and constructed results are validated again when OutputValidate survives the output
 * mask. SetDefaultGeometryOperator must have accepted an operator before any call that reaches
 * DefaultOperator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Vector
{
    public static class GeometryOperator
    {
        public static bool AllowUserToSetDefaultGeoOpCheckMode = false;

        /// <summary>
        /// Stores the full mode as the general default and derives the two narrower defaults from
        /// it by masking. The validate-only default keeps just the Validate bits, and the output
        /// default keeps just the OutputValidate bits. A value that lacks those bits therefore
        /// leaves the narrower defaults empty.
        /// </summary>
        public static void SetGeoOpCheckModeDefault(GeoOpCheckMode value)
        {
            GeoOpCheckModeDefault = value;
            GeoOpCheckModeDefaultValidateOnly = value & GeoOpCheckMode.Validate;
            GeoOpCheckModeDefaultOutput = value & GeoOpCheckMode.OutputValidate;
        }

        /// <summary>
        /// Added to any mode carrying the Default flag by getActualGeoOpCheckMode. It starts as
        /// CheckMissingVertices until SetGeoOpCheckModeDefault replaces it.
        /// </summary>
        public static GeoOpCheckMode GeoOpCheckModeDefault { get; private set; } =
            GeoOpCheckMode.CheckMissingVertices;

        /// <summary>
        /// Added for the DefaultValidateOnly flag. ComputeDifference with checkMissingVertices
        /// false also passes this value directly as its mode.
        /// </summary>
        public static GeoOpCheckMode GeoOpCheckModeDefaultValidateOnly { get; private set; } = GeoOpCheckMode.Validate;
        /// <summary>
        /// Added for the DefaultValidateOutputOnly flag, which is the default mode of the
        /// prepared-geometry ComputeUnaryUnion.
        /// </summary>
        public static GeoOpCheckMode GeoOpCheckModeDefaultOutput { get; private set; } = GeoOpCheckMode.OutputValidate;
        /// <summary>
        /// Operator that every delegating predicate and construction here calls into. It stays null
        /// until SetDefaultGeometryOperator accepts one, and the delegating calls dereference it
        /// without a check.
        /// </summary>
        public static IGeometryOperator DefaultOperator { get; private set; }


        /// <summary>
        /// Nesting depth of MakeValidAndCleanedPolygon on the current thread. Because the field is
        /// thread-static, each thread counts its own depth, so concurrent cleanups do not use up
        /// each other's retries.
        /// </summary>
        [ThreadStatic]
        private static int recursiveMakeValidAndCleaned;


        /// <summary>
        /// Public wrapper that lets callers see the mode an operation will actually use.
        /// </summary>
        public static GeoOpCheckMode GetActualGeoOpCheckMode(GeoOpCheckMode geoCheck)
        {
            return getActualGeoOpCheckMode(geoCheck);
        }

        /// <summary>
        /// Only the first matching Default-style flag is expanded, tested in the order Default,
        /// DefaultValidateOnly, DefaultValidateOutputOnly. The marker flag stays in the result
        /// because the default is OR-ed in rather than substituted. Example: Default |
        /// ModSnapToFirst with the initial defaults gives Default | ModSnapToFirst |
        /// CheckMissingVertices. A mode without any of the three markers comes back unchanged.
        /// </summary>
        private static GeoOpCheckMode getActualGeoOpCheckMode(GeoOpCheckMode geoCheck)
        {
            if (geoCheck.HasFlag(GeoOpCheckMode.Default))
                return geoCheck | GeoOpCheckModeDefault;
            if (geoCheck.HasFlag(GeoOpCheckMode.DefaultValidateOnly))
                return geoCheck | GeoOpCheckModeDefaultValidateOnly;
            if (geoCheck.HasFlag(GeoOpCheckMode.DefaultValidateOutputOnly))
                return geoCheck | GeoOpCheckModeDefaultOutput;
            return geoCheck;
        }

        /// <summary>
        /// Resolves Default-style flags first, so the stored defaults can contribute base flags the
        /// caller did not name.
        /// </summary>
        public static GeoOpCheckMode GetRelevantBaseGeoOpCheckMode(GeoOpCheckMode geoCheck)
        {
            geoCheck = getActualGeoOpCheckMode(geoCheck);
            return getRelevantBaseGeoOpCheckMode(geoCheck);
        }

        /// <summary>
        /// This reduced mode is the one passed to the operator, so every other flag only steers the
        /// validation done in this class.
        /// </summary>
        private static GeoOpCheckMode getRelevantBaseGeoOpCheckMode(GeoOpCheckMode geoCheck)
        {
            //Base has only these three flags: Validate / OutputValidate / InputWasCleaned
            return geoCheck & (GeoOpCheckMode.InputValidate | GeoOpCheckMode.OutputValidate |
                               GeoOpCheckMode.InputWasCleaned);
        }

        public static GeoOpCheckModeBase GetRelevantBaseGeoOpCheckModeBase(GeoOpCheckMode geoCheck)
        {
            geoCheck = getActualGeoOpCheckMode(geoCheck);
            return getRelevantBaseGeoOpCheckModeBase(geoCheck);
        }

        /// <summary>
        /// The masked value is cast, so the three kept flags must have the same bit values in
        /// GeoOpCheckModeBase for the operator to read them correctly.
        /// </summary>
        private static GeoOpCheckModeBase getRelevantBaseGeoOpCheckModeBase(GeoOpCheckMode geoCheck)
        {
            //Base has only these three flags: Validate / OutputValidate / InputWasCleaned
            return (GeoOpCheckModeBase) getRelevantBaseGeoOpCheckMode(geoCheck);
        }

        /// <summary>
        /// Resolves Default-style flags first, so a bare Default picks up whatever output bits the
        /// stored default holds.
        /// </summary>
        public static GeoOpCheckMode GetOutputGeoCheckMode(GeoOpCheckMode geoCheckMode)
        {
            geoCheckMode = getActualGeoOpCheckMode(geoCheckMode);
            return getOutputGeoCheckMode(geoCheckMode);
        }

        /// <summary>
        /// Keeps OutputValidate and InputWasCleaned. It also sets InputWasCleaned when
        /// InputCheckMissingVertices was requested, so inputs that had missing vertices added are
        /// treated as cleaned. validateOutput reads only OutputValidate from this result.
        /// </summary>
        private static GeoOpCheckMode getOutputGeoCheckMode(GeoOpCheckMode geoCheckMode)
        {
            GeoOpCheckMode output = geoCheckMode & (GeoOpCheckMode.OutputValidate | GeoOpCheckMode.InputWasCleaned);
            if (geoCheckMode.HasFlag(GeoOpCheckMode.InputCheckMissingVertices))
                output |= GeoOpCheckMode.InputWasCleaned;
            return output;
        }


        /// <summary>
        /// Resolves the mode and cleans a single geometry in place. The reference may be replaced
        /// by a new geometry or become null.
        /// </summary>
        public static void ValidateInput(ref DGeometry input, GeoOpCheckMode geoCheck,
            VertexCleaner vertexCleaner = null)
        {
            geoCheck = getActualGeoOpCheckMode(geoCheck);
            validateInput(ref input, geoCheck, vertexCleaner);
        }

        /// <summary>
        /// Create a clean and valid geometry from input (free of duplicate, repeated and go-back-vertices).
        /// </summary>
        /// <param name="vertexCleaner">Optional: is used to determine duplicate and repeated vertices.</param>
        public static DGeometry CleanGeometry(DGeometry geometry, bool checkForMissingVertices,
            VertexCleaner vertexCleaner = null)
        {
            // Builds the mode explicitly instead of resolving defaults, so the stored defaults
            // have no effect here. Validation with filtering always runs; missing-vertex insertion
            // at self-intersections runs only when requested.
            GeoOpCheckMode geoCheckMode =
                GeoOpCheckMode.InputValidate |
                GeoOpCheckMode.InputFilter;

            // Both flags are needed because filterInput adds vertices only when
            // InputCheckMissingVertices and ModIncludeSelfIntersection are set together.
            if (checkForMissingVertices)
                geoCheckMode = geoCheckMode |
                               (GeoOpCheckMode.InputCheckMissingVertices |
                                GeoOpCheckMode.ModIncludeSelfIntersection);
            validateInput(ref geometry, geoCheckMode, vertexCleaner);
            return geometry;
        }

        /// <summary>
        /// Checks the input (mutiple times) modifies points data, removes points and tries to split in self-intersections, if needed.
        /// Checks self-intersections, checks the orientation of the polygon rings. Optional snaps input to same geometry with snap tolerance. 
        /// </summary>
        private static void validateInput(ref DGeometry input, GeoOpCheckMode geoCheck,
            VertexCleaner vertexCleaner = null)
        {
            // Null input, or a mode without InputValidate, leaves the reference untouched. With
            // InputFilter the geometry is filtered and made valid again; otherwise it is only made
            // valid.
            if (input != null && geoCheck.HasFlag(GeoOpCheckMode.InputValidate))
            {
                if (geoCheck.HasFlag(GeoOpCheckMode.InputFilter))
                    filterInput(ref input, geoCheck, vertexCleaner);
                else
                    input = input.GetValid();
            }
        }

        /// <summary>
        /// Called only from validateInput with a non-null input, which the Precision read below
        /// requires.
        /// </summary>
        private static void filterInput(ref DGeometry input, GeoOpCheckMode geoCheck,
            VertexCleaner vertexCleaner = null)
        {
            //Since Paths are no longer checked for self-intersections when ValidateInput, too many changes to the geometry may have occurred.
            int insertedPoints;
            // Precision is read before any filtering, so tolerances come from the geometry as
            // passed in.
            CoordinatePrecision prec = input.Precision;

            // Without a supplied cleaner, one is built from the geometry's own PointsDuplicateTol.
            if (vertexCleaner == null)
                vertexCleaner = new VertexCleaner(prec.PointsDuplicateTol);

            //No ModifyPoints allowed. No "InputMustBeValid" allowed (too many changes), Self-intersections checked later anew.
            input = DGeometry.GetValid(input.CreateFiltered(vertexCleaner, null));

            // HasFlag with the combined value requires both InputCheckMissingVertices and
            // ModIncludeSelfIntersection; either one alone skips vertex insertion. The null check
            // covers a filter step that removed the whole geometry.
            if (input != null && geoCheck.HasFlag(GeoOpCheckMode.InputCheckMissingVertices |
                                                  GeoOpCheckMode.ModIncludeSelfIntersection))
            {
                //Add points in overlapping lines.
                IAddMissingVertices geoToAdjust =
                    input.PrepareMissingVertices(); //Add whole polygons and only paths in multi-polygons, not in multipath.
                // The ModIncludePathPoints bit is passed through unchanged to the vertex
                // insertion.
                bool sFlag = geoCheck.HasFlag(GeoOpCheckMode.ModIncludePathPoints);
                GeometryAddMissingVertices.AddMissingVerticesForSelfIntersections(geoToAdjust, prec.PointsIdenticalTol,
                    sFlag);
                // Rebuilds the geometry from the adjusted structure without snapping.
                // insertedPoints reports how many vertices were added.
                input = geoToAdjust.GetAdjustedGeometry(out insertedPoints, null, false);
                // Filtering again is only done when vertices were added. With zero insertions the
                // adjusted geometry is kept as returned.
                if (input != null && insertedPoints > 0) //Do not output valid or filter!
                    input = DGeometry.GetValid(input.CreateFiltered(vertexCleaner, null));
            }
        }

        /// <summary>
        /// Resolves the mode and cleans two geometries in place together, so vertex insertion can
        /// take both into account.
        /// </summary>
        [SafeMultiRef]
        public static void ValidateInput(ref DGeometry first, ref DGeometry other, GeoOpCheckMode geoCheck,
            VertexCleaner vertexCleaner = null)
        {
            geoCheck = getActualGeoOpCheckMode(geoCheck);
            validateInput(ref first, ref other, geoCheck, vertexCleaner);
        }

        ///Note that filtering may also insert points in overlapping lines in polgons and paths and in self-intersections in polygons
        ///but not self-intersections in paths and not in overlapping lines in paths in geometry-collections and multi-paths
        [SafeMultiRef]
        private static void validateInput(ref DGeometry first, ref DGeometry other, GeoOpCheckMode geoCheck,
            VertexCleaner vertexCleaner = null)
        {
            // Filtering is chosen by InputFilter alone, independent of InputValidate, and also
            // needs at least one non-null geometry. Precision and tolerances come from first, or
            // from other when first is null.
            if (geoCheck.HasFlag(GeoOpCheckMode.InputFilter) && (first != null || other != null))
            {
                CoordinatePrecision prec = (first ?? other).Precision;

                // One cleaner instance filters both geometries. When none is supplied, it is built
                // from the chosen geometry's PointsDuplicateTol.
                if (vertexCleaner == null)
                    vertexCleaner = new VertexCleaner(prec.PointsDuplicateTol);

                //No ModifyPoints allowed. No "InputMustBeValid" allowed (too many changes), Self-intersections checked later anew.
                if (first != null)
                    first = DGeometry.GetValid(first.CreateFiltered(vertexCleaner, null));
                if (other != null)
                    other = DGeometry.GetValid(other.CreateFiltered(vertexCleaner, null));

                // Missing vertices are exchanged only when both geometries survived filtering. If
                // one is null, the pair is returned only filtered.
                if (geoCheck.HasFlag(GeoOpCheckMode.InputCheckMissingVertices) && first != null && other != null)
                {
                    //Add points in overlapping lines.
                    //Should also split self-intersections.

                    IAddMissingVertices geoToAdjust1 =
                        first.PrepareMissingVertices(); //Add whole polygons and only paths in multi-polygons, not in multipath.
                    IAddMissingVertices geoToAdjust2 =
                        other.PrepareMissingVertices(); //Add whole polygons and only paths in multi-polygons, not in multipath.
                    bool sFlag = geoCheck.HasFlag(GeoOpCheckMode.ModIncludePathPoints);
                    // Self-intersections of each geometry are handled first on the same adjustment
                    // objects. Vertices added here are therefore already present when the
                    // cross-geometry pass runs.
                    if (geoCheck.HasFlag(GeoOpCheckMode.ModIncludeSelfIntersection))
                    {
                        GeometryAddMissingVertices.AddMissingVerticesForSelfIntersections(geoToAdjust1,
                            prec.PointsIdenticalTol, sFlag);
                        GeometryAddMissingVertices.AddMissingVerticesForSelfIntersections(geoToAdjust2,
                            prec.PointsIdenticalTol, sFlag);
                    }

                    // Cross pass between the two adjustment objects, using PointsIdenticalTol and
                    // the same ModIncludePathPoints bit as the self-intersection pass.
                    GeometryAddMissingVertices.AddMissingVertices(geoToAdjust1, geoToAdjust2, true,
                        prec.PointsIdenticalTol, sFlag);
                    int insertedPoints1, insertedPoints2;
                    // ModSnapToFirst is forwarded to both rebuilds through GetAdjustedGeometry.
                    bool snapPoints = geoCheck.HasFlag(GeoOpCheckMode.ModSnapToFirst);
                    first = geoToAdjust1.GetAdjustedGeometry(out insertedPoints1, null, snapPoints);
                    other = geoToAdjust2.GetAdjustedGeometry(out insertedPoints2, null, snapPoints);
                    // Both geometries are refiltered when either one gained vertices; for example,
                    // 0 + 3 inserted still refilters both. When snapping was on, the cleaner is
                    // reset first so the refilter starts from a fresh cleaner state.
                    if ((insertedPoints1 + insertedPoints2) > 0)
                    {
                        if (snapPoints)
                            vertexCleaner.Reset();
                        // These null checks cover geometries that GetAdjustedGeometry returned as
                        // null.
                        if (first != null)
                            first = DGeometry.GetValid(first.CreateFiltered(vertexCleaner, null));
                        if (other != null)
                            other = DGeometry.GetValid(other.CreateFiltered(vertexCleaner, null));
                    }
                }
            }
            else if (geoCheck.HasFlag(GeoOpCheckMode.InputValidate))
            {
                // Reached when InputFilter is off or both geometries are null. Each non-null
                // geometry is only made valid.
                first = first?.GetValid();
                other = other?.GetValid();
            }
        }

        /// <summary>
        /// Returns the precision of the first non-null geometry. A null list, an empty list or a
        /// list holding only nulls gives DefaultUnknownPrecision.
        /// </summary>
        public static CoordinatePrecision GetCoordinatePrecision<TG>(List<TG> geometries) where TG : DGeometry
        {
            if (geometries != null)
                foreach (TG geometry in geometries)
                    if (geometry != null)
                        return geometry.Precision;
            return CoordinatePrecision.DefaultUnknownPrecision;
        }

        /// <summary>
        /// Only OutputValidate, as kept by getOutputGeoCheckMode, triggers a new validation. Null
        /// results stay null.
        /// </summary>
        private static void validateOutput(ref DGeometry output, GeoOpCheckMode geoCheck)
        {
            if (output != null)
            {
                geoCheck = getOutputGeoCheckMode(geoCheck);
                if (geoCheck.HasFlag(GeoOpCheckMode.OutputValidate))
                    output = output.GetValid(null, true);
            }
        }


        /// <summary>
        /// Null is ignored. A new operator replaces the current one only when none is set or when
        /// its Priority is strictly lower, so lower numbers win. Example: with current priority 5,
        /// an offer of 3 replaces it, while 5 or 7 is ignored.
        /// </summary>
        public static void SetDefaultGeometryOperator(IGeometryOperator _geoOp)
        {
            if (_geoOp != null)
                if (DefaultOperator == null || _geoOp.Priority < DefaultOperator.Priority)
                    DefaultOperator = _geoOp;
        }

        public static bool RelatePattern(this DGeometry first, DGeometry other, string pattern,
            GeoOpCheckMode geoCheck = GeoOpCheckMode.Default)
        {
            // Patterns that demand an intersection return false early for null inputs or for
            // extents that do not meet within tolerance. Other patterns are passed on even with
            // null inputs.
            if (GeometryHelpers.MustIntersect(pattern))
            {
                if (first == null || other == null ||
                    !Extent.IntersectsWithTolerance(first.Extent, other.Extent, first.Precision))
                    return false;
            }

            geoCheck = getActualGeoOpCheckMode(geoCheck);
            // Validation runs only under InputValidate. The resulting geometries, possibly null,
            // go to the operator with just the base flags.
            if (geoCheck.HasFlag(GeoOpCheckMode.InputValidate))
                validateInput(ref first, ref other, geoCheck);
            return DefaultOperator.RelatePattern(getRelevantBaseGeoOpCheckModeBase(geoCheck), first, other, pattern);
        }

        ///
        /// Quick function
        /// first and other assumes to be singlepolygon
        /// the assumption that exterior rings do not touch eachother and interior rings do not touch eachother is implicitly carried forward
        ///

        public static bool ContainsSimple(DSinglePolygon first, DSinglePolygon other)
        {
            // A null container contains nothing, and a null contained polygon counts as contained.
            if (first == null) return false;
            if (other == null) return true;
            // Point tests: the exterior start of other must lie inside first, and no hole of first
            // may start inside other, since a hole lying inside other would leave part of other
            // uncovered.
            if (!first.IsInsideSimple(other.ExRing.StartPoint)) return false;
            foreach (DRing ring in first.InRings)
            {
                if (other.IsInsideSimple(ring.StartPoint)) return false;
            }

            // Boundary tests: any intersection between first and other's exterior ring, or any of
            // its holes, rules out containment. Together with the point tests this stands in for a
            // full topological test and relies on the ring assumptions stated above.
            if (HasLineIntersections(other.ExRing, first)) return false;
            foreach (DRing ring in other.InRings)
            {
                if (HasLineIntersections(ring, first)) return false;
            }

            return true;
        }

        /// <summary>
        /// determine whether the line and polygon have any intersections
        /// </summary>
        public static bool HasLineIntersections(DPath line, DSinglePolygon polygon)
        {
            // One SplitInfo for the line is reused against the exterior ring and then each hole.
            // The first ring that leaves a split count above zero ends the search with true.
            SplitInfo lineSplitInfo = new SplitInfo(line);
            SplitInfo.ComputeIntersections(lineSplitInfo, new SplitInfo(polygon.ExRing), true);
            if (lineSplitInfo.SplitCount > 0)
                return true;
            foreach (DRing interRing in polygon.InRings)
            {
                SplitInfo.ComputeIntersections(lineSplitInfo, new SplitInfo(interRing), true);
                if (lineSplitInfo.SplitCount > 0)
                    return true;
            }

            return false;
        }

        public static bool EqualsTopologically(this DGeometry first, DGeometry other,
            GeoOpCheckMode geoCheck = GeoOpCheckMode.Default)
        {
            //Make checks here to determine if further steps are needed
            if (first == other) return true;

            // Reference equality has already returned true, including when both are null. Under
            // InputValidate, a null input or an extent mismatch fails before validation. After
            // validation, identical references, such as both filtered to null, count as equal.
            geoCheck = getActualGeoOpCheckMode(geoCheck);
            if (geoCheck.HasFlag(GeoOpCheckMode.InputValidate))
            {
                if (first == null || other == null ||
                    !Extent.IntersectsWithTolerance(first.Extent, other.Extent, first.Precision))
                    return false;
                validateInput(ref first, ref other, geoCheck);
                if (first == other) return true; //if both were null
            }

            // Equal geometries must have equal extents within first's tolerance, which gives a
            // cheap rejection before the operator runs.
            if (first == null || other == null || !Extent.AreEqualWithTolerance(first.Extent, other.Extent, first.Precision)) return false;
            return DefaultOperator.EqualsTopologically(getRelevantBaseGeoOpCheckModeBase(geoCheck), first, other);
        }

        public static bool Contains(this DGeometry first, DGeometry other, GeoOpCheckMode geoCheck = GeoOpCheckMode.Default)
        {
            // A null container gives false and a null contained geometry gives true, both before
            // and after validation. Other's extent must fit inside first's extent within
            // tolerance.
            if (first == null) return false;
            if (other == null) return true;
            if (!first.Extent.ContainsWithTolerance(other.Extent, first.Precision)) return false;
            geoCheck = getActualGeoOpCheckMode(geoCheck);
            if (geoCheck.HasFlag(GeoOpCheckMode.InputValidate))
            {
                validateInput(ref first, ref other, geoCheck);
                if (first == null) return false;
                if (other == null) return true;
            }

            return DefaultOperator.Contains(getRelevantBaseGeoOpCheckModeBase(geoCheck), first, other);
        }

        public static bool DistanceWithin(this DGeometry first, DGeometry other, double dist,
            GeoOpCheckMode geoCheck = GeoOpCheckMode.Default)
        {
            // Extent distance is a lower bound for geometry distance, so extents farther apart
            // than dist mean no two points can be within dist. Example: extents 12 apart with dist
            // 10 return false without calling the operator.
            if (first == null || other == null || first.Extent.getMinDistanceToExtent(other.Extent) > dist)
                return false;

            geoCheck = getActualGeoOpCheckMode(geoCheck);
            if (geoCheck.HasFlag(GeoOpCheckMode.InputValidate))
            {
                validateInput(ref first, ref other, geoCheck);
                if (first == null || other == null)
                    return false;
            }

            return DefaultOperator.DistanceWithin(getRelevantBaseGeoOpCheckModeBase(geoCheck), first, other, dist);
        }

        public static void NearestPoints(this DGeometry first, DGeometry other, out DVector2 nearestA,
            out DVector2 nearestB, GeoOpCheckMode geoCheck = GeoOpCheckMode.Default)
        {
            // No null or extent checks: nulls go to validation and then to the operator as they
            // are.
            geoCheck = getActualGeoOpCheckMode(geoCheck);
            if (geoCheck.HasFlag(GeoOpCheckMode.InputValidate))
                validateInput(ref first, ref other, geoCheck);
            DefaultOperator.NearestPoints(getRelevantBaseGeoOpCheckModeBase(geoCheck), first, other, out nearestA,
                out nearestB);
        }

        //Relate returns a pattern string used by RelatePattern and others.
        public static string Relate(this DGeometry first, DGeometry other, GeoOpCheckMode geoCheck = GeoOpCheckMode.Default)
        {
            // Returns the operator's pattern string, as used by RelatePattern, without pre-checks;
            // validation happens only under InputValidate.
            geoCheck = getActualGeoOpCheckMode(geoCheck);
            if (geoCheck.HasFlag(GeoOpCheckMode.InputValidate))
                validateInput(ref first, ref other, geoCheck);
            return DefaultOperator.Relate(getRelevantBaseGeoOpCheckModeBase(geoCheck), first, other);
        }

        public static bool Crosses(this DGeometry first, DGeometry other, GeoOpCheckMode geoCheck = GeoOpCheckMode.Default)
        {            
            // Crossing needs shared points, so null inputs or extents that are apart within
            // tolerance give false.
            if (first == null ||  other == null ||
                !Extent.IntersectsWithTolerance(first.Extent, other.Extent, first.Precision))
                return false;
            geoCheck = getActualGeoOpCheckMode(geoCheck);
            if (geoCheck.HasFlag(GeoOpCheckMode.InputValidate))
            {
                validateInput(ref first, ref other, geoCheck);
                if (first == null || other == null)
                    return false;
            }

            return DefaultOperator.Crosses(getRelevantBaseGeoOpCheckModeBase(geoCheck), first, other);
        }

        public static bool Disjoint(this DGeometry first, DGeometry other, GeoOpCheckMode geoCheck = GeoOpCheckMode.DefaultValidateOnly)
        {
            // Null inputs count as disjoint, the reverse of Intersects' null result. The test
            // itself negates GeometryIntersection rather than calling DefaultOperator, so the mode
            // only affects validation.
            if (first == null || other == null)
                return true;

            geoCheck = getActualGeoOpCheckMode(geoCheck);
            if (geoCheck.HasFlag(GeoOpCheckMode.InputValidate))
            {
                validateInput(ref first, ref other, geoCheck);
                if (first == null || other == null)
                    return true;
            }

            return !GeometryIntersection.IsGeometryIntersectingGeometry(first, other);
        }

        public static bool IntersectsEx(this DGeometry first, DGeometry other,
            GeoOpCheckMode geoCheck = GeoOpCheckMode.DefaultValidateOnly)
        {
            // Same early exits as Intersects, but the test goes to GeometryIntersectionEx instead
            // of GeometryIntersection.
            if (first == null || other == null ||
                !Extent.IntersectsWithTolerance(first.Extent, other.Extent, first.Precision))
                return false;
            geoCheck = getActualGeoOpCheckMode(geoCheck);
            if (geoCheck.HasFlag(GeoOpCheckMode.InputValidate))
            {
                validateInput(ref first, ref other, geoCheck);
                if (first == null || other == null)
                    return false;
            }

            return GeometryIntersectionEx.IsGeometryIntersectingGeometry(first, other);
        }

        public static bool Intersects(this DGeometry first, DGeometry other,
            GeoOpCheckMode geoCheck = GeoOpCheckMode.DefaultValidateOnly)
        {
            // Intersection is decided by GeometryIntersection, not the operator, so only input
            // validation depends on the mode here.
            if (first == null || other == null ||
                !Extent.IntersectsWithTolerance(first.Extent, other.Extent, first.Precision))
                return false;
            geoCheck = getActualGeoOpCheckMode(geoCheck);
            if (geoCheck.HasFlag(GeoOpCheckMode.InputValidate))
            {
                validateInput(ref first, ref other, geoCheck);
                if (first == null || other == null)
                    return false;
            }

            return GeometryIntersection.IsGeometryIntersectingGeometry(first, other);
        }

        public static bool Overlaps(this DGeometry first, DGeometry other,
            GeoOpCheckMode geoCheck = GeoOpCheckMode.DefaultValidateOnly)
        {
            // Overlap is decided by GeometryOverlap, so the mode only affects validation.
            if (first == null || other == null ||
                !Extent.IntersectsWithTolerance(first.Extent, other.Extent, first.Precision))
                return false;
            geoCheck = getActualGeoOpCheckMode(geoCheck);
            if (geoCheck.HasFlag(GeoOpCheckMode.InputValidate))
            {
                validateInput(ref first, ref other, geoCheck);
                if (first == null || other == null)
                    return false;
            }

            return GeometryOverlap.IsGeometryOverlappingGeometry(first, other);
        }

        public static bool Touches(this DGeometry first, DGeometry other, GeoOpCheckMode geoCheck = GeoOpCheckMode.Default)
        {
            // Touching geometries share boundary points, so their extents must still meet within
            // tolerance.
            if (first == null || other == null ||
                !Extent.IntersectsWithTolerance(first.Extent, other.Extent, first.Precision))
                return false;
            geoCheck = getActualGeoOpCheckMode(geoCheck);
            if (geoCheck.HasFlag(GeoOpCheckMode.InputValidate))
            {
                validateInput(ref first, ref other, geoCheck);
                if (first == null || other == null)
                    return false;
            }

            return DefaultOperator.Touches(getRelevantBaseGeoOpCheckModeBase(geoCheck), first, other);
        }

        public static bool Within(this DGeometry first, DGeometry other, GeoOpCheckMode geoCheck = GeoOpCheckMode.Default)
        {
            // The argument roles are reversed from Contains: other's extent must contain first's,
            // using first's precision for the tolerance.
            if (first == null || other == null || !other.Extent.ContainsWithTolerance(first.Extent, first.Precision))
                return false;
            geoCheck = getActualGeoOpCheckMode(geoCheck);
            if (geoCheck.HasFlag(GeoOpCheckMode.InputValidate))
            {
                validateInput(ref first, ref other, geoCheck);
                if (first == null || other == null)
                    return false;
            }

            return DefaultOperator.Within(getRelevantBaseGeoOpCheckModeBase(geoCheck), first, other);
        }

        /// <summary>
        /// Creates a valid multipolygon, cleans it and makes it self-insert consistent. 
        /// (Intersections between geometries must be identical. Duplicate vertices are avoided. 
        /// Corners are currently not checked.)
        /// (geoCheck input geometry is OutputValidate.)
        /// This can especially be useful for filtering input and for optimization or for creating oject hashes.
        /// </summary>
        public static DMultiPolygon MakeValidAndCleanedPolygon(DMultiPolygon polygonNoDuplicateVertices)
        {
            // Operator output that is the same instance as the input is accepted directly. A
            // different instance that IsSameMultiPolygon matches is swapped back for the input, so
            // the caller's object is kept.
            DMultiPolygon outputPolygon = MakeValidPolygon(polygonNoDuplicateVertices);
            if (outputPolygon == null)
                return null;
            if (outputPolygon != polygonNoDuplicateVertices)
            {
                if (outputPolygon.IsSameMultiPolygon(polygonNoDuplicateVertices))
                    outputPolygon = polygonNoDuplicateVertices;
                else if (recursiveMakeValidAndCleaned <= 2)
                {
                    // Otherwise the changed polygon is cleaned once more. If GetValidMultiPolygon
                    // leads back here, calls seeing depth 0, 1 or 2 still clean again, so a call
                    // made at depth 3 logs the warning and keeps its result. The finally block
                    // restores the depth even when GetValidMultiPolygon throws.
                    try
                    {
                        recursiveMakeValidAndCleaned++;
                        outputPolygon =
                            outputPolygon.GetValidMultiPolygon(null,
                                false); //Output input (false) polygon for recursive use.
                    }
                    finally
                    {
                        recursiveMakeValidAndCleaned--;
                    }
                }
                else
                    GlobalLog.LogWarning(LoggingStackTrace.Create(),
                        "Valid and cleaned polygon keeps changing with every recursive call.");
            }

            // The result is marked valid whichever branch produced it, including the unchanged
            // input instance.
            if (outputPolygon != null)
                outputPolygon.SetIsValid();
            return outputPolygon;
        }

        public static DMultiPolygon MakeValidPolygon(DMultiPolygon polygon)
        {
            // Null stays null without reaching the operator.
            if (polygon == null)
                return null;
            return DefaultOperator.MakeValidPolygon(polygon);
        }

        public static DGeometry ComputeBuffered(this DGeometry first, double distance,
            GeoOpCheckMode geoCheck = GeoOpCheckMode.DefaultValidateOnly
        )
        {
            // validateInput checks InputValidate itself, so no flag test is needed before it. This
            // overload always passes 8 as quadSegs to the operator.
            geoCheck = getActualGeoOpCheckMode(geoCheck);
            validateInput(ref first, geoCheck);
            if (first == null)
                return null;
            DGeometry output = DefaultOperator.ComputeBuffered(getRelevantBaseGeoOpCheckModeBase(geoCheck), first,
                distance, 8);
            // Output validation follows getOutputGeoCheckMode, so only OutputValidate in the
            // resolved mode validates the buffer again.
            validateOutput(ref output, geoCheck);
            return output;
        }

        public static DGeometry ComputeShrinkedAndBuffered(this DGeometry first,
            double shrink, double buffer, int quadSegs = 8,
            GeoOpCheckMode geoCheck = GeoOpCheckMode.DefaultValidateOnly)
        {
            // Shrink and buffer distances go to the operator in one call. quadSegs defaults to 8,
            // like the fixed value in the first ComputeBuffered overload.
            geoCheck = getActualGeoOpCheckMode(geoCheck);
            validateInput(ref first, geoCheck);
            if (first == null)
                return null;
            DGeometry output = DefaultOperator.ComputeShrinkedAndBuffered(
                getRelevantBaseGeoOpCheckModeBase(geoCheck), first, shrink, buffer, quadSegs);
            validateOutput(ref output, geoCheck);
            return output;
        }

        public static DGeometry ComputeBuffered(this DGeometry first, double distance, int quadSegs,
            GeoOpCheckMode geoCheck = GeoOpCheckMode.DefaultValidateOnly)
        {
            // Same steps as the first overload, with a caller-chosen quadSegs.
            geoCheck = getActualGeoOpCheckMode(geoCheck);
            validateInput(ref first, geoCheck);
            if (first == null)
                return null;
            DGeometry output = DefaultOperator.ComputeBuffered(getRelevantBaseGeoOpCheckModeBase(geoCheck), first,
                distance, quadSegs);
            validateOutput(ref output, geoCheck);
            return output;
        }

        ///
        /// Squared ends
        ///
        public static DGeometry ComputeBufferedSquared(this DGeometry first, double distance,
            GeoOpCheckMode geoCheck = GeoOpCheckMode.DefaultValidateOnly)
        {
            // Validation and output handling match the round buffers; only the operator call
            // differs.
            geoCheck = getActualGeoOpCheckMode(geoCheck);
            validateInput(ref first, geoCheck);
            if (first == null)
                return null;
            DGeometry output =
                DefaultOperator.ComputeBufferedSquared(getRelevantBaseGeoOpCheckModeBase(geoCheck), first, distance);
            validateOutput(ref output, geoCheck);
            return output;
        }

        public static DGeometry ComputeMinimumRotatedRectangle(this DGeometry first,
            GeoOpCheckMode geoCheck = GeoOpCheckMode.DefaultValidateOnly)
        {
            // A geometry removed by validation yields null instead of a rectangle.
            geoCheck = getActualGeoOpCheckMode(geoCheck);
            validateInput(ref first, geoCheck);
            if (first == null)
                return null;
            DGeometry output =
                DefaultOperator.ComputeMinimumRotatedRectangle(getRelevantBaseGeoOpCheckModeBase(geoCheck), first);
            validateOutput(ref output, geoCheck);
            return output;
        }

        public static DGeometry ComputeMinimumBoundingCircle(this DGeometry first, out DVector2 center,
            out double radius, GeoOpCheckMode geoCheck = GeoOpCheckMode.DefaultValidateOnly)
        {
            // When validation leaves no geometry, center is the default vector and radius is 0, so
            // the out parameters are still assigned.
            geoCheck = getActualGeoOpCheckMode(geoCheck);
            validateInput(ref first, geoCheck);
            if (first == null)
            {
                center = default(DVector2);
                radius = 0d;
                return null;
            }

            DGeometry output = DefaultOperator.ComputeMinimumBoundingCircle(
                getRelevantBaseGeoOpCheckModeBase(geoCheck), first, out center, out radius);
            validateOutput(ref output, geoCheck);
            return output;
        }

        public static DPoint ComputeCentroid(this DGeometry first, GeoOpCheckMode geoCheck = GeoOpCheckMode.DefaultValidateOnly)
        {
            // Returns the operator's point without output validation, unlike the constructive
            // methods.
            geoCheck = getActualGeoOpCheckMode(geoCheck);
            validateInput(ref first, geoCheck);
            if (first == null)
                return null;
            return DefaultOperator.ComputeCentroid(getRelevantBaseGeoOpCheckModeBase(geoCheck), first);
        }

        public static DGeometry ComputeConvexHull(this DGeometry first, GeoOpCheckMode geoCheck = GeoOpCheckMode.DefaultValidateOnly)
        {
            // Validated input, operator hull, then output validation, as in the other
            // single-geometry constructions.
            geoCheck = getActualGeoOpCheckMode(geoCheck);
            validateInput(ref first, geoCheck);
            if (first == null)
                return null;
            DGeometry output =
                DefaultOperator.ComputeConvexHull(getRelevantBaseGeoOpCheckModeBase(geoCheck), first);
            validateOutput(ref output, geoCheck);
            return output;
        }

        public static DGeometry ComputeDifference(this DGeometry first, DGeometry other)
        {
            // Uses the Default flag, so the stored general default decides how missing vertices
            // are handled.
            return ComputeDifference(first, other, GeoOpCheckMode.Default);
        }

        public static DGeometry ComputeDifference(this DGeometry first, DGeometry other, bool checkMissingVertices)
        {
            // True uses the Default flag. False passes the stored validate-only default value
            // itself as the mode.
            return ComputeDifference(first, other,
                checkMissingVertices ? GeoOpCheckMode.Default : GeoOpCheckModeDefaultValidateOnly);
        }

        public static DGeometry ComputeDifference(this DGeometry first, DGeometry other, GeoOpCheckMode geoCheck)
        {
            // There is nothing to subtract when other is null or the extents are apart, so first
            // comes back unchanged; a null first returns null.
            if (first == null || other == null ||
                !Extent.IntersectsWithTolerance(first.Extent, other.Extent, first.Precision))
                return first;
            geoCheck = getActualGeoOpCheckMode(geoCheck);
            if (geoCheck.HasFlag(GeoOpCheckMode.InputValidate))
            {
                validateInput(ref first, ref other, geoCheck);
                // After validation the same rule applies to the filtered pair, so a null other
                // again returns the filtered first.
                if (first == null || other == null ||
                    !Extent.IntersectsWithTolerance(first.Extent, other.Extent, first.Precision))
                    return first;
            }

            DGeometry output =
                DefaultOperator.ComputeDifference(getRelevantBaseGeoOpCheckModeBase(geoCheck), first, other);
            validateOutput(ref output, geoCheck);
            return output;
        }

        public static double ComputeDistance(this DGeometry first, DGeometry other,
            GeoOpCheckMode geoCheck = GeoOpCheckMode.DefaultValidateOnly)
        {
            // NaN marks a distance that cannot be computed because a geometry is null, before or
            // after validation.
            if (first == null || other == null)
                return double.NaN;
            geoCheck = getActualGeoOpCheckMode(geoCheck);
            if (geoCheck.HasFlag(GeoOpCheckMode.InputValidate))
            {
                validateInput(ref first, ref other, geoCheck);
                if (first == null || other == null)
                    return double.NaN;
            }

            return DefaultOperator.ComputeDistance(getRelevantBaseGeoOpCheckModeBase(geoCheck), first, other);
        }

        public static DGeometry ComputeIntersection(this DGeometry first, DGeometry other)
        {
            DGeometry intersection = ComputeIntersection(first, other, GeoOpCheckMode.Default);
            return intersection;
        }

        public static DGeometry ComputeIntersection(this DGeometry first, DGeometry other, bool checkMissingVertices)
        {
            // Unlike ComputeDifference, false here passes the DefaultValidateOnly flag, which
            // getActualGeoOpCheckMode then expands.
            return ComputeIntersection(first, other,
                checkMissingVertices ? GeoOpCheckMode.Default : GeoOpCheckMode.DefaultValidateOnly);
        }

        public static DGeometry ComputeIntersection(this DGeometry first, DGeometry other, GeoOpCheckMode geoCheck)
        {
            // Geometries that are null, or whose extents are apart, have an empty intersection,
            // which is returned as null.
            if (first == null || other == null ||
                !Extent.IntersectsWithTolerance(first.Extent, other.Extent, first.Precision))
                return null;
            geoCheck = getActualGeoOpCheckMode(geoCheck);
            if (geoCheck.HasFlag(GeoOpCheckMode.InputValidate))
            {
                validateInput(ref first, ref other, geoCheck);
                if (first == null || other == null ||
                    !Extent.IntersectsWithTolerance(first.Extent, other.Extent, first.Precision))
                    return null;
            }

            DGeometry output =
                DefaultOperator.ComputeIntersection(getRelevantBaseGeoOpCheckModeBase(geoCheck), first, other);
            validateOutput(ref output, geoCheck);
            return output;
        }

        public static DGeometry ComputeSymmetricDifference(this DGeometry first, DGeometry other,
            GeoOpCheckMode geoCheck = GeoOpCheckMode.Default)
        {
            // With one side null, the result is the other side unchanged, and null when both are
            // null; validation is skipped in that case.
            if (first == null)
                return other;
            if (other == null)
                return first;
            geoCheck = getActualGeoOpCheckMode(geoCheck);
            if (geoCheck.HasFlag(GeoOpCheckMode.InputValidate))
            {
                validateInput(ref first, ref other, geoCheck);
                if (first == null)
                    return other;
                if (other == null)
                    return first;
            }

            DGeometry output =
                DefaultOperator.ComputeSymmetricDifference(getRelevantBaseGeoOpCheckModeBase(geoCheck), first, other);
            validateOutput(ref output, geoCheck);
            return output;
        }

        public static DGeometry ComputeUnion(this DGeometry first, DGeometry other, GeoOpCheckMode geoCheck = GeoOpCheckMode.Default)
        {
            // A union with null returns the other geometry as it is, without validating it.
            if (first == null)
                return other;
            if (other == null)
                return first;
            geoCheck = getActualGeoOpCheckMode(geoCheck);
            if (geoCheck.HasFlag(GeoOpCheckMode.InputValidate))
            {
                validateInput(ref first, ref other, geoCheck);
                if (first == null)
                    return other;
                if (other == null)
                    return first;
            }

            DGeometry output =
                DefaultOperator.ComputeUnion(getRelevantBaseGeoOpCheckModeBase(geoCheck), first, other);
            validateOutput(ref output, geoCheck);
            return output;
        }


        public static DMultiPolygon ComputeUnionCascaded(List<DSinglePolygon> polygons,
            GeoOpCheckMode geoCheck = GeoOpCheckMode.Default)
        {
            // Null or empty lists give null.
            if (polygons == null || polygons.Count == 0)
                return null;

            //Convert to array is fastest in GeoAPI
            geoCheck = getActualGeoOpCheckMode(geoCheck);
            DSinglePolygon[] arrPolygons;
            // With InputValidate, the polygons are validated as one group without a dialog, using
            // the tolerance of the first non-null polygon. The using declaration disposes the
            // groups when this block ends.
            if (geoCheck.HasFlag(GeoOpCheckMode.InputValidate))
            {
                using ProcessGeometriesGroups<ItemGeometry> gGroups = new ProcessGeometriesGroups<ItemGeometry>();
                ProcessGeometriesGroup<ItemGeometry> gGroup =
                    gGroups.Add(ProcessGeometriesHelper.CreateGroupFromGeometries(polygons));
                gGroups.FinishAndValidate(ProcessInfo.NoDialog, null, geoCheck, SpatialIndexOptions.Default,
                    GetCoordinatePrecision(polygons).PointsIdenticalTol, null);
                List<DSinglePolygon> validPolygons = new List<DSinglePolygon>(gGroup.ItemCount);
                foreach (ItemGeometry item in gGroup.Items)
                {
                    // Each item's polygon components are flattened into single polygons. Items
                    // with a null geometry, or with no polygon components, are dropped.
                    DMultiPolygon polygon = item.Geometry?.GetPolygonComponents();
                    if (polygon != null)
                        validPolygons.AddRange(polygon.Polygons);
                }

                arrPolygons = validPolygons.ToArray();
            }
            else
                arrPolygons = polygons.ToArray();

            // The union result is validated again when requested and reduced to its polygon
            // components.
            DGeometry output = DefaultOperator.ComputeUnionCascaded(getRelevantBaseGeoOpCheckModeBase(geoCheck),
                arrPolygons);
            validateOutput(ref output, geoCheck);
            if (output == null)
                return null;
            return output.GetPolygonComponents();
        }

        public static DMultiPolygon ComputeUnionCascaded(List<DMultiPolygon> polygons,
            GeoOpCheckMode geoCheck = GeoOpCheckMode.Default)
        {
            if (polygons == null || polygons.Count == 0)
                return null;

            //Convert to array is fastest in GeoAPI
            geoCheck = getActualGeoOpCheckMode(geoCheck);
            DSinglePolygon[] arrPolygons;
            // Same validation path as the single-polygon overload. Without validation, each
            // multipolygon is flattened into its single polygons before the union.
            if (geoCheck.HasFlag(GeoOpCheckMode.InputValidate))
            {
                using ProcessGeometriesGroups<ItemGeometry> gGroups = new ProcessGeometriesGroups<ItemGeometry>();
                ProcessGeometriesGroup<ItemGeometry> gGroup =
                    gGroups.Add(ProcessGeometriesHelper.CreateGroupFromGeometries(polygons));
                gGroups.FinishAndValidate(ProcessInfo.NoDialog, null, geoCheck, SpatialIndexOptions.Default,
                    GetCoordinatePrecision(polygons).PointsIdenticalTol, null);
                List<DSinglePolygon> validPolygons = new List<DSinglePolygon>(gGroup.ItemCount);
                foreach (ItemGeometry item in gGroup.Items)
                {
                    DMultiPolygon polygon = item.Geometry?.GetPolygonComponents();
                    if (polygon != null)
                        validPolygons.AddRange(polygon.Polygons);
                }

                arrPolygons = validPolygons.ToArray();
            }
            else
                arrPolygons = polygons.SelectMany(p => p.Polygons).ToArray();

            DGeometry output = DefaultOperator.ComputeUnionCascaded(getRelevantBaseGeoOpCheckModeBase(geoCheck),
                arrPolygons);
            validateOutput(ref output, geoCheck);
            if (output == null)
                return null;
            return output.GetPolygonComponents();
        }

        public static DMultiPolygon ComputeUnaryUnionPolygon(ProcessInfo processInfo, List<DMultiPolygon> polygons,
            GeoOpCheckMode geoCheck = GeoOpCheckMode.Default)
        {
            if (polygons == null || polygons.Count == 0)
                return null;
            // A single polygon is returned as is, without validation or union.
            if (polygons.Count == 1)
                return polygons[0];
            geoCheck = getActualGeoOpCheckMode(geoCheck);
            DGeometry output;
            // Validated items keep their multipolygon structure here. processInfo is passed both
            // to validation and to the operator, unlike the cascaded unions, which use NoDialog.
            if (geoCheck.HasFlag(GeoOpCheckMode.InputValidate))
            {
                using ProcessGeometriesGroups<ItemGeometry> gGroups = new ProcessGeometriesGroups<ItemGeometry>();
                ProcessGeometriesGroup<ItemGeometry> gGroup =
                    gGroups.Add(ProcessGeometriesHelper.CreateGroupFromGeometries(polygons));
                gGroups.FinishAndValidate(processInfo, null, geoCheck, SpatialIndexOptions.Default,
                    GetCoordinatePrecision(polygons).PointsIdenticalTol, null);
                List<DMultiPolygon> validPolygons = new List<DMultiPolygon>(gGroup.ItemCount);
                foreach (ItemGeometry item in gGroup.Items)
                {
                    DMultiPolygon polygon = item.Geometry?.GetPolygonComponents();
                    if (polygon != null)
                        validPolygons.Add(polygon);
                }

                polygons = validPolygons;
            }

            output = DefaultOperator.ComputeUnaryUnionPolygon(processInfo, getRelevantBaseGeoOpCheckModeBase(geoCheck),
                polygons);
            validateOutput(ref output, geoCheck);
            if (output == null)
                return null;
            return output.GetPolygonComponents();
        }

        public static DGeometry ComputeUnaryUnion(ProcessInfo processInfo, List<DGeometry> geometries,
            GeoOpCheckMode geoCheck = GeoOpCheckMode.Default)
        {
            if (geometries == null || geometries.Count == 0)
                return null;
            // One geometry is returned as is unless it is a GeometryCollection, which still goes
            // through the union.
            if (geometries.Count == 1 && geometries[0].GeoType != GeometryType.GeometryCollection)
                return geometries[0];
            geoCheck = getActualGeoOpCheckMode(geoCheck);
            DGeometry output;
            if (geoCheck.HasFlag(GeoOpCheckMode.InputValidate))
            {
                using ProcessGeometriesGroups<ItemGeometry> gGroups = new ProcessGeometriesGroups<ItemGeometry>();
                ProcessGeometriesGroup<ItemGeometry> gGroup =
                    gGroups.Add(ProcessGeometriesHelper.CreateGroupFromGeometries(geometries));
                gGroups.FinishAndValidate(processInfo, null, geoCheck, SpatialIndexOptions.Default,
                    GetCoordinatePrecision(geometries).PointsIdenticalTol, null);
                // The validated group is turned back into a plain list for the operator.
                geometries = gGroup.ToGeometryList();
            }

            output = DefaultOperator.ComputeUnaryUnion(processInfo, getRelevantBaseGeoOpCheckModeBase(geoCheck),
                geometries);
            validateOutput(ref output, geoCheck);
            return output;
        }

        public static IPreparedGeometry ComputeUnaryUnion(List<IPreparedGeometry> geometries, GeoOpCheckMode geoCheck = GeoOpCheckMode.DefaultValidateOutputOnly)
        {
            // Prepared geometries get no input validation here; the resolved mode reaches the
            // operator only as base flags.
            geoCheck = getActualGeoOpCheckMode(geoCheck);
            return DefaultOperator.ComputeUnaryUnion(getRelevantBaseGeoOpCheckModeBase(geoCheck), geometries);
        }

        public static DGeometryCollection ComputeDelaunayTriangulation(DMultiPoint mp, double tolerance,
            GeoOpCheckMode geoCheck = GeoOpCheckMode.Nothing)
        {
            // The mode is masked without resolving Default-style flags, so only bits among the
            // three base flags given by the caller reach the operator.
            return DefaultOperator.ComputeDelaunayTriangulation(getRelevantBaseGeoOpCheckModeBase(geoCheck), mp,
                tolerance);
        }

        public static DGeometryCollection ComputeVoronoiDiagram(DMultiPoint mp, Extent? extent, double tolerance,
            GeoOpCheckMode geoCheck = GeoOpCheckMode.Nothing)
        {
            return DefaultOperator.ComputeVoronoiDiagram(getRelevantBaseGeoOpCheckModeBase(geoCheck), mp, extent,
                tolerance);
        }

        public static IPreparedGeometry CreatePreparedGeometry(this DGeometry geometry,
            GeoOpCheckMode geoCheck = GeoOpCheckMode.DefaultValidateOnly)
        {
            // A null or filtered-away geometry still reaches the operator, since no null check
            // follows validation.
            geoCheck = getActualGeoOpCheckMode(geoCheck);
            validateInput(ref geometry, geoCheck);
            return DefaultOperator.CreatePreparedGeometry(getRelevantBaseGeoOpCheckModeBase(geoCheck), geometry);
        }
    }
}
