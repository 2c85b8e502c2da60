/*
 * Places one shared, non-tiled model into the 3D and 2D map views and packs its files for export.
 * The constructor takes a shared usage of the model and sets up the base instance from the model's
 * up axis, bounding box and meter scale. On the first Draw3D call the model's GPU resources and a
 * buffered instance renderer are created. Later calls cull against the view frustum, then either
 * draw at once through RenderInternal or queue a DrawableModelInstanceRenderItem that calls
 * RenderInternal during the transparent pass. DisposeResources undoes the lazy creation so the
 * next draw repeats it, while Dispose also releases the model usage.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.View3D.Drawables.Components;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Mathematics;
using Silk.NET.Maths;
using System;
using System.Collections.Generic;
using System.IO;
using Vortice.Direct3D;
using Vortice.Direct3D11;
using Vortice.DXGI;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel
{
    public sealed class DrawableModelInstance : BaseModelInstance
    {
        /// <summary>
        /// Shared usage of the model; Model, Name and every draw read through it, and Dispose
        /// releases it and sets it to null, so the instance cannot be used afterwards.
        /// </summary>
        SharedUsage<Model> modelUsage;
        /// <summary>
        /// Set on the first Draw3D and cleared by DisposeResources; it gates both the lazy creation
        /// and the disposal, so each runs once per cycle.
        /// </summary>
        bool resCreated;
        /// <summary>
        /// Stays null until the first Draw3D and again after DisposeResources; while null,
        /// RenderInternal draws through the model directly.
        /// </summary>
        SharedUsage<BufferedInstanceRenderer> bufferedRendererUsage;
        public override bool IsTiled => false;

        public Model Model => modelUsage.Resource;
        public override string Name => Model.Name;
        public override bool SupportsDrawing2D => Model.SupportsDrawing2D;

        public DrawableModelInstance(SharedUsage<Model> model, ModelReference modelReference = null)
        {
            modelUsage = model;
            Matrix4X4<double> inherentMat = GetInherentModelMatrixD(model.Resource.ModelUpAxis);
            // A missing reference is replaced by a new default one, and the model's axis-aligned
            // bounding box is turned into an oriented box for the base class.
            Initialize(modelReference ?? new ModelReference(), model.Resource.ModelUpAxis, inherentMat, model.Resource.BBox.ToOBB(), Model.MeterScale, -1);
        }

        public override void Draw3D(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, bool isSelected)
        {
            if (!resCreated)
            {
                // The flag is set before creation, so if CreateResources throws, the exception is
                // only logged and creation is not tried again on every frame.
                resCreated = true;
                bufferedRendererUsage = view.Content.GetBufferedInstanceRenderer(Model);
                var errors = new ImportErrorLogger();
                try
                {
                    Model.CreateResources(view.Content.NormalResourceCache, errors);
                }
                catch (Exception ex)
                {
                    errors.LogException(ex, "Could not create Model Resources.");
                }
                errors.GlobalLogErrorIfAny();
            }

            var innerBox = this.WorldBBox;
            // Culling works in coordinates relative to the view origin, so the world box is first
            // moved into that local frame and then narrowed to float for the frustum test.
            var localBBox = view.Transform.getLocalFromWorldD(view.vOrigin, innerBox);
            var floatBoundsBox = localBBox.ToFloat();

            if (!Collision.FrustumIntersectsBox(view.Frustum, in floatBoundsBox))
            {
                return;
            }

            // Models with half transparencies are deferred: the render item keeps this instance
            // and the local box, and the view receives the box center along with it.
            if (Model.HasHalfTransparencies)
            {
                var item = new DrawableModelInstanceRenderItem(this, localBBox);
                view.AddTransparentObject(item, floatBoundsBox.GetCenter(), effectMode);
            }
            else
            {
                RenderInternal(view, context, effectMode, localBBox);
            }

            // Outline selected bounds
            if (isSelected && view.vpType != VPType.vpShadowMap)
            {
                var generalShaders = view.Content.SharedShaderParameters;
                generalShaders.SetMaterialParameters(context, view.RenderOptions.SelectedColor);
                // The box line list is scaled by the box size and moved to its minimum corner, so
                // it traces the culled box; a box from (1,2,0) to (4,6,3) gives scale (3,4,3) and
                // offset (1,2,0).
                generalShaders.SetWorldMatrix(context, floatBoundsBox.Max - floatBoundsBox.Min, floatBoundsBox.Min);
                var position = view.Content.EffectPosition;
                position.SetShaders(context, PrimitiveTopology.LineList, EffectModeHelpers.NoShadowOrViewshed(view.EffectMode));
                position.Draw(context, view.Content.VbBoxLines01);
            }
        }

        /// <summary>
        /// Shared by the direct draw and the deferred transparent item; the world matrix is rebuilt
        /// each time from the local box passed in.
        /// </summary>
        public void RenderInternal(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, in DBoundingBox localBBox)
        {
            getWorldMatrix(localBBox, out DInstanceMatrix instanceMatrix);

            // When the model matrix mirrors geometry, the effect mode is changed through
            // EffectModeHelpers.Inverse before drawing.
            effectMode = EffectModeHelpers.Inverse(effectMode, ModelMatrixIsMirror);

            // Without a buffered renderer the model draws itself with the double-precision matrix;
            // otherwise the matrix, narrowed to float, goes to the shared instance renderer.
            if (bufferedRendererUsage == null)
            {
                Model.Draw(view, context, effectMode, instanceMatrix);
            }
            else
            {
                bufferedRendererUsage.Resource.DrawInstanceBuffered(
                    view, context, effectMode, instanceMatrix.ToFloat());
            }
        }

        public override bool Intersects3D(ViewSettings view, in DRay ray, out float closestDist)
        {
            // closestDist starts at 1, the same limit the box test below applies, and is passed by
            // reference to Model.Intersects.
            closestDist = 1;

            var localBBox = view.Transform.getLocalFromWorldD(view.vOrigin, this.WorldBBox);

            var localRay = view.Transform.getLocalFromWorldD(view.vOrigin, ray);

            // The cheap bounding box test runs first; only rays that reach the box within distance
            // 1 go on to the model's own test, run with the inverse world matrix.
            if (!DCollision.RayIntersectsBox(localRay, localBBox, out var distToGrid))
                return false;

            if (distToGrid > 1)
                return false;

            getInverseWorldMatrix(localBBox, out var modelMatrix);

            return Model.Intersects(in modelMatrix, localRay, ref closestDist);
        }

        public override int GetPrimitiveCount2D()
        {
            return Model.GetPrimitiveCount();
        }

        public override void Draw2D(DrawMapInfo mapInfo, Renderer renderer, Symbology symbology)
        {
            // Works in map pixels: the world extent is culled against the map extent, its corners
            // become pixel positions, and the envelope's Z range is kept, so getWorldMatrix builds
            // the matrix for that pixel box.
            var mapExtent = this.WorldBBox.getExtent();
            if (!Extent.Intersects(in mapInfo.Extent, in mapExtent))
                return;

            var minPoint = mapInfo.MapToDPixel(mapExtent.Min);
            var maxPoint = mapInfo.MapToDPixel(mapExtent.Max);

            var envelope = Envelope;
            var minCorner = new DVector3(minPoint.X, minPoint.Y, envelope.ZMin);
            var maxCorner = new DVector3(maxPoint.X, maxPoint.Y, envelope.ZMax);
            var localBBox = new DBoundingBox(ref minCorner, ref maxCorner);

            getWorldMatrix(localBBox, out var matrix);
            Model.Draw2D(mapInfo, renderer, symbology, matrix.Matrix);
        }

        public override void DisposeResources()
        {
            // Acts only when resources were created; clearing the flag lets the next Draw3D create
            // them again.
            if (resCreated)
            {
                resCreated = false;
                MiscHelpers.Dispose(ref bufferedRendererUsage);
                Model.DisposeResources();
            }
        }

        public override void Dispose()
        {
            DisposeResources();
            modelUsage.Dispose();
            modelUsage = null;
        }

        /// <summary>
        /// The model file and every resource path must share one root folder; all of them are
        /// copied under a packed Models folder, keeping their paths relative to that root, and the
        /// new model path is returned.
        /// </summary>
        public override string Pack(PackAndGoSettings packAndGoSettings, CompressionType compressionType)
        {
            // This is 'pack and go compatible', but we must ensure that all the external files are within under working directory
            string modelFilePath = Model.FilePath;
            string commonRootPath = Path.GetDirectoryName(modelFilePath);
            // The root is narrowed step by step, starting from the model file's folder.
            foreach (var externalPath in Model.ResourcePaths)
                commonRootPath = GetCommonRootPath(commonRootPath, externalPath);

            // An empty root means one path was empty or shared no first segment with the others,
            // such as a path on a different drive, and the model cannot be packed.
            if (string.IsNullOrEmpty(commonRootPath))
                throw new Exception("Model contains pack&go incompatible file paths.");

            var packedSubDirectory = packAndGoSettings.DeterminePackedRelativePath(commonRootPath, "Models");
            var subpath = PathEx.RelativePathTo(commonRootPath, modelFilePath);
            var newModelFilePath = Path.Combine(packedSubDirectory, subpath);
            packAndGoSettings.PackFileTo(modelFilePath, newModelFilePath, null, compressionType);
            foreach (var externalPath in Model.ResourcePaths)
            {
                var subpath2 = PathEx.RelativePathTo(commonRootPath, externalPath);
                packAndGoSettings.PackFileTo(externalPath, Path.Combine(packedSubDirectory, subpath2), null, compressionType);
            }
            return newModelFilePath;
        }

        /// <summary>
        /// Returns the longest leading folder chain that two paths share, after both are made full
        /// paths and compared segment by segment without regard to case. For C:\a\b and
        /// C:\a\t\x.png the parts are [C:, a, b] and [C:, a, t, x.png]; the first parts match, so
        /// the root starts as C:\, a matches and gives C:\a, and b against t stops the loop.
        /// </summary>
        static string GetCommonRootPath(string path1, string path2)
        {
            if (string.IsNullOrEmpty(path1) || string.IsNullOrEmpty(path2))
                return string.Empty;

            path1 = FileHelpers.GetFullPath(path1);
            path2 = FileHelpers.GetFullPath(path2);

            var parts1 = path1.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
            var parts2 = path2.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);

            if (!string.Equals(parts1[0], parts2[0], StringComparison.OrdinalIgnoreCase))
                return string.Empty;

            // The root keeps the text of the full path up to and including the first segment and
            // adds a separator, so a drive such as C: becomes C:\.
            var commonRoot = path1.Substring(0, path1.IndexOf(parts1[0]) + parts1[0].Length) + Path.DirectorySeparatorChar;

            for (int i = 1; i < Math.Min(parts1.Length, parts2.Length); i++)
            {
                if (!string.Equals(parts1[i], parts2[i], StringComparison.OrdinalIgnoreCase))
                    break;
                commonRoot = Path.Combine(commonRoot, parts1[i]);
            }

            return commonRoot;
        }

        public override Dictionary<string, long> GetPackSize()
        {
            // Maps each distinct file path that Pack copies to its size; a resource path equal to
            // one already listed is counted once.
            var dictionary = new Dictionary<string, long>();
            string modelPath = Model.FilePath;
            if (!dictionary.ContainsKey(modelPath))
                dictionary.Add(modelPath, modelPath.GetFileSizeSafe());

            foreach (var externalPath in Model.ResourcePaths)
            {
                if (!dictionary.ContainsKey(externalPath))
                    dictionary.Add(externalPath, externalPath.GetFileSizeSafe());
            }
            return dictionary;
        }
    }

    /// <summary>
    /// Deferred transparent draw for one instance: it keeps the local box computed when it was
    /// queued and replays RenderInternal with that box when the view renders transparent objects.
    /// </summary>
    public class DrawableModelInstanceRenderItem : IRenderItem
    {
        public DrawableModelInstanceRenderItem(DrawableModelInstance instance, in DBoundingBox localBBox)
        {
            this.instance = instance;
            this.localBBox = localBBox;
        }

        private readonly DrawableModelInstance instance;
        private readonly DBoundingBox localBBox;

        public void RenderItem(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode)
        {
            instance.RenderInternal(view, context, effectMode, localBBox);
        }
    }
}
