/*
 * Draws one feature as several separate vertex arrays, each uploaded to its own GPU vertex buffer,
 * on top of the shared line-buffer base. The constructor passes the origin, symbol mode, extrusion
 * height and color to the base. It then creates one buffer per input array from the base's Effect
 * device. GetVertices returns the same arrays, Draw makes one Effect draw call per buffer, and
 * Dispose releases every buffer.
 */
using System.Collections.Generic;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using Vortice.Direct3D11;
using Vortice.Mathematics;
using DVertexPos = QUARONEX.LibGo.Vector.DVector3;
using VertexPos = QUARONEX.LibViewer.View3D.Helpers.VertexPosition;

namespace QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables.Helpers
{
    public class MultiSimpleLineBuffer : SimpleBaseLineBuffer
	{
        public readonly VertexPos[][] Vertices;
        public readonly VertexBuffer<VertexPos>[] VertexBuffers;

        public MultiSimpleLineBuffer(DXContent content, DVertexPos origin, VertexPos[][] vertices, DrawSymbolMode drawSymbolMode, float extrusionHeight, in Color4 color)
            : base(content, origin, drawSymbolMode, extrusionHeight, color)
        {
            Vertices = vertices;
			VertexBuffers = new VertexBuffer<VertexPos>[vertices.Length];
            // Buffer i is built from vertices[i], so VertexBuffers and Vertices always have equal
            // length and the same index order.
            for (int i = 0; i < VertexBuffers.Length; i++) VertexBuffers[i] = QUARONEX.LibViewer.View3D.Helpers.VertexBuffer.New(Effect.Device, vertices[i]);
        }

        protected override IEnumerable<VertexPos[]> GetVertices() => Vertices;

		protected override void Draw(ID3D11DeviceContext context)
		{
			foreach (var vib in VertexBuffers) // LineStrip
				Effect.Draw(context, vib);
		}

		public override void Dispose()
		{
			foreach (var vib in VertexBuffers)
				vib.Dispose();
		}
	}
}
