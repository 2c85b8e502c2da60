using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Drawables.Components;
using QUARONEX.LibViewer.View3D.Drawables.Elevation.ElVis;
using QUARONEX.LibViewer.View3D.Drawables.TextureDrawables;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.HeightReading;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibGo.CoordinateSystems;
using System;
using System.Collections.Generic;
using System.Numerics;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Drawables
{
    public sealed partial class SurfaceDrawable
    {
        /// <summary>
        /// A surface over the raster levels offered, clipped to indexExtent (pixels of the full
        /// level) when given; the mesh settings are taken from props at creation.
        /// </summary>
        public SurfaceDrawable(View3DSession session, SharedUsageOffer<ManagedRasterLevels> rasterLevelsOffer, IndexExtent? indexExtent, SurfaceProps props, string name)
        {
            this.session = session;
            this.Props = props;
            this.RenderInfoName = name;
            this.RpcTextures = new List<TextureDrawable>();
            this.rpcInfos = Array.Empty<SurfaceRpcInfo>();
            this.RenderInfo = new SurfaceRenderInfo();
            this.rasterLevelsUsage = rasterLevelsOffer.Take();
            this.indexExtent = indexExtent;

            DataRaster fullRaster = RasterLevels.GetFullRaster();
            FullLevelInfo = RasterLevels.FullRasterInfo;
            fullRasterIndexExtent = new IndexExtent(0, 0, FullLevelInfo.Width - 1, FullLevelInfo.Height - 1);
            ActualFullLevelInfo = getClippedLevelInfo(fullRaster, 0, out _);
            actualMeterResolution = session.Transform.getMetricFromWorldXYLen(ActualFullLevelInfo.CellSize.X);

            AllowCracks = props.AllowCracks;
            ApplySimplificationToMorph = props.ApplySimplificationToMorph;
            SimplifyMesh = props.SimplifyMesh;
            if (props.AutoSimplifyMeshTolerance)
            {
                // Automatic: the metric cell size of the full level (at most MaxAutoSimplifyMeshTolerance),
                // doubled with every coarser level.
                SimplifyMeshTolerance = Math.Min(MaxAutoSimplifyMeshTolerance, actualMeterResolution);
                SimplifyMeshToleranceExponent = 1;
                MaxSimplifyMeshTolerance = MaxAutoSimplifyMeshTolerance;
                props.SetAutoSimplifyMeshToleranceValue(SimplifyMeshTolerance.ToString());
                props.SetAutoSimplifyMeshToleranceExponentValue(SimplifyMeshToleranceExponent.ToString());
            }
            else
            {
                SimplifyMeshTolerance = props.SimplifyMeshTolerance;
                SimplifyMeshToleranceExponent = props.SimplifyMeshToleranceExponent;
                MaxSimplifyMeshTolerance = 0;
            }

            BandStats stats = fullRaster[0].TryGetStats(GetStatsMode.Approx) ?? fullRaster[0].ComputeStats(ProcessInfo.NoDialog, GetStatsMode.Approx);
            OrigWorldBBox = new DBoundingBox(ActualFullLevelInfo.Extent, stats.min, stats.max);
            worldBBox = OrigWorldBBox;
            props.SetDemInfo(this, stats, fullRaster);

            levelOfDetail = props.PreferredLevelOfDetail;
            initializeLevels();
            UpdateRpcInfo();
        }

        /// <summary>
        /// The info of a raster level cut to the clip extent (all of it without one), and where the
        /// cut starts in the level raster.
        /// </summary>
        private RasterInformation getClippedLevelInfo(RasterInformation levelRaster, int rasterLevel, out Index2 dataOffset)
        {
            IndexExtent clip = indexExtent ?? fullRasterIndexExtent;
            double f = Math.Pow(2, rasterLevel);
            int x0 = (int)Math.Floor(clip.Start.X / f);
            int y0 = (int)Math.Floor(clip.Start.Y / f);
            int x1 = Math.Min(levelRaster.Width - 1, (int)Math.Ceiling((clip.End.X + 1) / f) - 1);
            int y1 = Math.Min(levelRaster.Height - 1, (int)Math.Ceiling((clip.End.Y + 1) / f) - 1);
            var levelExtent = new IndexExtent(x0, y0, Math.Max(x0, x1), Math.Max(y0, y1));
            dataOffset = levelExtent.Start;
            Extent extent = levelRaster.getExtent(levelExtent);
            return new RasterInformation(levelExtent.Width, levelExtent.Height, levelRaster.PixelType, levelRaster.NullableNoDataValue, levelRaster.BandCount,
                extent.Min, levelRaster.CellSize, levelRaster.SpatRef);
        }

        /// <summary>
        /// Builds the level pyramid: surface level i shows raster level i - ActualDemLevelOffset (negative
        /// raster levels are the refined ones under textures, resampled here where the raster levels stop), from the finest up to the first level
        /// that fits in one tile or the raster's coarsest level. Then the level-of-detail choice is
        /// kept within the levels and the list for the props is set.
        /// </summary>
        private void initializeLevels()
        {
            var levels = new List<SurfaceLevelData>();
            for (int lvl = 0; ; lvl++)
            {
                int rasterLevel = lvl - ActualDemLevelOffset;
                // Refined levels the raster levels do not reach are resampled from the full level
                // here and owned by their level data.
                bool ownRaster = rasterLevel < RasterLevels.MinLevel;
                DataRaster raster = ownRaster
                    ? ResampledRasterReader.CreateResampledReader(RasterInformation.GetLevelRasterInfo(RasterLevels.FullRasterInfo, rasterLevel),
                        RasterLevels.GetFullRasterOffer(), RasterLevels.OnTheFlyResampleType).GetRaster(false)
                    : RasterLevels.GetLevelRaster(rasterLevel);
                RasterInformation levelInfo = getClippedLevelInfo(raster, rasterLevel, out Index2 dataOffset);
                levels.Add(SurfaceLevelData.Create(session, this, raster, ownRaster, lvl, (float)levelInfo.CellSize.X, levelInfo, dataOffset, -1, -1));
                if (rasterLevel >= RasterLevels.MaxLevel || (levelInfo.Width <= SurfaceTile.TILE_RENDER_SIZE && levelInfo.Height <= SurfaceTile.TILE_RENDER_SIZE))
                    break;
            }
            Levels = levels.ToArray();

            int maxLod = Levels.Length - 1 - ActualDemLevelOffset;
            if (levelOfDetail != DynamicLOD)
                levelOfDetail = levelOfDetail.Clamp(-ActualDemLevelOffset, maxLod);
            var lodList = new LocalizedList<int>();
            lodList.Add(DynamicLOD, ResView3DStrings.Dynamic_LOD);
            for (int i = 0; i <= maxLod; i++)
                lodList.Add(i, ResView3DStrings.Pyramid_Level + " " + i);
            Props.SetLevelOfDetail(levelOfDetail, lodList);
        }

        /// <summary>
        /// Packs the RPC model of every RPC texture for the surface shader. No shader source is held,
        /// so the values are written plainly in the order SurfaceRpcInfo declares: the 80 coefficients
        /// as LINE_NUM, LINE_DEN, SAMP_NUM, SAMP_DEN (20 each), heights taken as they are, the
        /// normalized sample/line to image pixel transforms and the texture's capture direction.
        /// </summary>
        public unsafe void UpdateRpcInfo()
        {
            var infos = new SurfaceRpcInfo[RpcTextures.Count];
            for (int i = 0; i < infos.Length; i++)
            {
                RpcParameters rpc = RpcTextures[i].RpcParameters;
                if (rpc == null)
                    continue;
                double[][] coeffs = { rpc.LINE_NUM_COEFF, rpc.LINE_DEN_COEFF, rpc.SAMP_NUM_COEFF, rpc.SAMP_DEN_COEFF };
                for (int c = 0; c < coeffs.Length; c++)
                    for (int k = 0; k < 20 && coeffs[c] != null && k < coeffs[c].Length; k++)
                        infos[i].COEFF[c * 20 + k] = (float)coeffs[c][k];
                infos[i].toWorldTransZ = new Vector2(1, 0);
                infos[i].toTexTransX = new Vector3((float)rpc.SAMP_SCALE, 0, (float)rpc.SAMP_OFF);
                infos[i].toTexTransY = new Vector3(0, (float)rpc.LINE_SCALE, (float)rpc.LINE_OFF);
                infos[i].captureDir = RpcTextures[i].ToSatDirection;
            }
            rpcInfos = infos;
            UpdateTextureResolutionFactor();
        }

        /// <summary>
        /// The nearest hit of the ray (its whole length counts as 1) with the heights of the loaded
        /// tiles that would be drawn: the tiles whose boxes the ray crosses are tested nearest first,
        /// each from where the ray enters its box, through the cells of its height grid.
        /// </summary>
        public unsafe bool Intersect(ViewSettings view, in DRay ray, IntersectMode mode, out IntersectInformation ii)
        {
            ii = IntersectInformation.NoIntersection;
            if (Levels == null)
                return false;
            var tiles = new List<KeyValuePair<double, SurfaceTile>>();
            int intersectLevel = SingleLevelOnly ? AdjustedLevelOfDetail : -1;
            foreach (SurfaceTile tile in EnumerateTopLevelTiles())
                tile.IntersectBBox(in ray, intersectLevel, ActualDemLevelOffset, tiles);
            tiles.Sort((a, b) => a.Key.CompareTo(b.Key));

            foreach (var (entry, tile) in tiles)
            {
                var data = tile.DataTextureData;
                if (data == null)
                    continue;
                RasterInformation levelInfo = tile.LevelData.LevelInfo;
                DVector3 start = ray.Position + ray.Direction * new DVector3(entry, entry, entry);
                Vector3 pStart = GetPixelPos(levelInfo, tile.PosX, tile.PosY, start);
                Vector3 pDir = GetPixelPos(levelInfo, tile.PosX, tile.PosY, start + ray.Direction) - pStart;
                var box = tile.WorldBBox;
                using var pin = data.Memory.Pin();
                var reader = new HeightReaderSurfaceTile(levelInfo, new IndexExtent(tile.PosX, tile.PosY, tile.PosX + tile.SizeX - 1, tile.PosY + tile.SizeY - 1),
                    (float*)pin.Pointer, tile.DataMask, (float)box.Min.Z, (float)box.Max.Z);
                if (reader.findIntersection(new Ray(pStart, pDir), out float dist) && entry + dist <= 1d)
                {
                    ii = new IntersectInformation(in ray, entry + dist, tile);
                    return true;
                }
            }
            return false;
        }
    }
}
