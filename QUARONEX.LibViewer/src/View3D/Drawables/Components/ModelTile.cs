using System.Numerics;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Mathematics;
using Silk.NET.Maths;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Drawables.Components
{
    /// <summary>
    /// One tile of a <see cref="TiledModel"/>: a model file (or stored object) of one level of
    /// detail, streamed in when the view needs it. Its sub tiles replace it once all of them can be
    /// drawn.
    /// </summary>
    public sealed class ModelTile : IDXResource
    {
        public readonly TiledModel TiledModel;
        public readonly IModelLoaderHelper ModelLoaderHelper;
        public readonly int Level;
        /// <summary>Offset of the tile in the stored object; 0 for files.</summary>
        public readonly long Id;
        public readonly string? ModelPath;
        /// <summary>Tile box in the coordinates of the model's root.</summary>
        public DOrientedBoundingBox OrigBBox;
        /// <summary>Size of a detail of this tile, in metres.</summary>
        public readonly float Resolution;
        public readonly BoxedDInstanceMatrix? nodeToRootTransform;
        public readonly BoxedDInstanceMatrix? modelToRootTransform;

        public List<ModelTile>? SubTiles;
        public List<ModelTile>? Siblings;
        public ModelTile? ParentTile;
        /// <summary>Tilesets below this tile that are read when it is first loaded.</summary>
        public List<string>? SubTreeUris;
        public uint StreamIdx;

        /// <summary>Tile box in world coordinates, set by the tiled model from its current placement.</summary>
        public DBoundingBox WorldBBox;

        private DrawableModel.Model? model;
        private readonly int approxPrimitiveCount;
        private readonly int approxBytes;
        private int bytesLoaded;
        private bool? canBeDrawn;

        public ModelTile(TiledModel tiledModel, IModelLoaderHelper modelLoaderHelper, int level, long id, string? modelPath,
            in DOrientedBoundingBox origBBox, float resolution,
            BoxedDInstanceMatrix? nodeToRootTransform = null, BoxedDInstanceMatrix? modelToRootTransform = null)
        {
            TiledModel = tiledModel;
            ModelLoaderHelper = modelLoaderHelper;
            Level = level;
            Id = id;
            ModelPath = modelPath;
            OrigBBox = origBBox;
            Resolution = resolution;
            this.nodeToRootTransform = nodeToRootTransform;
            this.modelToRootTransform = modelToRootTransform;
            if (modelPath != null)
                modelLoaderHelper.GetApproxPrimitiveCountAndMemorySize(modelPath, out approxPrimitiveCount, out approxBytes);
        }

        private View3DSession session => TiledModel.Session;

        public bool IsScheduled { get; set; }
        public bool IsLoaded { get; set; }
        public bool IsReady { get; set; }
        public ResourceState State { get; set; }

        /// <summary>True when this tile is replaced by its sub tiles, all of which can be drawn.</summary>
        public bool WasRefined => SubTiles is { Count: > 0 } && SubTiles.All(t => t.CanBeDrawn);

        public bool CanBeDrawn
        {
            get
            {
                canBeDrawn ??= IsScheduled && IsReady;
                return canBeDrawn.Value;
            }
        }

        public void ResetCanBeDrawn() => canBeDrawn = null;

        public bool AllowParallelStreaming => true;

        public int TotalBytesRequired => bytesLoaded > 0 ? bytesLoaded : approxBytes;

        public int CurrentBytesLoaded => bytesLoaded;

        public int PrimitiveCount => model?.GetPrimitiveCount() ?? approxPrimitiveCount;

        public IDXResource? Parent => ParentTile;

        public IEnumerable<IDXResource>? EnumerateSubTiles() => SubTiles;

        /// <summary>The tile box relative to the view origin, in local coordinates.</summary>
        private BoundingBox localBox(in DVector3 origin)
        {
            var box = session.Transform.getLocalFromWorldD(origin, WorldBBox);
            return new BoundingBox(box.Min.ToVector(), box.Max.ToVector());
        }

        public bool IsVisible(in DVector3 origin, in BoundingFrustumEx frustum)
        {
            return Collision.FrustumIntersectsBox(frustum, localBox(origin));
        }

        /// <summary>
        /// Lower is more urgent: the distance to the tile measured in tile resolutions (raised to
        /// the model's distance exponent, divided by its quality). A visible tile is drawn when its
        /// parent is too coarse for that distance; loaded tiles get a bonus so they are kept.
        /// </summary>
        public DXResourcePriority ComputePriority(in DVector3 origin, in BoundingFrustumEx viewFrustum, bool isDrawn, bool addAlreadyLoadedBonus)
        {
            var box = localBox(origin);
            Vector3 closest = Vector3.Clamp(Vector3.Zero, box.Min, box.Max);
            float distance = session.Transform.getMetricFromLocalVector(closest).Length();
            float weightedDistance = MathF.Pow(Math.Max(distance, 1e-3f), TiledModel.LodDistanceExponent) / Math.Max(TiledModel.LodQuality, 1e-3f);
            float priority = weightedDistance / Math.Max(Resolution, 1e-6f);
            bool visible = Collision.FrustumIntersectsBox(viewFrustum, box);
            bool needed = visible && (ParentTile == null || weightedDistance < ParentTile.Resolution * 1000f);
            if (addAlreadyLoadedBonus && IsLoaded)
                priority *= 0.5f;
            return new DXResourcePriority(this, isDrawn && needed, false, priority);
        }

        /// <summary>The parent chain is required too, so that something is drawn while this tile loads.</summary>
        public bool AddRequiredResources(UniqueResourceList list)
        {
            if (ParentTile != null && !ParentTile.AddRequiredResources(list))
                return false;
            return list.Add(this);
        }

        public void CreateStreamedResources()
        {
            var newModel = ModelLoaderHelper.LoadModel(this);
            if (newModel != null)
            {
                using var logger = new ImportErrorLogger();
                bytesLoaded = (int) newModel.CreateResources(session.Content.StreamedResourceCache, logger);
                session.Streaming.AddResourceLoadedBytes(bytesLoaded);
            }
            lock (this)
                model = newModel;
            TiledModel.LoadedTiles[this] = true;
            IsReady = true;
            session.Streaming.SetScheduledOrStreamedResourcesChanged();
        }

        public void DisposeStreamedResources()
        {
            DrawableModel.Model? oldModel;
            lock (this)
            {
                oldModel = model;
                model = null;
            }
            if (oldModel != null)
            {
                oldModel.DisposeResources();
                oldModel.Dispose();
                session?.Streaming.SubtractResourceLoadedBytes(bytesLoaded);
            }
            bytesLoaded = 0;
            IsReady = false;
            IsLoaded = false;
            TiledModel.LoadedTiles.TryRemove(this, out _);
        }

        private bool allSubTilesCanBeDrawn => SubTiles is { Count: > 0 } && SubTiles.All(t => t.CanBeDrawn);

        /// <summary>
        /// Drawn when it can be, its siblings can all be (so it replaces its parent) and its sub
        /// tiles do not all replace it.
        /// </summary>
        private bool isDrawnTile => CanBeDrawn && (ParentTile == null || ParentTile.allSubTilesCanBeDrawn) && !allSubTilesCanBeDrawn;

        private void getTileMatrix(in Matrix4X4<double> modelMatrix, out Matrix4X4<double> tileMatrix)
        {
            tileMatrix = modelToRootTransform != null ? modelToRootTransform.Value.Matrix * modelMatrix : modelMatrix;
        }

        public void Draw3DEx(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, in DInstanceMatrix modelMatrix)
        {
            if (!isDrawnTile)
                return;
            lock (this)
            {
                if (model == null)
                    return;
                getTileMatrix(modelMatrix.Matrix, out var tileMatrix);
                DInstanceMatrix.Create(tileMatrix, out var instance);
                model.Draw(view, context, effectMode, in instance);
                TiledModel.RenderInfo.Add(this, model.GetPrimitiveCount());
                if (TiledModel.CollectCopyrights && model.Copyrights != null)
                    TiledModel.CopyrightsHelper.AddCopyrights(model.Copyrights);
            }
        }

        /// <summary>Hit test on the drawn tiles below this one (the ray in world and local coordinates).</summary>
        public bool Intersects3D(in DRay ray, in Matrix4X4<double> invWorldMatrix, in DRay localRay, ref float closestDist)
        {
            if (!DCollision.RayIntersectsBox(ray, WorldBBox, out var t) || t > closestDist)
                return false;
            bool found = false;
            if (isDrawnTile)
            {
                lock (this)
                {
                    if (model != null)
                    {
                        var inverse = modelToRootTransform != null ? invWorldMatrix * modelToRootTransform.InverseMatrix : invWorldMatrix;
                        found = model.Intersects(inverse, localRay, ref closestDist);
                    }
                }
            }
            if (SubTiles != null)
            {
                foreach (var sub in SubTiles)
                    found |= sub.Intersects3D(ray, invWorldMatrix, localRay, ref closestDist);
            }
            return found;
        }
    }
}
