/*
 * Loads and draws one body part of a multi-user participant, a head or a hand, from a model folder
 * under the program's Extensions folder. The static helpers map a part type to its folder, list
 * the available models, and build the paths of a model's preview image and XGL geometry file. An
 * instance holds a model name set by Initialize and loads that model lazily on the first Render,
 * drawing a small sphere when there is no model. Dispose releases the loaded model; Initialize
 * with another name calls it, so the next Render loads the new model.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibViewer.View3D.Drawables.Components;
using QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel;
using QUARONEX.LibViewer.View3D.Effects;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Numerics;
using Vortice.Direct3D;
using Vortice.Direct3D11;
using Vortice.Mathematics;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;

namespace QUARONEX.LibViewer.View3D.MultiUser
{
    public sealed class UserObjectModel : IDisposable
    {
        /// <summary>
        /// The type is set once per instance and decides the folder, the file name and the line
        /// colour.
        /// </summary>
        readonly UserObjectType type;
        string modelName;

        /// <summary>
        /// Null until the first Render with a model name, and null again after Dispose or a failed
        /// load.
        /// </summary>
        SharedUsage<Model> model;

        /// <summary>
        /// Set to identity on load; it is applied before the rotation, and modelMatrixIsMirror is
        /// passed to Inverse on the effect mode when drawing.
        /// </summary>
        Matrix4x4 modelMatrix;
        EffectMode modelMatrixIsMirror;

        /// <summary>
        /// ModelRadius is half the bounding-box diagonal and feeds the autoHide test;
        /// ModelRadiusUpper is the box's top Z and lifts the head label. Both are 0 until a model
        /// loads.
        /// </summary>
        public float ModelRadius;
        public float ModelRadiusUpper; 
        MaterialShaderData lineMaterial;
        
        /// <summary>
        /// Heads use the Heads folder, and both hands share the Hands folder; any other type
        /// throws.
        /// </summary>
        public static string GetFolder(UserObjectType type) => 
            Path.Combine(MiscHelpers.ProgramFolder, "Extensions", "View3D", "MultiUserModels", type == UserObjectType.Head ? "Heads" : (type == UserObjectType.LeftHand || type == UserObjectType.RightHand ? "Hands" : throw new Exception("Invalid UserObjectType")));

        public static List<UserObjectModelEntry> GetAvailableModels(UserObjectType type)
        {
            List<UserObjectModelEntry> result = new List<UserObjectModelEntry>();
            string folder = GetFolder(type);
            // Each subfolder is one model named after the folder, and the sort orders the list by
            // name.
            string[] subFolders = Directory.GetDirectories(folder);
            Array.Sort(subFolders);
            foreach (string subFolder in subFolders)
            {
                string dirName = Path.GetFileName(subFolder);
                result.Add(new UserObjectModelEntry(type, dirName));
            }
            return result;
        }

        public static Image GetModelImage(UserObjectType type, string modelName)
        {
            string imageFile = Path.Combine(GetFolder(type), modelName, "image.jpg");
            if (File.Exists(imageFile))
                return ImageLoader.LoadImageToMemory(imageFile);
            // A model without image.jpg gets the shared Missing image instead of null.
            return ResLibViewerImages.Missing;
        }

        public static string GetXglFileName(UserObjectType type, string modelName)
        {
            string folder = GetFolder(type);
            switch (type)
            {
                // Both hands share one model folder, but each reads its own file, left.xgl or
                // right.xgl.
                case UserObjectType.Head: return Path.Combine(folder, modelName, "head.xgl");
                case UserObjectType.LeftHand: return Path.Combine(folder, modelName, "left.xgl");
                case UserObjectType.RightHand: return Path.Combine(folder, modelName, "right.xgl");
            }
            throw new Exception("Invalid UserObjectType");
        }

        public UserObjectModel(UserObjectType type)
        {
            this.type = type;
            // Yellow for the head and white for the hands, used for both the direction line and
            // the fallback sphere.
            lineMaterial = new MaterialShaderData(this.type == UserObjectType.Head ? Color3Ex.Yellow3 : Color3Ex.White3);
        }

        public void Initialize(string newModelName)
        {
            // The same name keeps the loaded model, while a different name, including null, drops
            // it. A null or empty name loads nothing, so the sphere is drawn.
            if (modelName != newModelName)
            {
                Dispose();
                ModelRadius = ModelRadiusUpper = 0;

                modelName = newModelName;
            }
        }

        /// <summary>
        /// Draws the part at its pose (scaled with the user's scale; Z as well with the ratio of
        /// the exaggerations), with its pointing direction if asked. Nothing is drawn without a
        /// valid pose, and with autoHide neither while the camera is inside the model (e.g. when
        /// looking from that user's position). Returns whether the part was drawn.
        /// </summary>
        public bool Render(ViewSettings view, ID3D11DeviceContext context, in UserState state, in UserObjectState obj, bool showDirection, bool autoHide, Vector3 scale)
        {
            if ((obj.Flags & UserObjectFlags.Pose) == 0)
                return false;
            if (model == null && !string.IsNullOrEmpty(modelName))
                loadModel(view.Content.NormalResourceCache);

            var lpos = view.Transform.getLocalFromWorld(view.vOrigin, obj.Position);
            // The hide distance is the model radius times the X scale, with the radius at least
            // 1e-3, so the part hides even without a model. For example, radius 0.2 and scale 2
            // hide the part within 0.4.
            if (autoHide && (lpos - view.vEye).Length() < Math.Max(ModelRadius, 1e-3f) * scale.X)
                return false;

            var rotation = Matrix4x4.CreateFromQuaternion(obj.Orientation);
            var translation = Matrix4x4.CreateTranslation(lpos);
            var effectMode = view.EffectMode.NoShadowOrViewshed();
            if (model != null)
            {
                // The scale comes after the rotation in this product, so its Z factor stretches
                // along the world vertical, not along the model's own axis.
                InstanceMatrix.Create(modelMatrix * rotation * Matrix4x4.CreateScale(scale) * translation, out var world);
                model.Resource.Draw(view, context, effectMode.Inverse(modelMatrixIsMirror), in world);
            }
            else
            {
                // Without a model the part is shown as a small sphere.
                view.Content.DrawPoint(view, context, PointType.Sphere, effectMode, lpos, 0.1f * scale.X, lineMaterial);
            }

            if (showDirection)
            {
                // The unit line of DrawLineSimple points along -Z, the pointing direction of the part.
                InstanceMatrix.Create(rotation * Matrix4x4.CreateScale(view.zFar) * translation, out var lineMatrix);
                view.Content.DrawLineSimple(view, context, in lineMatrix, in lineMaterial);
            }
            return true;
        }

        private void loadModel(ResourceCache cache)
        {
            try
            {
                // The model comes from the shared models pool; the resources created here are
                // released again in Dispose.
                model = ModelLoader.LoadShared(SharedModelsPool.Default, GetXglFileName(type, modelName));
                model.Resource.CreateResources(cache, new QUARONEX.LibGo.Xml.ImportErrorLogger());
                modelMatrix = Matrix4x4.Identity;
                modelMatrixIsMirror = EffectMode.None;
                var bbox = model.Resource.BBox;
                // For example, a box whose diagonal is 0.5 long gives ModelRadius 0.25.
                ModelRadius = (float)(bbox.getDiag().Length() / 2);
                // Only the part of the model above its origin counts, so a model lying entirely
                // below its origin gives 0.
                ModelRadiusUpper = (float)Math.Max(bbox.Max.Z, 0);
            }
            catch (Exception e)
            {
                GlobalLog.LogWarning(e, "Could not load the multi-user model '" + modelName + "'");
                // The name is cleared, so the load is not tried again every frame; Initialize
                // with a model name tries again.
                model = null;
                modelName = null;
            }
        }

        public void Dispose()
        {
            // The null check makes repeated calls harmless, and because modelName is kept, a later
            // Render loads the model again.
            if (model != null)
            {
                model.Resource.DisposeResources();
                model.Dispose();
                model = null;
            }
        }
    }
}
