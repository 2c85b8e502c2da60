/*
 * Runs correlation for every sector of one job and appends the new points to the valuables table.
 * The job row is loaded by id, the sectors by job id, and the existing valuables by project and
 * sector. All four tables are first given the spatial reference from the XML correlation settings.
 * Each sector still below the per-sector limit is correlated by a Correlator4 sharing one worker
 * provider, in single-point or multi-point mode. In multi-point mode, the extents touching the job
 * geometry are loaded once and reused for every sector. New points get sector-scaled indices and
 * are written in one edit, and the total count goes back to the job row and into the result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;

using CommandLine;
using CommandLine.Text;

using QUARONEX.LibGo.AppRunner;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Processing.Correlator
{
    [Description("MultiSectorCorrelator")]
    public sealed class MultiSectorCorrelatorApp : LibGoApp<SectorCorrelatorAppResult> 
    {
        /// <summary>
        /// Read by the CommandLine parser when it builds the help text.
        /// </summary>
        [Usage]
        public static IEnumerable<Example> UsageExamples
        {
            get
            {
                yield return new Example("Running MultiSectorCorrelator", UnParserSettings.WithUseEqualTokenOnly(), new MultiSectorCorrelatorApp());
            }
        }

        [PathProp(pathType: PathType.Folder, required: true)]
        [Option("workingdir", HelpText = "The working directory.")]
        public string WorkingDir { get; set; }

        [Option("jobId", HelpText = "The ID used for filling the ResultTable.")]
        public string JobID { get; set; }

        [Option("projectId", HelpText = "The project ID used for filling the ResultTable.")]
        public string ProjectID { get; set; }

        [PathProp(pathType: PathType.Table, required: true)]
        [Option("jobsTable", HelpText = "The jobs table connection.")]
        public EventualTable JobsTable { get; set; }

        [PathProp(pathType: PathType.Table, required: true)]
        [Option("valuablesTable", HelpText = "The valuables table connection.")]
        public EventualTable ValuablesTable { get; set; }

        [PathProp(pathType: PathType.Table, required: true)]
        [Option("extentsTable", Required = true, HelpText = "The extents table connection.")]
        public EventualTable ExtentsTable { get; set; }

        [PathProp(pathType: PathType.Table, required: true)]
        [Option("sectorsTable", Required = true, HelpText = "The sectors table connection.")]
        public EventualTable SectorsTable { get; set; }

        [PathProp(PathType.Table, "xml", required: true)]
        [Option("correlConfig", Required = true, HelpText = "Path to the XML file containing the correlation settings.")]
        public string CorrelConfig { get; set; }

        protected override SectorCorrelatorAppResult RunInternal(ProcessInfo processInfo)
        {
            // The folder is created before it becomes the project's output folder, so later writes
            // into it find it in place.
            if (!Directory.Exists(WorkingDir)) Directory.CreateDirectory(WorkingDir);
            CorrelatorProject correlatorProject = CorrelatorProject.ImportFromXml(CorrelConfig);
            correlatorProject.version = "2.12.2";
            correlatorProject.outputFolder = WorkingDir;
            // All four tables get the project's spatial reference before any of them is queried
            // below, including the job geometry later used to filter extents.
            JobsTable.TargetSpatRef = correlatorProject.spatialReference;
            ExtentsTable.TargetSpatRef = correlatorProject.spatialReference;
            SectorsTable.TargetSpatRef = correlatorProject.spatialReference;
            ValuablesTable.TargetSpatRef = correlatorProject.spatialReference;
            // JobID is inserted as a bare number when it parses as an integer, otherwise as a
            // quoted, escaped text literal.
            JobsTable.SetFilter("id=" + NumberLiteral(JobID));
            // This table stays open until the end because valcount is written back to its first
            // row.
            var jobsFeatTable = JobsTable.Get();
            
            List<CorrelExtent> multiPExtents = null;

            if (correlatorProject.multiPoints)
            {
                // Multi-point mode loads every extent of the project that touches the first job
                // row's geometry; the job query must return at least one row.
                ExtentsTable.SetFilter(((FeatureRow)jobsFeatTable.Rows[0]).Geometry, "projectid=" + TextLiteral(ProjectID));
                // The extents are built once and passed to every sector's multi-point run; they
                // are disposed only after the sector loop.
                multiPExtents = ExtentsTable.Get().ValidFeatures.Select(f => CorrelExtent.Create(f, null, correlatorProject)).ToList();
            }
            SectorsTable.SetFilter("jobid = " + NumberLiteral(JobID));
            var sectorFeatureTable = SectorsTable.Get();
            // Starts at zero and collects the existing point count of every job sector, whether or
            // not that sector is correlated.
            int valCount = 0;

            // Restricts existing points to the sectors of this job. With no sectors, the IN list
            // is empty.
            ValuablesTable.SetFilter("projectid=" + TextLiteral(ProjectID) + " AND sectorix IN (" + string.Join(',', sectorFeatureTable.ValidFeatures.Select(s => s["sectorix"])) + ")");
            var valuables = ValuablesTable.Get();
            var validPoints = new List<CorrelInfo>();
            // Counts existing points per sector so sectors already at the limit are skipped.
            var pFCount = valuables.ValidFeatures.GroupBy(f => (int)f["sectorix"]).ToDictionary(g => g.Key, g => g.Count());
            var maxValPerSector = correlatorProject.maxValPerSector;

            // One worker provider is shared by the correlators of all sectors and is disposed
            // after the last one.
            using (var provider = CorrelateKernelWorkerProvider.CreateProvider())
            {
                foreach (var feature in sectorFeatureTable.ValidFeatures)
                {
                    var sectorIx = (int)feature["sectorix"];
                    // A sector with no existing valuables counts as 0, so with a limit of 50 it
                    // may gain up to 50.
                    var count = pFCount.TryGetValue(sectorIx, out var c) ? c : 0;
                    valCount += count;
                    // maxValPerSector is set to the original limit minus this sector's existing
                    // count, so each sector is measured against the same limit. Example: limit 50,
                    // a sector holding 10 may gain up to 40.
                    if (count < maxValPerSector)
                    {
                        correlatorProject.maxValPerSector = maxValPerSector - count;
                        // A new Correlator4 is created per sector after the limit is lowered, on
                        // the same project object that now holds this sector's remaining
                        // allowance.
                        var correlator = new Correlator4(correlatorProject, provider);
                        List<CorrelInfo> sectorPoints;
                        if (correlatorProject.multiPoints)
                        {
                            sectorPoints = correlator.MultiPointCorrelate(processInfo, multiPExtents, new List<CorrelSectorBase> { CorrelSectorBase.Create(feature, null) });
                        }
                        else
                        {
                            // The sector object is disposed at the end of this else block, right
                            // after its correlation.
                            using var sector = CorrelSector.Create(feature, null, correlatorProject, null);
                            sectorPoints = correlator.Correlate(processInfo, new List<CorrelSector>() { sector });
                        }

                        validPoints.AddRange(sectorPoints);
                        processInfo.LogInfo($"Sector {sectorIx}: Found {sectorPoints.Count} new valuables.");
                    }
                    else
                    {
                        processInfo.LogInfo($"Sector {sectorIx}: Already enough valuables.");
                    }
                }
            }

            // All new points are written in one edit scope on the valuables table loaded with the
            // project and sector filter.
            using (valuables.Edit())
            {
                foreach (var correlInfo in validPoints)
                {
                    // Makes indices unique across sectors, e.g. sector 3, point 7 becomes 3007.
                    // This stays unique only while per-sector indices are below 1000.
                    correlInfo.pointIx += correlInfo.sectorIx * 1000;
                    correlInfo.multiPointIx += correlInfo.sectorIx * 1000;
                    
                    // WriteVal sets the correlation columns; jobid and projectid are not among
                    // them and are set here on the returned row.
                    var row = (DataRow)PointCreator4.WriteVal(valuables, correlInfo, correlatorProject.writePixelValue);
					row["jobid"] = JobID;
					row["projectid"] = ProjectID;

                    // valCount ends as existing plus new points across all job sectors.
                    valCount++;
                }
            }

            // This is null in single-point mode; the extents are released only after every sector
            // has used them.
            multiPExtents?.ForEach(e => e.Dispose());
            
            // The total goes to the first row of the jobs table loaded with the id filter.
            WriteToTable(jobsFeatTable, new Dictionary<string, object>
            {
                {"valcount", valCount}
            });

            return new SectorCorrelatorAppResult
            {
                ValidCount = valCount
            };
        }

        /// <summary>
        /// Wraps the value in single quotes and doubles inner quotes, so a'b becomes 'a''b' and
        /// null becomes ''.
        /// </summary>
        private static string TextLiteral(string value)
        {
            return "'" + (value ?? string.Empty).Replace("'", "''") + "'";
        }

        /// <summary>
        /// Integer text, with an optional sign and surrounding whitespace, is normalized: " 42"
        /// becomes 42, while "4x" falls back to the text literal '4x'.
        /// </summary>
        private static string NumberLiteral(string value)
        {
            return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number)
                ? number.ToString(CultureInfo.InvariantCulture)
                : TextLiteral(value);
        }

        /// <summary>
        /// Writes only to the first row, and silently ignores keys that are not columns.
        /// </summary>
        private static void WriteToTable(FeatureTable table, IEnumerable<KeyValuePair<string, object>> values)
        {
            // Without a jobs table, nothing is written.
            if (table == null) return;

            using (table.Edit())
            {
                foreach (var kvp in values)
                {
                    if (table.Columns.Contains(kvp.Key))
                    {
                        table.Rows[0][kvp.Key] = kvp.Value;
                    }
                }
            }
        }
    }
}
