/*
 * Picks, once in the constructor, how map coordinates in the project spatial reference relate to
 * the raster. The choices are a 1A or RPC transform from A1Helpers, the raster's skew transforms
 * optionally wrapped with reprojections, a plain reprojection each way, or no transform at all.
 * mapToRasterTransform and rasterToMapTransform then apply the chosen pair. Sector rasters can be
 * cached per CorrelSectorRasterInfo through addToCacheAndReturn. Dispose releases the cached
 * rasters that are not yet disposed together with both transforms. The constructor, Dispose, cache
 * writes and both transform calls run inside CurrentThread.CreateLock().
 */
using System.Collections.Generic;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.MetaData;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Threading;
using QUARONEX.LibGo.Vector;
using System.Linq;

namespace QUARONEX.LibGo.Processing.Correlator
{
    using System;

    /// <summary>
    /// Wraps a raster with the map-to-raster and raster-to-map transforms to the project spatial
    /// reference, and caches sector data. Calls take the current-thread lock.
    /// </summary>
    public sealed partial class CorrelRaster : IDisposable
    {
        /// <summary>
        /// Set to true exactly in the branches that assign the transform fields; the LV2A branch
        /// and the final branch leave it false.
        /// </summary>
        public readonly bool hasOnTheFlyTransformation;
        /// <summary>
        /// True exactly when the raster has a 1A file or RPC and either IsLV2A holds or the
        /// ignore1A argument was set; when the 1A transform is built it stays false.
        /// </summary>
        public readonly bool ignored1A;
        public readonly int band;
        public readonly ISpatRef spatialReference;

        public RasterInformation dRaster => dRasterData;
        /// <summary>
        /// Returns the same DataRaster instance as dRaster, typed as object.
        /// </summary>
        public object RasterIdentity => dRasterData;

        public string dRasterFilePath => this.dRasterData.FilePath;

        public readonly string uniqueN;
        public readonly bool Has1AOrRpc;
        public readonly bool IsLV2A;

        /// <summary>
        /// Filled only by addToCacheAndReturn with keepCache set, one entry per sector key; Dispose
        /// sets it to null.
        /// </summary>
        private Dictionary<CorrelSectorRasterInfo, DataRaster<float, SimpleBandData<float>>> rDatas;

        private DataRaster dRasterData;
        private ICoordTransform rasterToMapTransformation;
        private ICoordTransform mapToRasterTransformation;

        private readonly double noDataValue;

