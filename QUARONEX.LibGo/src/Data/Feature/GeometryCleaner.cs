/*
 * Cleans feature geometries in groups and reports the outcome. CreateGeometryCleanedCopy copies a
 * shapefile, wraps each feature in a CheckGeometryEntry, and runs CleanGeometriesGroups on it. It
 * then writes back only the geometries whose reference changed. CleanGeometriesGroups validates
 * all groups first and then post-processes each entry: it restores the original geometry type or
 * reference where it can, records problems, and can store a polygon difference in the entry.
 * WriteProblemsToFile and WriteDifferencesToFile read those stored problems and differences and
 * write them to new point and polygon tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Data.Feature;

public static class GeometryCleaner
{
    /// <summary>
    /// Works on the copy at newShp, so the file at shp is not edited. Features whose cleaned
    /// geometry is null are deleted only when deleteNullGeometries is set.
    /// </summary>
    public static void CreateGeometryCleanedCopy(ProcessInfo processInfo, string shp, string newShp, bool deleteNullGeometries, bool useStrictSnapPriority = false)
    {
        FileHelpers.CopyShapeFile(shp, newShp);
        // The copy must exist before it is opened, so this must follow CopyShapeFile.
        using (FeatureTable t = FeatureTableLoader.CreateLoader(newShp).OpenExisting(processInfo, null, null, null))
        {
            CoordinatePrecision precision = t.CoordinatePrecision;
            // Point and multipoint tables have no segments or rings, so they skip the vertex and
            // self-intersection flags added below.
            bool haveExtendedGeometry = t.ShapeType != GeometryType.Point && t.ShapeType != GeometryType.MultiPoint;
            using (ProcessGeometriesGroups<CheckGeometryEntry<FeatureRow>> g = new ProcessGeometriesGroups<CheckGeometryEntry<FeatureRow>>())
            {
                // Each entry starts with the feature's current geometry as both its old and its
                // new geometry, and later steps compare the two by reference.
                ProcessGeometriesGroup<CheckGeometryEntry<FeatureRow>> group = 
                    g.Add(ProcessGeometriesHelper.CreateGroupExFromEnumerable(t.ValidFeatures, f=>new CheckGeometryEntry<FeatureRow>(f,f.Geometry), false, haveExtendedGeometry, true));
                GeoOpCheckMode geoOpCheckMode = GeoOpCheckMode.ModOrganizePolygons | GeoOpCheckMode.InputFilter;
                if (haveExtendedGeometry)
                {
                    geoOpCheckMode |= GeoOpCheckMode.InputCheckMissingVertices | GeoOpCheckMode.ModIncludeSelfIntersection;
                    if (useStrictSnapPriority)
                    {
                        // Snap-to-first is only set for extended geometry, while the group count
                        // below is passed whenever strict snapping is requested.
                        geoOpCheckMode |= GeoOpCheckMode.ModSnapToFirst;
                    }
                }

                SpatialIndexOptions indexOptions = SpatialIndexOptions.Default;
                // Passes the table's identical-points tolerance as the point check tolerance. With
                // strict priority the count is g.Count, which is 1 here because only one group was
                // added; otherwise it is 0.
                CleanGeometriesGroups<FeatureRow>(processInfo,null, g, geoOpCheckMode, indexOptions, precision.PointsIdenticalTol, strictSnapPriorityGroupCount: useStrictSnapPriority ? g.Count : 0);
                CheckGeometryEntry<FeatureRow>[] entries = group.Items;

                // Editing is opened only after cleaning, so the table is untouched if cleaning
                // throws.
                t.StartEditing();
                foreach (CheckGeometryEntry<FeatureRow> e in entries)
                {
                    // Only entries whose geometry reference changed are written back. Cleaned
                    // geometries that equal the original get the old reference back inside
                    // CleanGeometriesGroups and are skipped here.
                    if (!ReferenceEquals(e.Geometry, e.OldGeometry))
                    {
                        e.Item.Geometry = e.Geometry;
                    }
                }

                if (deleteNullGeometries)
                {
                    // Without this step, a feature whose cleaned geometry became null keeps the
                    // null geometry assigned in the loop above.
                    t.DeleteFeatures(entries.Where(e => e.Geometry == null).Select(e => e.Item).ToArray());
                }

                // The second argument is true both here and in the two writers below.
                t.StopEditing(ProcessInfo.NoDialog, true);
            }
        }
    }

    /// <summary>
    /// Writes one point feature per recorded problem, so an entry with three ProblemPositions gives
    /// three rows. Problems exist only if CleanGeometriesGroups ran with collectProblems.
    /// </summary>
    public static FeatureTable WriteProblemsToFile<T>(ProcessGeometriesGroups<CheckGeometryEntry<T>> groups, 
        Func<T, string> getLayerNameFunc, Func<T, object> getKeyValueFunc, DataColumn keyColumn, string filePath, ISpatRef spatRef)
    {
        List<DataColumn> columns = new List<DataColumn>();
        string problemColumnName = "Problem";
        columns.Add(DataTableHelpers.CreateColumn("Checked", typeof(string), isNullable: true, maxLength: 50));
        // The Layer column is created only when a layer name function is given, and it is filled
        // under the same condition further down.
        if (getLayerNameFunc != null)
        {
            columns.Add(DataTableHelpers.CreateColumn("Layer", typeof(string), isNullable: true, maxLength: 254));
        }
        // The caller's key column is put into the new table's schema, and its counterpart is later
        // found in the new table by name.
        columns.Add(keyColumn);
        columns.Add(DataTableHelpers.CreateColumn(problemColumnName, typeof(string), isNullable: true, maxLength: 255));
        columns.Add(DataTableHelpers.CreateColumn("X", typeof(double), isNullable: true));
        columns.Add(DataTableHelpers.CreateColumn("Y", typeof(double), isNullable: true));
        // Maps the Point_X and Point_Y special columns of the new table to the X and Y columns
        // defined above.
        SpecialColumnNamesCreator sc = new SpecialColumnNamesCreator(SpecialColumnNamesDefaultsType.Undefined);
        sc[SpecialColumn.Point_X] = "X";
        sc[SpecialColumn.Point_Y] = "Y";
        FeatureTable pt = FeatureTableLoader.CreateLoader(filePath, overwriteSpecialColumnNames: sc.Create()).CreateNew(GeometryType.Point, false, columns, spatRef, spatRef);
        pt.StartEditing();
        DataColumn layerColumn = getLayerNameFunc != null ? pt.Columns["Layer"] : null;
        DataColumn keyDataColumn = pt.Columns[keyColumn.ColumnName];
        DataColumn problemColumn = pt.Columns[problemColumnName];
        foreach (IProcessGeometriesGroup<CheckGeometryEntry<T>> g in groups)
        {
            foreach (CheckGeometryEntry<T> e in g.Items)
            {
                if (e.Problems != null)
                {
                    foreach (ProblemPosition pos in e.Problems)
                    {
                        FeatureRow f = pt.CreateAndAttachNewFeature();
                        if (layerColumn != null)
                        {
                            f[layerColumn] = getLayerNameFunc(e.Item);
                        }

                        f[keyDataColumn] = getKeyValueFunc(e.Item);

                        string problemText = pos.Problem.ToString();
                        // The "(Unchanged) " prefix marks problems on entries whose geometry kept
                        // its original reference, limited to problem kinds for which MarkUnchanged
                        // returns true.
                        if (ReferenceEquals(e.OldGeometry, e.Geometry) && pos.Problem.MarkUnchanged())
                        {
                            problemText = "(Unchanged) " + problemText;
                        }

                        f[problemColumn] = problemText;
                        // A NullGeometry problem has no location to draw, so its row is written
                        // without a point.
                        if (pos.Problem != GeometryProblem.NullGeometry)
                        {
                            f.Geometry = new DPoint(pos.Position, spatRef);
                        }
                    }
                }
            }
        }

        pt.StopEditing(ProcessInfo.NoDialog, true);
        return pt;
    }

    /// <summary>
    /// Writes one polygon feature for each entry whose Difference is set. In the shown code,
    /// Difference is filled only by CleanGeometriesGroups with computeDifferences set, so the table
    /// is empty otherwise.
    /// </summary>
    public static FeatureTable WriteDifferencesToFile<T>(ProcessGeometriesGroups<CheckGeometryEntry<T>> groups, 
        Func<T, string> getLayerNameFunc, Func<T, object> getKeyValueFunc, DataColumn keyColumn, string filePath, ISpatRef spatRef)
    {
        List<DataColumn> columns = new List<DataColumn>();
        columns.Add(DataTableHelpers.CreateColumn("Checked", typeof(string), isNullable: true, maxLength: 50));
        if (getLayerNameFunc != null)
        {
            columns.Add(DataTableHelpers.CreateColumn("Layer", typeof(string), isNullable: true, maxLength: 254));
        }
        columns.Add(keyColumn);
        // The area and ring-count columns take the database default special column names; this
        // method fills only the layer, key and geometry values.
        columns.Add(DataTableHelpers.CreateColumn(SpecialColumnNames.GetDefault(SpecialColumnNamesDefaultsType.Databases, SpecialColumn.Polygon_Area), typeof(double), isNullable: true));
        columns.Add(DataTableHelpers.CreateColumn(SpecialColumnNames.GetDefault(SpecialColumnNamesDefaultsType.Databases, SpecialColumn.Polygon_OuterRingCount), typeof(int), isNullable: true));
        columns.Add(DataTableHelpers.CreateColumn(SpecialColumnNames.GetDefault(SpecialColumnNamesDefaultsType.Databases, SpecialColumn.Polygon_InnerRingCount), typeof(int), isNullable: true));
        FeatureTable ft = FeatureTableLoader.CreateLoader(filePath).CreateNew(GeometryType.Polygon, false, columns, spatRef, spatRef);
        ft.StartEditing();
        DataColumn layerColumn = getLayerNameFunc != null ? ft.Columns["Layer"] : null;
        DataColumn keyDataColumn = ft.Columns[keyColumn.ColumnName];
        foreach (IProcessGeometriesGroup<CheckGeometryEntry<T>> g in groups)
        {
            foreach (CheckGeometryEntry<T> e in g.Items)
            {
                if (e.Difference != null)
                {
                    FeatureRow f = ft.CreateAndAttachNewFeature();
                    if (layerColumn != null)
                    {
                        f[layerColumn] = getLayerNameFunc(e.Item);
                    }

                    f[keyDataColumn] = getKeyValueFunc(e.Item);
                    f.Geometry = e.Difference;
                }
            }
        }

        ft.StopEditing(ProcessInfo.NoDialog, true);
        return ft;
    }

    /// <summary>
    /// Returns the sum of AddMissingAdjustmentCount over all entries, counted after any entry whose
    /// cleaned geometry equals the original has been reset to 0. For example, entries with counts
    /// 2, 0 and 3 return 5, but 2 if the third proved identical.
    /// </summary>
    public static int CleanGeometriesGroups<T>(ProcessInfo processInfo, string progressBarText, ProcessGeometriesGroups<CheckGeometryEntry<T>> groups, GeoOpCheckMode geoOpCheckMode,
        in SpatialIndexOptions spatialIndexOptions,
        double pointCheckTolerance,
        VertexCleaner vertexCleaner = null,
        int strictSnapPriorityGroupCount = -1, bool collectProblems = false,
        bool addNullGeometriesAsProblems = false, bool addLoopsAsProblems = false,
        bool computeDifferences = false
    )
    {
        // All groups are finished and validated before any entry is inspected, so the passes below
        // see final cleaned geometries.
        groups.FinishAndValidate(processInfo, progressBarText, geoOpCheckMode, spatialIndexOptions, pointCheckTolerance, vertexCleaner, strictSnapPriorityGroupCount,
            collectProblems: collectProblems, addNullGeometriesAsProblems: addNullGeometriesAsProblems,
            addLoopsAsProblems: addLoopsAsProblems);
        // The list exists only when problems are collected, and every use below is guarded by
        // collectProblems, so the null case is never touched.
        List<ProblemPosition> problemList = collectProblems ? new List<ProblemPosition>() : null;
        int addMissingAdjustmentCount = 0;
        foreach (IProcessGeometriesGroup<CheckGeometryEntry<T>> g in groups)
        {
            foreach (CheckGeometryEntry<T> gI in g.Items)
            {
                // Entries without an original geometry skip type restoration and problem recording
                // but still add to the returned count.
                if (gI.OldGeometry != null)
                {
                    // Cleaning may change the geometry kind, for example from polygon to a
                    // collection. Such results are converted back to the original type.
                    if (gI.Geometry != null && !ReferenceEquals(gI.Geometry,gI.OldGeometry) && gI.Geometry.GeoType!=gI.OldGeometry.GeoType)
                    {
                        gI.geometry = DGeometry.ToGeometryType(gI.OldGeometry.GeoType, gI.Geometry, true, false);
                        // A null result from the conversion means nothing of the original type
                        // remained, so it is reported as Degenerated at the first original point.
                        if (collectProblems && gI.Geometry == null)
                        {
                            problemList.Add(new ProblemPosition(GeometryProblem.Degenerated, gI.OldGeometry.AllPoints.First()));
                            gI.AddProblems(problemList);
                        }
                    }

                    // Putting back the original reference lets every later check, and the caller's
                    // write-back, treat the entry as unchanged.
                    if (gI.Geometry != null && gI.OldGeometry.IsSame(gI.Geometry))
                    {
                        gI.geometry = gI.OldGeometry;
                        gI.AddMissingAdjustmentCount = 0;
                    }

                    // A geometry that was replaced but has no recorded problems gets an
                    // AdjustedWithoutProblems entry, so every change appears in the problem
                    // output.
                    if (collectProblems && !ReferenceEquals(gI.Geometry, gI.OldGeometry) && gI.Problems == null)
                    {
                        problemList.Add(new ProblemPosition(GeometryProblem.AdjustedWithoutProblems, gI.OldGeometry.AllPoints.FirstOrDefault()));
                        gI.AddProblems(problemList);
                    }
                }

                addMissingAdjustmentCount += gI.AddMissingAdjustmentCount;
            }
        }

        if (computeDifferences)
        {
            using (IProgressBar progressBar = processInfo.Pbc?.Create(ResLibGoDataStrings.GeometryCleaner_CleanGeometries_Computing_Differences___, ProgressStyle.Continuous))
            {
                // Each item advances the bar by the same share; with 4 items, step is 0.25. With
                // no items the division gives infinity, but the loops then never call
                // IncrementProgress.
                double step = 1.0 / groups.Sum(g=>g.ItemCount);
                foreach (IProcessGeometriesGroup<CheckGeometryEntry<T>> g in groups)
                {
                    foreach (CheckGeometryEntry<T> gI in g.Items)
                    {
                        // Unchanged entries get no difference but still advance progress and check
                        // for cancellation below.
                        if (!ReferenceEquals(gI.OldGeometry, gI.Geometry))
                        {
                            // Only multipolygon originals are handled; for any other type, and for
                            // a null original, no difference is computed.
                            switch (gI.OldGeometry)
                            {
                                case DMultiPolygon multiPolygon:
                                {
                                    try
                                    {
                                        // The original is made valid first, so the symmetric
                                        // difference compares two valid polygons. If validation
                                        // changed nothing, the original reference is kept.
                                        DMultiPolygon validMultiPolygon = GeometryOperator.MakeValidPolygon(multiPolygon);
                                        if (multiPolygon.IsSameMultiPolygon(validMultiPolygon))
                                        {
                                            validMultiPolygon = multiPolygon;
                                        }

                                        // If the original could not be made valid but a cleaned
                                        // geometry exists, there is nothing to compare against, so
                                        // this is only reported.
                                        if (validMultiPolygon == null && gI.Geometry != null)
                                        {
                                           if (collectProblems)
                                           {
                                               problemList.Add(new ProblemPosition(GeometryProblem.CannotComputeDifferenceProblem, gI.OldGeometry.AllPoints.FirstOrDefault()));
                                               gI.AddProblems(problemList);
                                           }
                                        }
                                        else if (gI.Geometry == null)
                                        {
                                            // The cleaned geometry was removed entirely, so the
                                            // whole valid original counts as the difference.
                                            gI.Difference = validMultiPolygon;
                                        }
                                        else if (!ReferenceEquals(validMultiPolygon, gI.Geometry))
                                        {
                                            // Only the polygonal parts of the symmetric difference
                                            // are kept, and their winding order is checked. The
                                            // result can be null, in which case Difference stays
                                            // null.
                                            DMultiPolygon diffs = DGeometry.GetPolygonComponents(GeometryOperator.ComputeSymmetricDifference(validMultiPolygon, gI.Geometry, GeoOpCheckMode.Nothing));
                                            gI.Difference = diffs?.GetWindingOrderCheckedMultiPolygon();
                                        }

                                        if (collectProblems && gI.Difference != null && !ReferenceEquals(validMultiPolygon,gI.OldGeometry) && ReferenceEquals(gI.OldGeometry, gI.Geometry))
                                        {
                                            problemList.Add(new ProblemPosition(GeometryProblem.UnknownProblem, gI.OldGeometry.AllPoints.FirstOrDefault()));
                                            gI.AddProblems(problemList);
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        // Failures are logged and, when collecting, recorded as
                                        // CannotComputeDifferenceProblem. The loop then moves on
                                        // to the next entry.
                                        GlobalLog.LogWarning(exc, "GeometryCleaner: could not compute SymmetricDifference");
                                        if (collectProblems)
                                        {
                                            problemList.Add(new ProblemPosition(GeometryProblem.CannotComputeDifferenceProblem, gI.OldGeometry.AllPoints.FirstOrDefault()));
                                            gI.AddProblems(problemList);
                                        }
                                    }

                                    break;
                                }
                            }

                        }

                        progressBar?.IncrementProgress(step);
                        // Cancellation is checked after every entry, so a cancelled run stops
                        // between entries.
                        processInfo.ThrowIfCancellationRequested();
                    }
                }
            }
        }

        return addMissingAdjustmentCount;
    }
}
