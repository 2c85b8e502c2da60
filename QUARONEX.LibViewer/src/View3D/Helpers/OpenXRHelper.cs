using Silk.NET.OpenXR;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;

namespace QUARONEX.LibViewer.View3D.Helpers
{
    /// <summary>
    /// Headset output through an OpenXR runtime: creates the OpenXR instance and asks it for a
    /// head-mounted display. Without a runtime or a headset the constructor throws, and the session
    /// falls back to output without VR.
    /// </summary>
    public class OpenXRHelper : VirtualRealitySystem
    {
        private readonly XR xr;
        private Instance instance;

        public OpenXRHelper(View3DSession session) : base(session)
        {
            xr = XR.GetApi();
            try
            {
                var createInfo = new InstanceCreateInfo { Type = StructureType.InstanceCreateInfo };
                Check(xr.CreateInstance(ref createInfo, ref instance));

                var systemInfo = new SystemGetInfo { Type = StructureType.SystemGetInfo, FormFactor = FormFactor.HeadMountedDisplay };
                ulong systemId = 0;
                Check(xr.GetSystem(instance, ref systemInfo, ref systemId));

                // The OpenXR binding of this build offers no session, swap chain or frame calls,
                // so a found headset cannot be driven.
                throw new NotSupportedException("OpenXR sessions are not supported by this build's OpenXR binding.");
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>Throws for a failed OpenXR call, naming its result.</summary>
        public static void Check(Result result)
        {
            if (result < Result.Success)
                throw new Exception("OpenXR call failed. Error = " + result);
        }

        public override void Initialize(ID3D11Device device, int backBufferWidth, int backBufferHeight)
        {
        }

        public override void RecenterPose()
        {
        }

        /// <summary>Never reached: the constructor fails without a drivable headset.</summary>
        public override PresentInterval RenderFrameToHmd(ID3D11DeviceContext context, ViewSettings viewOrig, bool streamInSameThread, out bool resourcesRequested)
        {
            throw new InvalidOperationException("No OpenXR session.");
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing && instance.Handle != 0)
            {
                xr.DestroyInstance(instance);
                instance = default;
            }
        }
    }
}
