/*
 * Draws vector geometries with Direct3D 11 by switching on the geometry type and breaking
 * composite shapes down into paths and points. Collections, multipolygons, single polygons and
 * polylines recurse into their parts, while lines and rings end in renderShapePath, which draws a
 * line mesh and, if the point symbol has a size, filled circles at its vertices. Points and
 * multipoints first try a 3D point symbol when the symbology is a SymbologyResourceCache, and
 * otherwise fall back to screen-space filled circles. World coordinates are turned into local ones
 * relative to view.vOrigin before drawing, and the shared world matrix and material are set on the
 * context before each draw.
 */
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Helpers.CoordTransformation;
using QUARONEX.LibViewer.View3D.Helpers.Symbols;
using Vortice.Direct3D11;
using Vortice.Mathematics;
using Color4 = Vortice.Mathematics.Color4;
using PointType = QUARONEX.LibGo.Drawing.Vector.PointType;

namespace QUARONEX.LibViewer.View3D.Helpers.Rendering
{
  /// <summary>
  /// As the name says. It is, for the moment, just partially in use instead of the CPU Shape Renderer
  /// thus the idea to name it Shader Shape Element Renderer or so
  /// </summary>
  public static class ShapeElementRenderer
  {
    public static void renderShapeGeometry(ViewSettings view, ID3D11DeviceContext context, DGeometry geometry, Symbology symbology)
    {
      // Envelope and MultiPatch go to methods with empty bodies, so they draw nothing, and a
      // GeoType with no case here leaves the switch without drawing.
      switch (geometry.GeoType)
      {
        case GeometryType.Point:
          renderShapePoint(view, context, (DPoint)geometry, symbology);
          break;
        case GeometryType.Line:
          renderShapePath(view, context, (DLine)geometry, symbology);
          break;
        case GeometryType.Envelope:
          renderShapeEnvelope(view, context, (DEnvelope)geometry, symbology);
          break;
        case GeometryType.Ring:
          renderShapeRing(view, context, (DRing)geometry, symbology);
          break;
        case GeometryType.Polyline:
          renderShapePolyline(view, context, (DPolyline)geometry, symbology);
          break;
        case GeometryType.MultiPoint:
          renderShapeMultiPoint(view, context, (DMultiPoint)geometry, symbology);
          break;
        case GeometryType.SinglePolygon:
          renderShapeSinglePolygon(view, context, (DSinglePolygon)geometry, symbology);
          break;
        case GeometryType.MultiPolygon:
          renderShapeMultiPolygon(view, context, (DMultiPolygon)geometry, symbology);
          break;
        case GeometryType.MultiPatch:
          renderShapeMultiPatch(view, context, (DMultiPatch)geometry, symbology);
          break;
        case GeometryType.GeometryCollection:
          renderShapeGeometryCollection(view, context, (DGeometryCollection)geometry, symbology);
          break;
      }
    }

    public static void renderShapeGeometryCollection(ViewSettings view, ID3D11DeviceContext context, DGeometryCollection geometryCollection, Symbology symbology)
    {
      // Each child goes back through renderShapeGeometry, so nested collections are handled too;
      // every child uses the same symbology.
      foreach (var geo in geometryCollection.Geometries)
      {
        renderShapeGeometry(view, context, geo, symbology);
      }
    }

    public static void renderShapeMultiPatch(ViewSettings view, ID3D11DeviceContext context, DMultiPatch myMultiPatch, Symbology symbology)
    {

    }

    public static void renderShapeMultiPolygon(ViewSettings view, ID3D11DeviceContext context, DMultiPolygon myPolygon, Symbology symbology)
    {
      foreach (DSinglePolygon singlePolygon in myPolygon.Polygons)
        renderShapeSinglePolygon(view, context, singlePolygon, symbology);
    }

    /// <summary>
    /// The exterior ring and then each interior ring are drawn as outline paths only; no fill is
    /// produced here.
    /// </summary>
    public static void renderShapeSinglePolygon(ViewSettings view, ID3D11DeviceContext context, DSinglePolygon exRing, Symbology symbology)
    {
      renderShapeRing(view, context, exRing.ExRing, symbology);
      foreach (DRing ring in exRing.InRings)
        renderShapeRing(view, context, ring, symbology);
    }

