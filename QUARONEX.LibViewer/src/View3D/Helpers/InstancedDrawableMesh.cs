/*
 * Pairs one vertex buffer, and in the indexed variant one index buffer, with two effects, so a
 * mesh can be drawn once or many times from a per-instance buffer. SetShaders and Draw go through
 * Effect, while SetShadersInstanced and DrawInstanced go through InstancedEffect. Both shader
 * setters OR the mesh's own Sidedness into the mode the caller passes. The meshes dispose their
 * buffers but not the effects they reference.
 */
using System;
using System.Numerics;
using QUARONEX.LibViewer.View3D.Effects;
using Vortice.Direct3D11;
using Vortice.Direct3D;

namespace QUARONEX.LibViewer.View3D.Helpers {
    public sealed class InstancedDrawableMesh<TV, TE, TI, TIE> : IInstancedDrawableMesh<TI>
            where TV : unmanaged, IVertex
            where TE : EffectBase<TV>, IStandardEffect
            where TI : unmanaged, IInstance
            where TIE : InstancedEffectBase<TV, TI>, IStandardInstancedEffect {

        public readonly TE Effect;
        public readonly TIE InstancedEffect;
        public readonly PrimitiveTopology PrimitiveTopology;
        public readonly EffectMode Sidedness;
        public readonly VertexBuffer<TV> VertexBuffer;

        public InstancedDrawableMesh(TE effect, TIE instancedEffect, PrimitiveTopology primitiveTopology, EffectMode sidedness, VertexBuffer<TV> vertexBuffer) {
            this.Effect = effect;
            this.InstancedEffect = instancedEffect;
            this.PrimitiveTopology = primitiveTopology;
            this.Sidedness = sidedness;
            this.VertexBuffer = vertexBuffer;
        }

        /// <summary>
        /// Counts vertex bytes only: 1,000 vertices of 32 bytes give 32,000.
        /// </summary>
        public int ResourceSizeInBytes => VertexBuffer.ElementSize * VertexBuffer.ElementCount;

        public void SetShaders(ID3D11DeviceContext context, EffectMode mode) {
            // Because Sidedness is OR-ed in, the mesh's sidedness bits are set whatever mode the
            // caller passes.
            Effect.SetShaders(context, PrimitiveTopology, mode | Sidedness);
        }

        public void SetShadersInstanced(ID3D11DeviceContext context, EffectMode mode) {
            InstancedEffect.SetShadersInstanced(context, PrimitiveTopology, mode | Sidedness);
        }

        public void Draw(ID3D11DeviceContext context) {
            Effect.Draw(context, VertexBuffer);
        }

        /// <summary>
        /// vib supplies one TI record per instance, while this mesh's VertexBuffer supplies the
        /// shared geometry.
        /// </summary>
        public void DrawInstanced(ID3D11DeviceContext context, VertexBuffer<TI> vib) {
            InstancedEffect.DrawInstanced(context, vib, this.VertexBuffer);
        }

        /// <summary>
        /// Releases only the vertex buffer; Effect and InstancedEffect are not disposed here.
        /// </summary>
        public void Dispose() {
            VertexBuffer.Dispose();
        }
    }

    /// <summary>
    /// Works like InstancedDrawableMesh but draws through IndexBuffer. It is unsealed and uses the
    /// protected Dispose(bool) pattern for subclasses.
    /// </summary>
    public class IndexedInstancedDrawableMesh<TV, TE, TI, TIE> : IInstancedDrawableMesh<TI>
            where TV : unmanaged, IVertex
            where TE : EffectBase<TV>, IStandardEffect
            where TI : unmanaged, IInstance
            where TIE : InstancedEffectBase<TV, TI>, IStandardInstancedEffect {
        public readonly TE Effect;
        public readonly TIE InstancedEffect;
        public readonly PrimitiveTopology PrimitiveTopology;
        public readonly EffectMode Sidedness;
        public readonly VertexBuffer<TV> VertexBuffer;
        public readonly IndexBuffer IndexBuffer;

        public IndexedInstancedDrawableMesh(TE effect, TIE instancedEffect, PrimitiveTopology primitiveTopology, EffectMode sidedness, VertexBuffer<TV> vertexBuffer, IndexBuffer indexBuffer) {
            this.Effect = effect;
            this.InstancedEffect = instancedEffect;
            this.PrimitiveTopology = primitiveTopology;
            this.Sidedness = sidedness;
            this.VertexBuffer = vertexBuffer;
            this.IndexBuffer = indexBuffer;
        }

        /// <summary>
        /// Adds index bytes to vertex bytes: 1,000 vertices of 32 bytes plus 3,000 indices of 4
        /// bytes give 32,000 + 12,000 = 44,000.
        /// </summary>
        public int ResourceSizeInBytes => VertexBuffer.ElementSize * VertexBuffer.ElementCount + IndexBuffer.ElementSize * IndexBuffer.ElementCount;

        public void SetShaders(ID3D11DeviceContext context, EffectMode mode) {
            Effect.SetShaders(context, PrimitiveTopology, mode | Sidedness);
        }

        public void SetShadersInstanced(ID3D11DeviceContext context, EffectMode mode) {
            InstancedEffect.SetShadersInstanced(context, PrimitiveTopology, mode | Sidedness);
        }

        public void Draw(ID3D11DeviceContext context) {
            Effect.DrawIndexed(context, VertexBuffer, IndexBuffer);
        }

        public void DrawInstanced(ID3D11DeviceContext context, VertexBuffer<TI> vib) {
            InstancedEffect.DrawIndexedInstanced(context, vib, this.VertexBuffer, this.IndexBuffer);
        }

        public void Dispose() {
            Dispose(true);
            // Although no finalizer is declared here, SuppressFinalize keeps a subclass that adds
            // one from being finalized after disposal.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                VertexBuffer.Dispose();
                IndexBuffer.Dispose();
            }
        }
    }

    /// <summary>
    /// Fixes the effect types to StandardEffect and StandardInstancedEffect and narrows TV to
    /// vertices that carry a position.
    /// </summary>
    public class IndexedStandardEffectInstancedDrawableMesh<TV, TI> : IndexedInstancedDrawableMesh<TV, StandardEffect<TV>, TI, StandardInstancedEffect<TV, TI>>
            where TV : unmanaged, IVertexPosition
            where TI : unmanaged, IInstance {

        public IndexedStandardEffectInstancedDrawableMesh(StandardEffect<TV> effect, StandardInstancedEffect<TV, TI> instancedEffect, PrimitiveTopology primitiveTopology, EffectMode sidedness, VertexBuffer<TV> vertexBuffer, IndexBuffer indexBuffer)
            : base(effect, instancedEffect, primitiveTopology, sidedness, vertexBuffer, indexBuffer) {
        }
    }
}
