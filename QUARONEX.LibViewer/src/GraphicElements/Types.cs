/*
 * Declares a contract for releasing cached resources, and the brush modes: three editing modes
 * plus Disabled.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Rendering;
using Vortice.Direct3D11;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.GraphicElements {
	public interface IResourceCache {
		void DisposeResources();
	}

	public enum BrushMode {
		CreateNew,
		AddTo,
		CutFrom,
		Disabled,
	}
}
