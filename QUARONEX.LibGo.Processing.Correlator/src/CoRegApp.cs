/*
 * Co-registers an input raster to reference rasters picked from a reference table by how much
 * their footprints overlap it, then writes the aligned or resampled result through
 * SplitAndTileApp. RunInternal drives everything: it saves the configs, prepares the job's tables,
 * correlates the input against the references to get control points, and builds a forward and an
 * inverse transform chain from them (a point fit with outlier removal, or an RPC refinement). When
 * a transform was built and needs checking, the output is correlated again against the same
 * references and the check RMSE replaces the reference RMSE. Point and result tables are updated
 * along the way through static helpers, and each helper opens its own edit session. Failures end
 * with exit codes -2 (too few reference points), -3 (too few check points) and -4 (final RMSE too
 * high).
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.IO;
using QUARONEX.LibGo.AppRunner;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.CoordinateSystems;
using CommandLine;
using CommandLine.Text;

namespace QUARONEX.LibGo.Processing.Correlator {
    /// <summary>
    /// An app that produces a CoRegAppResult; its options are parsed from the command line through
    /// the Option attributes.
    /// </summary>
    [Description("The CoReg App adjusts the geometry of a raster to a reference and checks the result. Does the ortho rectification if RPCs are found. The result can be resampled, reprojected, tiled and band splitted.")]
    public class CoRegApp : LibGoApp<CoRegAppResult> {
        /// <summary>
        /// The master raster: its extent, spatial reference and RPC parameters shape the run, and
        /// it is both the correlation master and the SplitAndTileApp input.
        /// </summary>
        [PathProp(PathType.File)] [Option("input", Required = true, HelpText = "The path to the raster file to be processed.")]
        public EventualRaster InputRaster { get; set; }

        /// <summary>
        /// Split into directory, name and extension for SplitAndTileApp; when blank, output goes to
        /// WorkingDir with no name or extension set.
        /// </summary>
        [PathProp(PathType.OutputFile, "<RASTER>", "RasterOutput")] [Option("output", Required = false, HelpText = "The path for the output raster file.")]
        public string OutputRasterPath { get; set; }

        /// <summary>
        /// Created if missing; a per-run keep directory is created inside it.
        /// </summary>
        [PathProp(PathType.Directory)] [Option("workingdir", Required = true, HelpText = "The working directory.")]
        public string WorkingDir { get; set; }

        /// <summary>
        /// When blank, no job filters are set, the point tables are not reset and WritePoints
        /// writes nothing; the keep directory name then starts with "_".
        /// </summary>
        [Option("jobId", Required = false, HelpText = "The ID used for filling ResultTable, GcpTable and CheckPointTable.")]
        public string JobID { get; set; }

        /// <summary>
        /// Filtered on column "id", unlike the point tables; values go only to its first row and
        /// only to columns it has.
        /// </summary>
        [PathProp(PathType.File)] [Option("resultTable", Required = false, HelpText = "The result table connection.")]
        public EventualTable ResultTable { get; set; }

        /// <summary>
        /// Each valid feature that overlaps the master extent supplies a reference raster from its
        /// "file" column; its DestSpatRef is also the target system for written point geometries.
        /// </summary>
        [PathProp(PathType.File)] [Option("referenceTable", Required = true, HelpText = "The reference table connection.")]
        public EventualTable ReferenceTable { get; set; }

        /// <summary>
        /// Receives the control points that the final transform kept.
        /// </summary>
        [PathProp(PathType.File)] [Option("gcpTable", Required = false, HelpText = "The GCP table connection.")]
        public EventualTable GcpTable { get; set; }

        /// <summary>
        /// Receives the trimmed check correlation points, or the reference points when no
        /// transformation was applied.
        /// </summary>
        [PathProp(PathType.File)] [Option("checkpointTable", Required = false, HelpText = "The check points table connection.")]
        public EventualTable CheckPointTable { get; set; }

        /// <summary>
        /// Its path goes to both correlations; the RPC transform receives DEM.Offer().
        /// </summary>
        [PathProp(PathType.File)] [Option("dem", Required = true, HelpText = "Path to the DEM raster file.")]
        public EventualRasterLevels DEM { get; set; }

        [Option("demIsGeoidal", Required = false, Default = false, HelpText = "Whether the DEM is geoidal. Only used for RPC transformation.")]
        public bool DEMIsGeoidal { get; set; }

        /// <summary>
        /// Supplies MinGcp, RefRMSEThresh, MaxCheckRMSER, outlier percentages and the
        /// transformation type.
        /// </summary>
        [PathProp(PathType.File, "xml")] [Option("coRegConfig", Required = true, HelpText = "Path to the XML file containing the CoReg settings.")]
        public EventualXml<CoRegConfig> CoRegConfig { get; set; }

        /// <summary>
        /// Its presence enables the RPC path; its image-point and angle errors are also given to
        /// every control point.
        /// </summary>
        [PathProp(PathType.File, "xml")] [Option("rpcRefinementConfig", Required = false, HelpText = "Path to the XML file containing the Rpc Refinement settings.")]
        public EventualXml<RpcRefinementConfig> RpcRefinementConfig { get; set; }

        /// <summary>
        /// Passed as a path to the reference correlation and copied into the keep directory.
        /// </summary>
        [PathProp(PathType.File, "xml")] [Option("refCorrelConfig", Required = true, HelpText = "Path to the XML file containing the referencing correlation settings.")]
        public string RefCorrelConfig { get; set; }

        /// <summary>
        /// Used only by CheckCorrelation, plus the copy into the keep directory.
        /// </summary>
        [PathProp(PathType.File, "xml")] [Option("checkCorrelConfig", Required = true, HelpText = "Path to the XML file containing the checking correlation settings.")]
        public string CheckCorrelConfig { get; set; }

        /// <summary>
        /// Values are comma-separated; when none are given, RunInternal uses one default
        /// SplitAndTileOutputConfig.
        /// </summary>
        [PathProp(PathType.File, "xml")] [Option("outputConfig", Required = false, HelpText = "Path to an XML file containing the output settings. Multiple references possible.", Separator = ',')]
        public IEnumerable<EventualXml<SplitAndTileOutputConfig>> OutputConfigs { get; set; }

        /// <summary>
        /// Example rendered by the CommandLine help text, written with "=" tokens.
        /// </summary>
        [Usage] public static IEnumerable<Example> UsageExamples {
            get {
                yield return new Example("Running CoReg on a raster", UnParserSettings.WithUseEqualTokenOnly(), new CoRegApp {
                    InputRaster = new EventualRaster("Input.tif"),
                    OutputRasterPath = "CoregRaster.tif",
                    DEM = new EventualRasterLevels("dem.tif"),
                    ReferenceTable = new EventualTable("ReferenceTable.xml"),
                    CoRegConfig = new EventualXml<CoRegConfig>("CoRegConfig.xml"),
                    RefCorrelConfig = "RefCorrelConfig.xml",
                    CheckCorrelConfig = "CheckCorrelConfig.xml",
                });
            }
        }

        /// <summary>
        /// Adds config checks to the base validation; each config is checked only when it was
        /// supplied.
        /// </summary>
        public override bool CheckInput(IList<InvalidInputError> problems, bool checkRequired) {
            bool success = base.CheckInput(problems, checkRequired);
            var coRegConfig = CoRegConfig?.Get();
            if (coRegConfig != null) {
                // A negative value is treated as unset.
                if (coRegConfig.MaxCheckRMSER < 0) {
                    success = false;
                    problems.Add("MaxCheckRMSER need to be set.");
                }
            }
            var rpcConfig = RpcRefinementConfig?.Get();
            if (rpcConfig != null) {
                // Either negative deviation is treated as unset.
                if (rpcConfig.StdDevA0 < 0 || rpcConfig.StdDevB0 < 0) {
                    success = false;
                    problems.Add("StdDevA0 and StdDevB0 needs to be set when using RPC transformation.");
                }
            }

            return success;
        }

        /// <summary>
        /// Ownership of the output rasters passes to the returned result; on any exception they and
        /// the combined transforms are disposed in the finally block.
        /// </summary>
        protected override CoRegAppResult RunInternal(ProcessInfo processInfo) {
            // These three are disposed in finally unless set to null just before returning.
            SplitAndTileAppResult outputRasters = null;
            ICoordTransform correlMasterTransform = null;
            ICoordTransform dbSlaveTransform = null;
            try {
                FileHelpers.CreateDirectory(WorkingDir);
                // For example JobID "A7" gives "A7_<time string>_[keep]", so every run keeps its
                // own copy of configs and correlation output.
                var keepDir = Path.Combine(WorkingDir, JobID + "_" + MiscHelpers.getDateTimeString(DateTime.Now) + "_[keep]");
                FileHelpers.CreateDirectory(keepDir);

                // Every config is saved or copied into the keep directory before processing
                // starts, so even a failed run leaves its settings behind.
                CoRegConfig coRegConfig = CoRegConfig.Get();
                CoRegConfig.SaveTo(keepDir);
                RpcRefinementConfig rpcConfig = RpcRefinementConfig?.Get();
                if (RpcRefinementConfig != null)
                    RpcRefinementConfig.SaveTo(keepDir);
                // Overwrite is true, so a name clash inside the keep directory replaces the
                // earlier file.
                File.Copy(RefCorrelConfig, Path.Combine(keepDir, Path.GetFileName(RefCorrelConfig)), true);
                File.Copy(CheckCorrelConfig, Path.Combine(keepDir, Path.GetFileName(CheckCorrelConfig)), true);
                foreach (var c in OutputConfigs ?? []) c.SaveTo(keepDir);

                RpcTransform rpcTransform = null;
                // The filters must be set before the tables are reset or written to. Otherwise
                // ResetTable would delete rows of every job, not just this one. No filter is set
                // when JobID is blank, so the point tables are not reset then (no points are
                // written to them without a job id either).
                SetJobFilter(GcpTable, "jobid", JobID);
                SetJobFilter(ResultTable, "id", JobID);
                SetJobFilter(CheckPointTable, "jobid", JobID);
                if (!string.IsNullOrWhiteSpace(JobID)) {
                    ResetTable(GcpTable?.Get());
                    ResetTable(CheckPointTable?.Get());
                }
                // Clears the result columns before processing, so a run that fails early leaves
                // them empty instead of showing values from an earlier run.
                WriteToTable(ResultTable?.Get(), new Dictionary<string, object> { { "rmsei", DBNull.Value }, { "rmser", DBNull.Value }, { "numgcp", DBNull.Value } });

                // By default the extent is in the raster's own spatial reference.
                DEnvelope masterExtent = new DEnvelope(InputRaster.Get().Extent, InputRaster.Get().SpatRef);
                // The RPC path needs both a refinement config and RPC parameters on the raster;
                // the extent then becomes the RPC corner footprint in WGS84.
                if (rpcConfig != null) {
                    if (InputRaster.Get().RpcParameters != null) {
                        rpcTransform = new RpcTransform(InputRaster.Get(), InputRaster.Get().RpcParameters, DEM.Offer(), true, geoidal: DEMIsGeoidal);
                        masterExtent = new DEnvelope(new Extent(rpcTransform.GetCorners()), SpatRefHelpers.GcsWgs84);
                    }
                }

                using Disposer disposer = Disposer.Create();
                {
                    // References come back ordered by overlap area, largest first.
                    var references = CollectReferences(masterExtent, out double? masterAreaM2);
                    references.ForEach(s => disposer.Register(s));

                    // The reference with the largest overlap sets the spatial reference and cell
                    // size for correlation.
                    ISpatRef correlSpatRef = references[0].Get().SpatRef;
                    double refRasterCellsize = references[0].Get().MinCellSize;

                    string refCorrelDir = FileHelpers.CreateDirectory(keepDir, "RefCorrel");
                    var db = ReferenceTable.Get();
                    // Maps correlation coordinates into the reference table's system, where all
                    // written point geometries go.
                    var dbTransform = disposer.Register(SpatRefHelpers.GetReprojectionTransformIfNeededAndPossible(correlSpatRef, db.DestSpatRef));
                    // Control points are created in WGS84 through this transform.
                    var controlTransform = disposer.Register(SpatRefHelpers.GetReprojectionTransformIfNeededAndPossible(correlSpatRef, SpatRefHelpers.GcsWgs84));

                    // Stays 0 when the reference correlation is skipped, so the threshold test
                    // below then depends only on the RPC path.
                    double groundControlRMSER = 0;
                    int correlCount = 0;
                    List<CorrelInfoGroundControlPoint> checkPointTransform = null;
                    List<CorrelInfoGroundControlPoint> rGCPs = null;
                    // Skipped when the RPC parameters report HasAfftrs; rGCPs then stays null, the
                    // RPC transform is used without refinement and no control points are written.
                    if (rpcTransform == null || !rpcTransform.rpcParameters.HasAfftrs) {
                        processInfo.LogInfo("Starting reference correlation");
                        // The reference cell size is forced only when UseReferenceCellsize is set;
                        // otherwise null lets the correlator choose.
                        var correlations = Correlator4.Correlate(processInfo, RefCorrelConfig, correlSpatRef, coRegConfig.UseReferenceCellsize ? refRasterCellsize : default(double?), null, refCorrelDir, new List<EventualRaster> { InputRaster }, references, DEM.Path, DEMIsGeoidal, true);
                        processInfo.LogInfo("Finished reference correlation");
                        if (correlations == null)
                            throw new Exception("Reference correlation failed!");

                        correlCount = correlations.Count;
                        processInfo.LogInfo("Reference valuables found: " + correlCount.ToString());
                        // Exit code -2 when fewer points than MinGcp were found, checked before
                        // any transform is fitted.
                        if (correlCount < coRegConfig.MinGcp)
                            throw new ExceptionWithExitCode("Not enough reference valuables found!", -2);

                        // This initial RMSE is stored as "rmsei" and also decides whether a
                        // transform is needed.
                        Correlator4.getRMSE(correlations, out double corrRMSEX, out double corrRMSEY, out groundControlRMSER);
                        processInfo.LogInfo("RMSE x: " + corrRMSEX.ToString() + " RMSE y: " + corrRMSEY.ToString() + " RMSE r: " + groundControlRMSER.ToString());
                        WriteToTable(ResultTable?.Get(), "rmsei", groundControlRMSER);
                        rGCPs = new List<CorrelInfoGroundControlPoint>();
                        // Without an RPC refinement config (the non-RPC path) the points take
                        // the config's default errors.
                        var gcpErrors = rpcConfig ?? new RpcRefinementConfig();
                        // Each correlation becomes one control point with the configured error
                        // values.
                        foreach (var correlation in correlations) {
                            rGCPs.Add(CorrelInfoGroundControlPoint.Create(correlation, controlTransform, gcpErrors.ErrImagePointX, gcpErrors.ErrImagePointY, gcpErrors.ErrPhi));
                        }
                    }

                    // True on the RPC path or when the initial RMSE exceeds RefRMSEThresh; e.g.
                    // threshold 1.0 and RMSE 0.6 gives false, so no fitted transform is applied.
                    bool correlationAfterTransformation = rpcTransform != null || groundControlRMSER > coRegConfig.RefRMSEThresh;
                    // The two lists are mirror images: a step added at one end of one list is
                    // added at the opposite end of the other, so the inverse chain runs the steps
                    // in reverse order.
                    var coRegTransforms = new List<ICoordTransform>();
                    var coRegInvTransforms = new List<ICoordTransform>();
                    if (rpcTransform != null) {
                        if (rGCPs != null) {
                            // Only points flagged Used by the refinement are kept as
                            // checkPointTransform.
                            getCoRegRpcTransform(processInfo, rGCPs, out checkPointTransform, rpcTransform, rpcConfig, refRasterCellsize);
                        }
                        coRegTransforms.Add(rpcTransform);
                        coRegInvTransforms.Add(rpcTransform.CreateReverse(true, false));
                        // A reprojection step is added only when the systems differ and a
                        // transform between them exists.
                        if (!SpatRefHelpers.IsEqualOrCannotTransform(masterExtent.SpatRef, correlSpatRef)) {
                            coRegTransforms.Insert(0, SpatRefHelpers.GetReprojectionTransform(correlSpatRef, masterExtent.SpatRef));
                            coRegInvTransforms.Add(SpatRefHelpers.GetReprojectionTransform(masterExtent.SpatRef, correlSpatRef));
                        }
                    } else {
                        if (correlationAfterTransformation) {
                            // Fits the point transform, dropping the worst residuals down to a
                            // minimum count.
                            var coRegTransform = getCoRegTransform(processInfo, rGCPs, out checkPointTransform, coRegConfig);
                            coRegTransforms.Add(coRegTransform);
                            // The inverse is fitted on the same kept points with master and
                            // reference coordinates swapped.
                            coRegInvTransforms.Add(PointCoordTransform.Create(checkPointTransform.Select(g => g.CorrelInfo.masterMapCoord).ToArray(), checkPointTransform.Select(g => g.CorrelInfo.slaveMapCoord.Vec2).ToArray(), coRegConfig.TransformationType));

                        } else {
                            // Below the threshold all reference points are reported unchanged.
                            checkPointTransform = rGCPs;
                        }
                        // ReprojToRefBelowThresh still allows a reprojection without a fitted
                        // transform; if nothing is added, the raster is only resampled below.
                        if (correlationAfterTransformation || coRegConfig.ReprojToRefBelowThresh) {
                            if (!SpatRefHelpers.IsEqualOrCannotTransform(masterExtent.SpatRef, correlSpatRef)) {
                                coRegTransforms.Add(SpatRefHelpers.GetReprojectionTransform(correlSpatRef, masterExtent.SpatRef));
                                coRegInvTransforms.Insert(0, SpatRefHelpers.GetReprojectionTransform(masterExtent.SpatRef, correlSpatRef));
                            }
                        }
                    }
                    var splitAndTileOutputConfigs = OutputConfigs;
                    if (splitAndTileOutputConfigs == null || !splitAndTileOutputConfigs.Any()) {
                        // A config with a null path and default settings.
                        splitAndTileOutputConfigs = new List<EventualXml<SplitAndTileOutputConfig>> { new EventualXml<SplitAndTileOutputConfig>(null, new SplitAndTileOutputConfig()) };
                    }

                    string outputDirectory = null;
                    string outputName = null;
                    string outputExtension = null;
                    if (!string.IsNullOrWhiteSpace(OutputRasterPath)) {
                        outputDirectory = Path.GetDirectoryName(OutputRasterPath);
                        outputName = Path.GetFileNameWithoutExtension(OutputRasterPath);
                        outputExtension = Path.GetExtension(OutputRasterPath);
                        // Strips the leading dot, e.g. ".tif" becomes "tif".
                        if (outputExtension?.Length > 1)
                            outputExtension = outputExtension.Substring(1);
                    } else {
                        outputDirectory = WorkingDir;
                    }
                    if (coRegTransforms.Count > 0) {
                        processInfo.LogInfo("Starting raster transformation");
                        // Both chains are built from the lists in their current order.
                        correlMasterTransform = new CombinedCoordTransform(coRegTransforms.ToArray());
                        dbSlaveTransform = new CombinedCoordTransform(coRegInvTransforms.ToArray());
                        using (var splitAndTileApp = new SplitAndTileApp {
                            InputRaster = InputRaster,
                            Transform = correlMasterTransform,
                            FwTransform = dbSlaveTransform,
                            OutputName = outputName,
                            DefaultFileExtension = outputExtension,
                            OutputDirectory = outputDirectory,
                            OutputConfigs = splitAndTileOutputConfigs,
                        }) {
                            outputRasters = splitAndTileApp.Run(processInfo);
                        }
                        processInfo.LogInfo("Finished raster transformation");

                        // The check correlation runs on the first output raster set and overwrites
                        // groundControlRMSER with the check RMSE.
                        if (correlationAfterTransformation) {
                            CheckCorrelation(processInfo, outputRasters.Rasters[0], ref groundControlRMSER, correlSpatRef, coRegConfig.UseReferenceCellsize ? refRasterCellsize : default(double?), references, dbTransform, coRegConfig.MinChecks, coRegConfig.CheckOutlier, keepDir);
                        } else if (checkPointTransform != null) {
                            WritePoints(CheckPointTable?.Get(), checkPointTransform.Select(g => g.CorrelInfo), JobID, dbTransform);
                        }
                    } else {
                        // No transform: the input is only resampled, split or tiled by the output
                        // configs.
                        processInfo.LogInfo("Starting raster resampling");
                        using var splitAndTileApp = new SplitAndTileApp {
                            InputRaster = InputRaster,
                            OutputName = outputName,
                            DefaultFileExtension = outputExtension,
                            OutputDirectory = outputDirectory,
                            OutputConfigs = splitAndTileOutputConfigs,
                        };
                        outputRasters = splitAndTileApp.Run(processInfo);
                        processInfo.LogInfo("Finished raster resampling");
                    }

                    // Null on the HasAfftrs RPC path, so then no control points or count are
                    // written.
                    if (checkPointTransform != null) {
                        WritePoints(GcpTable?.Get(), checkPointTransform.Select(g => g.CorrelInfo), JobID, dbTransform);
                        WriteToTable(ResultTable?.Get(), "numgcp", checkPointTransform.Count);
                    }
                    // Holds the check RMSE after a check correlation, else the reference RMSE, or
                    // 0 when neither ran.
                    WriteToTable(ResultTable?.Get(), "rmser", groundControlRMSER);

                    // Thrown after the tables are written, so the failing values stay recorded;
                    // the output rasters are then disposed in finally.
                    if (groundControlRMSER > coRegConfig.MaxCheckRMSER)
                        throw new ExceptionWithExitCode("Resulting RMSE too high!", -4);

                    var result = new CoRegAppResult {
                        Rasters = outputRasters,
                        ValidCount = correlCount,
                        RMSER = groundControlRMSER
                    };

                    // Cleared so the finally block leaves the returned rasters and the transforms
                    // undisposed.
                    outputRasters = null;
                    correlMasterTransform = null;
                    dbSlaveTransform = null;

                    return result;
                }
            }
            finally {
                // Reached with non-null values only when an exception left the try block.
                outputRasters?.Dispose();
                correlMasterTransform?.Dispose();
                dbSlaveTransform?.Dispose();
            }
        }

        /// <summary>
        /// Runs the RPC refinement from the control points and logs its adjustment statistics; the
        /// log line lists the count of all points, Used or not.
        /// </summary>
        private void getCoRegRpcTransform(ProcessInfo processInfo, List<CorrelInfoGroundControlPoint> rGCPs, out List<CorrelInfoGroundControlPoint> usedRGCPs, RpcTransform rpcTransform, RpcRefinementConfig rpcConfig, double cellsize) {
            var sw = new StringWriter();
            var result = RpcTransformHelpers.ComputeRefinement(rpcTransform, cellsize, rpcConfig.StdDevA0, rpcConfig.StdDevB0, rpcConfig.CorrectionType, rGCPs.Cast<GroundControlPoint>().ToList(), rpcConfig.ThresholdMaxNV, rpcConfig.MaxIterations, rpcConfig.ThresholdMaxDeltaX, sw);
            // Reads the Used flags as they stand after ComputeRefinement.
            usedRGCPs = rGCPs.Where(g => g.Used).ToList();
            processInfo.LogInfo("AdjCompleted: " + result.blockAdjustmentCompleted.ToString());
            processInfo.LogInfo("m0aposteriori: " + result.m0aposteriori.ToString());
            processInfo.LogInfo("shiftParameter_A0: " + result.A0.ToString());
            processInfo.LogInfo("shiftParameter_B0: " + result.B0.ToString());
            processInfo.LogInfo("Used reference valuables: " + rGCPs.Count.ToString());
            foreach (var rgcp in rGCPs) {
                processInfo.LogInfo(rgcp.GetString(null));
            }
        }

        /// <summary>
        /// Selects every reference raster whose table footprint overlaps the master extent and
        /// ranks them by overlap area; throws when none overlaps.
        /// </summary>
        private List<EventualRaster> CollectReferences(DEnvelope masterExtent, out double? masterAreaM2) {
            SpatRefHelpers.GetMetricMeasures(new DMultiPolygon(masterExtent.Extent, masterExtent.SpatRef), out masterAreaM2, out _);
            List<EventualRaster> references = new List<EventualRaster>();
            List<double> overlapAreas = new List<double>();
            var db = ReferenceTable.Get();
            // The extent is moved into the table's system so the intersection areas are
            // comparable.
            var masterExtentTransformed = masterExtent.GetTransformed(db.DestSpatRef);
            foreach (var row in db.ValidFeatures) {
                var intersection = DGeometry.GetPolygonComponents(GeometryOperator.ComputeIntersection(masterExtentTransformed, row.Geometry));
                // Null when the footprints share no polygon area.
                if (intersection != null) {
                    references.Add(new EventualRaster((string)row["file"]));
                    overlapAreas.Add(intersection.Area);
                }
            }

            if (references.Count == 0)
                throw new Exception("No reference raster found!");

            var refs = references.ToArray();
            // Array.Sort sorts refs by the area keys, ascending; e.g. areas 5, 20, 10 for A, B, C
            // give A, C, B, reversed below to B, C, A.
            Array.Sort(overlapAreas.ToArray(), refs);
            references = refs.Reverse().ToList();

            return references;
        }

        /// <summary>
        /// Fits a transform from reference to master coordinates and then repeatedly drops the
        /// point with the largest residual and refits, until the minimum count is reached.
        /// </summary>
        protected ICoordTransform getCoRegTransform(ProcessInfo processInfo, List<CorrelInfoGroundControlPoint> rGCPs, out List<CorrelInfoGroundControlPoint> usedRGCPs, CoRegConfig config) {
            List<CorrelInfoGroundControlPoint> tempGCPs = new List<CorrelInfoGroundControlPoint>(rGCPs);
            ICoordTransform pointTransform = PointCoordTransform.Create(tempGCPs.Select(g => g.CorrelInfo.slaveMapCoord.Vec2).ToArray(), tempGCPs.Select(g => g.CorrelInfo.masterMapCoord).ToArray(), config.TransformationType);
            // E.g. 40 points with Outlier 20 give 32; with MinGcp 10 the floor stays 32, so 8
            // points are removed one per refit; never fewer than 6.
            int minGCPs = Math.Max(config.MinGcp, Math.Max(6, (int)(tempGCPs.Count * (1.0 - config.Outlier / 100.0))));
            while (tempGCPs.Count > minGCPs) {
                // Residuals come from the latest fit; on a tie the first point with the maximum is
                // removed.
                tempGCPs.Remove(tempGCPs.First(g => g.GetResidual(pointTransform) == tempGCPs.Max(m => m.GetResidual(pointTransform))));
                pointTransform = PointCoordTransform.Create(tempGCPs.Select(g => g.CorrelInfo.slaveMapCoord.Vec2).ToArray(), tempGCPs.Select(g => g.CorrelInfo.masterMapCoord).ToArray(), config.TransformationType);
            }
            processInfo.LogInfo("Used reference valuables: " + tempGCPs.Count.ToString());
            foreach (var rgcp in tempGCPs) {
                processInfo.LogInfo(rgcp.GetString(pointTransform));
            }
            // The returned transform is the last fit, made on exactly these points.
            usedRGCPs = tempGCPs;
            return pointTransform;
        }

        /// <summary>
        /// Correlates the co-registered output against the same references with the check config,
        /// trims the largest shifts, records the points and count, and returns the check RMSE
        /// through rmser.
        /// </summary>
        private void CheckCorrelation(ProcessInfo processInfo, List<EventualRaster> coRegRasters, ref double rmser, ISpatRef correlSpatRef, double? correlCellsize, List<EventualRaster> slaveFiles, ICoordTransform refToDbTransform, int minChecks, double checkOutlier, string directory) {
            processInfo.LogInfo("Starting check correlation");
            var checkCorrelDir = FileHelpers.CreateDirectory(directory, "CheckCorrel");
            var checkCorrelations = Correlator4.Correlate(processInfo, CheckCorrelConfig, correlSpatRef, correlCellsize, null, checkCorrelDir, coRegRasters, slaveFiles, DEM.Path, DEMIsGeoidal, true);
            processInfo.LogInfo("Finished check correlation");
            if (checkCorrelations == null)
                throw new Exception("Check correlation failed!");
            int checkCount = checkCorrelations.Count;
            processInfo.LogInfo("Check valuables found: " + checkCount.ToString());

            // E.g. 25 points with checkOutlier 10 give Math.Round(22.5), which rounds half to even
            // and so returns 22.
            var n = (int)Math.Round(checkCount * (100 - checkOutlier) / 100.0);
            if (n < checkCount) {
                // Keeps the n points with the smallest shift length.
                checkCorrelations = checkCorrelations.OrderBy(c => Math.Sqrt(c.xshift * c.xshift + c.yshift * c.yshift)).Take(n).ToList();
            }
            WritePoints(CheckPointTable?.Get(), checkCorrelations, JobID, refToDbTransform);
            // "numcp" records the count after trimming.
            WriteToTable(ResultTable?.Get(), "numcp", n);

            // Exit code -3 is raised only after the points and count are written.
            if (n < minChecks)
                throw new ExceptionWithExitCode("Not enough check valuables found!", -3);
            Correlator4.getRMSE(checkCorrelations, out double checkRMSEX, out double checkRMSEY, out rmser);
            processInfo.LogInfo("RMSE x: " + checkRMSEX.ToString() + " RMSE y: " + checkRMSEY.ToString() + " RMSE r: " + rmser.ToString());
        }

        /// <summary>
        /// Adds one feature per point in a single edit session; writes nothing without a table or
        /// job id.
        /// </summary>
        private static void WritePoints(FeatureTable table, IEnumerable<CorrelInfo> points, string jobid, ICoordTransform refToDbTransform) {
            if (table == null || string.IsNullOrEmpty(jobid))
                return;

            using var d = FeatureTableEditHelpers.Edit(table, true);
            foreach (var point in points) {
                var f = table.CreateAndAttachNewFeature();
                // The geometry is the reference-side coordinate, moved into the table's system.
                f.Geometry = point.slaveMapCoord.CreateTransformedPoint(refToDbTransform);
                f["jobid"] = jobid;
                f["shiftx"] = point.xshift;
                f["shifty"] = point.yshift;
                f["reference"] = point.slave;
            }
        }

        /// <summary>
        /// Deletes every feature the table currently exposes, so any filter set beforehand limits
        /// what goes.
        /// </summary>
        public static void ResetTable(FeatureTable table) {
            if (table == null)
                return;
            using var d = FeatureTableEditHelpers.Edit(table, true);
            // The feature list is copied to an array before deletion, so nothing being enumerated
            // is changed while deleting.
            if (table.FeatureCount > 0) {
                var validFeatures = table.ValidFeatures.ToArray();
                table.DeleteFeatures(validFeatures);
            }
        }

        /// <summary>
        /// Writes to the first row of the table as currently filtered; keys without a matching
        /// column are ignored.
        /// </summary>
        public static void WriteToTable(FeatureTable table, IEnumerable<KeyValuePair<string, object>> values) {
            if (table == null)
                return;
            using var d = FeatureTableEditHelpers.Edit(table, true);
            foreach (var val in values) {
                if (table.Columns.Contains(val.Key))
                    table.Rows[0][val.Key] = val.Value;
            }
        }

        public static void WriteToTable(FeatureTable table, string column, object value) {
            WriteToTable(table, new Dictionary<string, object> { { column, value } });
        }

        /// <summary>
        /// Does nothing without a table or with a blank job id, leaving the table unfiltered.
        /// </summary>
        public static void SetJobFilter(EventualTable table, string column, string jobId) {
            if (table != null && !string.IsNullOrWhiteSpace(jobId)) {
                var filter = new WorkingUnitFilter(column, jobId, true, false, false, null, false);
                table.SetFilter(filter);
            }
        }
    }
}
