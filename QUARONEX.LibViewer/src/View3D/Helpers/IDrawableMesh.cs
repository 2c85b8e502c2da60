/*
 * Disposable mesh contract. SetShaders sets up a device context for an EffectMode, Draw issues the
 * draw call on a context, and ResourceSizeInBytes reports an int size.
 */
using System;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Helpers
{
	public interface IDrawableMesh : IDisposable // NOT Drawable
	{
		int ResourceSizeInBytes { get; } // for profiling
        void SetShaders(ID3D11DeviceContext context, EffectMode mode);
		void Draw(ID3D11DeviceContext context);
	}
}
