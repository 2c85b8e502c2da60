/*
 * Renders a VR controller from a glTF file on disk instead of a runtime-supplied model. The
 * constructor loads the file and builds its GPU resources at once, so the instance is normally
 * ready as soon as it is constructed. `Draw` renders the model while it exists, and `Dispose`
 * releases it and clears `IsReady`.
 */
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using System;
using System.Drawing.Imaging;
using System.Numerics;
using Silk.NET.OpenXR;
using QUARONEX.LibGo.Xml;
using System.Diagnostics.Eventing.Reader;
using Vortice.Direct3D11;
using Vortice.Mathematics;
using QUARONEX.LibGo.Helpers;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Helpers;

using Vortice.Direct3D;
using Vortice.DXGI;
using QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel;

namespace QUARONEX.LibViewer.View3D.Helpers.VRControllerModels
{
    public class OpenXRStaticControllerModel : IVRControllerModel
    {
        Model model;

        public string Name { get; }

        public bool IsReady => model != null;

        public OpenXRStaticControllerModel(ResourceCache resourceCache, string filePath)
        {
            // Uses the file name without its extension, so "models/left.glb" gives the name
            // "left".
            Name = PathEx.GetFileNameWithoutExtension(filePath);

            model = GltfLoader.LoadModel(filePath);

            // Resource creation errors are logged as a warning rather than thrown, and the model
            // stays assigned, so `IsReady` is true even after such a failure.
            ImportErrorLogger loader = new ImportErrorLogger();
            try
            {
                model.CreateResources(resourceCache, loader);
            }
            catch (Exception ex)
            {
                loader.LogException(ex, "Could not create Model Resources.");
            }
            loader.GlobalLogWarningIfAny();
        }


        public void Draw(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, in InstanceMatrix world)
        {
            if (model != null)
                model.Draw(view, context, effectMode, in world);

        }


        /// <summary>
        /// Setting `model` to null makes repeated calls do nothing and stops `Draw` from rendering.
        /// </summary>
        public void Dispose()
        {
            if (model != null)
            {
                model.DisposeResources();
                model.Dispose();
                model = null;
            }
        }


        /// <summary>
        /// Forwards to the public `Draw`.
        /// </summary>
        void IVRControllerModel.Draw(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, in InstanceMatrix world) => Draw(view, context, effectMode, in world);

    }
}
