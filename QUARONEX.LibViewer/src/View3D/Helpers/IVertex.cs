/*
 * Defines the vertex interface family. IVertex adds a static abstract list of input-layout
 * elements to the empty IVertexData marker. The Position, Color, Normal and Texcoord interfaces
 * each add one read-write property on top of IVertex. Because VertexElements is static abstract,
 * generic code can read it from the type itself without needing an instance.
 */
using System;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using Vortice.Direct3D11;
using Vortice.Mathematics;
using System.Numerics;

namespace QUARONEX.LibViewer.View3D.Helpers
{
    // @CAUTION every Vertex-Element-Type should also be created in shader-type and @SetupVerticesPosColor (+ CreateTransformedVertexBuffer)
    public interface IVertex : IVertexData
    {
        static abstract InputElementDescription[] VertexElements { get; }
    }

    public interface IVertexPosition : IVertex
    {
		// For shaders VertexPosition.Position (with Vector3 definition)
        Vector3 Position { get; set; }
    }

    public interface IVertexColor : IVertex
    {
        Color4 Color { get; set; }
    }

    public interface IVertexNormal : IVertex
    {
        Vector3 Normal { get; set; }
    }

    public interface IVertexTexcoord : IVertex
    {
        Vector2 Texcoord { get; set; }
    }

	public interface IVertexData
	{
		
	}
}