        /// <summary>
        /// The branches are tried in the order 1A or RPC, skew, reprojection, none, and the first
        /// that matches decides both transforms; dem and demIsGeoidal are used only by the 1A
        /// branch.
        /// </summary>
        public CorrelRaster(DataRaster raster, string uniqueN, int band, ISpatRef spatialReference, bool ignore1A,
            double noDataValue, SharedUsageOffer<ManagedRasterLevels> dem, bool demIsGeoidal)
        {
            rDatas = new Dictionary<CorrelSectorRasterInfo, DataRaster<float, SimpleBandData<float>>>();
            using (CurrentThread.CreateLock())
            {
                this.spatialReference = spatialReference;
                this.band = band;
                this.uniqueN = uniqueN;
                this.noDataValue = noDataValue;
                this.dRasterData = raster;
                // Without an on-the-fly transform both transform methods hand back the point
                // unchanged.
                Has1AOrRpc = A1Helpers.has1AfileOrRPC(this.dRasterData);
                IsLV2A = A1Helpers.isLV2A(this.dRasterData);
                // For an LV2A raster with a 1A file or RPC, the 1A transform is skipped and no
                // transform is created here.
                if (Has1AOrRpc && !ignore1A)
                {
                    if (IsLV2A)
                    {
                        ignored1A = true;
                    }
                    else
                    {
                        // Fills both transform fields through out parameters, using the project
                        // spatial reference and the DEM.
                        A1Helpers.getCoordTransform(this.dRasterData, spatialReference, dem, demIsGeoidal,
                                                                          out mapToRasterTransformation, out rasterToMapTransformation);
                        hasOnTheFlyTransformation = true;
                    }
                }
                else if (dRaster.Skew != null)
                {
                    // Reached when the 1A branch was not taken (no 1A file or RPC, or ignore1A
                    // set) and the raster has a skew.
                    dRaster.GetSkewTransforms(out mapToRasterTransformation, out rasterToMapTransformation);
                    // The skew transform works in the raster's own spatial reference, so a
                    // reprojection is chained after it toward the map and before it toward the
                    // raster.
                    if (!spatialReference.IsEqualOrCannotTransform(dRaster.SpatRef))
                    {
                        // The skew transforms are not disposed when wrapped; they become inner
                        // steps of the combined transforms that replace the fields.
                        ICoordTransform fallbackToMapTm = SpatRefHelpers.GetReprojectionTransform(dRaster.SpatRef, spatialReference);
                        ICoordTransform fallbackFromMapTm = SpatRefHelpers.GetReprojectionTransform(spatialReference, dRaster.SpatRef);

                        rasterToMapTransformation = new CombinedCoordTransform(new[]
                        {
                            rasterToMapTransformation, fallbackToMapTm
                        });
                        mapToRasterTransformation = new CombinedCoordTransform(new[]
                        {
                            fallbackFromMapTm, mapToRasterTransformation
                        });
                    }

                    hasOnTheFlyTransformation = true;
                    // Reaching this branch with a 1A file or RPC requires ignore1A, so ignored1A
                    // simply mirrors Has1AOrRpc here and in the two branches below.
                    ignored1A = Has1AOrRpc;
                }
                else if (!spatialReference.IsEqualOrCannotTransform(dRaster.SpatRef))
                {
                    // No skew and a reference that differs: a plain reprojection each way; when
                    // IsEqualOrCannotTransform returns true the raster falls to the last branch
                    // and gets no transform.
                    mapToRasterTransformation = SpatRefHelpers.GetReprojectionTransform(this.spatialReference, dRaster.SpatRef);
                    rasterToMapTransformation = SpatRefHelpers.GetReprojectionTransform(dRaster.SpatRef, this.spatialReference);
                    hasOnTheFlyTransformation = true;
                    ignored1A = Has1AOrRpc;
                }
                else
                {
                    ignored1A = Has1AOrRpc;
                }
            }
        }

        /// <summary>
        /// Cached rasters already disposed elsewhere are skipped; nulling the fields makes a second
        /// call do nothing.
        /// </summary>
        public void Dispose()
        {
            using (CurrentThread.CreateLock())
            {
                if (rDatas != null)
                {
                    foreach (var d in rDatas.Values.Where(r => ! r.IsDisposed))
                    {
                        d.Dispose();
                    }
                    rDatas = null;
                }
                if (mapToRasterTransformation != null)
                {
                    mapToRasterTransformation.Dispose();
                    mapToRasterTransformation = null;
                }
                if (rasterToMapTransformation != null)
                {
                    rasterToMapTransformation.Dispose();
                    rasterToMapTransformation = null;
                }
            }
        }

        /// <summary>
        /// When caching, an entry that already exists for the key wins: the new data is disposed
        /// and the cached instance is returned. Without keepCache the caller owns the returned
        /// data.
        /// </summary>
        private DataRaster<float, SimpleBandData<float>> addToCacheAndReturn(CorrelSectorRasterInfo correlSectorRasterInfo, DataRaster<float, SimpleBandData<float>> data, bool keepCache)
        {
            if (keepCache)
            {
                using (CurrentThread.CreateLock())
                {
                    if (rDatas.TryGetValue(correlSectorRasterInfo, out DataRaster<float, SimpleBandData<float>> dup))
                    {
                        // The caller's data is disposed here, so after the call only the returned
                        // reference may be used.
                        data.Dispose();
                        data = dup;
                    }
                    else
                    {
                        rDatas.Add(correlSectorRasterInfo, data);
                    }
                }
            }
            return data;
        }

        public DVector2 mapToRasterTransform(DVector2 mappoint)
        {
            using (CurrentThread.CreateLock())
            {
                // Also returns the point unchanged after Dispose, because Dispose sets the
                // transform to null.
                return mapToRasterTransformation != null ? mapToRasterTransformation.Transform(mappoint) : mappoint;
            }
        }

        public DVector2 rasterToMapTransform(DVector2 mappoint)
        {
            using (CurrentThread.CreateLock())
            {
                // Same as mapToRasterTransform in the other direction, including the pass-through
                // when the field is null.
                return rasterToMapTransformation != null ? rasterToMapTransformation.Transform(mappoint) : mappoint;
            }
        }
    }
}
