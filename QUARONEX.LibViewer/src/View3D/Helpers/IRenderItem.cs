/*
 * Renders one item, given the view settings, a Direct3D 11 device context and the active
 * EffectMode flags.
 */
using Vortice.Direct3D11;
using QUARONEX.LibViewer.View3D.Drawables;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;

namespace QUARONEX.LibViewer.View3D.Helpers
{
	public interface IRenderItem
	{
		void RenderItem(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode);
	}
}