    public static void renderShapePath(ViewSettings view, ID3D11DeviceContext context, DPath myPath, Symbology symbology)
    {
      var startPoint = myPath.StartPoint3D;
      // The line mesh is built relative to startPoint, and the world matrix set below moves it to
      // this local start. So vertex positions in points are offsets from the start, which is why
      // p.Position + localStart is passed to GetToPixelFactor further down.
      var localStart = view.Transform.getLocalFromWorld(in view.vOrigin, in startPoint);

      SharedShaderParameters sharedShaderParameters = view.Content.SharedShaderParameters;

      sharedShaderParameters.SetWorldMatrix(context, localStart);

      Color4 mainColor = ColorConversions.ToColor4(symbology.LinePen.GetMainColor());
      sharedShaderParameters.Material.SetValue(context, new MaterialShaderData(mainColor));

      // Lines are drawn with lighting removed and with shadow and viewshed turned off.
      var effectMode = EffectModeHelpers.NoShadowOrViewshed(EffectModeHelpers.NoLight(view.EffectMode)); //No Shadow and Viewshed

      VertexPosition[] points;
      // The mesh is disposed right after drawing, but the points array it filled is still used
      // below for the vertex markers.
      using (IDrawableMesh mesh = view.Content.CreateLineDrawableMesh(view.Transform, startPoint, myPath, useSimpleLine: true, out points))
      {
        mesh.SetShaders(context, effectMode);
        mesh.Draw(context);
      }

      // Half of SymbolSize is used: a SymbolSize of 8 gives 4, which is then scaled per vertex by
      // the pixel factor. A size of zero or less skips the vertex markers.
      float pointSymbolSize = 0.5f * symbology.PointSymbol.SymbolSize;
      if(pointSymbolSize > 0){
      Color4 pointsColor = ColorConversions.ToColor4(symbology.PointSymbol.GetMainColor());
      sharedShaderParameters.Material.SetValue(context, new MaterialShaderData(pointsColor));

      // The capacity is the number of mesh vertices. The vertex colour passed below is white,
      // while the material set just before carries pointsColor.
      var bufferedPointRenderer = new BufferedPointRenderer(view, context, PointType.FilledCircle, 1, effectMode, points.Length);
      bufferedPointRenderer.Begin();
        // End runs in finally, so the buffered batch is closed even if a RenderPoint call throws.
        try
        {
          foreach (var p in points)
          {
            var pos = p.Position;
            bufferedPointRenderer.RenderPoint(in pos, in Color4Ex.White4, pointSymbolSize * view.GetToPixelFactor(p.Position + localStart));
          }
        }
        finally
        {
          bufferedPointRenderer.End();
        }
    }
    }

    public static void renderShapeRing(ViewSettings view, ID3D11DeviceContext context, DRing myRing, Symbology symbology)
    {
      renderShapePath(view, context, myRing, symbology);
    }

    public static void renderShapeEnvelope(ViewSettings view, ID3D11DeviceContext context, DEnvelope myEnvelope, Symbology symbology)
    {

    }

    public static void renderShapePolyline(ViewSettings view, ID3D11DeviceContext context, DPolyline myPolyline, Symbology symbology)
    {
      foreach (DLine myLine in myPolyline.Lines)
      {
        renderShapePath(view, context, myLine, symbology);
      }
    }

    public static void renderShapeMultiPoint(ViewSettings view, ID3D11DeviceContext context, DMultiPoint myMultiPoint, QUARONEX.LibGo.Drawing.Vector.Symbology symbology)
    {
      // Select is lazy, so the world-to-local conversion runs while renderPoints enumerates.
      // PointCount is passed separately because the enumerable's length is not known in advance.
      renderPoints(view, context, myMultiPoint.AllPoints3D.Select(p => view.Transform.getLocalFromWorld(in view.vOrigin, in p)), myMultiPoint.PointCount, symbology, allowPointSymbol3D: true);
    }

