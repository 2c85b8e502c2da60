/*
 * For each queued polygon, this samples the DEM minus a partner raster along the polygon outline
 * and uses those samples to build the inputs for a fill over the polygon's pixels. AddEntry splits
 * a multipolygon into single polygons, and Process handles them in insertion order. For each one,
 * Process reprojects the polygon and the partner to the DEM's spatial reference when a transform
 * is returned. It then collects unique difference samples at densified outline points, computes
 * their mean, and optionally adds points on an inward-buffered outline set to that mean. From
 * these samples it builds an inverse-distance interpolator. The interpolator, the mean and the
 * inner outline go to FillWithPartnerPixelProcessor, which is run over the polygon, and the
 * returned counts are summed.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using System;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.ProcessRasterSteps
{
    /// <summary>
    /// </summary>
    public class FillWithPartnerRasterStep : ProcessRasterStep
    {
        /// <summary>
        /// One component polygon together with the partner raster and the settings it was queued
        /// with.
        /// </summary>
        private class FillWithPartnerEntry
        {
            public readonly DataRaster Partner;

            public readonly DSinglePolygon Polygon;

            public readonly MeanPlaneMode MeanPlaneMode;

            /// <summary>
            /// Multiplied by the DEM's MinCellSize to get the inward buffer distance; it is only
            /// read when MeanPlaneMode is not Const0.
            /// </summary>
            public readonly int InterpolateSize;

            public FillWithPartnerEntry(DSinglePolygon poly, DataRaster partner, MeanPlaneMode meanPlaneMode, int interpolateSize)
            {
                this.Polygon = poly;
                this.Partner = partner;
                this.MeanPlaneMode = meanPlaneMode;
                this.InterpolateSize = interpolateSize;
            }
        }

        private readonly List<FillWithPartnerEntry> entries;
        /// <summary>
        /// Passed unchanged to every FillWithPartnerPixelProcessor this step creates.
        /// </summary>
        private readonly int?[] maskValue;

        /// <summary>
        /// Priority 70 is fixed here; steps with smaller priorities sort before this one.
        /// </summary>
        public FillWithPartnerRasterStep(string name, params int?[] maskValue)
            : base(name, 70)
        {
            entries = new List<FillWithPartnerEntry>();
            this.maskValue = maskValue;
        }

        public FillWithPartnerRasterStep(params int?[] maskValue)
            : this(string.Empty, maskValue)
        {
        }

        public int EntryCount => entries.Count;

        /// <summary>
        /// Each component polygon becomes its own entry sharing the same partner and settings, so
        /// the mean and the interpolator are computed separately per component. For example, a
        /// multipolygon with 3 parts adds 3 entries.
        /// </summary>
        public void AddEntry(DMultiPolygon poly, DataRaster partner, MeanPlaneMode meanPlaneMode, int interpolateSize)
        {
            foreach (var p in poly.Polygons)
                entries.Add(new FillWithPartnerEntry(p, partner, meanPlaneMode, interpolateSize));
        }

        public override long Process(ProcessInfo processInfo, Helpers.ProcessedPixels processedRaster)
        {
            long cc = 0;
            int entryCount = EntryCount;
            // With no entries the method returns 0 without touching the DEM or creating a progress
            // bar.
            if (entryCount > 0)
            {
                IProgressBar pBar = null;
                // A progress bar is only created for two or more entries, and only if a progress
                // bar creator is present.
                if (entryCount > 1)
                    pBar = processInfo.Pbc?.Create("Filling pixels inside Polygons", QUARONEX.LibGo.Helpers.ProgressStyle.Continuous);
                try
                {
                    double ind = 0;
                    var dem = processedRaster.DemRaster;
                    var demInfo = dem.Info;
                    foreach (var entry in entries)
                    {
                        // The single polygon is wrapped so the multipolygon reprojection, densify
                        // and buffer calls can be used on it.
                        var poly = new DMultiPolygon(entry.Polygon);
                        var partner = entry.Partner;

                        //Reproject poly to raster if needed.
                        var ct = SpatRefHelpers.GetReprojectionTransformIfNeededAndPossible(poly.SpatRef, demInfo.SpatRef);
                        // When no transform is returned, the polygon is used in its own
                        // coordinates.
                        if (ct != null)
                        {
                            poly = poly.CreateTransformedMultiPolygon(ct);
                            ct.Dispose();
                        }
                        //Reproject partner to raster if needed.
                        ct = SpatRefHelpers.GetReprojectionTransformIfNeededAndPossible(partner.SpatRef, demInfo.SpatRef);
                        if (ct != null)
                        {
                            // The partner is resampled only over the polygon's extent, grown by
                            // twice the length of the DEM cell-size vector and snapped to the DEM
                            // pixel grid. The result has the DEM's cell size and spatial
                            // reference, uses bilinear resampling and keeps band 0 only.
                            var poleExtent = poly.Extent;
                            ExtentExtensions.Expand(ref poleExtent, demInfo.CellSize.Length() * 2);
                            var indexExtent = demInfo.getRelevantPixelRange(poleExtent);
                            poleExtent = demInfo.getExtent(indexExtent);
                            partner = RasterCreator.CreateTransformedVersion(ProcessInfo.NoDialog, partner, new int[] { 0 }, ct, new RasterInformation(indexExtent.Width, indexExtent.Height, partner.PixelType, partner.NullableNoDataValue, 1, poleExtent.Min, demInfo.CellSize, demInfo.SpatRef), ProjectionQuality.Full, ResamplingTypes.Bilinear, 0.0, null, RasterCreationOptions.Optimal);
                        }
                        // Densifying to half the cell-size length puts at least two sample points
                        // per cell length along every edge.
                        poly = poly.CreateDensifiedMultiPolygon(demInfo.CellSize.Length() / 2);
                        // Duplicate points are dropped, so the same position and difference counts
                        // only once in the mean.
                        var osPs = new UniqueList<DVector3>();
                        double mean = 0;
                        {
                            using var partnerPixels = partner[0].GetPixels();
                            foreach (var coordinate in poly.AllPoints)
                            {
                                var demVal = dem.GetBilinear(demInfo.MapToDPixelX(coordinate.X), demInfo.MapToDPixelY(coordinate.Y), 0.1);
                                // Outline points where the DEM or the partner yields its no-data
                                // value contribute no sample.
                                if (demVal != demInfo.DoubleNoDataValue)
                                {
                                    var partnerValue = partnerPixels.GetBilinear(partner.MapToDPixelX(coordinate.X), partner.MapToDPixelY(coordinate.Y), 0.1);
                                    if (partnerValue != partner.DoubleNoDataValue)
                                    {
                                        // Z holds the DEM value minus the partner value at that
                                        // map position.
                                        var p = new DVector3(coordinate, demVal - partnerValue);
                                        if (!osPs.Contains(p))
                                        {
                                            osPs.AddUnsafe(p);
                                            mean += p.Z;
                                        }
                                    }
                                }
                            }
                        }
                        // Const0 forces the mean to 0. Otherwise the mean is the average of the
                        // unique differences, for example 2 and 4 give 3. With no samples it stays
                        // 0.
                        if (entry.MeanPlaneMode == MeanPlaneMode.Const0)
                            mean = 0;
                        else if (osPs.Count > 0)
                            mean /= osPs.Count;

                        // Stays null in Const0 mode or when buffering yields no polygon, and the
                        // processor then receives null.
                        DMultiPolygon mpGB = null;
                        if (entry.MeanPlaneMode != MeanPlaneMode.Const0)
                        {
                            // The negative distance shrinks the polygon inward. For example,
                            // MinCellSize 0.5 with InterpolateSize 4 moves the outline in by 2 map
                            // units.
                            mpGB = GeometryOperator.ComputeBuffered(poly, -demInfo.MinCellSize * entry.InterpolateSize, GeoOpCheckMode.DefaultValidateOnly).GetPolygonComponents();
                            if (mpGB != null)
                            {
                                // Points on the shrunken outline carry the mean as Z, so the
                                // interpolated surface is anchored at the mean away from the outer
                                // edge.
                                foreach (var coordinate in mpGB.CreateDensifiedMultiPolygon(demInfo.CellSize.Length() / 2).AllPoints)
                                    osPs.Add(new DVector3(coordinate, mean));
                            }
                        }
                        var ip = QUARONEX.LibGo.Data.Raster.Algorithms.Interpolators.InvDistInterpolator.Create(osPs.ToArray(), 2);
                        {
                            // This pixel accessor lives only until the closing brace, after
                            // ProcessWithPolygon has returned.
                            using var patnerPixels = partner[0].GetPixels();
                            QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors.IPixelProcessor processor = new QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors.FillWithPartnerPixelProcessor(processedRaster.DemRaster, patnerPixels, mpGB, mean, ip, processedRaster.SourceMask, this.maskValue, processedRaster.GetErrorUpdater());
                            // The reprojected, densified polygon is used here, not the entry's
                            // original polygon.
                            cc += QUARONEX.LibGo.Data.Raster.Algorithms.Helpers.ProcessRasterHelpers.ProcessWithPolygon(processInfo, processor, poly, true);
                        }
                        // Only a partner created by reprojection above is discarded; the caller's
                        // partner raster is left untouched.
                        if (partner != entry.Partner)
                            partner.Discard();
                        // Cancellation is checked after each entry finishes, so the current entry
                        // always completes.
                        if (processInfo.Canceled)
                            break;
                        if (pBar != null)
                        {
                            ind++;
                            pBar.SetProgress(ind / entryCount);
                        }
                    }
                }
                finally
                {
                    // The progress bar is disposed even if an entry throws.
                    pBar?.Dispose();
                }
            }
            return cc;
        }
    }
}
