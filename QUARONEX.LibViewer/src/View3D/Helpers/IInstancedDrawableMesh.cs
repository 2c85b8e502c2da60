/*
 * Extends a drawable mesh with instanced drawing. SetShadersInstanced prepares the context for an
 * EffectMode, and DrawInstanced draws using a caller-supplied vertex buffer of unmanaged TI
 * instances.
 */
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Helpers
{
	public interface IInstancedDrawableMesh<TI> : IDrawableMesh 
		where TI : unmanaged, IInstance
	{
		void SetShadersInstanced(ID3D11DeviceContext context, EffectMode mode); // should NOT include IASetInputLayout
		void DrawInstanced(ID3D11DeviceContext context, VertexBuffer<TI> vib);
	}
}
