/*
 * Turns feature geometry into triangle-list mesh primitives for the 3D view: flat or
 * height-following triangulated tops, vertical walls built from path segments, and plain vertex
 * arrays for point symbols. Each builder chooses between the 2D transform (constant height) and
 * the 3D transform (vertex heights) through its useVertexZ flag. Polygon nodes combine a top with
 * optional walls on every ring. Buffered polylines are first turned into polygons and then go
 * through the same polygon path; unbuffered lines only get walls. Material resources and GPU
 * buffers are registered in the caller's disposables list, and every primitive set passes through
 * LoadPrimitivesResources before it is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;

namespace QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables.Helpers
{
    public static partial class PolyBufferHelpers
    {
	    /// <summary>
	    /// Returns one local position per geometry point, path after path, for placing point
	    /// symbols; the 3D transform is used when vertex heights are wanted, otherwise the 2D
	    /// transform is used at height zero.
	    /// </summary>
	    public static Vector3[] CreatePathVertices(bool useVertexZ, OffsetScaleTransform transform2D,
			OffsetScaleTransform3D transform3D, DGeometry geometry)
		{
			// The array is sized from the geometry's PointCount and filled in path order; the
			// shared index carries on from one path into the next.
			Vector3[] positions = new Vector3[geometry.PointCount];
			int index = 0;
			if (useVertexZ)
			{
				foreach (DPath path in geometry.EnumeratePaths())
				{
					CollectVertices3D(path, transform3D, ref index, positions);
				}
			}
			else
			{
				foreach (DPath path in geometry.EnumeratePaths())
				{
					CollectVertices2D(path, transform2D, ref index, positions);
				}
			}
			return positions;
		}
        private static void CollectVertices2D(DPointCollection pointCollection, OffsetScaleTransform transform2D, ref int index, Vector3[] vertexPositions)
        {
	        var points = pointCollection.Points;
	        for (var j = 0; j < points.Length; j++)
	        {
		        // Without vertex heights every point lies at local Z 0, the height of the part's
		        // origin.
		        vertexPositions[index++] = new Vector3(transform2D.Transform(points[j]).ToVector(), 0);
	        }
        }
		
		private static void CollectVertices3D(DPointCollection pointCollection, OffsetScaleTransform3D transform3D, ref int index, Vector3[] vertexPositions)
		{
			int pointCount = pointCollection.PointCount;
			for (var i = 0; i < pointCount; i++)
			{
				// getV3 supplies the vertex together with its height, so the 3D transform maps the
				// full point.
				vertexPositions[index++] = transform3D.Transform3D(pointCollection.getV3(i)).ToVector();
			}
		}

		/// <summary>
		/// Builds the top at local height 0 and, for a non-zero extrusion, the walls; returns null
		/// only when neither could be built, for example when both materials are empty.
		/// </summary>
		public static PolyMeshBuffer CreatePolygonModelNode(in DVector3 origin, DXContent content, IDisposablesList disposables, DMultiPolygon polygon, bool useVertexZ, OffsetScaleTransform transform2D, OffsetScaleTransform3D transform3D, float localExtrusionHeight, float localHeightToMeter, Symbology featureSymb, bool alignTopMaterial, float additionalTopMaterialRotation)
		{
			ModelPrimitives primitivesTop = CreateTopPrimitives(content, disposables, polygon, useVertexZ, transform2D, 0, transform3D, featureSymb.TopMaterial3D, alignTopMaterial, additionalTopMaterialRotation);
			ModelPrimitives primitivesSides = null;
			if (localExtrusionHeight != 0)
			{
				// Wall paths are each polygon's exterior ring followed by its interior rings, so
				// holes get walls as well.
				primitivesSides = CreateSidePrimitives(content, disposables, polygon.Polygons.SelectMany(p => p.InRings.Prepend(p.ExRing)), useVertexZ, transform2D, transform3D, localExtrusionHeight, localHeightToMeter, featureSymb.SideMaterial3D);
			}

			if (primitivesTop != null || primitivesSides != null)
			{
				return new PolyMeshBuffer(origin, localExtrusionHeight, featureSymb.TopMaterial3D, primitivesTop, featureSymb.SideMaterial3D, primitivesSides);
			}
			return null;
		}

		/// <summary>
		/// Builds the triangulated top (triangle list, normals up) at the vertex heights or, without
		/// them, at <paramref name="localHeight"/>. Texture coordinates follow the material's
		/// rotation plus <paramref name="additionalRotation"/> (degrees) and, with
		/// <paramref name="alignMaterial"/>, the direction of the longest exterior edge. Returns null
		/// for an empty material or nothing to triangulate.
		/// </summary>
		public static ModelPrimitives CreateTopPrimitives(DXContent content, IDisposablesList disposablesList, DMultiPolygon polygon, bool useVertexZ,
			OffsetScaleTransform transform2D, float localHeight, OffsetScaleTransform3D transform3D, Material3D material, bool alignMaterial, float additionalRotation)
		{
			if (material.IsEmpty)
			{
				return null;
			}

			Vector3[] vertices;
			int[] indices;
			// The 3D triangulator runs only when heights are requested and the polygon actually
			// carries Z; otherwise the flat triangulation is placed at localHeight.
			if (useVertexZ && polygon.IsZAware)
			{
				var triangulator = QUARONEX.LibGo.Vector.Triangulation.Triangulator3D.GetTriangulator();
				// Clearing before use and again in finally keeps triangulation data from carrying
				// over between calls, even when TriangulatePolygon throws.
				triangulator.ClearTriangulation();
				try
				{
					triangulator.TriangulatePolygon(polygon);
					indices = triangulator.Indices.ToArray();
					vertices = triangulator.Vertices.Select(v => transform3D.Transform3D(v).ToVector()).ToArray();
				}
				finally
				{
					triangulator.ClearTriangulation();
				}
			}
			else
			{
				QUARONEX.LibGo.Vector.Triangulation.Triangulator2D.Triangulate(polygon, out var vertices2D, out indices);
				vertices = vertices2D.Select(v => new Vector3(transform2D.Transform(v).ToVector(), localHeight)).ToArray();
			}
			// Fewer than three indices cannot form even one triangle.
			if (indices.Length < 3)
			{
				return null;
			}

			var materialRes = disposablesList.RegisterDisposable(content.GetMaterialResource(material));
			var modelMaterial = materialRes.Resource.ModelMaterial;
			int matWidth = materialRes.Resource.Width;
			int matHeight = materialRes.Resource.Height;

			// Expands the indexed mesh into an unindexed triangle list, giving each index its own
			// copy of the vertex; a quad triangulated into 6 indices over 4 vertices yields 6
			// positions. This is why the primitives below are built with no index buffer.
			var positions = new Vector3[indices.Length];
			for (int i = 0; i < indices.Length; i++)
			{
				positions[i] = vertices[indices[i]];
			}
			// Every top vertex gets the up normal, even when vertex heights make the surface
			// uneven.
			var normals = Enumerable.Repeat(Vector3.UnitZ, positions.Length).ToArray();
			Vector2[] texc = null;
			Vector4[] tangents = null;
			// Texture coordinates are only made when the material resource reports a width; width
			// divided by height keeps the texture's aspect ratio.
			if (matWidth > 0)
			{
				float rotation = (material.Rotation + additionalRotation).DegreeToRadian();
				if (alignMaterial)
				{
					// Adding the angle of the longest exterior edge makes the texture run along
					// that edge.
					rotation += longestEdgeAngle(polygon);
				}
				texc = new Vector2[positions.Length];
				// Texture coordinates are projected from the XY plane of the positions.
				material.ComputeTexCoords(positions, p => new Vector2(p.X, p.Y), rotation, (float)matWidth / matHeight, texc);
				if (modelMaterial.NormalTexture != null)
				{
					tangents = new Vector4[positions.Length];
					// Tangents are only needed for a normal texture; the tops use UnitY as their
					// reference axis, while the walls use UnitZ.
					material.ComputeTangents(normals, Vector3.UnitY, rotation, tangents);
				}
			}

			var modelAccPos = ModelAccessor.CreateFromManaged(disposablesList, positions, Vortice.DXGI.Format.R32G32B32_Float);
			var modelAccNormal = ModelAccessor.CreateFromManaged(disposablesList, normals, Vortice.DXGI.Format.R32G32B32_Float);
			ModelPrimitivesAttribute modelAccTexc = texc == null ? null
				: new ModelPrimitivesAttribute(ModelAccessor.CreateFromManaged(disposablesList, texc, Vortice.DXGI.Format.R32G32_Float), ModelSemantic.TexCoord);
			ModelPrimitivesAttribute modelAccTangents = tangents == null ? null
				: new ModelPrimitivesAttribute(ModelAccessor.CreateFromManaged(disposablesList, tangents, Vortice.DXGI.Format.R32G32B32A32_Float), ModelSemantic.Tangent);

			// The shared texture-coordinate attribute is attached to each texture slot only when
			// the material has a texture in that slot.
			var primitives = new ModelPrimitives(PrimitiveType.TriangleList, null, new ModelPrimitivesAttribute(modelAccPos, ModelSemantic.Position), (modelMaterial.AlbedoTexture != null || modelMaterial.EmissiveTexture != null) ? modelAccTexc : null, (modelMaterial.OcRoMeTexture != null) ? modelAccTexc : null, (modelMaterial.NormalTexture != null) ? modelAccTexc : null, null, new ModelPrimitivesAttribute(modelAccNormal, ModelSemantic.Normal), modelAccTangents, true, modelMaterial);
			return LoadPrimitivesResources(primitives, content.NormalResourceCache);
		}

		/// <summary>The angle (radians) of the longest exterior-ring edge, against the X axis.</summary>
		private static float longestEdgeAngle(DMultiPolygon polygon)
		{
			// best holds the squared length, so no square root is needed to compare edges. For
			// example, edge (3,4) scores 25 and beats (4,0) at 16, giving atan2(4,3) ≈ 0.93 rad.
			// Because the test is strict, the first of several equal edges wins, and 0 is returned
			// when no edge has length.
			double best = 0;
			float angle = 0;
			foreach (var part in polygon.Polygons)
			{
				var points = part.ExRing.Points;
				for (int i = 1; i < points.Length; i++)
				{
					var d = points[i] - points[i - 1];
					double len = d.X * d.X + d.Y * d.Y;
					if (len > best)
					{
						best = len;
						angle = (float)Math.Atan2(d.Y, d.X);
					}
				}
			}
			return angle;
		}

		/// <summary>
		/// Creates the GPU resources for the primitives. Any exception is logged rather than
		/// rethrown, and the primitives are returned even if creation failed. Null input passes
		/// straight through.
		/// </summary>
		public static ModelPrimitives LoadPrimitivesResources(ModelPrimitives primitives, QUARONEX.LibViewer.View3D.Helpers.ContentLoading.ResourceCache resourceCache)
		{
			if (primitives != null)
			{
				var importErrorLogger = new QUARONEX.LibGo.Xml.ImportErrorLogger();
				try
				{
					// The memory count filled in by CreateResources is not used further.
					long usedMem = 0;
					primitives.CreateResources(resourceCache, importErrorLogger, ref usedMem);
				}
				catch (Exception ex)
				{
					importErrorLogger.LogException(ex, "Could not create Model Resources.");
				}
				importErrorLogger.GlobalLogErrorIfAny();
			}
			return primitives;
		}

		/// <summary>
		/// With a positive buffer size, the line is buffered into polygons and built like a polygon
		/// feature with a top and walls; otherwise walls are extruded straight along the line using
		/// the side material.
		/// </summary>
		public static PolyMeshBuffer CreateBufferedPolylineModelNode(in DVector3 origin, DXContent content, IDisposablesList disposables, DLine line, bool useVertexZ, OffsetScaleTransform transform2D, OffsetScaleTransform3D transform3D, float localBufferSize, float localExtrusionHeight, float localHeightToMeter, Symbology symbology, bool alignTopMaterial = false, float additionalTopMaterialRotation = 0)
		{
			if (localBufferSize > 0)
			{
				double locBufferSize;
				// When X and Y scales differ, a single buffer distance cannot be converted into
				// world units. The line is therefore moved into local coordinates first, identity
				// transforms replace the originals, and the buffer is applied in local units.
				// Otherwise the distance is divided by the scale: a local size of 2 at scale 0.5
				// becomes 4 world units.
				if (transform2D.Scale.X != transform2D.Scale.Y)
				{
					line = useVertexZ ? line.CreateTransformed3DLine(transform3D) : line.CreateTransformedLine(transform2D);
					transform2D = new OffsetScaleTransform(DVector2.Zero, DVector2.One);
					transform3D = new OffsetScaleTransform3D(DVector3.Zero, DVector3.One);
					locBufferSize = localBufferSize;
				}
				else
				{
					locBufferSize = localBufferSize / transform2D.Scale.X;
				}

				DMultiPolygon ext;
				if (useVertexZ && line.IsZAware)
				{
					// The buffer outline is made Z-aware and its rings are edited in builders so
					// that heights can be copied onto them from the line.
					var multiPolygonBuilder = new DMultiPolygonBuilder(line.ComputeBuffered(locBufferSize, GeoOpCheckMode.Default).ToMultiPolygon(true, true).CreateAdjustedMultiPolygon(line.SpatRef, true));
					foreach (var polygonBuilder in multiPolygonBuilder.Polygons)
					{
						setHeightsToNearestVertices(polygonBuilder.ExRing, line);
						foreach (var ring in polygonBuilder.InRings)
						{
							setHeightsToNearestVertices(ring, line);
						}
					}

					ext = multiPolygonBuilder.BuildMultiPolygon();
				}
				else
				{
					// Without heights, the polygon components of the buffer are used as they are.
					ext = line.ComputeBuffered(locBufferSize, GeoOpCheckMode.Default).GetPolygonComponents();
				}

				return CreatePolygonModelNode(in origin, content, disposables, ext, useVertexZ, transform2D, transform3D, localExtrusionHeight, localHeightToMeter, symbology, alignTopMaterial, additionalTopMaterialRotation);
			}

			return CreatePolylineModelNode(in origin, content, disposables, line, useVertexZ, transform2D, transform3D, localExtrusionHeight, localHeightToMeter, symbology.SideMaterial3D);
		}

		/// <summary>
		/// Each ring vertex takes the height of the nearest line vertex, not a value interpolated
		/// along a segment, so heights change in steps around the outline.
		/// </summary>
		private static void setHeightsToNearestVertices(DPathBuilder builder, DPath path)
		{
			for (int index = 0; index < builder.PointCount; index++)
			{
				var pos = builder.GetPosition(index);
				int nearestIndex = path.getNearestVertex(pos, out _, out _);
				builder.SetHeight(index, path.PointHeights[nearestIndex]);
			}
		}

		/// <summary>
		/// Extrudes only the line's walls with the given material; there is no top, and null is
		/// returned when the material is empty.
		/// </summary>
		public static PolyMeshBuffer CreatePolylineModelNode(in DVector3 origin, DXContent content, IDisposablesList disposables, DLine line, bool useVertexZ, OffsetScaleTransform transform2D, OffsetScaleTransform3D transform3D, float localExtrusionHeight, float localHeightToMeter, Material3D material3D)
		{
			ModelPrimitives primitives = CreateSidePrimitives(content, disposables, new[] { line }, useVertexZ, transform2D, transform3D, localExtrusionHeight, localHeightToMeter, material3D);
			if (primitives != null)
			{
				return new PolyMeshBuffer(origin, localExtrusionHeight, null, null, material3D, primitives);
			}
			return null;
		}
		
		/// <summary>
		/// Builds two triangles (six vertices) per path segment; a path with n points has n − 1
		/// segments, so a closed ring of 5 points yields 24 vertices. The paths are enumerated
		/// twice, once to count and once to fill, so the sequence must yield the same paths both
		/// times.
		/// </summary>
		public static ModelPrimitives CreateSidePrimitives(DXContent content, IDisposablesList disposablesList, IEnumerable<DPath> paths,
		    bool useVertexZ, OffsetScaleTransform transform2D, OffsetScaleTransform3D transform3D,
		    float localExtrusionHeight, float localHeightToMeter, Material3D material)
		{
			if (material.IsEmpty)
			{
				return null;
			}
			
			var materialRes = disposablesList.RegisterDisposable(content.GetMaterialResource(material));
			var modelMaterial = materialRes.Resource.ModelMaterial;
			int matWidth = materialRes.Resource.Width;
			int matHeight = materialRes.Resource.Height;

			int segCount = 0;
			foreach (var path in paths)
			{
				segCount += path.Points.Length - 1;
			}
			
			Vector3[] positions = new Vector3[segCount * 2 * 3];
			Vector3[] normals = new Vector3[positions.Length];
			// createBorderVertices fills these slots with distance along the path and scaled
			// height; ComputeTexCoords then applies rotation and aspect ratio to the same array.
			Vector2[] texc = matWidth > 0 ? new Vector2[positions.Length] : null;
			Vector4[] tangents = null;

			int index = 0;
			foreach (var path in paths)
			{
				createBorderVertices(path, useVertexZ, transform2D, transform3D, localExtrusionHeight, localHeightToMeter, positions, normals, texc, ref index);
			}
			if (matWidth > 0)
			{
				var ratio = (float)matWidth / matHeight;
				var rotation = material.Rotation.DegreeToRadian();
				material.ComputeTexCoords(rotation, ratio, texc);
				if (modelMaterial.NormalTexture != null)
				{
					// Walls use UnitZ as the tangent reference axis.
					var normal = Vector3.UnitZ;
					tangents = new Vector4[positions.Length];
					material.ComputeTangents(normals, normal, rotation, tangents);
				}
			}
			var modelAccPos = ModelAccessor.CreateFromManaged(disposablesList, positions, Vortice.DXGI.Format.R32G32B32_Float);
			var modelAccNormal = ModelAccessor.CreateFromManaged(disposablesList, normals, Vortice.DXGI.Format.R32G32B32_Float);
			ModelPrimitivesAttribute modelAccTexc = null;
			if (texc != null)
			{
				modelAccTexc = new ModelPrimitivesAttribute(ModelAccessor.CreateFromManaged(disposablesList, texc, Vortice.DXGI.Format.R32G32_Float), ModelSemantic.TexCoord);
			}
			ModelPrimitivesAttribute modelAccTangents = null;
			if (tangents != null)
			{
				modelAccTangents = new ModelPrimitivesAttribute(ModelAccessor.CreateFromManaged(disposablesList, tangents, Vortice.DXGI.Format.R32G32B32A32_Float), ModelSemantic.Tangent);
			}

			var primitives = new ModelPrimitives(PrimitiveType.TriangleList, null, new ModelPrimitivesAttribute(modelAccPos, ModelSemantic.Position), (modelMaterial.AlbedoTexture != null || modelMaterial.EmissiveTexture != null) ? modelAccTexc : null, (modelMaterial.OcRoMeTexture != null) ? modelAccTexc : null, (modelMaterial.NormalTexture != null) ? modelAccTexc : null, null, new ModelPrimitivesAttribute(modelAccNormal, ModelSemantic.Normal), modelAccTangents, true, modelMaterial);
			return LoadPrimitivesResources(primitives, content.NormalResourceCache);
		}

		/// <summary>
		/// Writes six vertices per segment starting at idx and advances idx by 6 for each one;
		/// paths with fewer than two points write nothing.
		/// </summary>
		public static void createBorderVertices(DPath path, bool useVertexZ, OffsetScaleTransform transform2D, OffsetScaleTransform3D transform3D, float localExtrusionHeight, float localHeightToMeter, Vector3[] positions, Vector3[] normals, Vector2[] texc, ref int idx)
		{
			if (path.Points.Length > 1)
			{
				if (useVertexZ && !path.IsZAware)
				{
					// When heights are requested on a path without Z, a Z-aware copy is made so
					// that PointHeights can be read below.
					path = (DPath)path.CreateAdjusted(path.SpatRef, true);
				}
				
				var points = path.Points;
				var pointHeights = path.PointHeights;
				Vector2 prevPos, nextPos;
				Vector3 normal;
				float prevZ, prevTopZ, nextZ, nextTopZ, prevNZ, prevTopNZ, nextNZ, nextTopNZ;
				float sourceHeightOffset = 0;
				// A negative extrusion moves the wall's base down by its size and then builds
				// upward: a height of −5 gives a wall from z − 5 up to z.
				if (localExtrusionHeight < 0)
				{
					sourceHeightOffset = localExtrusionHeight;
					localExtrusionHeight *= -1;
				}
				if (useVertexZ)
				{
					var vertex = transform3D.Transform3D(new DVector3(points[0], pointHeights[0])).ToVector();
					prevPos = vertex.ToVector2();
					prevZ = vertex.Z + sourceHeightOffset;
					prevTopZ = prevZ + localExtrusionHeight;
				}
				else
				{
					prevPos = transform2D.Transform(points[0]).ToVector();
					prevZ = sourceHeightOffset;
					prevTopZ = prevZ + localExtrusionHeight;
				}

				// The NZ values are the heights scaled by localHeightToMeter and serve as the
				// vertical texture coordinate.
				prevNZ = prevZ * localHeightToMeter;
				prevTopNZ = prevTopZ * localHeightToMeter;
				// Without vertex heights the heights never change along the path, so the next
				// values stay copies of the first and the loop only updates positions.
				nextZ = prevZ;
				nextTopZ = prevTopZ;
				nextNZ = prevNZ;
				nextTopNZ = prevTopNZ;
				float prevTex = 0;
				float nextTex = 0;
				for (int i = 1; i < points.Length; i++)
				{
					if (useVertexZ)
					{
						var vertex = transform3D.Transform3D(new DVector3(points[i], pointHeights[i])).ToVector();
						nextPos = vertex.ToVector2();
						nextZ = vertex.Z + sourceHeightOffset;
						nextTopZ = nextZ + localExtrusionHeight;
						nextNZ = nextZ * localHeightToMeter;
						nextTopNZ = nextTopZ * localHeightToMeter;
					}
					else
					{
						nextPos = transform2D.Transform(points[i]).ToVector();
					}
					var dir = nextPos - prevPos;
					// The normal is the segment direction turned +90° in the XY plane; direction
					// (1,0) gives (0,1,0).
					normal = new Vector3(-dir.Y, dir.X, 0).NormalizedSafe();
					// The quad is split into the triangles (bottom prev, top prev, bottom next)
					// and (top prev, top next, bottom next).
					positions[idx] = new Vector3(prevPos, prevZ);
					positions[idx + 1] = new Vector3(prevPos, prevTopZ);
					positions[idx + 2] = new Vector3(nextPos, nextZ);
					positions[idx + 3] = new Vector3(prevPos, prevTopZ);
					positions[idx + 4] = new Vector3(nextPos, nextTopZ);
					positions[idx + 5] = new Vector3(nextPos, nextZ);
					normals[idx] = normal;
					normals[idx + 1] = normal;
					normals[idx + 2] = normal;
					normals[idx + 3] = normal;
					normals[idx + 4] = normal;
					normals[idx + 5] = normal;
					if (texc != null)
					{
						// U decreases by the length of each segment, so the texture runs on
						// without a break across segments: lengths 3 and 4 give U values 0, −3,
						// −7.
						nextTex = prevTex - dir.Length();
						texc[idx] = new Vector2(prevTex, prevNZ);
						texc[idx + 1] = new Vector2(prevTex, prevTopNZ);
						texc[idx + 2] = new Vector2(nextTex, nextNZ);
						texc[idx + 3] = new Vector2(prevTex, prevTopNZ);
						texc[idx + 4] = new Vector2(nextTex, nextTopNZ);
						texc[idx + 5] = new Vector2(nextTex, nextNZ);
					}
					prevPos = nextPos;
					prevTex = nextTex;
					prevZ = nextZ;
					prevTopZ = nextTopZ;
					prevNZ = nextNZ;
					prevTopNZ = nextTopNZ;
					idx += 6;
				}
			}
		}
    }
}
