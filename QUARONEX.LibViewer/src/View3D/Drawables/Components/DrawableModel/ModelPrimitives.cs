/*
 * Holds one drawable group of model primitives: vertex attributes that share one primitive type,
 * along with the material, the GPU resource and the derived counts. The constructor takes the
 * attributes and derives point, line or triangle counts from the position index count. Triangles,
 * LineSegments and Points pin the position data and its indices, and yield positions in index
 * order. Those enumerations feed the cached bounding box, ray and frustum hit tests, and the 2D
 * GDI drawing. GPU drawing needs CreateResources to be called first; until then, and after
 * DisposeResources, Draw and DrawInstanced do nothing.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Mathematics;
using QUARONEX.LibGo.Xml;
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Runtime.CompilerServices;
using Vortice.Direct3D11;
using Vortice.DXGI;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel
{
    public class ModelPrimitives
    {
        public readonly PrimitiveType PrimitiveType;
        public readonly PolyInfo PolyInfo;

        public readonly ModelPrimitivesAttribute Positions;
        public readonly ModelPrimitivesAttribute ColorTexCoords;
        /// <summary>
        /// Texture coordinates for the packed occlusion, roughness and metalness lookup.
        /// </summary>
        public readonly ModelPrimitivesAttribute OcRoMeTexCoords; // ocRo, ocMe (occlusion, roughness, metalness)
        public readonly ModelPrimitivesAttribute NormalTexCoords;
        public readonly ModelPrimitivesAttribute Colors;
        public readonly ModelPrimitivesAttribute Normals;
        public readonly ModelPrimitivesAttribute Tangents;
        /// <summary>
        /// Tri-state cache for HasSameIndexData(): null means not yet computed. The constructor may
        /// supply a known answer.
        /// </summary>
        private bool? hasSameIndices;

        /// <summary>
        /// Created lazily by CreateResources and released by DisposeResources. When null, the draw
        /// calls are skipped.
        /// </summary>
        private ModelPrimitivesResource resource = null;

        /// <summary>
        /// The BoundingBox (in local coordinates) of this group of vertices.
        /// </summary>
        private Boxed<BoundingBox> cachedBBox;

        public BoundingBox BBox
        {
            // The first read computes the box and caches it; later reads reuse it.
            get { computeBBox(); return cachedBBox.Value; }
        }

        /// <summary>
        /// Spans only the vertices the position indices reference, so vertices that no index
        /// reaches are left out. If there are no indices, min stays at float.MaxValue and max at
        /// float.MinValue, which gives an inverted box. The result is cached, so later changes to
        /// the position data are not picked up.
        /// </summary>
        private void computeBBox()
        {
            if (cachedBBox == null)
            {
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);

                // Both spans pin memory and must be disposed, which the using blocks handle.
                using (var vectorSpan = Positions.Accessor.CreatePinnedSpan<Vector3>())
                {
                    using (var indexSpan = Positions.CreatePinnedIndicesSpan())
                    {
                        for (int i = 0; i < indexSpan.Count; i++)
                        {
                            int idx = indexSpan[i];
                            ref Vector3 v = ref vectorSpan[idx];
                            min = Vector3.Min(min, v);
                            max = Vector3.Max(max, v);
                        }
                    }
                }

                var box = new BoundingBox(min, max);
                cachedBBox = new Boxed<BoundingBox>(ref box);
            }
        }

        /// <summary>
        /// Only the count that matches PrimitiveType is set; the other two stay zero. The
        /// enumerations and Draw2D use this to pick which path to run.
        /// </summary>
        public readonly int PointCount;
        public readonly int TriangleCount;
        public readonly int LineCount;

        public ModelMaterial Material
        {
            get;
            set;
        }

        /// <summary>
        /// Passing cachedBBox or hasSameIndices supplies values that are already known, so they are
        /// not computed again later. A null value leaves them to be computed on demand.
        /// </summary>
        public ModelPrimitives(PrimitiveType primitiveType, PolyInfo polyInfo, ModelPrimitivesAttribute positions, ModelPrimitivesAttribute colorTexCoords, ModelPrimitivesAttribute ocRoMeTexCoords, ModelPrimitivesAttribute normalTexCoords,
            ModelPrimitivesAttribute colors, ModelPrimitivesAttribute normals, ModelPrimitivesAttribute tangents, bool? hasSameIndices, ModelMaterial material, Boxed<BoundingBox> cachedBBox = null)
        {
            this.PrimitiveType = primitiveType;
            this.PolyInfo = polyInfo;
            this.Positions = positions;
            this.ColorTexCoords = colorTexCoords;
            this.OcRoMeTexCoords = ocRoMeTexCoords;
            this.NormalTexCoords = normalTexCoords;
            this.Colors = colors;
            this.Normals = normals;
            this.Tangents = tangents;
            this.hasSameIndices = hasSameIndices;
            this.cachedBBox = cachedBBox;

            // Uses the index count if position indices exist, else the vertex count.
            int idxCount = Positions.GetIndexCount();
            switch (this.PrimitiveType)
            {
                case PrimitiveType.PointList:
                    PointCount = idxCount;
                    break;
                // Each pair of indices is one line; 7 indices give 3 lines, and the odd index is
                // dropped.
                case PrimitiveType.LineList:
                    LineCount = idxCount / 2;
                    break;
                // Consecutive indices are joined: 5 indices give 4 lines.
                case PrimitiveType.LineStrip:
                    LineCount = idxCount - 1;
                    break;
                // Like a strip plus a closing segment back to the first vertex: 5 indices give 5
                // lines.
                case PrimitiveType.LineLoop:
                    LineCount = idxCount;
                    break;
                case PrimitiveType.TriangleList:
                    TriangleCount = idxCount / 3;
                    break;
                // After the first two indices, each further index adds a triangle: 6 indices give
                // 4 triangles.
                case PrimitiveType.TriangleStrip:
                    TriangleCount = idxCount - 2;
                    break;
                case PrimitiveType.TriangleFan:
                    TriangleCount = idxCount - 2;
                    break;
                // Polygon lists take their triangle count from PolyInfo, because polygons of
                // different sizes contribute different numbers of triangles.
                case PrimitiveType.PolyList:
                    TriangleCount = PolyInfo.TriangleCount;
                    break;
                default:
                    throw new NotSupportedException($"PrimitiveType '{this.PrimitiveType} not supported.");
            }

            this.Material = material;
            // The position data and its indices are read on the CPU by the bounding box, the hit
            // tests and Draw2D, so their buffer views are flagged for hit testing.
            Positions.Accessor.BufferView.SetNeededForHitTest();
            Positions.Indices?.Accessor.BufferView.SetNeededForHitTest();
        }

        /// <summary>
        /// An iterator: the spans are pinned when enumeration starts and released when it ends or
        /// the enumerator is disposed. Each triangle is returned as a copy of three positions, not
        /// as indices.
        /// </summary>
        public IEnumerable<TrianglePos> Triangles
        {
            get
            {
                if (TriangleCount > 0)
                {
                    using (var vSpan = Positions.Accessor.CreatePinnedSpan<Vector3>())
                    using (var iSpan = Positions.CreatePinnedIndicesSpan())
                    {
                        TrianglePos triangle;

                        if (this.PrimitiveType == PrimitiveType.TriangleList)
                        {
                            for (int i = 0; i < iSpan.Count; i += 3)
                            {
                                triangle.A = vSpan[iSpan[i + 0]];
                                triangle.B = vSpan[iSpan[i + 1]];
                                triangle.C = vSpan[iSpan[i + 2]];
                                yield return triangle;
                            }
                        }
                        else if (this.PrimitiveType == PrimitiveType.TriangleStrip)
                        {
                            triangle.A = vSpan[iSpan[0]];
                            triangle.B = vSpan[iSpan[1]];

                            for (int i = 2; i < iSpan.Count; ++i)
                            {
                                triangle.C = vSpan[iSpan[i]];

                                yield return triangle;

                                triangle.A = triangle.B;
                                triangle.B = triangle.C;
                            }
                        }
                        else if (this.PrimitiveType == PrimitiveType.TriangleFan)
                        {
                            triangle.A = vSpan[iSpan[0]];
                            triangle.B = vSpan[iSpan[1]];

                            for (int i = 2; i < iSpan.Count; ++i)
                            {
                                triangle.C = vSpan[iSpan[i]];

                                yield return triangle;

                                triangle.B = triangle.C;
                            }
                        }
                        else if (this.PrimitiveType == PrimitiveType.PolyList)
                        {
                            int idx = 0;

                            var vertCountPerPoly = PolyInfo.VertCountPerPoly;
                            for (int p = 0; p < PolyInfo.VertCountPerPoly.Length; p++)
                            {
                                var vcnt = vertCountPerPoly[p];

                                if (vcnt > 2) // ignore Point and Line PolyTypes
                                {
                                    int idxA = iSpan[idx + 0];
                                    int idxB = iSpan[idx + 1];
                                    triangle.A = vSpan[idxA];
                                    triangle.B = vSpan[idxB];

                                    for (int i = 2; i < vcnt; i++)
                                    {
                                        var idxC = iSpan[idx + i];
                                        triangle.C = vSpan[idxC];

                                        yield return triangle;

                                        triangle.B = triangle.C;
                                    }
                                }

                                // This advances even for polygons that were skipped, so the
                                // following polygons still start at the right index.
                                idx += vcnt;
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// An iterator, like Triangles, that yields line segments as pairs of positions. LineCount
        /// must be positive for it to read anything.
        /// </summary>
        public IEnumerable<LineSegmentPos> LineSegments
        {
            get
            {
                if (LineCount > 0)
                {
                    using (var vSpan = Positions.Accessor.CreatePinnedSpan<Vector3>())
                    using (var iSpan = Positions.CreatePinnedIndicesSpan())
                    {
                        LineSegmentPos lineSegment;

                        if (this.PrimitiveType == PrimitiveType.LineList)
                        {
                            for (int i = 0; i < iSpan.Count; i += 2)
                            {
                                lineSegment.A = vSpan[iSpan[i + 0]];
                                lineSegment.B = vSpan[iSpan[i + 1]];
                                yield return lineSegment;
                            }
                        }
                        else if (this.PrimitiveType == PrimitiveType.LineStrip)
                        {
                            lineSegment.B = vSpan[iSpan[0]];

                            for (int i = 1; i < iSpan.Count; ++i)
                            {
                                lineSegment.A = lineSegment.B;
                                lineSegment.B = vSpan[iSpan[i]];

                                yield return lineSegment;
                            }
                        }
                        else if (this.PrimitiveType == PrimitiveType.LineLoop)
                        {
                            lineSegment.B = vSpan[iSpan[0]];

                            for (int i = 1; i < iSpan.Count; ++i)
                            {
                                lineSegment.A = lineSegment.B;
                                lineSegment.B = vSpan[iSpan[i]];

                                yield return lineSegment;
                            }

                            lineSegment.A = lineSegment.B;
                            lineSegment.B = vSpan[iSpan[0]];

                            yield return lineSegment;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Yields the indexed positions in order; a vertex that is indexed twice is yielded twice.
        /// </summary>
        public IEnumerable<Vector3> Points
        {
            get
            {
                if (PointCount > 0)
                {
                    using (var vSpan = Positions.Accessor.CreatePinnedSpan<Vector3>())
                    using (var iSpan = Positions.CreatePinnedIndicesSpan())
                    {
                        for (int i = 0; i < iSpan.Count; i++)
                        {
                            yield return vSpan[iSpan[i]];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports whether every attribute present uses the same index data as Positions. A
        /// renderer can then bind all attributes with a single index list. The answer is computed
        /// once and cached in hasSameIndices.
        /// </summary>
        public bool HasSameIndexData()
        {
            if (hasSameIndices == null)
            {
                bool same = HasSameIndexData(Positions, ColorTexCoords) &&
                            HasSameIndexData(Positions, OcRoMeTexCoords) &&
                        HasSameIndexData(Positions, NormalTexCoords) &&
                        HasSameIndexData(Positions, Colors) &&
                        HasSameIndexData(Positions, Normals) &&
                        HasSameIndexData(Positions, Tangents);
                hasSameIndices = same;
            }

            return hasSameIndices.Value;
        }

        /// <summary>
        /// Checks run from cheapest to most costly. A missing pb counts as the same. Next come the
        /// same index object, one side unindexed, the same accessor, and unequal counts. Span
        /// equality then tests for the same memory with matching format and stride. Only after all
        /// of these are the indices compared one by one.
        /// </summary>
        public static bool HasSameIndexData(ModelPrimitivesAttribute pa, ModelPrimitivesAttribute pb)
        {
            if (pb == null)
                return true;

            ModelPrimitivesIndices ia = pa.Indices;
            ModelPrimitivesIndices ib = pb.Indices;

            if (ia == ib)
            {
                return true;
            }

            if (ia == null || ib == null)
            {
                return false;
            }

            var aa = ia.Accessor;
            var ab = ib.Accessor;

            if (aa == ab)
            {
                return true;
            }

            if (pa.Accessor.Count != pb.Accessor.Count || aa.Count != ab.Count)
            {
                return false;
            }

            // Span == is true only when both spans start at the same memory and have the same
            // length; the contents are not compared.
            if (aa.Format == ab.Format && aa.ByteStride == ab.ByteStride && aa.GetSpan() == ab.GetSpan())
            {
                return true;
            }

            using (var sa = ia.CreatePinnedSpan())
            using (var sb = ib.CreatePinnedSpan())
            {
                for (int i = 0; i < sa.Count; i++)
                {
                    if (sa[i] != sb[i])
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public void Draw(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode)
        {
            // The material's extra effect flags are ORed into the requested mode before drawing.
            resource?.Effect.Draw(view, context, resource, effectMode | Material.AdditionalEffectFlags);
        }

        public void DrawInstanced(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, VertexBuffer<InstanceMatrix> vib)
        {
            resource?.Effect.DrawInstanced(view, context, resource, effectMode | Material.AdditionalEffectFlags, vib);
        }

        /// <summary>
        /// Does nothing if resources already exist. bufferBytesLoaded is passed on so that the
        /// resource constructor can add the bytes it uploads.
        /// </summary>
        public void CreateResources(ResourceCache cache, ImportErrorLogger importErrorLogger, ref long bufferBytesLoaded)
        {
            if (resource == null)
            {
                resource = new ModelPrimitivesResource(this, cache, importErrorLogger, ref bufferBytesLoaded);
            }
        }

        public void DisposeResources()
        {
            if (resource != null)
            {
                resource.Dispose();
                resource = null;
            }
        }

        #region Model.Intersects

        /// <summary>
        /// tRay must be in this group's local coordinates. maxDist is both the search limit and the
        /// result: on a hit it is lowered to the nearest distance found. For example, with maxDist
        /// 10 and triangles hit at 7 and 4, the method returns true and maxDist becomes 4.
        /// </summary>
        public bool Intersects(in Ray tRay, ref float maxDist)
        {
            bool ret = false;
            float t;

            // The box test is a quick rejection and is used only once BBox has been computed;
            // otherwise every triangle is tested.
            if (cachedBBox == null || (Collision.RayIntersectsBox(tRay, cachedBBox.Value, out t) && t <= maxDist))
            {
                var tris = Triangles;

                if (tris != null)
                {
                    foreach (var tri in tris)
                    {
                        if (Collision.RayIntersectsTriangle(tRay, tri.A, tri.B, tri.C, out t) && t <= maxDist)
                        {
                            ret = true;
                            maxDist = t;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Each triangle is moved into world space with world before it is tested against the
        /// frustum. The method returns true on the first triangle that intersects.
        /// </summary>
        public bool IntersectsFrustum(in BoundingFrustumEx frustum, in Ray centerRay, in Matrix4x4 world)
        {
            var tris = Triangles;

            if (tris != null)
            {
                TrianglePos tp;
                TrianglePos t;

                foreach (var v in tris)
                {
                    tp = v;

                    Vector3Ex.TransformCoordinate(ref tp.A, in world, out t.A);
                    Vector3Ex.TransformCoordinate(ref tp.B, in world, out t.B);
                    Vector3Ex.TransformCoordinate(ref tp.C, in world, out t.C);

                    if (Collision.FrustumIntersectsTriangle(frustum, centerRay, t.A, t.B, t.C))
                        return true;
                }
            }

            return false;
        }

        #endregion

        #region IDraw2D Member

        /// <summary>
        /// Draws a flat outline with GDI, using only the X and Y of the world-transformed
        /// positions; Z is dropped. Triangles are drawn as closed outlines, lines as segments, and
        /// points as symbols.
        /// </summary>
        public void Draw2D(DrawMapInfo mapInfo, Renderer renderer, Symbology symbology, in Matrix4x4 world)
        {
            if (TriangleCount > 0)
            {
                var tris = Triangles;

                System.Drawing.PointF[] pts = new System.Drawing.PointF[4];
                System.Drawing.Graphics graphics = renderer.UseGDI();
                GdiSymbology symb = symbology.GetGdiSymbology(renderer.GetSymbolSettings(mapInfo.DPI));

                TrianglePos tp;
                TrianglePos t;

                foreach (var v in tris)
                {
                    tp = v;

                    Vector3Ex.TransformCoordinate(ref tp.A, in world, out t.A);
                    Vector3Ex.TransformCoordinate(ref tp.B, in world, out t.B);
                    Vector3Ex.TransformCoordinate(ref tp.C, in world, out t.C);

                    pts[0].X = t.A.X;
                    pts[0].Y = t.A.Y;

                    pts[1].X = t.B.X;
                    pts[1].Y = t.B.Y;

                    pts[2].X = t.C.X;
                    pts[2].Y = t.C.Y;
                    // The fourth point repeats the first to close the triangle outline.
                    pts[3] = pts[0];

                    symb.LinePen.DrawRing(graphics, mapInfo, pts);
                }
            }

            if (LineCount > 0)
            {
                var lss = LineSegments;
                System.Drawing.Graphics graphics = renderer.UseGDI();
                GdiSymbology symb = symbology.GetGdiSymbology(renderer.GetSymbolSettings(mapInfo.DPI));

                Vector3 vA;
                Vector3 vB;

                foreach (var v in lss)
                {
                    var ls = v;

                    Vector3Ex.TransformCoordinate(ref ls.A, in world, out vA);
                    Vector3Ex.TransformCoordinate(ref ls.B, in world, out vB);

                    symb.LinePen.DrawLine(graphics, mapInfo, vA.X, vA.Y, vB.X, vB.Y);
                }
            }

            if (PointCount > 0)
            {
                GdiSymbology symb = symbology.GetGdiSymbology(renderer.GetSymbolSettings(mapInfo.DPI));

                // Points are drawn only if the symbology provides a point symbol.
                if (symb.PointSymbol != null)
                {
                    var points = Points;

                    System.Drawing.Graphics graphics = renderer.UseGDI();
                    Vector3 p;

                    foreach (var v in points)
                    {
                        Vector3Ex.TransformCoordinate(v, world, out p);
                        symb.PointSymbol.DrawSymbol(graphics, p.X, p.Y);
                    }
                }
            }
        }

        #endregion
    }
}
