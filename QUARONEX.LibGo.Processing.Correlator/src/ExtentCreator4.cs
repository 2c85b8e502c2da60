/*
 * Builds CorrelExtent footprints for master and slave rasters and can write them to a polygon
 * shapefile. CreateExtents fills the project spatial reference if it is unset, then sends each
 * raster down exactly one of two paths. Rasters with 1A or RPC data that are not LV2A use a
 * sensor-model footprint, unless ignore1A is set. All others use a footprint from the raster's own
 * extent or data area, reprojected to the project reference. Status codes mark the role: masters
 * get 0 when slaves exist and 1 otherwise; other slaves get 2. Progress and a timestamped log in
 * the output folder track each raster. CreateExtentShape then stores the extents with their
 * attributes as features.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.IO;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Data.Raster.MetaData;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Threading;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Processing.Correlator
{
    public static class ExtentCreator4
    {
        public static List<CorrelExtent> CreateExtents(ProcessInfo processInfo, CorrelatorProject correlatorProject,   List<EventualRaster> masterfiles, List<EventualRaster> slavefiles)
        {
            // Pbc may be null, so every progress call is null-conditional.
            using var progressWindow = processInfo.Pbc?.Create("Creating Extents...");
            StreamWriter? logStreamWriter = null;
            List<CorrelExtent> out_correlatorExtents = [];
            try
            {
                // The log is opened before the input checks, so even a missing-files error reaches
                // the log. If opening fails, the writer stays null and the catch skips logging.
                logStreamWriter= new StreamWriter(correlatorProject.outputFolder.FolderNameWithFinalBSlash() + "Extent_Create_Log_" + MiscHelpers.getDateTimeString(DateTime.Now) + ".txt"){ AutoFlush= true};

                if (masterfiles == null ||  masterfiles.Count == 0)
                    throw new Exception("no files to process");

                // A null slave list is treated as a master-only run.
                slavefiles??=[];

                // An existing spatial reference is kept; otherwise the first slave's reference is
                // preferred over the first master's.
                if (correlatorProject.spatialReference == null)
                {
                    if (slavefiles.Count > 0)
                        correlatorProject.spatialReference = slavefiles[0].Get().SpatRef;
                    else
                        correlatorProject.spatialReference = masterfiles[0].Get().SpatRef;
                }


                double nrfiles =  masterfiles.Count + slavefiles.Count;
                double curr = 0.0;
                // Each raster adds an equal share, e.g. 3 masters and 1 slave give 0.25. The two
                // path conditions are complementary, so the bar reaches 1 once all rasters are
                // done.
                double addme = 1 / nrfiles;

                if (!correlatorProject.ignore1A)
                {
                    foreach (var raster in masterfiles)
                    {
                        if (raster.Get().has1AfileOrRPC() && !raster.Get().isLV2A())
                        {
                            progressWindow?.SetStatus(raster.Path ?? "TempRaster");

                            // Sensor-model footprints are not tied to the raster's own projection,
                            // so processing them requires allowDiffProj.
                            if (!correlatorProject.allowDiffProj)
                                throw new Exception("allowDiffProj has to be set if processing 1A files");

                            int status = 1;
                            if (slavefiles.Count > 0)
                                status = 0;

                            // A null footprint is dropped without a skipped log entry, but
                            // progress still advances.
                            CorrelExtent? extent = Create1AExtent(raster, correlatorProject.m_band, status, correlatorProject);
                            if (extent != null)
                                out_correlatorExtents.Add(extent);
                            curr += addme;
                            progressWindow?.SetProgress(curr);
                            logStreamWriter.WriteLine(DateTime.Now.ToString() + " finished 1A: " + (raster.Path ?? "TempRaster"));
                        }
                    }


                    foreach (var raster in slavefiles)
                    {
                        if (raster.Get().has1AfileOrRPC() && !raster.Get().isLV2A())
                        {
                            progressWindow?.SetStatus(raster.Path ?? "TempRaster");

                            if (!correlatorProject.allowDiffProj)
                                throw new Exception("allowDiffProj has to be set if processing 1A files");

                            // 1A slaves get status 1, not 2, so CreateExtentShape resolves their
                            // relative path against masterFolder.
                            int status = 1;

                            CorrelExtent? extent = Create1AExtent(raster, correlatorProject.s_band, status, correlatorProject);
                            if (extent != null)
                                out_correlatorExtents.Add(extent);
                            curr += addme;
                            progressWindow?.SetProgress(curr);
                            logStreamWriter.WriteLine(DateTime.Now.ToString() + " finished 1A: " + (raster.Path ?? "TempRaster") );
                        }
                    }

                }

                foreach (var raster in masterfiles)
                {
                    // Exact complement of the 1A condition above, so these rasters were not
                    // handled there.
                    if (correlatorProject.ignore1A || !raster.Get().has1AfileOrRPC() || raster.Get().isLV2A())
                    {
                        progressWindow?.SetStatus(raster.Path ?? "TempRaster");
                        // Status 0 marks a master in a master–slave run; 1 marks a master-only
                        // run.
                        CorrelExtent? extent = CreateExtent(raster, correlatorProject.m_band, slavefiles.Count > 0 ? 0 : 1, correlatorProject);
                        if (extent != null)
                        {
                            out_correlatorExtents.Add(extent);
                            logStreamWriter.WriteLine(DateTime.Now.ToString() + " finished: " + (raster.Path ?? "TempRaster"));
                        }
                        else
                            logStreamWriter.WriteLine(DateTime.Now.ToString() + " skipped: " + (raster.Path ?? "TempRaster"));

                        curr += addme;
                        progressWindow?.SetProgress(curr);
                    }
                }

                foreach (var raster in slavefiles)
                {
                    if (correlatorProject.ignore1A || !raster.Get().has1AfileOrRPC() || raster.Get().isLV2A())
                    {
                        progressWindow?.SetStatus(raster.Path ?? "TempRaster");
                        CorrelExtent? extent = CreateExtent(raster, correlatorProject.s_band, 2, correlatorProject);
                        if (extent != null)
                        {
                            out_correlatorExtents.Add(extent);
                            logStreamWriter.WriteLine(DateTime.Now.ToString() + " finished: " + (raster.Path?? "TempRaster"));
                        }
                        else
                            logStreamWriter.WriteLine(DateTime.Now.ToString() + " skipped: " + (raster.Path ?? "TempRaster"));
                        curr += addme;
                        progressWindow?.SetProgress(curr);
                    }

                }
            }
            catch (Exception e)
            {
                // Extents built so far are disposed, so a failure hands nothing back. The bare
                // throw keeps the original stack trace.
                out_correlatorExtents.ForEach(p => p.Dispose());

                if (logStreamWriter != null)
                {
                    logStreamWriter.WriteLine(e.Message);
                    logStreamWriter.Close();
                }
                throw;
            }

            logStreamWriter.WriteLine(DateTime.Now.ToString() + " saving edits");
            logStreamWriter.WriteLine(DateTime.Now.ToString() + " stopped editsession");
            logStreamWriter.Close();

            return out_correlatorExtents;
        }


        /// <summary>
        /// Returns null for a null or empty path. A file named IMAGERY or O takes the name of its
        /// grandparent folder, e.g. a/SCENE/IMG/IMAGERY.TIF gives SCENE. A leading "u_" is stripped
        /// only when more characters follow.
        /// </summary>
        public static string? GetUniqueName(string? pic)
        {
            if (String.IsNullOrEmpty(pic))
                return null;

            string name = Path.GetFileNameWithoutExtension(pic);

            if (name.Equals("IMAGERY", StringComparison.InvariantCultureIgnoreCase) || name.Equals("O", StringComparison.InvariantCultureIgnoreCase))
                name = Path.GetFileName(Path.GetDirectoryName(Path.GetDirectoryName(pic)));


            if (name.Length > 2 && name.Substring(0, 2) == "u_")
                name = name.Substring(2);

            return name;
        }


        /// <summary>
        /// Footprint comes from the raster's 1A or RPC geometry, with the project DEM and
        /// data-extent settings. res and orgres are both set to 1.
        /// </summary>
        private static CorrelExtent? Create1AExtent(EventualRaster raster, int band, int status, CorrelatorProject correlatorProject)
        {
            DMultiPolygon? correlExtentPolygon = raster.Get().Get1AExtentPolygon(correlatorProject.spatialReference, correlatorProject.dataExtent, correlatorProject.noDataValue, correlatorProject.DEMfile, correlatorProject.DEMisGeoidal);

            if (correlExtentPolygon == null)
                return null;

            return new CorrelExtent(correlExtentPolygon, raster, GetUniqueName(raster.Path), null, 1, 1, band, status);
        }


        private static CorrelExtent? CreateExtent(EventualRaster raster, int band, int status, CorrelatorProject correlatorProject)
        {
            // The whole body runs under the CurrentThread lock, and the finally releases it on
            // every return and exception.
            CurrentThread.EnterLock();
            try
            {
                // A mismatched projection is an error only when allowDiffProj is off; otherwise
                // the polygon is reprojected further down.
                if (!correlatorProject.allowDiffProj && !correlatorProject.spatialReference.IsEqualOrCannotTransform(raster.Get().SpatRef))
                {
                    throw new Exception("different Coordinate Systems found");
                }

                var xcellSize = raster.Get().CellSize.X;
                var ycellSize = raster.Get().CellSize.Y;
                // Cell sizes may differ from destRes by up to 1e-6. A skewed raster always counts
                // as a different resolution.
                if (Math.Abs(xcellSize - correlatorProject.destRes)>0.000001 || Math.Abs(ycellSize- correlatorProject.destRes) > 0.000001 || raster.Get().Skew!=null)
                {
                    if (!correlatorProject.allowDiffRes)
                        throw new Exception("different Cellsize found");
                }

                DMultiPolygon? correlExtentPolygon;
                if (raster.Get().Skew != null) // always use full extent if the raster is rotated
                {
                    // Only the inverse transform is used, to map the raster extent onto the
                    // rotated footprint.
                    raster.Get().GetSkewTransforms(out _, out var inverseTransform);
                    correlExtentPolygon = new DMultiPolygon(raster.Get().Extent, raster.Get().SpatRef).CreateTransformedMultiPolygon(inverseTransform);
                }
                else if (correlatorProject.dataExtent)
                {
                    // A raster not in edit mode is reopened from its path for an approximate data
                    // outline. The project noDataValue is used only when the raster has no NoData
                    // value of its own.
                    if (!raster.Get().EditMode)
                    {
                        using var mrl = RasterCreator.OpenRasterLevels(raster.Path, ResamplingTypes.Average, null, NeverCreatePyramid.Instance, false);
                        correlExtentPolygon = RasterAlgorithms.GetApproximateDataExtent(mrl, mrl.FullRasterInfo.HasNoDataVal ? null : correlatorProject.noDataValue);
                    }
                    else
                    {
                        var band1 = raster.Get()[0];
                        var mask_bows = DataMasks.ComputeOuterDataRings(band1, raster.Get().HasNoDataVal ? null : correlatorProject.noDataValue, 1.0);
                        // The simplification tolerance is 0.9 of the smaller cell size, e.g. cells
                        // of 2 by 3 give 1.8. A null mask gives a null polygon and the raster is
                        // skipped.
                        correlExtentPolygon = mask_bows?.CreateGeneralizedMultiPolygon(Math.Min(raster.Get().CellSize.X, raster.Get().CellSize.Y)*0.9, new DouglasPeuckerLineSimplifier());
                    }
                }
                else // use the extent of the full origianl image
                {
                    correlExtentPolygon = new DMultiPolygon(raster.Get().Extent, raster.Get().SpatRef);
                    // Densifying to a tenth of the shorter side, e.g. 40 for a 1000 by 400 extent,
                    // adds vertices so that edges can bend when reprojected.
                    correlExtentPolygon = correlExtentPolygon.CreateDensifiedMultiPolygon(Math.Min(correlExtentPolygon.Extent.Width, correlExtentPolygon.Extent.Height) / 10.0);
                }

                if (correlExtentPolygon == null)
                    return null;

                if (!correlatorProject.spatialReference.IsEqualOrCannotTransform(correlExtentPolygon.SpatRef))
                {
                    // The transform is disposed right after use.
                    var traX = correlExtentPolygon.SpatRef.GetReprojectionTransform(correlatorProject.spatialReference);
                    correlExtentPolygon = correlExtentPolygon.CreateTransformedMultiPolygon(traX);
                    traX.Dispose();
                }


                // res is the project's target resolution; orgres keeps the raster's own X cell
                // size.
                return new CorrelExtent(correlExtentPolygon, raster, GetUniqueName(raster.Path), null, correlatorProject.destRes, xcellSize, band, status);
            }
            finally
            {
                CurrentThread.ExitLock();
            }
        }


        /// <summary>
        /// The shapefile at extentfile is recreated empty, filled with one feature per extent in
        /// list order, and returned after editing is stopped.
        /// </summary>
        public static FeatureTable CreateExtentShape(List<CorrelExtent> correlatorExtents, string extentfile, CorrelatorProject correlatorProject)
        {
            var featureTable = CreateEmptyExtentShape(extentfile, correlatorProject.spatialReference);
            featureTable.StartEditing();

            foreach (CorrelExtent correlatorExtent in correlatorExtents)
            {
                FeatureRow fRow = featureTable.CreateAndAttachNewFeature();

                fRow.Geometry = correlatorExtent.polygon;

                string pathname = correlatorExtent.raster.Path ?? "TempRaster";
                string filename = pathname;

                // The file column holds a path relative to masterFolder for status below 2 and to
                // slaveFolder otherwise. This happens only when the raster has a path and
                // masterFolder is set; otherwise it repeats the full path.
                if (!String.IsNullOrEmpty(correlatorExtent.raster.Path) && !String.IsNullOrEmpty(correlatorProject.masterFolder))
                    filename = PathEx.RelativePathTo(correlatorExtent.status < 2 ? correlatorProject.masterFolder: correlatorProject.slaveFolder, pathname);

                fRow["file"] = filename;
                fRow["path"] = pathname;
                fRow["res"] = correlatorExtent.res;
                fRow["orgres"] = correlatorExtent.orgres;
                fRow["band"] = correlatorExtent.band;
                fRow["uniqueN"] = correlatorExtent.uniqueN;
                fRow["status"] = correlatorExtent.status;
                fRow["excluder"] = correlatorExtent.excluder;
            }


            featureTable.StopEditing(ProcessInfo.NoDialog, true);

            return featureTable;
        }

        /// <summary>
        /// Deletes any existing shapefile at file, then creates a polygon table with the given
        /// spatial reference and these attribute columns.
        /// </summary>
        public static FeatureTable CreateEmptyExtentShape(string file, ISpatRef spatialReference)
        {
            // if it exits delete it
            FileHelpers.DeleteShapeFile(file);

            List<DataColumn> cols = new List<DataColumn>();

            

            // Text columns are limited to 254 characters.
            cols.Add(DataTableHelpers.CreateColumn("file", typeof(string), null, true, 254));
            cols.Add(DataTableHelpers.CreateColumn("path", typeof(string), null, true, 254));
            cols.Add(DataTableHelpers.CreateColumn("res", typeof(double), null, true));
            cols.Add(DataTableHelpers.CreateColumn("orgres", typeof(double), null, true));
            cols.Add(DataTableHelpers.CreateColumn("band", typeof(int), null, true));
            cols.Add(DataTableHelpers.CreateColumn("status", typeof(int), null, true));
            cols.Add(DataTableHelpers.CreateColumn("excluder", typeof(string), null, true, 254));
            cols.Add(DataTableHelpers.CreateColumn("uniqueN", typeof(string), null, true, 254));

            return FeatureTableLoader.CreateLoader(file).CreateNew(GeometryType.Polygon, false, cols, spatialReference, spatialReference);
        }



    }
}
