/*
 * Pairs a point symbol resource with an instance matrix so the symbol can be drawn later through
 * IRenderItem, passing that matrix to RenderInternalImmediate.
 */
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Helpers.Symbols
{
    public class PointSymbol3DResourceRenderItem : IRenderItem
    {
        readonly PointSymbol3DResource resource;
        readonly InstanceMatrix matrix;

        public PointSymbol3DResourceRenderItem(PointSymbol3DResource resource, in InstanceMatrix matrix)
        {
            this.resource = resource;
            this.matrix = matrix;
        }

        // Renders the contained symbol with a given context and a correspondig transform matrix
        public void RenderItem(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode)
        {
            resource.RenderInternalImmediate(view, context, effectMode, in matrix);
        }
    }
}
