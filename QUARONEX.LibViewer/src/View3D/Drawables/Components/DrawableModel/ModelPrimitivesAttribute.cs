/*
 * Ties one vertex attribute, made of an accessor and a semantic, to an optional index list.
 * Building one flags its buffer view for use as a vertex buffer. With no indices, the index
 * helpers act as if the vertices were used in order 0..Count-1. CreateStraightCopy removes
 * indexing by copying elements in index order.
 */
using QUARONEX.LibViewer.View3D.Helpers;
using System.Buffers;
using Vortice.Direct3D11;
using Vortice.DXGI;

namespace QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel
{
    public class ModelPrimitivesAttribute
    {
        public readonly ModelAccessor Accessor;
        public readonly ModelSemantic Semantic;
        public readonly ModelPrimitivesIndices Indices;

        public ModelPrimitivesAttribute(ModelAccessor accessor, ModelSemantic semantic, ModelPrimitivesIndices indices = null)
        {
            this.Accessor = accessor;
            this.Semantic = semantic;
            this.Accessor.BufferView.AddBindFlag(BindFlags.VertexBuffer);
            this.Indices = indices;
        }

        /// <summary>
        /// Draw counts: the number of indices if present, else the number of vertices.
        /// </summary>
        public int GetIndexCount()
        {
            return Indices?.Accessor.Count ?? Accessor.Count;
        }

        /// <summary>
        /// The returned span pins memory and must be disposed. With no indices it is an identity
        /// span that has no backing memory.
        /// </summary>
        public ModelPrimitivesIndicesSpan CreatePinnedIndicesSpan()
        {
            if (Indices != null)
            {
                return Indices.CreatePinnedSpan();
            }
            else
            {
                return new ModelPrimitivesIndicesSpan(Accessor.Count);
            }
        }

        /// <summary>
        /// The attribute without indices: each indexed element copied in index order into a new,
        /// tightly packed buffer view.
        /// </summary>
        public ModelPrimitivesAttribute CreateStraightCopy(IDisposablesList disposables)
        {
            // For example, indices [2,0,2] with 12-byte elements give a 36-byte buffer holding
            // elements 2, 0 and 2. The source is read at ByteStride spacing, and the copy is
            // written packed at the element size.
            using var indices = CreatePinnedIndicesSpan();
            int size = Accessor.ElementSizeInBytes;
            var view = disposables.RegisterDisposable(new ModelBufferView(size * indices.Count, size));
            var source = Accessor.GetSpan();
            var target = view.GetSpan();
            for (int i = 0; i < indices.Count; i++)
                source.Slice(indices[i] * Accessor.ByteStride, size).CopyTo(target.Slice(i * size, size));
            return new ModelPrimitivesAttribute(new ModelAccessor(view, 0, Accessor.Format, indices.Count, size), Semantic, null);
        }
    }
}
