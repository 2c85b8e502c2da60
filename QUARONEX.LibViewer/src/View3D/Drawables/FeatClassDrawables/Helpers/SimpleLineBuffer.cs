/*
 * Draws one feature's single vertex array through the shared line-buffer base, which receives the
 * origin, symbol mode, extrusion height and color. The constructor keeps the array and uploads it
 * once into one GPU vertex buffer created from the base's Effect device. GetVertices yields that
 * array, Draw makes a single Effect draw call with the buffer, and Dispose releases it.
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
using QUARONEX.LibViewer.View3D.Effects;

namespace QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables.Helpers
{
	/** drawing scene Entities as 3d lines
	*   including "symbols"-drawing vertical lines (of drawSymbolMode)
	*/
	public class SimpleLineBuffer : SimpleBaseLineBuffer
    {
        public readonly VertexPos[] Vertices;
        public readonly VertexBuffer<VertexPos> VertexBuffer;

        public SimpleLineBuffer(DXContent content, DVertexPos origin, VertexPos[] vertices, DrawSymbolMode drawSymbolMode, float extrusionHeight, in Color4 color)
            : base(content, origin, drawSymbolMode, extrusionHeight, color)
        {
            Vertices = vertices;
			VertexBuffer = QUARONEX.LibViewer.View3D.Helpers.VertexBuffer.New(Effect.Device, vertices);
        }

        /// <summary>
        /// Wraps the one array in a one-element sequence, which matches the multi-array buffer's
        /// override that returns all its arrays.
        /// </summary>
        protected override IEnumerable<VertexPos[]> GetVertices()
        {
			yield return Vertices;
        }

		protected override void Draw(ID3D11DeviceContext context)
		{
            Effect.Draw(context, VertexBuffer); // LineStrip
		}

		public override void Dispose()
        {
            VertexBuffer.Dispose();
        }
    }
}
