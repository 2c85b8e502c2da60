/*
 * Declares a disposable line buffer that renders with an optional material override and a symbol
 * mode, and that tests a ray for hits.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using System;
using System.Numerics;
using Vortice.Direct3D11;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables.Helpers {
	public interface ILineBuffer : IDisposable, IRenderItem {
		DrawSymbolMode DrawSymbolMode { get; }

		void Render(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, Boxed<MaterialShaderData> overrideMaterial, DrawSymbolMode drawSymbolMode);
		/// <summary>
		/// closestDist and location are passed by ref, so a call can change the caller's values.
		/// </summary>
		bool Intersects(ViewSettings view, in Ray lray, ref float closestDist, ref Vector3 location, DrawSymbolMode drawSymbolMode);
	}
}
