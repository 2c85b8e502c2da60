/*
 * Builds new feature tables, fills them with rows and copies values between rows. On export,
 * CreateEmptyFeatureTableCopy gets a renamed and filtered column list from GetExportableColumns
 * and CreateColumnCopy. It then creates the target table and chains two name dictionaries into a
 * source-to-target column mapping. ExportFeatureTable uses that mapping for each row's attributes
 * and reduces, reprojects and Z-adjusts each geometry. InsertFeature converts one geometry to the
 * target table's shape type, may split it into parts, and creates one row per result, filling
 * attributes through CopyAttributes. Problems are gathered in a UniqueList<string> that is logged
 * as warnings on export and may be null in the insert and copy helpers.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace QUARONEX.LibGo.Data.Feature
{
    public static class FeatureTableHelpers
    {
        /// <summary>
        /// Chooses a loader by file extension. A path ending in ".layer", in any case, is read as
        /// XML, and its CreationInfo node rebuilds the loader together with the settings
        /// LoadFromFile returns. Any other path goes straight to CreateLoader. The loader comes
        /// back without a table opened.
        /// </summary>
        public static FeatureTableLoader OpenFeatureTableLoader(this string filepath)
        {
            if (filepath.EndsWith(".layer", StringComparison.InvariantCultureIgnoreCase))
            {
                ExportImportSettings settings;
                XmlDocument doc = XmlHelper.LoadFromFile(filepath, out settings);
                var node = doc.GetFirstNode("CreationInfo");
                return FeatureTableLoader.ImportLoaderFromNode(settings, node, null);
            }
            else
            {
                return FeatureTableLoader.CreateLoader(filepath);
            }
        }

        /// <summary>
        /// Opens the table at once through OpenExisting with no dialog, passing destSpatRef on and
        /// null for the last two arguments.
        /// </summary>
        [Obsolete("Use OpenFeatureTableLoader method instead and then decide whether to load the table shared or unshared.")]
        public static FeatureTable OpenFeatureTable(string filepath, ISpatRef destSpatRef = null)
        {

            return OpenFeatureTableLoader(filepath).OpenExisting(ProcessInfo.NoDialog, destSpatRef, null, null);
        }

        /// <summary>
        /// Creates a new table file at filepath from the given geometry type, Z awareness and
        /// columns; spatRef and destSpatRef are forwarded unchanged to CreateNew.
        /// </summary>
        public static FeatureTable CreateFeatureTable(string filepath, GeometryType geometryType, bool zAware, List<DataColumn> fields, ISpatRef spatRef, ISpatRef destSpatRef = null)
        {
            return FeatureTableLoader.CreateLoader(filepath).CreateNew(geometryType, zAware, fields, spatRef, destSpatRef);
        }

        /// <summary>
        /// Exports the valid features of featClass with its own spatial reference, shape type and Z
        /// awareness. featureRows is passed as null so the full overload snapshots ValidFeatures
        /// itself.
        /// </summary>
        public static FeatureTable ExportFeatureTable(ProcessInfo processInfo, string filepath, FeatureTable featClass)
        {
            return ExportFeatureTable(processInfo, filepath, featClass, null, featClass.SrcSpatRef, featClass.ShapeType, featClass.ZAware);
        }

        /// <summary>
        /// Same as the full overload with no table name and no 3D transform, so reprojection can
        /// only come from a 2D transform.
        /// </summary>
        public static FeatureTable ExportFeatureTable(ProcessInfo processInfo, string filepath, FeatureTable featClass, IEnumerable<FeatureRow> featureRows, ISpatRef spatialReference, GeometryType geometryType, bool zAware, IEnumerable<DataColumn> usedColumns = null, FeatureTableCreationOptions creationOptions = null)
        {
            return ExportFeatureTable(processInfo, filepath, null, featClass, featureRows, spatialReference, geometryType, zAware, usedColumns, creationOptions);
        }

        /// <summary>
        /// Copies featureRows, or all valid features of featClass when null, into a new table at
        /// filepath and returns it. Each geometry is reduced to geometryType, moved by a 2D
        /// transform from featClass.DestSpatRef to spatialReference or by the given 3D transform,
        /// and Z-adjusted when Z awareness changes. Rows whose geometry cannot be reduced are
        /// skipped. Problems are logged only after every row is written. On any exception the new
        /// table is disposed and the exception rethrown.
        /// </summary>
        public static FeatureTable ExportFeatureTable(ProcessInfo processInfo, string filepath, string tablename, FeatureTable featClass, IEnumerable<FeatureRow> featureRows, ISpatRef spatialReference, GeometryType geometryType, bool zAware, IEnumerable<DataColumn> usedColumns = null, FeatureTableCreationOptions creationOptions = null, ICoordTransform3D coordTransform3D = null)
        {
            // The disposer owns the reprojection transform, which is released when the method
            // leaves this block, after all rows are written.
            using (var disposer = new Disposer())
            {
                // Collects messages from column creation and from value truncation; it is passed
                // by ref into CreateEmptyFeatureTableCopy, which adds skipped-field warnings.
                UniqueList<string> problems = new UniqueList<string>();

                ICoordTransform coordTransform = null;
                // A supplied 3D transform takes precedence: the 2D transform is built only when
                // none is given and IsEqualOrCannotTransform reports false for the two references.
                if (coordTransform3D == null)
                {
                    if (!SpatRefHelpers.IsEqualOrCannotTransform(featClass.DestSpatRef, spatialReference))
                    {
                        coordTransform = disposer.Register(SpatRefHelpers.GetReprojectionTransform(featClass.DestSpatRef, spatialReference));
                    }
                }

                if (featureRows == null)
                {
                    // An array lets TryGetNonEnumeratedCount succeed below, so the bar shows a
                    // continuous fraction rather than a marquee.
                    featureRows = featClass.ValidFeatures.ToArray();
                }

                double progress = 0;
                int totalFeatures;
                // TryGetNonEnumeratedCount succeeds only for sources whose count is known without
                // enumerating, such as arrays and lists; a lazy query leaves progress at 0.
                // Example: 250 rows give a step of 1.0 / 250 = 0.004 per row. With 0 rows the
                // division gives positive infinity, but no row runs to add it.
                if (processInfo.Pbc != null && featureRows.TryGetNonEnumeratedCount(out totalFeatures))
                {
                    progress = 1.0 / totalFeatures;
                }

                // A known per-row fraction picks the Continuous style and an unknown count picks
                // Marquee. The bar is only created when a progress bar factory is present.
                IProgressBar pb = processInfo.Pbc?.Create(ResLibGoDataStrings.Processing, progress > 0 ? ProgressStyle.Continuous : ProgressStyle.Marquee);

                try
                {

                    DataColumnMapping[] columnMapping;
                    // Creates the empty target and the column mapping, passing null as the
                    // destination reference. Columns renamed for uniqueness or by the loader are
                    // paired through name dictionaries, not by equal names.
                    FeatureTable destFc = CreateEmptyFeatureTableCopy(featClass, filepath, tablename, geometryType, zAware, spatialReference, null, usedColumns, ref problems, out columnMapping, creationOptions: creationOptions);
                    try
                    {
                        // Only a change in Z awareness between source and target calls for
                        // CreateAdjusted on each geometry; reprojection alone does not.
                        bool needsAdjustment = featClass.ZAware != destFc.ZAware;

                        // All inserts run inside a single edit scope on the target table, opened
                        // with true as its second argument and closed when the loop ends or
                        // throws.
                        using (FeatureTableEditHelpers.Edit(destFc, true))
                        {
                            foreach (FeatureRow feat in featureRows)
                            {
                                bool success = true;
                                DGeometry geo = null;
                                if (feat.Geometry != null)
                                {
                                    // Geometry passes through unchanged when the target type
                                    // equals the source shape type or is Unknown or
                                    // GeometryCollection. For None the geometry is dropped but the
                                    // row is still copied. Otherwise GetComponents extracts the
                                    // parts of the requested type, and a null result skips the
                                    // whole row, attributes included.
                                    if (geometryType == featClass.ShapeType || geometryType == GeometryType.Unknown || geometryType == GeometryType.GeometryCollection)
                                    {
                                        geo = feat.Geometry;
                                    }
                                    else if (geometryType != GeometryType.None)
                                    {
                                        geo = DGeometry.GetComponents(geometryType, feat.Geometry);
                                        success = geo != null;
                                    }
                                }
                                if (success)
                                {
                                    FeatureRow newFeat = destFc.CreateAndAttachNewFeature();

                                    // EndEdit runs in finally so the row leaves edit mode even
                                    // when a value assignment or transform throws.
                                    newFeat.BeginEdit();
                                    try
                                    {
                                        foreach (DataColumnMapping kv in columnMapping)
                                        {
                                            // A string longer than the target MaxLength is cut to
                                            // that length and a warning naming the source column
                                            // is added. A MaxLength of 0 or below disables the
                                            // check. Example: MaxLength 10 and a 14-character
                                            // value keeps the first 10 characters.
                                            if (kv.B.DataType == typeof(string))
                                            {
                                                if (!feat.IsNull(kv.A) && kv.B.MaxLength > 0 && feat[kv.A].ToString().Length > kv.B.MaxLength)
                                                {
                                                    newFeat[kv.B] = feat[kv.A].ToString().Substring(0, kv.B.MaxLength);
                                                    problems.Add(String.Format(ResLibGoStrings.Value_in_field__0__too_long__truncating_, kv.A.ColumnName));
                                                }
                                                else
                                                {
                                                    newFeat[kv.B] = feat[kv.A];
                                                }
                                            }
                                            else
                                            {
                                                // Non-string values are assigned as they are, with
                                                // no type conversion, unlike in CopyAttributes.
                                                newFeat[kv.B] = feat[kv.A];
                                            }
                                        }

                                        if (geo != null)
                                        {
                                            // Reprojection comes before Z adjustment. The
                                            // adjustment keeps the reference the transformed
                                            // geometry already carries and changes only its Z
                                            // awareness.
                                            if (coordTransform != null)
                                            {
                                                geo = geo.CreateTransformed(coordTransform);
                                            }
                                            else if (coordTransform3D != null)
                                            {
                                                geo = geo.CreateTransformed3D(coordTransform3D);
                                            }

                                            if (needsAdjustment)
                                            {
                                                geo = geo.CreateAdjusted(geo.SpatRef, zAware);
                                            }

                                            newFeat.Geometry = geo;

                                        }
                                    }
                                    finally
                                    {
                                        newFeat.EndEdit();
                                    }
                                }

                                // Progress advances once per source row, including rows skipped
                                // because their geometry could not be reduced.
                                if (pb != null)
                                {
                                    pb.IncrementProgress(progress);
                                }
                            }
                        }

                        // Warnings reach the log only on this success path; if any row throws they
                        // are discarded along with the table.
                        foreach (string s in problems)
                        {
                            processInfo.LogWarning(s);
                        }
                        return destFc;
                    }
                    catch
                    {
                        // The partly filled table is disposed before rethrowing so the caller
                        // never receives it; the outer finally still closes the progress bar.
                        destFc?.Dispose();
                        throw;
                    }
                }
                finally
                {
                    pb?.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns a renamed copy of column for a new table, or null when the column is left out.
        /// It is left out when it is the primary key and skipPk is set, when IsExportableColumnType
        /// rejects its type, or when geometryColumns is given and it is a geometry column. In the
        /// last case a copy is added to that list, at most once per case-insensitive name. The
        /// casts require the column to belong to a FeatureTable.
        /// </summary>
        public static DataColumn CreateColumnCopy(this DataColumn column, List<string> existingNames, bool skipPk, bool onlyUsePartAfterDot, List<DataColumn> geometryColumns, params FeatureTable[] inputTables)
        {
            if (skipPk && ((FeatureTable)column.Table).IsPrimaryKey(column.Ordinal))
            {
                return null;
            }

            if (!IsExportableColumnType(column.DataType))
            {
                return null;
            }

            if (geometryColumns != null && ((FeatureTable)column.Table).IsGeometryColumn(column.Ordinal))
            {
                if (!geometryColumns.Select(c => c.ColumnName).Contains(column.ColumnName, StringComparer.InvariantCultureIgnoreCase))
                {
                    geometryColumns.Add(column.CreateColumnCopy());
                }
                return null;
            }

            string newColumnName = column.ColumnName;

            // Only the part after the first dot is kept. Example: "A.B.C" becomes "B.C". A name
            // with no dot, or whose first dot is its last character such as "ABC.", keeps its full
            // form.
            if (onlyUsePartAfterDot)
            {

                int firstDot = newColumnName.IndexOf('.');
                if (firstDot > -1 && firstDot < newColumnName.Length - 1)
                {
                    newColumnName = newColumnName.Substring(firstDot + 1);

                }


            }

            // Every key column, and any column named FID in any letter case, is renamed at once
            // with nextName. Renaming then repeats until no input table has a column of that name.
            if (((FeatureTable)column.Table).IsPrimaryKey(column.Ordinal) || newColumnName.Equals("FID", StringComparison.OrdinalIgnoreCase))
            {
                MiscHelpers.nextName(ref newColumnName, 1); // preserve FID -> may get unique name later on
                while (inputTables.Any(t => t.Columns.Contains(newColumnName)))
                {
                    MiscHelpers.nextName(ref newColumnName, 1);
                }
            }

            // Next the name is advanced until it differs, ignoring case, from every name accepted
            // so far. Each step again skips names found in the input tables, so the loops end only
            // when nextName reaches a free name.
            while (existingNames.Contains(newColumnName, StringComparer.InvariantCultureIgnoreCase))
            {
                MiscHelpers.nextName(ref newColumnName, 1);
                while (inputTables.Any(t => t.Columns.Contains(newColumnName)))
                {
                    MiscHelpers.nextName(ref newColumnName, 1);
                }
            }

            // The copy is made nullable with a DBNull default whatever the source allowed, so a
            // target row that gets no value for this column still validates.
            var result = column.CreateColumnCopy(newColumnName);
            result.AllowDBNull = true;
            result.DefaultValue = DBNull.Value;
            return result;
        }

        /// <summary>
        /// TypeCodes from Boolean through DateTime cover bool, char, all integer and floating
        /// types, decimal and DateTime. Together with string, Guid and byte[] these are accepted.
        /// Empty, DBNull and any other Object type are rejected. An enum reports its underlying
        /// integer TypeCode and so passes.
        /// </summary>
        public static bool IsExportableColumnType(Type dataType)
        {
            TypeCode tc = Type.GetTypeCode(dataType);
            if ((tc >= TypeCode.Boolean && tc <= TypeCode.DateTime) || tc == TypeCode.String)
            {
                return true;
            }
            if (dataType == typeof(Guid))
            {
                return true;
            }
            if (dataType == typeof(byte[]))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Pairs each aFc column with the bFc column that FindColumn returns for the same name and
        /// data type. Temporary FID columns on either side are skipped, and so are geometry columns
        /// on either side unless includeGeometryColumns is set. Columns without a match are
        /// omitted, so the result can be shorter than aFc.Columns.
        /// </summary>
        public static DataColumnMapping[] CreateColumnMapping(FeatureTable aFc, FeatureTable bFc, bool includeGeometryColumns)
        {
            List<DataColumnMapping> result = new List<DataColumnMapping>();
            foreach (DataColumn column in aFc.Columns)
            {
                if (!aFc.IsTempFidColumn(column.Ordinal))
                {
                    if (includeGeometryColumns || !aFc.IsGeometryColumn(column.Ordinal))
                    {
                        var col = bFc.FindColumn(column.ColumnName, column.DataType);
                        if (col != null && !bFc.IsTempFidColumn(col.Ordinal))
                        {
                            if (includeGeometryColumns || !bFc.IsGeometryColumn(col.Ordinal))
                            {
                                result.Add(new DataColumnMapping(column, col));
                            }
                        }
                    }
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Chains two export renamings. NewToShortendMapping runs from names chosen by
        /// GetExportableColumns to the names the target table holds. NewToOldMapping runs from
        /// those chosen names back to source names. Example: source "X" chosen as "X1" and stored
        /// as "X_1" gives the pair (aFc "X", bFc "X_1"). Pairs where either lookup fails are
        /// dropped. A key absent from NewToOldMapping throws KeyNotFoundException.
        /// </summary>
        public static DataColumnMapping[] CreateColumnMapping(FeatureTable aFc, FeatureTable bFc, Dictionary<string, string> NewToShortendMapping, Dictionary<string, string> NewToOldMapping)
        {
            List<DataColumnMapping> result = new List<DataColumnMapping>();
            foreach (KeyValuePair<string, string> kv in NewToShortendMapping)
            {
                var aCol = aFc.FindColumn(NewToOldMapping[kv.Key]);
                var bCol = bFc.FindColumn(kv.Value);
                if (aCol != null && bCol != null)
                {

                    result.Add(new DataColumnMapping(aCol, bCol));

                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Each key names an aFc column and its value the bFc column it feeds; entries where either
        /// lookup fails are dropped.
        /// </summary>
        public static DataColumnMapping[] CreateColumnMapping(FeatureTable aFc, FeatureTable bFc, Dictionary<string, string> fieldMapping)
        {
            List<DataColumnMapping> result = new List<DataColumnMapping>();
            foreach (KeyValuePair<string, string> kv in fieldMapping)
            {
                var aCol = aFc.FindColumn(kv.Key);
                var bCol = bFc.FindColumn(kv.Value);
                if (aCol != null && bCol != null)
                {

                    result.Add(new DataColumnMapping(aCol, bCol));

                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Grows an initially empty extent by each non-null geometry's extent; with no geometries
        /// the result stays Extent.Empty.
        /// </summary>
        public static Extent ComputeExtent(this IEnumerable<FeatureRow> features)
        {
            Extent result = Extent.Empty;
            foreach (FeatureRow feat in features)
            {
                if (feat.Geometry != null) {
                    result.Include(feat.Geometry.Extent);
                }
            }

            return result;
        }

        /// <summary>
        /// minH starts at double.MaxValue and maxH at double.MinValue, the most negative double,
        /// and rows are only scanned when zAware. For a non-Z table, an empty sequence, or rows
        /// that are all deleted or lack geometry, the outputs keep those values and minH exceeds
        /// maxH. RowState is tested before Geometry, so deleted rows are never read.
        /// </summary>
        public static void ComputeZMinMax(this IEnumerable<FeatureRow> features, bool zAware, out double minH, out double maxH)
        {
            minH = double.MaxValue;
            maxH = double.MinValue;
            if (zAware)
            {
                double dVal;
                foreach (FeatureRow feat in features)
                {
                    if (feat.RowState != DataRowState.Deleted && feat.Geometry != null)
                    {
                        dVal = feat.Geometry.MinHeight;
                        if (dVal < minH)
                        {
                            minH = dVal;
                        }

                        dVal = feat.Geometry.MaxHeight;
                        if (dVal > maxH)
                        {
                            maxH = dVal;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true as soon as two different entries with geometry intersect under the
        /// DefaultValidateOnly check. Every ordered pair is tried, so n features take up to n*(n-1)
        /// tests. Fewer than two features always give false.
        /// </summary>
        public static bool Intersects(List<FeatureRow> features)
        {
            foreach (FeatureRow feature in features)
            {
                foreach (FeatureRow otherFeature in features)
                {
                    if (feature != otherFeature && feature.Geometry != null && otherFeature.Geometry != null && GeometryOperator.Intersects(feature.Geometry, otherFeature.Geometry, GeoOpCheckMode.DefaultValidateOnly))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Builds the column pairs for a row copy, then hands them to the mapping overload. Target
        /// columns closed to manual editing are skipped. With columnMapping, only target columns
        /// named as its keys are filled, each from the source column named by the value; without
        /// it, each target column takes the source column of the same name. When both rows share a
        /// table, columns of AdditionalInformalKey are left alone.
        /// </summary>
        public static void CopyAttributes(this FeatureRow fromFeature, FeatureRow toFeature, Dictionary<string, string> columnMapping = null, UniqueList<string> problems = null)
        {
            List<DataColumnMapping> mappings = new List<DataColumnMapping>(columnMapping?.Count ?? toFeature.Table.Columns.Count);
            foreach (DataColumn column in toFeature.Table.Columns)
            {
                if (toFeature.FeatureTable.AllowManualEditing(column.Ordinal))
                {
                    if (columnMapping == null || columnMapping.ContainsKey(column.ColumnName))
                    {
                        if (toFeature.FeatureTable == fromFeature.FeatureTable)
                        {
                            //only copy, if it is not a key column
                            if (toFeature.FeatureTable.AdditionalInformalKey?.Contains(column) ?? false)
                            {
                                continue;
                            }
                        }
                        DataColumn fromColumn;
                        if (columnMapping == null)
                        {
                            fromColumn = fromFeature.FeatureTable.FindColumn(column.ColumnName);
                        }
                        else
                        {
                            fromColumn = fromFeature.FeatureTable.FindColumn(columnMapping[column.ColumnName]);
                        }

                        if (fromColumn != null)
                        {
                            mappings.Add(new DataColumnMapping(fromColumn, column));
                        }
                    }
                }
            }

            CopyAttributes(fromFeature, toFeature, mappings, problems);
        }

        /// <summary>
        /// Writes each mapped value between BeginEdit and EndEdit, again skipping target columns
        /// closed to manual editing. Values whose column types differ are converted with the
        /// invariant culture. Example: the string "12.5" into a double column gives 12.5 under any
        /// current culture. A failed conversion stores DBNull and records the column and message
        /// instead of throwing. A failing EndEdit is recorded, not rethrown, and a null problems
        /// list drops all messages.
        /// </summary>
        public static void CopyAttributes(FeatureRow fromFeature, FeatureRow toFeature, IEnumerable<DataColumnMapping> columnMapping, UniqueList<string> problems)
        {
            toFeature.BeginEdit();
            try
            {
                foreach (DataColumnMapping colMap in columnMapping)
                {
                    var toColumn = colMap.B;
                    if (toFeature.FeatureTable.AllowManualEditing(toColumn.Ordinal))
                    {
                        var fromColumn = colMap.A;
                        object val = fromFeature[fromColumn];
                        try
                        {
                            // DBNull values skip conversion whatever the column types, so nulls
                            // copy across unchanged.
                            if (toColumn.DataType != fromColumn.DataType && val != DBNull.Value)
                            {
                                if (val is string && string.IsNullOrEmpty((string)val))
                                {
                                    //empty string is different from DBNull in e.g. sqlite, so turn ensure all null
                                    val = DBNull.Value;
                                }
                                else
                                {
                                    val = Convert.ChangeType(val, toColumn.DataType, CultureInfo.InvariantCulture);
                                }
                            }
                            // Truncation is checked after conversion, so a number converted into a
                            // string column is limited as well.
                            if (val is string && toColumn.MaxLength > 0 && ((string)val).Length > toColumn.MaxLength)
                            {
                                val = ((string)val).Substring(0, toColumn.MaxLength);
                                problems?.Add(String.Format(ResLibGoStrings.Value_in_field__0__too_long__truncating_, fromColumn.ColumnName));

                            }
                        }
                        catch (Exception ex)
                        {
                            val = DBNull.Value;
                            problems?.Add(toColumn.ColumnName + ": " + ex.Message);
                        }

                        // The assignment sits outside the inner try, so an error while storing the
                        // value propagates to the caller after EndEdit runs.
                        toFeature[toColumn] = val;
                    }
                }
            }
            finally
            {
                try
                {
                    toFeature.EndEdit();
                }
                catch (Exception e)
                {
                    problems?.Add(e.Message);
                }
            }
        }

        /// <summary>
        /// Inserts one feature's copy. overrideGeometry, when given, replaces the feature's own
        /// geometry, and the feature's attributes are copied through columnMapping as the only
        /// attribute source.
        /// </summary>
        public static List<FeatureRow> InsertFeature(FeatureRow feature, FeatureTable targetFeatureTable, bool singleParts = false, Dictionary<string, string> columnMapping = null, DGeometry overrideGeometry = null, UniqueList<string> problems = null, Action<FeatureRow> applyAdditionalAttributesAction = null)
        {
            DGeometry geometry = overrideGeometry ?? feature.Geometry;
            return InsertFeature(
                targetFeatureTable,
                geometry,
                singleParts,
                problems,
                [Tuple.Create(feature, columnMapping)],
                applyAdditionalAttributesAction); ;
        }


        /// <summary>
        /// Variant with no problems list and no extra action, so conversion and copy errors are
        /// swallowed silently.
        /// </summary>
        public static List<FeatureRow> InsertFeature(this FeatureTable targetFeatureTable, DGeometry geometry, bool singleParts, params Tuple<FeatureRow, Dictionary<string, string>>[] attibutes)
        {
            return InsertFeature(targetFeatureTable, geometry, singleParts, null, attibutes, null);
        }

        public static List<FeatureRow> InsertFeature(this FeatureTable targetFeatureTable, DGeometry geometry, bool singleParts, UniqueList<string> problems, params Tuple<FeatureRow, Dictionary<string, string>>[] attibutes)
        {
            return InsertFeature(targetFeatureTable, geometry, singleParts, problems, attibutes, null);
        }

        /// <summary>
        /// Converts geometry to the target table's shape type and creates rows for the result,
        /// returning the rows created. Point, Path and SinglePolygon give one row per part, while
        /// Polyline, Polygon and Unknown split only when singleParts is set. For each row the
        /// attribute sources are copied in order, so a later tuple overwrites an earlier one; the
        /// extra action runs next and the geometry is set last. A step that throws records a
        /// message and deletes that row.
        /// </summary>
        public static List<FeatureRow> InsertFeature(this FeatureTable targetFeatureTable, DGeometry geometry, bool singleParts, UniqueList<string> problems, Tuple<FeatureRow, Dictionary<string, string>>[] attibutes, Action<FeatureRow> applyAdditionalAttributesAction = null)
        {
            List<FeatureRow> result = new List<FeatureRow>();

            // Every 3D point of the converted multipoint becomes its own row as a DPoint in the
            // table's destination reference and Z awareness; a multipoint of three points gives
            // three rows.
            if (targetFeatureTable.ShapeType == GeometryType.Point)
            {
                DMultiPoint multiPoint = DGeometry.ToMultiPoint(geometry, false, true);
                // A null conversion result creates no row and adds no message, so the returned
                // list is empty.
                if (multiPoint != null)
                {

                    foreach (DVector3 p in multiPoint.AllPoints3D)
                    {
                        var newFeat = targetFeatureTable.CreateAndAttachNewFeature();
                        try
                        {
                            foreach (var a in attibutes)
                            {
                                FeatureTableHelpers.CopyAttributes(a.Item1, newFeat, a.Item2, problems);
                            }
                            applyAdditionalAttributesAction?.Invoke(newFeat);
                            newFeat.Geometry = new DPoint(p, targetFeatureTable.DestSpatRef, targetFeatureTable.ZAware);
                            result.Add(newFeat);
                        }
                        catch (Exception ex)
                        {
                            problems?.Add(String.Format(ResLibGoDataStrings.New_feaure_for__0__not_inserted___1_, string.Join(", ", attibutes.Select(a => a.Item1)), ex.Message));
                            // The half-filled row is deleted so failed inserts leave nothing
                            // behind; the loop then continues with the next point.
                            targetFeatureTable.DeleteFeatures(newFeat);
                        }
                    }
                }

            }
            else if (targetFeatureTable.ShapeType == GeometryType.MultiPoint)
            {
                DMultiPoint multiPoint = DGeometry.ToMultiPoint(geometry, false, true);
                if (multiPoint != null)
                {

                    var newFeat = targetFeatureTable.CreateAndAttachNewFeature();
                    try
                    {
                        foreach (var a in attibutes)
                        {
                            FeatureTableHelpers.CopyAttributes(a.Item1, newFeat, a.Item2, problems);
                        }
                        applyAdditionalAttributesAction?.Invoke(newFeat);
                        newFeat.Geometry = multiPoint.CreateAdjusted(targetFeatureTable.DestSpatRef, targetFeatureTable.ZAware);
                        result.Add(newFeat);
                    }
                    catch (Exception ex)
                    {
                        problems?.Add(String.Format(ResLibGoDataStrings.New_feaure_for__0__not_inserted___1_, string.Join(", ", attibutes.Select(a => a.Item1)), ex.Message));
                        targetFeatureTable.DeleteFeatures(newFeat);
                    }
                }

            }
            else if (targetFeatureTable.ShapeType == GeometryType.Polyline)
            {
                DPolyline polyLine = DGeometry.ToPolyline(geometry, false, true);
                if (polyLine != null)
                {
                    // With singleParts each line is wrapped in its own DPolyline, because rows of
                    // a Polyline table hold polylines; otherwise one row takes the whole adjusted
                    // polyline.
                    if (singleParts)
                    {
                        foreach (DLine p in polyLine.Lines)
                        {
                            var newFeat = targetFeatureTable.CreateAndAttachNewFeature();
                            try
                            {
                                foreach (var a in attibutes)
                                {
                                    FeatureTableHelpers.CopyAttributes(a.Item1, newFeat, a.Item2, problems);
                                }
                                applyAdditionalAttributesAction?.Invoke(newFeat);
                                newFeat.Geometry = new DPolyline(p.CreateAdjustedLine(targetFeatureTable.DestSpatRef, targetFeatureTable.ZAware));
                                result.Add(newFeat);
                            }
                            catch (Exception ex)
                            {
                                problems?.Add(String.Format(ResLibGoDataStrings.New_feaure_for__0__not_inserted___1_, string.Join(", ", attibutes.Select(a => a.Item1)), ex.Message));
                                targetFeatureTable.DeleteFeatures(newFeat);
                            }
                        }
                    }
                    else
                    {
                        var newFeat = targetFeatureTable.CreateAndAttachNewFeature();
                        try
                        {
                            foreach (var a in attibutes)
                            {
                                FeatureTableHelpers.CopyAttributes(a.Item1, newFeat, a.Item2, problems);
                            }
                            applyAdditionalAttributesAction?.Invoke(newFeat);
                            newFeat.Geometry = polyLine.CreateAdjusted(targetFeatureTable.DestSpatRef, targetFeatureTable.ZAware);
                            result.Add(newFeat);
                        }
                        catch (Exception ex)
                        {
                            problems?.Add(String.Format(ResLibGoDataStrings.New_feaure_for__0__not_inserted___1_, string.Join(", ", attibutes.Select(a => a.Item1)), ex.Message));
                            targetFeatureTable.DeleteFeatures(newFeat);
                        }
                    }
                }
            }
            else if (targetFeatureTable.ShapeType == GeometryType.Path)
            {
                DPolyline polyLine = DGeometry.ToPolyline(geometry, false, true);
                if (polyLine != null)
                {
                    // Path tables always get one row per line, stored as the bare adjusted DLine,
                    // whatever singleParts says.
                    foreach (DLine p in polyLine.Lines)
                    {
                        var newFeat = targetFeatureTable.CreateAndAttachNewFeature();
                        try
                        {
                            foreach (var a in attibutes)
                            {
                                FeatureTableHelpers.CopyAttributes(a.Item1, newFeat, a.Item2, problems);
                            }
                            applyAdditionalAttributesAction?.Invoke(newFeat);
                            newFeat.Geometry = p.CreateAdjustedLine(targetFeatureTable.DestSpatRef, targetFeatureTable.ZAware);
                            result.Add(newFeat);
                        }
                        catch (Exception ex)
                        {
                            problems?.Add(String.Format(ResLibGoDataStrings.New_feaure_for__0__not_inserted___1_, string.Join(", ", attibutes.Select(a => a.Item1)), ex.Message));
                            targetFeatureTable.DeleteFeatures(newFeat);
                        }
                    }
                }
            }
            else if (targetFeatureTable.ShapeType == GeometryType.Polygon)
            {
                DMultiPolygon multipolygon = DGeometry.ToMultiPolygon(geometry, false, true);
                if (multipolygon != null)
                {

                    if (singleParts)
                    {
                        // With singleParts each polygon is wrapped as a one-part DMultiPolygon so
                        // the row still holds the table's multipolygon type.
                        foreach (DSinglePolygon p in multipolygon.Polygons)
                        {
                            var newFeat = targetFeatureTable.CreateAndAttachNewFeature();
                            try
                            {
                                foreach (var a in attibutes)
                                {
                                    FeatureTableHelpers.CopyAttributes(a.Item1, newFeat, a.Item2, problems);
                                }
                                applyAdditionalAttributesAction?.Invoke(newFeat);
                                newFeat.Geometry = new DMultiPolygon(p.CreateAdjustedSinglePolygon(targetFeatureTable.DestSpatRef, targetFeatureTable.ZAware));
                                result.Add(newFeat);
                            }
                            catch (Exception ex)
                            {
                                problems?.Add(String.Format(ResLibGoDataStrings.New_feaure_for__0__not_inserted___1_, string.Join(", ", attibutes.Select(a => a.Item1)), ex.Message));
                                targetFeatureTable.DeleteFeatures(newFeat);
                            }
                        }
                    }
                    else
                    {
                        var newFeat = targetFeatureTable.CreateAndAttachNewFeature();
                        try
                        {
                            foreach (var a in attibutes)
                            {
                                FeatureTableHelpers.CopyAttributes(a.Item1, newFeat, a.Item2, problems);
                            }
                            applyAdditionalAttributesAction?.Invoke(newFeat);
                            newFeat.Geometry = multipolygon.CreateAdjusted(targetFeatureTable.DestSpatRef, targetFeatureTable.ZAware);
                            result.Add(newFeat);
                        }
                        catch (Exception ex)
                        {
                            problems?.Add(String.Format(ResLibGoDataStrings.New_feaure_for__0__not_inserted___1_, string.Join(", ", attibutes.Select(a => a.Item1)), ex.Message));
                            targetFeatureTable.DeleteFeatures(newFeat);
                        }
                    }
                }
            }
            else if (targetFeatureTable.ShapeType == GeometryType.SinglePolygon)
            {
                DMultiPolygon multipolygon = DGeometry.ToMultiPolygon(geometry, false, true);
                if (multipolygon != null)
                {

                    // SinglePolygon tables always get one row per polygon, stored as the bare
                    // adjusted DSinglePolygon.
                    foreach (DSinglePolygon p in multipolygon.Polygons)
                    {
                        var newFeat = targetFeatureTable.CreateAndAttachNewFeature();
                        try
                        {
                            foreach (var a in attibutes)
                            {
                                FeatureTableHelpers.CopyAttributes(a.Item1, newFeat, a.Item2, problems);
                            }
                            applyAdditionalAttributesAction?.Invoke(newFeat);
                            newFeat.Geometry = p.CreateAdjustedSinglePolygon(targetFeatureTable.DestSpatRef, targetFeatureTable.ZAware);
                            result.Add(newFeat);
                        }
                        catch (Exception ex)
                        {
                            problems?.Add(String.Format(ResLibGoDataStrings.New_feaure_for__0__not_inserted___1_, string.Join(", ", attibutes.Select(a => a.Item1)), ex.Message));
                            targetFeatureTable.DeleteFeatures(newFeat);
                        }
                    }
                }
            }
            else if (targetFeatureTable.ShapeType == GeometryType.GeometryCollection)
            {
                DGeometryCollection collection = DGeometry.ToGeometryCollection(geometry, false, true);
                if (collection != null)
                {
                    var newFeat = targetFeatureTable.CreateAndAttachNewFeature();
                    try
                    {
                        foreach (var a in attibutes)
                        {
                            FeatureTableHelpers.CopyAttributes(a.Item1, newFeat, a.Item2, problems);
                        }
                        applyAdditionalAttributesAction?.Invoke(newFeat);
                        newFeat.Geometry = collection.CreateAdjusted(targetFeatureTable.DestSpatRef, targetFeatureTable.ZAware);
                        result.Add(newFeat);
                    }
                    catch (Exception ex)
                    {
                        problems?.Add(String.Format(ResLibGoDataStrings.New_feaure_for__0__not_inserted___1_, string.Join(", ", attibutes.Select(a => a.Item1)), ex.Message));
                        targetFeatureTable.DeleteFeatures(newFeat);
                    }
                }

            }
            else if (targetFeatureTable.ShapeType == GeometryType.Unknown)
            {
                // Splitting uses EnumerateParts and adjusts each part. Without singleParts, or
                // when geometry is null, one row takes the geometry exactly as given, unadjusted
                // and possibly null.
                if (singleParts && geometry != null)
                {
                    foreach (DGeometry p in geometry.EnumerateParts())
                    {
                        var newFeat = targetFeatureTable.CreateAndAttachNewFeature();
                        try
                        {
                            foreach (var a in attibutes)
                            {
                                FeatureTableHelpers.CopyAttributes(a.Item1, newFeat, a.Item2, problems);
                            }
                            applyAdditionalAttributesAction?.Invoke(newFeat);
                            newFeat.Geometry = p.CreateAdjusted(targetFeatureTable.DestSpatRef, targetFeatureTable.ZAware);
                            result.Add(newFeat);
                        }
                        catch (Exception ex)
                        {
                            problems?.Add(String.Format(ResLibGoDataStrings.New_feaure_for__0__not_inserted___1_, string.Join(", ", attibutes.Select(a => a.Item1)), ex.Message));
                            targetFeatureTable.DeleteFeatures(newFeat);
                        }
                    }
                }
                else
                {
                    var newFeat = targetFeatureTable.CreateAndAttachNewFeature();
                    try
                    {
                        foreach (var a in attibutes)
                        {
                            FeatureTableHelpers.CopyAttributes(a.Item1, newFeat, a.Item2, problems);
                        }
                        applyAdditionalAttributesAction?.Invoke(newFeat);
                        newFeat.Geometry = geometry;
                        result.Add(newFeat);
                    }
                    catch (Exception ex)
                    {
                        problems?.Add(String.Format(ResLibGoDataStrings.New_feaure_for__0__not_inserted___1_, string.Join(", ", attibutes.Select(a => a.Item1)), ex.Message));
                        targetFeatureTable.DeleteFeatures(newFeat);
                    }

                }
            }
            else if (targetFeatureTable.ShapeType == GeometryType.Envelope)
            {
                // An envelope conversion yields at most one row; a null result inserts nothing.
                DEnvelope envelope = DGeometry.ToEnvelope(geometry, false, true);
                if (envelope != null)
                {
                    var newFeat = targetFeatureTable.CreateAndAttachNewFeature();
                    try
                    {
                        foreach (var a in attibutes)
                        {
                            FeatureTableHelpers.CopyAttributes(a.Item1, newFeat, a.Item2, problems);
                        }
                        applyAdditionalAttributesAction?.Invoke(newFeat);
                        newFeat.Geometry = envelope.CreateAdjusted(targetFeatureTable.DestSpatRef, targetFeatureTable.ZAware);
                        result.Add(newFeat);
                    }
                    catch (Exception ex)
                    {
                        problems?.Add(String.Format(ResLibGoDataStrings.New_feaure_for__0__not_inserted___1_, string.Join(", ", attibutes.Select(a => a.Item1)), ex.Message));
                        targetFeatureTable.DeleteFeatures(newFeat);
                    }
                }
            }
            else if (targetFeatureTable.ShapeType == GeometryType.None)
            {
                // Tables without geometry get a single attribute-only row, and the geometry
                // argument is ignored.
                var newFeat = targetFeatureTable.CreateAndAttachNewFeature();
                try
                {
                    foreach (var a in attibutes)
                    {
                        FeatureTableHelpers.CopyAttributes(a.Item1, newFeat, a.Item2, problems);
                    }
                    applyAdditionalAttributesAction?.Invoke(newFeat);
                    result.Add(newFeat);
                }
                catch (Exception ex)
                {
                    problems?.Add(String.Format(ResLibGoDataStrings.New_feaure_for__0__not_inserted___1_, string.Join(", ", attibutes.Select(a => a.Item1)), ex.Message));
                    targetFeatureTable.DeleteFeatures(newFeat);
                }
            }
            else
            {
                // Any other shape type fails before a row is created.
                throw new Exception("Layer Target Geometry Type is not supported");
            }

            return result;
        }

        /// <summary>
        /// Creates a table with the same columns minus temporary FID columns, the same shape type
        /// and Z awareness, and input.DestSpatRef as the new table's source reference with no
        /// destination reference. No renaming, type filtering or mapping is done here.
        /// </summary>
        public static FeatureTable CreateEmptyCopy(FeatureTable input, string filepath)
        {
            List<DataColumn> outputColumns = new List<DataColumn>();
            foreach (DataColumn inputColumn in input.Columns)
            {
                if (!input.IsTempFidColumn(inputColumn.Ordinal))
                {
                    outputColumns.Add(inputColumn.CreateColumnCopy());
                }
            }
            return FeatureTableLoader.CreateLoader(filepath).CreateNew(input.ShapeType, input.ZAware, outputColumns, input.DestSpatRef, null);
        }

        /// <summary>
        /// Overload with no table name and default creation options.
        /// </summary>
        public static FeatureTable CreateEmptyFeatureTableCopy(this FeatureTable featClass, string filepath, GeometryType geometryType, bool zAware, ISpatRef srcSpatRef, ISpatRef destSpatRef, IEnumerable<DataColumn> usedColumns, ref UniqueList<string> problems, out DataColumnMapping[] columnMapping, bool keepPk = false)
        {
            return CreateEmptyFeatureTableCopy(featClass, filepath, null, geometryType, zAware, srcSpatRef, destSpatRef, usedColumns, ref problems, out columnMapping, keepPk);
        }

        /// <summary>
        /// Null usedColumns means every column of featClass. GetExportableColumns filters and
        /// renames, returning a chosen-to-source name map. CreateNew may shorten names again and
        /// returns a chosen-to-stored map. CreateColumnMapping joins both so each pair links a
        /// source column to the column actually stored. Unless keepPk is set, the primary key is
        /// not exported.
        /// </summary>
        public static FeatureTable CreateEmptyFeatureTableCopy(this FeatureTable featClass, string filepath, string tablename, GeometryType geometryType, bool zAware, ISpatRef srcSpatRef, ISpatRef destSpatRef, IEnumerable<DataColumn> usedColumns, ref UniqueList<string> problems, out DataColumnMapping[] columnMapping, bool keepPk = false, FeatureTableCreationOptions creationOptions = null)
        {
            if (usedColumns == null)
            {
                usedColumns = featClass.Columns.Cast<DataColumn>();
            }

            List<DataColumn> outputColumns = GetExportableColumns(featClass, usedColumns, keepPk, ref problems, out var newColNames);

            FeatureTable destFc = FeatureTableLoader.CreateLoader(filepath, tablename).CreateNew(geometryType, zAware, outputColumns, srcSpatRef, destSpatRef, out Dictionary<string, string> oldColNames, creationOptions);
            columnMapping = CreateColumnMapping(featClass, destFc, oldColNames, newColNames);
            return destFc;
        }

        /// <summary>
        /// Builds the target column list in usedColumns order, passing featClass as the only input
        /// table for rename checks. Each column is compared with the names accepted before it.
        /// onlyUsePartAfterDot is off, and geometryColumns is null so geometry columns are not
        /// collected separately. newColNames receives the chosen name mapped to its source name.
        /// </summary>
        public static List<DataColumn> GetExportableColumns(FeatureTable featClass, IEnumerable<DataColumn> usedColumns, bool keepPk, ref UniqueList<string> problems, out Dictionary<string, string> newColNames)
        {
            newColNames = new Dictionary<string, string>();
            List<DataColumn> outputColumns = new List<DataColumn>();
            foreach (DataColumn column in usedColumns)
            {
                DataColumn newColumn = CreateColumnCopy(column, outputColumns.Select(c => c.ColumnName).ToList(), !keepPk, false, null, featClass);
                if (newColumn != null)
                {
                    // Names accepted here differ ignoring case, so the case-sensitive dictionary
                    // never receives the same key twice.
                    newColNames.Add(newColumn.ColumnName, column.ColumnName);
                    outputColumns.Add(newColumn);
                }
                else
                {
                    //do not add warning for geometry columns
                    if ((keepPk || !featClass.IsPrimaryKey(column.Ordinal)) && !featClass.IsGeometryColumn(column.Ordinal))
                    {
                        problems.Add(String.Format(ResLibGoStrings.Could_not_export_field__0__, column.ColumnName));
                    }
                }
            }

            return outputColumns;
        }

        /// <summary>
        /// Throws when table has no column named column; the message names the table and the
        /// missing column.
        /// </summary>
        public static void CheckColumnExists(FeatureTable table, string column)
        {
            if (!table.Columns.Contains(column))
            {
                throw new Exception(table.TableName + " does not contain column " + column);
            }
        }
    }
}
