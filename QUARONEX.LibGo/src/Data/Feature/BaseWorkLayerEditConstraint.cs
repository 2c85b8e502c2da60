/*
 * Keeps a table of line features normalised so that each feature holds one cleaned line, and
 * merges two features into one line where exactly two endpoints of different features meet at a
 * point. FixWorkLayer re-pastes every feature, GeometryChangedEx re-pastes one edited feature,
 * FeaturesDeleted reconnects around removed lines, and FillLines pastes a batch of new polylines.
 * Each pass collects candidate points in possibleConnects, drops the cached endpoint data with
 * invalidatePointEntries, then connects at those points. The editing flag makes GeometryChanged,
 * FeaturesDeleted and GeometryChangedEx return at once while a pass runs. Endpoint lists and
 * spatial indexes are built lazily and stay cached until invalidated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature.UndoRedo;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibGo.Data.Feature
{
    public partial class BaseWorkLayerEditConstraint : BaseFeatureEditConstraint
    {
        /// <summary>
        /// Pairs a feature with the geometry it had at construction, so FixWorkLayer can clear the
        /// feature's geometry and still re-paste the captured value.
        /// </summary>
        private class FeatureEntry
        {
            public FeatureRow Feature;
            public DGeometry Geometry;

            public FeatureEntry(FeatureRow feature)
            {
                Feature = feature;
                Geometry = Feature.Geometry;
            }
        }

        /// <summary>
        /// Holds a sequence of point entries and a length value, both fixed at construction.
        /// </summary>
        private class PossibleShortestLine
        {
            public readonly LinesToPolygonsHelpers.PointEntry[] Parts;
            public readonly double Length;

            public PossibleShortestLine(LinesToPolygonsHelpers.PointEntry[] parts, double length)
            {
                Parts = parts;
                Length = length;
            }
        }

        protected readonly FeatureTable featureClass;
        /// <summary>
        /// True while a pass runs; GeometryChangedEx and FeaturesDeleted check it and return
        /// without work.
        /// </summary>
        private bool editing;

        /// <summary>
        /// Exists only during FixWorkLayer and FillLines and is nulled in their finally blocks;
        /// addFeatures updates it only while it is non-null.
        /// </summary>
        private ExtentSpatialIndex<FeatureRow> lineSpatialIndex;
        /// <summary>
        /// Passed by ref to every AddEntry and RemoveEntry call on lineSpatialIndex and reset
        /// together with it.
        /// </summary>
        private BooleanSpatialIndex booleanSpatialIndex;

        /// <summary>
        /// The fields from here to pointSpatialIndex are lazy caches filled by the getters below
        /// and all nulled at once by invalidatePointEntries.
        /// </summary>
        private List<FeaturePointEntry> unconnectedEntries;
        private List<FeaturePointEntry> looseEnds;
        private List<FeaturePointEntry> sortedPointEntries;

        private ExtentSpatialIndex<DLine> extentSpatialIndex;
        private PointSpatialIndex<LinesToPolygonsHelpers.PointEntry> pointSpatialIndex;

        public bool CleanAdjustedGeometries { get; set; }
        private readonly SpatialIndexOptions spatialIndexOptions = SpatialIndexOptions.Default;

        public FeatureTable FeatureTable => featureClass;

        public BaseWorkLayerEditConstraint(FeatureTable featureClass)
        {
            this.featureClass = featureClass;
        }

        /// <summary>
        /// Returns true when already checked or when the table is empty (marking it checked), null
        /// when the user declines the check, false when FixWorkLayer throws (the error is logged),
        /// and true otherwise.
        /// </summary>
        public override bool? CheckConsistency()
        {
            if (ConsistencyChecked)
            {
                return true;
            }

            if (featureClass.FeatureCount == 0)
            {
                ConsistencyChecked = true;
                return true;
            }

            bool? result;

            if (MessageBoxEx.Show(ResLibGoDataStrings.Ask_perform_worklayer_check, ResLibGoDataStrings.Worklayer, MessageBoxExButtons.YesNo, MessageBoxExIcon.Question) == MessageBoxExResult.No)
            {
                return default(bool?);
            }

            try
            {
                FixWorkLayer();
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
                result = false;
                return result;
            }

            return true;
        }

        public virtual void FixWorkLayer()
        {
            // Set before any work, so it stays set even when the pass throws.
            ConsistencyCheckedInThisSession = true;

            editing = true;
            try
            {
                using (ProcessInfo.Create(out ProcessInfo processInfo, ResLibGoDataStrings.Checking_consistency_of_worklayer))
                using (IProgressBar pb = processInfo.Pbc?.Create(ResLibGoDataStrings.Checking_consistency_of_worklayer, ProgressStyle.Continuous))
                {
                    CoordinatePrecision precision = featureClass.CoordinatePrecision;

                    var possibleConnects = new List<DVector2>();
                    OrderedUniqueLinkedList<FeatureRow> changedFeatures = null;
                    try
                    {
                        // The index is only created above MinimumItemCount rows and for a
                        // non-empty extent; it starts empty and receives each line as addFeatures
                        // writes it, otherwise pasting runs without an index.
                        if (featureClass.Rows.Count > spatialIndexOptions.MinimumItemCount)
                        {
                            Extent extent = featureClass.FullExtent;
                            if (!extent.isEmpty)
                            {
                                lineSpatialIndex = new ExtentSpatialIndex<FeatureRow>(extent, featureClass.Rows.Count, featureClass.CoordinatePrecision.PointsDuplicateTol);
                            }
                        }

                        // All geometries are captured first and then cleared, so while the loop
                        // runs only features already re-pasted carry a geometry.
                        var allFeatures = new List<FeatureEntry>(featureClass.Rows.Count);
                        foreach (FeatureRow feature in featureClass.ValidFeatures)
                        {
                            allFeatures.Add(new FeatureEntry(feature));
                            if (feature.Geometry != null)
                            {
                                feature.Geometry = null;
                            }
                        }

                        int idx = 0;
                        foreach (FeatureEntry allFeature in allFeatures)
                        {
                            // The feature is passed by ref so it can receive the first resulting
                            // line; if the ref is still set afterwards it is deleted, as happens
                            // for a null or non-polyline geometry, where the as-cast yields null
                            // and PasteWorklayerLine returns at once.
                            PasteWorklayerLine(allFeature.Geometry as DPolyline, null, ref allFeature.Feature, ref changedFeatures, ref possibleConnects);
                            if (allFeature.Feature != null)
                            {
                                featureClass.DeleteFeatures(allFeature.Feature);
                                allFeature.Feature = null;
                            }

                            // Progress is the share of entries done, e.g. the 3rd of 4 entries
                            // gives 0.75.
                            if (pb != null) pb.SetProgress(++idx / (double)allFeatures.Count);
                        }
                    }
                    finally
                    {
                        // Runs even when pasting throws, so no pass leaves a stale index that
                        // addFeatures would keep updating.
                        lineSpatialIndex = null;
                        booleanSpatialIndex = null;
                    }

                    using (processInfo.Pbc?.Create(ResLibGoDataStrings.Checking_for_unconnected_line_segments, ProgressStyle.Marquee))
                    {
                        // Cached endpoint lists and indexes describe geometries from before the
                        // paste, so they are dropped before connecting at the collected points.
                        invalidatePointEntries();
                        ConnectFeaturesAtPoints(precision, possibleConnects, ref changedFeatures);
                    }

                    // Records the completed check on the table's undo stack.
                    featureClass.UndoRedoManager.AddUndo(new ConsistencyCheckedUndoOperation(featureClass, false));
                }
            }
            finally
            {
                editing = false;
            }

            // Reached only when the pass completed without throwing.
            ConsistencyChecked = true;
        }

        public override void ClearCache()
        {
            invalidatePointEntries();
        }

        public override void GeometryChanged(FeatureRow changedFeature, DGeometry oldGeometry)
        {
            GeometryChangedEx(changedFeature, oldGeometry, out var _);
        }

        /// <summary>
        /// Returns changedFeatures as null when another pass is running, otherwise a list of
        /// features written by the re-paste and merges. Exceptions are logged and swallowed, so
        /// editing is always reset afterwards.
        /// </summary>
        public void GeometryChangedEx(FeatureRow changedFeature, DGeometry oldGeometry, out OrderedUniqueLinkedList<FeatureRow> changedFeatures)
        {
            if (editing)
            {
                changedFeatures = null;
                return;
            }

            editing = true;
            changedFeatures = new OrderedUniqueLinkedList<FeatureRow>();

            try
            {
                DGeometry geometry = changedFeature.Geometry;
                // Cleared before pasting so the edited feature can take the first resulting line,
                // like the features in FixWorkLayer.
                changedFeature.Geometry = null;

                var possibleConnects = new List<DVector2>();
                // Endpoints of every line of the old geometry become connect candidates, since
                // lines that met the old shape there may now be joinable.
                if (oldGeometry != null)
                {
                    foreach (DLine l in ((DPolyline)oldGeometry).Lines)
                    {
                        possibleConnects.Add(l.StartPoint);
                        possibleConnects.Add(l.EndPoint);
                    }
                }

                PasteWorklayerLine(geometry as DPolyline, (DPolyline)oldGeometry, ref changedFeature, ref changedFeatures, ref possibleConnects);
                // Still set means no resulting line was written into it, so the edited feature is
                // removed.
                if (changedFeature != null) featureClass.DeleteFeatures(changedFeature);

                invalidatePointEntries();
                ConnectFeaturesAtPoints(featureClass.CoordinatePrecision, possibleConnects, ref changedFeatures);
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }

            editing = false;
        }

        /// <summary>
        /// Deleted features are not re-pasted; only the endpoints of their lines become connect
        /// candidates, so remaining lines that met there can be merged.
        /// </summary>
        public override void FeaturesDeleted(params FeatureRow[] deletedFeatures)
        {
            if (editing) return;

            editing = true;
            try
            {
                if (deletedFeatures?.Length > 0)
                {
                    OrderedUniqueLinkedList<FeatureRow> changedFeatures = null;
                    var possibleConnects = new List<DVector2>();
                    foreach (var deleted in deletedFeatures)
                    {
                        if (deleted.Geometry != null)
                        {
                            foreach (DLine l in ((DPolyline)deleted.Geometry).Lines)
                            {
                                possibleConnects.Add(l.StartPoint);
                                possibleConnects.Add(l.EndPoint);
                            }
                        }
                    }

                    // Without any endpoint from the deleted features there is nothing to
                    // reconnect, and the caches are left as they are.
                    if (possibleConnects.Count > 0)
                    {
                        invalidatePointEntries();
                        ConnectFeaturesAtPoints(featureClass.CoordinatePrecision, possibleConnects, ref changedFeatures);
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }

            editing = false;
        }

        /// <summary>
        /// Pastes each polyline into new features; connect decides whether merging at the collected
        /// endpoints follows.
        /// </summary>
        public void FillLines(ProcessInfo processInfo, List<DPolyline> polylines, bool connect)
        {
            editing = true;
            try
            {
                CoordinatePrecision precision = featureClass.CoordinatePrecision;

                var possibleConnects = new List<DVector2>();
                OrderedUniqueLinkedList<FeatureRow> changedFeatures = null;
                try
                {
                    // Extent and count include the incoming lines, so the index is sized for the
                    // table's final contents.
                    Extent extent = featureClass.FullExtent;
                    int featureCount = featureClass.FeatureCount;
                    foreach (DPolyline polyline in polylines)
                    {
                        if (polyline != null)
                        {
                            extent.Include(polyline.Extent);
                            // Counts lines, not polylines: a table of 100 features plus polylines
                            // of 3 and 2 lines gives 105, compared with MinimumItemCount.
                            featureCount += polyline.Lines.Length;
                        }
                    }

                    if (featureCount > spatialIndexOptions.MinimumItemCount)
                    {
                        lineSpatialIndex = new ExtentSpatialIndex<FeatureRow>(extent, featureCount, featureClass.CoordinatePrecision.PointsDuplicateTol);
                        // Existing features are indexed before pasting, unlike FixWorkLayer,
                        // because their geometries stay in place here.
                        foreach (FeatureRow feature in featureClass.ValidFeatures)
                        {
                            if (feature.Geometry is DPolyline l) lineSpatialIndex.AddEntry(feature, l, spatialIndexOptions.LineLengthThreshold, ref booleanSpatialIndex);
                        }
                    }

                    foreach (DPolyline polyline in polylines)
                    {
                        FeatureRow feature = null;
                        // A fresh null ref each time, so every polyline goes into newly created
                        // features.
                        PasteWorklayerLine(polyline, null, ref feature, ref changedFeatures, ref possibleConnects);
                        // Cancellation throws between polylines; the finally block still drops the
                        // indexes and, if connect is set, merges at the points collected so far.
                        processInfo.ThrowIfCancellationRequested();
                    }
                }
                finally
                {
                    lineSpatialIndex = null;
                    booleanSpatialIndex = null;

                    invalidatePointEntries();
                    if (connect) ConnectFeaturesAtPoints(precision, possibleConnects, ref changedFeatures);
                }
            }
            finally
            {
                editing = false;
            }
        }

        /// <summary>
        /// Replaces each intersecting feature's geometry with its intersection with, or difference
        /// from, the polygon. With intersect set, features that do not intersect (or have no
        /// geometry) are deleted outright. All deletions happen before any replacement feature is
        /// created, and a result without line components deletes the feature with no replacement.
        /// </summary>
        public void CutWithPolygon(DMultiPolygon geometry, IEnumerable<FeatureRow> features, bool intersect)
        {
            var deleteFeatures = new List<FeatureRow>();
            var newGeometries = new List<DPolyline>();

            foreach (FeatureRow feature in features)
            {
                if (feature.Geometry != null && GeometryOperator.Intersects(feature.Geometry, geometry))
                {
                    DGeometry oldGeometry = feature.Geometry;
                    DGeometry newGeometry = intersect
                        ? GeometryOperator.ComputeIntersection(oldGeometry, geometry)
                        : GeometryOperator.ComputeDifference(oldGeometry, geometry);

                    // Only a result that is a different object from the old geometry counts as a
                    // change; the same instance leaves the feature as it is.
                    if (!ReferenceEquals(newGeometry, oldGeometry))
                    {
                        deleteFeatures.Add(feature);

                        DPolyline line = DGeometry.GetLineComponents(newGeometry);
                        if (line != null)
                        {
                            newGeometries.Add(line);
                        }
                    }
                }
                else if (intersect)
                {
                    deleteFeatures.Add(feature);
                }
            }

            featureClass.DeleteFeatures(deleteFeatures.ToArray());
            foreach (DPolyline geo in newGeometries)
            {
                featureClass.CreateAndAttachNewFeature().Geometry = geo;
            }
        }

        /// <summary>
        /// With CleanAdjustedGeometries set, the polyline is filtered at the duplicate tolerance,
        /// given vertices at its self-intersections, reduced to line components and filtered again;
        /// a null at any stage drops the input. Each line of the cleaned result is then pasted
        /// separately, all sharing the same ref feature.
        /// </summary>
        private void PasteWorklayerLine(DPolyline polyline, DPolyline oldPolyline, ref FeatureRow changedFeature, ref OrderedUniqueLinkedList<FeatureRow> changedFeatures, ref List<DVector2> possibleConnects)
        {
            if (polyline == null) return;

            if (CleanAdjustedGeometries)
            {
                var vertexCleaner = new VertexCleaner(polyline.Precision.PointsDuplicateTol);
                polyline = polyline.CreateFilteredPolyline(vertexCleaner, null);
                if (polyline != null)
                {
                    IAddMissingVertices missingVertices = polyline.PrepareMissingVertices();
                    GeometryAddMissingVertices.AddMissingVerticesForSelfIntersections(missingVertices, polyline.Precision.PointsIdenticalTol, false);
                    polyline = DGeometry.GetLineComponents(missingVertices.GetAdjustedGeometry(out _, null, false));

                    polyline = polyline?.CreateFilteredPolyline(vertexCleaner, null);
                }

                // Cleaning can remove everything, leaving nothing to paste.
                if (polyline == null) return;
            }

            polyline = polyline.createCleanedVersion();

            foreach (DLine line in polyline.Lines)
            {
                AddAndSplitWorklayerLine(line, oldPolyline, ref changedFeature, ref changedFeatures, ref possibleConnects);
            }
        }

        /// <summary>
        /// Writes each path line, after duplicate points are removed, into a feature: the first
        /// usable line into the passed feature if there is one, any later line into a new feature.
        /// Lines that collapse to null are skipped. Example: three paths whose middle one collapses
        /// give the passed feature the first line and a new feature the third. On return the ref is
        /// always null, and a passed feature that got no line has been deleted.
        /// </summary>
        private void addFeatures(CoordinatePrecision precision, DPolyline paths, DPolyline oldPolyline, ref FeatureRow feature, ref OrderedUniqueLinkedList<FeatureRow> changedFeatures)
        {
            if (paths != null)
            {
                for (int i = 0; i < paths.Lines.Length; i++)
                {
                    DLine line = precision.RemoveDuplicatesFromLine(paths.Lines[i], null);
                    if (line != null)
                    {
                        if (feature == null)
                        {
                            feature = featureClass.CreateAndAttachNewFeature();
                        }
                        else if (lineSpatialIndex != null && oldPolyline != null)
                        {
                            // The reused feature's old entry must leave the index before its new
                            // line is added, or the index would hold both shapes.
                            lineSpatialIndex.RemoveEntry(feature, oldPolyline, spatialIndexOptions.LineLengthThreshold, ref booleanSpatialIndex);
                        }

                        changedFeatures?.Add(feature);

                        feature.Geometry = new DPolyline(line);
                        if (lineSpatialIndex != null) lineSpatialIndex.AddEntry(feature, line, spatialIndexOptions.LineLengthThreshold, ref booleanSpatialIndex);

                        // Cleared so every later line gets a new feature and the caller sees the
                        // passed feature as used.
                        feature = null;
                    }
                }
            }

            if (feature != null)
            {
                featureClass.DeleteFeatures(feature);
                if (lineSpatialIndex != null && oldPolyline != null)
                {
                    lineSpatialIndex.RemoveEntry(feature, oldPolyline, spatialIndexOptions.LineLengthThreshold, ref booleanSpatialIndex);
                }

                feature = null;
            }
        }

        /// <summary>
        /// Scans the sorted entries from the binary-search hit up to maxVal and collects those
        /// identical to pnt. More than two means a junction and returns false with no change.
        /// Exactly two on different features are merged and return true; two ends of one feature (a
        /// closed line) or fewer than two are left alone.
        /// </summary>
        private bool ConnectFeaturesAtPoint(CoordinatePrecision precision, ref List<FeaturePointEntry> sortedEntries, DVector2 pnt, ref OrderedUniqueLinkedList<FeatureRow> changedFeatures)
        {
            var cws = new List<FeaturePointEntry>();
            FeaturePointEntry.GetMinMax(precision, pnt, out double minVal, out double maxVal);

            int hitIdx = FeaturePointEntry.BinarySearch(sortedEntries, minVal);
            for (; hitIdx < sortedEntries.Count; hitIdx++)
            {
                FeaturePointEntry e = sortedEntries[hitIdx];
                if (e.Value > maxVal)
                    break;

                if (precision.PointsIdentical(e.Point, pnt))
                {
                    cws.Add(e);
                    if (cws.Count > 2)
                        return false;
                }
            }

            if (cws.Count == 2 && cws[0].Feature != cws[1].Feature)
            {
                ConnectFeaturesAtPoint(precision, ref sortedEntries, cws[0], cws[1], ref changedFeatures);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Joins b's line onto a's at their shared endpoint. a is swapped to be a to-point entry
        /// where possible, and both lines are oriented so the result runs from a's far end through
        /// the shared point to b's far end. Example: a (0,0)-(5,0) ending at (5,0) and b
        /// (5,0)-(5,3) starting there give (0,0),(5,0),(5,3). b is always deleted, and a too when
        /// the joined line collapses.
        /// </summary>
        private void ConnectFeaturesAtPoint(CoordinatePrecision precision, ref List<FeaturePointEntry> sortedEntries, FeaturePointEntry a, FeaturePointEntry b, ref OrderedUniqueLinkedList<FeatureRow> changedFeatures)
        {
            if (a.IsFromPoint)
                MiscHelpers.Swap(ref a, ref b);

            DLine fromA = ((DPolyline)a.Feature.Geometry).Lines[0];
            DLine fromB = ((DPolyline)b.Feature.Geometry).Lines[0];

            // All four endpoint entries of both features leave the list before the merge; only
            // Lines[0] is used because entries exist only for single-line features.
            sortedEntries.RemoveAt(FeaturePointEntry.FindIndex(precision, sortedEntries, a.Feature, fromA.StartPoint, true));
            sortedEntries.RemoveAt(FeaturePointEntry.FindIndex(precision, sortedEntries, a.Feature, fromA.EndPoint, false));
            sortedEntries.RemoveAt(FeaturePointEntry.FindIndex(precision, sortedEntries, b.Feature, fromB.StartPoint, true));
            sortedEntries.RemoveAt(FeaturePointEntry.FindIndex(precision, sortedEntries, b.Feature, fromB.EndPoint, false));

            // The capacity subtracts one for the shared point, which appears in both lines but is
            // kept once.
            var builder = new DLineBuilder(fromA.SpatRef, featureClass.ZAware, fromA.PointCount + fromB.PointCount - 1);
            if (a.IsFromPoint)
            {
                builder.AddRangeReversed(fromA.Points, fromA.PointHeights);
            }
            else
            {
                builder.AddRange(fromA.Points, fromA.PointHeights);
            }

            // Drops the shared point from a's part, since b's part starts with it.
            builder.RemoveAt(builder.PointCount - 1);

            if (b.IsFromPoint)
            {
                builder.AddRange(fromB.Points, fromB.PointHeights);
            }
            else
            {
                builder.AddRangeReversed(fromB.Points, fromB.PointHeights);
            }

            DLine line = builder.BuildLine();

            line = precision.RemoveDuplicatesFromLine(line, null);
            if (line != null)
            {
                a.Feature.Geometry = new DPolyline(line);
                // a counts as changed only when b already did, so a merge with an unchanged
                // feature is not reported.
                if (changedFeatures != null && changedFeatures.Contains(b.Feature))
                {
                    changedFeatures.Add(a.Feature);
                }

                // Inserted in sorted order, so the merged line's ends can take part in later
                // merges in the same list.
                FeaturePointEntry.Insert(sortedEntries, new FeaturePointEntry(a.Feature, line.StartPoint, true));
                FeaturePointEntry.Insert(sortedEntries, new FeaturePointEntry(a.Feature, line.EndPoint, false));
            }
            else
            {
                featureClass.DeleteFeatures(a.Feature);
            }

            featureClass.DeleteFeatures(b.Feature);
        }

        private void invalidatePointEntries()
        {
            looseEnds = null;
            sortedPointEntries = null;
            unconnectedEntries = null;
            extentSpatialIndex = null;
            pointSpatialIndex = null;
        }

        public override string ToString()
        {
            return ResLibGoDataStrings.Worklayer;
        }

        public CoordinatePrecision Precision => featureClass.CoordinatePrecision;

        /// <summary>
        /// Two entries, start and end, for each feature holding a single-line polyline; other
        /// features are skipped, and the list is sorted once so windowed scans by Value work.
        /// </summary>
        public List<FeaturePointEntry> GetSortedPointEntries()
        {
            if (sortedPointEntries == null)
            {
                sortedPointEntries = new List<FeaturePointEntry>();
                foreach (FeatureRow feature in featureClass.ValidFeatures)
                {
                    if (feature.Geometry is DPolyline baseLine && baseLine.Lines.Length == 1)
                    {
                        DLine line = baseLine.Lines[0];
                        sortedPointEntries.Add(new FeaturePointEntry(feature, line.StartPoint, true));
                        sortedPointEntries.Add(new FeaturePointEntry(feature, line.EndPoint, false));
                    }
                }

                sortedPointEntries.Sort();
            }

            return sortedPointEntries;
        }

        /// <summary>
        /// Lazy and uncached; yields only single-line polyline features, in table order.
        /// </summary>
        public IEnumerable<DLine> EnumerateLines()
        {
            foreach (FeatureRow feature in featureClass.ValidFeatures)
            {
                if (feature.Geometry is DPolyline l && l.Lines.Length == 1)
                    yield return l.Lines[0];
            }
        }

        /// <summary>
        /// Built once from the same single-line features, sized by FeatureCount and using the
        /// duplicate tolerance.
        /// </summary>
        public ExtentSpatialIndex<DLine> GetLineSpatialIndex()
        {
            if (extentSpatialIndex == null)
            {
                extentSpatialIndex = new ExtentSpatialIndex<DLine>(featureClass.FullExtent, featureClass.FeatureCount, featureClass.CoordinatePrecision.PointsDuplicateTol);

                foreach (FeatureRow feature in featureClass.ValidFeatures)
                {
                    if (feature.Geometry is DPolyline baseLine && baseLine.Lines.Length == 1)
                    {
                        DLine line = baseLine.Lines[0];
                        extentSpatialIndex.AddEntry(line, line.Extent);
                    }
                }
            }

            return extentSpatialIndex;
        }

        public PointSpatialIndex<LinesToPolygonsHelpers.PointEntry> GetPointSpatialIndex()
        {
            if (pointSpatialIndex == null)
            {
                // Uses the identical-point tolerance and holds two entries per line, one for each
                // end.
                pointSpatialIndex = new PointSpatialIndex<LinesToPolygonsHelpers.PointEntry>(featureClass.FullExtent, featureClass.FeatureCount, featureClass.CoordinatePrecision.PointsIdenticalTol);

                foreach (FeatureRow feature in featureClass.ValidFeatures)
                {
                    if (feature.Geometry is DPolyline baseLine && baseLine.Lines.Length == 1)
                    {
                        DLine line = baseLine.Lines[0];
                        pointSpatialIndex.AddEntry(new LinesToPolygonsHelpers.PointEntry(line, line.StartPoint, true), line.StartPoint);
                        pointSpatialIndex.AddEntry(new LinesToPolygonsHelpers.PointEntry(line, line.EndPoint, false), line.EndPoint);
                    }
                }
            }

            return pointSpatialIndex;
        }

        /// <summary>
        /// An endpoint is a loose end when no other entry inside its value window is identical to
        /// it, searching back to minVal and forward to maxVal. The two ends of one closed line
        /// count as connected to each other here. Marks are stored on the shared entries.
        /// </summary>
        public List<FeaturePointEntry> GetLooseEnds()
        {
            if (looseEnds == null)
            {
                List<FeaturePointEntry> sortedEntries = GetSortedPointEntries();

                CoordinatePrecision precision = featureClass.CoordinatePrecision;

                looseEnds = new List<FeaturePointEntry>();
                for (int i = 0; i < sortedEntries.Count; i++)
                {
                    FeaturePointEntry current = sortedEntries[i];
                    // Skips entries already marked No by an earlier forward match.
                    if (current.IsLooseEnd != IsLooseEnd.Unknown) continue;

                    FeaturePointEntry.GetMinMax(precision, current.Point, out double minVal, out double maxVal);

                    for (int j = i - 1; j >= 0; j--)
                    {
                        FeaturePointEntry prev = sortedEntries[j];
                        if (prev.Value < minVal)
                            break;

                        if (precision.PointsIdentical(prev.Point, current.Point))
                        {
                            current.IsLooseEnd = IsLooseEnd.No;
                            break;
                        }
                    }

                    if (current.IsLooseEnd == IsLooseEnd.Unknown)
                    {
                        for (int j = i + 1; j < sortedEntries.Count; j++)
                        {
                            FeaturePointEntry next = sortedEntries[j];
                            if (next.Value > maxVal)
                                break;

                            if (precision.PointsIdentical(next.Point, current.Point))
                            {
                                current.IsLooseEnd = IsLooseEnd.No;
                                // The forward match is marked too, so it is skipped when the loop
                                // reaches it.
                                next.IsLooseEnd = IsLooseEnd.No;
                                break;
                            }
                        }
                    }

                    if (current.IsLooseEnd == IsLooseEnd.Unknown)
                    {
                        current.IsLooseEnd = IsLooseEnd.Yes;
                        looseEnds.Add(current);
                    }
                }
            }

            return looseEnds;
        }

        /// <summary>
        /// Collects endpoints that meet exactly one endpoint of another feature, which is the case
        /// ConnectFeaturesAtPoint merges. A second identical endpoint, or one on the same feature,
        /// sets valueCount to 2 and stops the search: three lines meeting at a point, or a closed
        /// line's matching ends, are excluded, as are endpoints with no match.
        /// </summary>
        public List<FeaturePointEntry> GetUnconnectedEntries()
        {
            if (unconnectedEntries == null)
            {
                List<FeaturePointEntry> sortedEntries = GetSortedPointEntries();

                CoordinatePrecision precision = featureClass.CoordinatePrecision;

                unconnectedEntries = new List<FeaturePointEntry>();
                for (int i = 0; i < sortedEntries.Count; i++)
                {
                    int valueCount = 0;
                    FeaturePointEntry current = sortedEntries[i];

                    FeaturePointEntry.GetMinMax(precision, current.Point, out double minVal, out double maxVal);

                    for (int j = i - 1; j >= 0; j--)
                    {
                        FeaturePointEntry prev = sortedEntries[j];
                        if (prev.Value < minVal)
                            break;

                        if (precision.PointsIdentical(prev.Point, current.Point) && (++valueCount > 1 || ReferenceEquals(prev.Feature, current.Feature)))
                        {
                            valueCount = 2;
                            break;
                        }
                    }

                    // valueCount carries over from the backward scan, so one match behind and
                    // another ahead still add up to 2.
                    if (valueCount <= 1)
                    {
                        for (int j = i + 1; j < sortedEntries.Count; j++)
                        {
                            FeaturePointEntry next = sortedEntries[j];
                            if (next.Value > maxVal)
                                break;

                            if (precision.PointsIdentical(next.Point, current.Point) && (++valueCount > 1 || ReferenceEquals(next.Feature, current.Feature)))
                            {
                                valueCount = 2;
                                break;
                            }
                        }

                        if (valueCount == 1) unconnectedEntries.Add(current);
                    }
                }
            }

            return unconnectedEntries;
        }
    }
}
