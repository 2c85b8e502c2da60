/*
 * Reads a text file of space-separated building, part, x, y and z records and builds a feature
 * table of polygon features, one row per building. Consecutive lines with the same building and
 * part numbers become the vertices of one ring. A change of part closes that ring into a single
 * polygon, and a change of building wraps the collected polygons into a multipolygon row keyed by
 * the building number. An optional filter geometry decides which buildings are kept. The
 * constructors, XML import and the GetWithAdjusted methods only carry the path and filter; the
 * file is read only when the table is opened.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Helpers;
using Microsoft.Extensions.Logging;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.Feature;

public sealed class TxtFeatureTableLoader : FeatureTableLoader
{
    /// <summary>
    /// One parsed record. The building and part numbers are held as doubles too, so grouping
    /// compares them as doubles and the key is cast to int only when a row is written.
    /// </summary>
    private struct TxtLine
    {
        public double building;
        public double part;
        public double x;
        public double y;
        public double z;
    }

    public override bool IsTempFeatureTable => false;
    /// <summary>
    /// Where clauses are not supported, but a filter geometry is applied while reading.
    /// </summary>
    public override bool SupportsFilterWhereClause => false;
    public override bool SupportsFilterGeometry => true;

    public TxtFeatureTableLoader(string filePath)
        : this(filePath, null)
    {
    }
    /// <summary>
    /// The path serves as both name and connection; every other base setting is left null or as a
    /// default Setting.
    /// </summary>
    public TxtFeatureTableLoader(string filePath, DGeometry filterGeometry)
        : base(filePath, filePath, null, null, null, null, filterGeometry, null, new Setting<GeometryType>(), new Setting<bool>(), new Setting<ISpatRef>(), null)
    {
    }

    public static TxtFeatureTableLoader ImportFromXml(ExportImportSettings importSettings, System.Xml.XmlNode xmlNode, ImportErrorLogger errorLogger)
    {
        string name, filePath, whereClause;
        SpecialColumnNames specialColumnNames;
        string indexList;
        DGeometry filterGeometry;
        WorkingUnitFilter filterWorkingUnitInfo;
        Setting<GeometryType> shapeTypeSetting;
        Setting<bool> zValueSetting;
        Setting<ISpatRef> spatRefSetting;
        OverrideColumnProperty[] overridesColumns;
        // Of the values read from the XML, only the name and the filter geometry go into the new
        // loader.
        ImportInfoFromXml(importSettings, xmlNode, errorLogger, out name, out filePath, out whereClause, out specialColumnNames, out indexList, out filterGeometry, out filterWorkingUnitInfo, out shapeTypeSetting, out zValueSetting, out spatRefSetting, out overridesColumns);

        // The name is resolved to an absolute path against the import settings and then used as
        // the file path.
        name = importSettings.GetAbsolutePath(name, true);

        return new TxtFeatureTableLoader(name, filterGeometry);
    }
    public override FeatureTableLoader GetWithAdjustedConnection(string adjustedConnection)
    {
        // The adjusted connection replaces the path, and the current filter geometry is kept.
        return new TxtFeatureTableLoader(adjustedConnection, FilterGeometry);
    }
    public override FeatureTableLoader GetWithAdjustedFilterGeometry(DGeometry newFilterGeometry)
    {
        return new TxtFeatureTableLoader(FilePath, newFilterGeometry);
    }
    protected override FeatureTable OpenExistingInternal(ProcessInfo processInfo, ISpatRef destSpatRef, ICoordTransform fwTransform, ICoordTransform bwTransform)
    {
        // The marquee progress scope lasts for the whole load; when Pbc is null the using
        // statement gets null and no progress is shown.
        using ((processInfo.Pbc)?.Create(ResLibGoDataStrings.Loading_Data___, ProgressStyle.Marquee))
        {
            // Prefix for warning messages, e.g. "Roofs: ", or empty when the loader has no name.
            string logPrefix = Name;
            if (!string.IsNullOrEmpty(logPrefix))
                logPrefix += ": ";

            FeatureTable featureTable = new FeatureTable();
            // The FID column is the unique, non-null primary key and holds the building number of
            // each row.
            System.Data.DataColumn buildingPkColumn = new System.Data.DataColumn("FID", typeof(int));
            buildingPkColumn.Unique = true;
            buildingPkColumn.AllowDBNull = false;
            featureTable.Columns.Add(buildingPkColumn);
            featureTable.PrimaryKey = new System.Data.DataColumn[] { buildingPkColumn };

            featureTable.TableName = Name;

            // Without configured special column names, the database defaults are used.
            SpecialColumnNames specialColumnNames = SpecialColumnNames;
            if (specialColumnNames == null)
                specialColumnNames = SpecialColumnNames.CreateDefault(SpecialColumnNamesDefaultsType.Databases);


            // Every feature in this table is a polygon.
            featureTable.InitializeFeatureTable(
                this, null, specialColumnNames,
                ShapeTypeSetting,
                buildingPkColumn,
                GeometryType.Polygon,
                true, false,
                null,
                destSpatRef, fwTransform, bwTransform);

            // The filter is taken in the table's source spatial reference. When it is an envelope,
            // its extent allows a plain hit test instead of a full intersection test.
            DGeometry filterGeometry = GetFilterGeometry(featureTable.SrcSpatRef);
            Extent? filterEnvelope;
            if (filterGeometry is DEnvelope filterEnv)
            {
                filterEnvelope = filterEnv.Extent;
            }
            else
                filterEnvelope = null;

            // The file is opened through Connection, which the constructors set to the same path
            // as FilePath.
            using (IStreamHandler sh = FS.OpenFile(Connection))
            {
                using (System.IO.StreamReader sr = new System.IO.StreamReader(sh.Stream))
                {
                    char[] spaceArray = new char[] { ' ' };
                    string currentLine;

                    TxtLine possTxtLine = new TxtLine();
                    TxtLine currentTxtLine;
                    TxtLine prevTxtLine = new TxtLine();
                    // The -1 makes the first valid line count as a change; both lists are still
                    // empty then, so nothing is emitted.
                    prevTxtLine.building = -1;
                    List<DSinglePolygon> spolys = new List<DSinglePolygon>();
                    List<DVector3> vectors = new List<DVector3>();
                    
                    int lineCount = 0;
                    while (!sr.EndOfStream)
                    {
                        currentLine = sr.ReadLine();
                        lineCount++;

                        // Runs of spaces give no empty words, but other whitespace such as tabs
                        // does not split.
                        string[] words = currentLine.Split(spaceArray, StringSplitOptions.RemoveEmptyEntries);
                        // Lines without exactly five words, including blank lines, are logged and
                        // skipped.
                        if (words.Length == 5)
                        {
                            //101 1 -33.15064356 18.56943544 0
                            if (double.TryParse(words[0], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out possTxtLine.building) &&
                                double.TryParse(words[1], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out possTxtLine.part) &&
                                double.TryParse(words[2], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out possTxtLine.x) &&
                                double.TryParse(words[3], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out possTxtLine.y) &&
                                double.TryParse(words[4], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out possTxtLine.z)
                                )
                            {
                                currentTxtLine = possTxtLine;

                                if (currentTxtLine.building != prevTxtLine.building || currentTxtLine.part != prevTxtLine.part)
                                {
                                    // new single poly
                                    if (vectors.Count > 0)
                                    {
                                        spolys.Add(new DSinglePolygon(new DRing(vectors, null, true)));
                                        vectors.Clear();
                                    }
                                    // A building change also closes its last ring above, so the
                                    // multipolygon gets every part of the finished building.
                                    if (currentTxtLine.building != prevTxtLine.building)
                                    {
                                        // new multipoly
                                        if (spolys.Count > 0)
                                        {
                                            DMultiPolygon mpoly = new DMultiPolygon(spolys.ToImmutableArray(), destSpatRef);
                                            spolys.Clear();

                                            // With no filter every building is kept; an envelope
                                            // filter uses HitTest, any other filter uses
                                            // Intersects.
                                            if ((filterGeometry == null) ||
                                                (filterEnvelope.HasValue && (mpoly.HitTest(filterEnvelope.GetValueOrDefault()))) ||
                                                ((!filterEnvelope.HasValue) && (GeometryOperator.Intersects(mpoly, filterGeometry, GeoOpCheckMode.DefaultValidateOnly))))
                                            {
                                                // prevTxtLine still holds the finished building; the
                                                // cast truncates toward zero, so 101.7 becomes key
                                                // 101.
                                                FeatureRow buildingRow = featureTable.CreateNewFeature(new object[] { (int)prevTxtLine.building });
                                                buildingRow.SetInternalGeometry(mpoly);
                                                featureTable.AttachNewFeature(buildingRow);
                                                buildingRow.AcceptChanges();
                                            }
                                        }
                                    }
                                }
                                // The vertex is added only after any flush, so it becomes the
                                // first point of the new ring.
                                vectors.Add(new DVector3(currentTxtLine.x, currentTxtLine.y, currentTxtLine.z));
                                // Only lines that parsed become the previous line, so skipped
                                // lines never split a ring.
                                prevTxtLine = currentTxtLine;
                            }
                            else
                            {
                                // TextLine object could not be loaded due to it does not have all the right values
                                // Log the error
                                processInfo.LogWarning(logPrefix +
                                    string.Format(ResLibGoDataStrings.Could_not_parse_line___0___, lineCount.ToString() + ": " + currentLine));
                                // and ignore this line
                            }
                        }
                        else
                        {
                            // TextLine object could not be loaded due to it does not have all the right values
                            // Log the error
                            processInfo.LogWarning(logPrefix +
                                string.Format(ResLibGoDataStrings.Could_not_parse_line___0___, lineCount.ToString() + ": " + currentLine));
                            // and ignore this line
                        }

                    } // end while

                    // The end of the file closes the last ring and building, since no later line
                    // triggers the change checks.
                    if (vectors.Count > 0)
                    {
                        spolys.Add(new DSinglePolygon(new DRing(vectors, destSpatRef, true)));
                        vectors.Clear();
                    }

                    if (spolys.Count > 0)
                    {
                        DMultiPolygon mpoly = new DMultiPolygon(spolys.ToImmutableArray(), destSpatRef);
                        spolys.Clear();

                        // Same filter test as inside the loop.
                        if ((filterGeometry == null) ||
                            (filterEnvelope.HasValue && (mpoly.HitTest(filterEnvelope.GetValueOrDefault()))) ||
                            ((!filterEnvelope.HasValue) && (GeometryOperator.Intersects(mpoly, filterGeometry, GeoOpCheckMode.DefaultValidateOnly))))
                        {
                            // prevTxtLine is the last valid line read, which belongs to this final
                            // building.
                            FeatureRow buildingRow = featureTable.CreateNewFeature(new object[] { (int)prevTxtLine.building });
                            buildingRow.SetInternalGeometry(mpoly);
                            featureTable.AttachNewFeature(buildingRow);
                            // Accepting each row leaves the returned table with no pending
                            // changes.
                            buildingRow.AcceptChanges();
                        }
                    }
                }
            }

            return featureTable;
        }
    }
}