    public static void renderPoints(ViewSettings view, ID3D11DeviceContext context, IEnumerable<Vector3> points, int pointCount, Symbology symbology, bool allowPointSymbol3D)
    {
      //First see - whether if there is 3d Symbol information
      if (allowPointSymbol3D && symbology is QUARONEX.LibViewer.GraphicElements.SymbologyResourceCache resourceCache)
      {
        var pointSymbol3D = resourceCache.GetPointSymbol3DResource(view.Content);
        if (!pointSymbol3D.IsEmpty)
        {

          // A single options instance and renderData are reused for all points; only the position
          // changes inside the loop.
          var options = new SymbolRenderOptions();
          options.DistanceCheck = true;
          options.LoadedLocalExtentMaxLenThousands = view.Transform.LoadedLocalExtentMaxLenThousands;
          options.SetScale(Vector3.One);
          options.SetRotation();
          options.DetermineBBox = false;
          options.DoNotRenderIfHeadInside = false;
          SymbolRenderData renderData = default;
          // 3D symbols keep lighting and lose only shadow and viewshed, unlike the screen-space
          // fallback, which also removes light.
          var effectMode = EffectModeHelpers.NoShadowOrViewshed(view.EffectMode);

          foreach (var pt in points)
          {
            //render from local global offset coordinates
            options.SetPosition(pt);
            pointSymbol3D.Render(view, context, effectMode, in options, ref renderData, out _);
          }
          return; //done
        }
      }

      //if there is no 3d point symbol, we fall back to the current screen space representation
      float pointSymbolSize = 0.5f * symbology.PointSymbol.SymbolSize;
      if (pointSymbolSize > 0)
      {
        Color4 mainColor = ColorConversions.ToColor4(symbology.PointSymbol.GetMainColor());
        EffectMode effectMode = EffectModeHelpers.NoShadowOrViewshed(EffectModeHelpers.NoLight(view.EffectMode));

        MaterialShaderData materialData = new MaterialShaderData(mainColor);

        SharedShaderParameters sharedParams = view.Content.SharedShaderParameters;
        // The world matrix is identity because the points are already in local coordinates.
        sharedParams.SetWorldMatrixToIdentity(context);
        sharedParams.Material.SetValue(context, in materialData);

        var bufferedPointRenderer = new BufferedPointRenderer(view, context, PointType.FilledCircle, 1, effectMode, pointCount);
        bufferedPointRenderer.Begin();
        try
        {
          foreach (var p in points)
            bufferedPointRenderer.RenderPoint(in p, in Color4Ex.White4, pointSymbolSize * view.GetToPixelFactor(p));
        }
        finally
        {
          bufferedPointRenderer.End();
        }
      }
    }

    public static void renderShapePoint(ViewSettings view, ID3D11DeviceContext context, DPoint myPoint, Symbology symbology, float rotation = 0)
    {
      //Point will be local from camera pos:
      var worldPos = myPoint.Vec3;
      var pos = view.Transform.getLocalFromWorld(in view.vOrigin, in worldPos);

      //First see - whether if there is 3d Symbol information
      if (symbology is QUARONEX.LibViewer.GraphicElements.SymbologyResourceCache resourceCache)
      {
        var pointSymbol3D = resourceCache.GetPointSymbol3DResource(view.Content);

        var options = new SymbolRenderOptions();
        options.DistanceCheck = true;
        options.LoadedLocalExtentMaxLenThousands = view.Transform.LoadedLocalExtentMaxLenThousands;
        options.SetScale(Vector3.One);
        // A non-zero rotation is applied about the Z axis only; zero keeps the default rotation.
        if (rotation != 0)
          options.SetRotation(new Vector3(0, 0, rotation));
        else
          options.SetRotation();
        options.DetermineBBox = false;
        options.DoNotRenderIfHeadInside = false;
        options.SetPosition(pos);
        SymbolRenderData renderData = default;
        // An empty symbol draws nothing, so as in renderPoints it falls back to the screen-space
        // point below.
        pointSymbol3D.Render(view, context, EffectModeHelpers.NoShadowOrViewshed(view.EffectMode), in options, ref renderData, out _);
        if (!pointSymbol3D.IsEmpty)
          return; //done
      }

      //if there is no 3d point symbol, we fall back to the current screen space representation
      float pointSymbolSize = 0.5f * symbology.PointSymbol.SymbolSize;
      if (pointSymbolSize > 0)
      {
        //but, if needed we take it
        float pixelFact = pointSymbolSize * view.GetToPixelFactor(pos);
        MaterialShaderData materialData = new MaterialShaderData(ColorConversions.ToColor4(symbology.PointSymbol.GetMainColor()));
        // A single point is drawn directly, without the buffered renderer used for point lists.
        view.Content.DrawPoint(view, context, PointType.FilledCircle, EffectModeHelpers.NoShadowOrViewshed(EffectModeHelpers.NoLight(view.EffectMode)), pos, pixelFact, in materialData);
      }
    }
  }
}
