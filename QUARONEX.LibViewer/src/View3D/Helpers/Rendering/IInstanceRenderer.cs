using QUARONEX.LibViewer.View3D.Effects;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Helpers.Rendering;

/// <summary>
/// Draws one object either once with a world matrix or many times from an instance buffer
/// (BufferedInstanceRenderer collects the matrices).
/// </summary>
public interface IInstanceRenderer
{
    void Draw(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, in InstanceMatrix world);

    void DrawInstanced(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, VertexBuffer<InstanceMatrix> vib);
}
