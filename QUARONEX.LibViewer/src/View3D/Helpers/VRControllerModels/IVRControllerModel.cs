using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Helpers.VRControllerModels;

/// <summary>
/// The drawn model of a VR hand controller; IsReady turns true once its parts are loaded.
/// </summary>
public interface IVRControllerModel : IDisposable
{
    string Name { get; }

    bool IsReady { get; }

    void Draw(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, in InstanceMatrix world);
}
