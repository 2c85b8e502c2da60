/*
 * Draws one vertex buffer with a fixed material and topology in one of two ways. Draw renders a
 * single copy through the standard effect with one world matrix. DrawInstanced renders many copies
 * through the instanced effect, taking the per-instance matrices from a separate vertex buffer.
 * Both methods write the material to the effect's shared parameters before setting shaders and
 * drawing.
 */
using Vortice.Direct3D11;
using Vortice.Direct3D;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibViewer.View3D.Helpers.Rendering
{
    public class GenericInstanceRenderer<TV> : IInstanceRenderer
        where TV : unmanaged, IVertexPosition
    {
        /// <summary>
        /// Public and writable, so the material can be changed between draws; each draw call
        /// uploads whatever value it holds at that moment.
        /// </summary>
        public MaterialShaderData materialShaderData;
        private readonly StandardEffect<TV> effect;
        private readonly StandardInstancedEffect<TV, InstanceMatrix> instancedEffect;
        private readonly VertexBuffer<TV> vb;
        private readonly PrimitiveTopology primitiveTopology;

        public GenericInstanceRenderer(StandardEffect<TV> effect, StandardInstancedEffect<TV, InstanceMatrix> instancedEffect, in MaterialShaderData materialShaderData, VertexBuffer<TV> vb, PrimitiveTopology primitiveTopology)
        {
            this.effect = effect;
            this.instancedEffect = instancedEffect;
            this.materialShaderData = materialShaderData;
            this.vb = vb;
            this.primitiveTopology = primitiveTopology;
        }

        public void Draw(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, in InstanceMatrix matrixData)
        {
            effect.SharedParameters.Material.SetValue(context, materialShaderData);
            effect.SharedParameters.WorldMatrix.SetValue(context, matrixData);

            effect.SetShaders(context, primitiveTopology, effectMode);
            effect.Draw(context, vb);
        }

        public void DrawInstanced(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, VertexBuffer<InstanceMatrix> vib)
        {
            effect.SharedParameters.Material.SetValue(context, materialShaderData);

            // The shared world matrix is reset to identity so that a matrix left by an earlier
            // Draw call does not carry into the instanced draw.
            effect.SharedParameters.SetWorldMatrixToIdentity(context);

            instancedEffect.SetShadersInstanced(context, primitiveTopology, effectMode);
            instancedEffect.DrawInstanced(context, vib, vb);
        }

        /// <summary>
        /// The interface call is forwarded to the public Draw, so both paths behave the same.
        /// </summary>
        void IInstanceRenderer.Draw(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, in InstanceMatrix world)
        {
            Draw(view, context, effectMode, world);
        }
    }
}
