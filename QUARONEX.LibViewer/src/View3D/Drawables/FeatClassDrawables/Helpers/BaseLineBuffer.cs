/*
 * Draws a line buffer placed at a world origin, once at its base and, when an extrusion height is
 * set, again lifted by that height. Render lets the subclass prepare its shader, turns Origin into
 * a position relative to the view origin, sets that as the world matrix and calls the subclass's
 * Draw for each copy. RenderItem runs the same path with the buffer's own symbol mode and no
 * override material.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using System.Numerics;
using Vortice.Direct3D11;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables.Helpers
{
    public abstract class BaseLineBuffer<TE, TV>
                                : ILineBuffer
          where TE : EffectBase<TV>
        where TV : unmanaged, IVertexPosition

    {
        protected readonly TE Effect;
        protected readonly DVector3 Origin;

        protected BaseLineBuffer(TE effect, DVector3 origin, DrawSymbolMode drawSymbolMode, float extrusionHeight)
        {
            Effect = effect;
            Origin = origin;
            DrawSymbolMode = drawSymbolMode;
            ExtrusionHeight = extrusionHeight;
        }

        /// <summary>
        /// Returning false skips the whole render call, so no world matrix is set and Draw is never
        /// reached.
        /// </summary>
        protected abstract bool PrepareShader(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, Boxed<MaterialShaderData> overrideMaterial);
        protected abstract void Draw(ID3D11DeviceContext context);



        public void Render(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, Boxed<MaterialShaderData> overrideMaterial, DrawSymbolMode drawSymbolMode)
        {
            if (!PrepareShader(view, context, effectMode, overrideMaterial)) return;
            
            var parameters = Effect.SharedParameters;
            var posLocal = view.Transform.getLocalFromWorld(in view.vOrigin, in Origin);

            {
                // With zero height there is only one copy, and it is drawn whatever the Bottom
                // flag says; e.g. height 5 with mode Top draws only the raised copy, while
                // Bottom|Top draws two.
                if (ExtrusionHeight == 0 || (drawSymbolMode & DrawSymbolMode.Bottom) != 0)
                {
                    parameters.SetWorldMatrix(context, in posLocal);
                    Draw(context);
                }

                if (ExtrusionHeight != 0 && (drawSymbolMode & DrawSymbolMode.Top) != 0)
                {
                    // Reuses the same geometry, lifted by ExtrusionHeight along Z.
                    posLocal = posLocal.AddedZ(ExtrusionHeight);
                    parameters.SetWorldMatrix(context, in posLocal);
                    Draw(context);
                }
            }
        }



        public void RenderItem(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode)
        {
            Render(view, context, effectMode, null, DrawSymbolMode);
        }


        public abstract void Dispose();

        public DrawSymbolMode DrawSymbolMode { get; }
        public float ExtrusionHeight { get; }

        public abstract bool Intersects(ViewSettings view, in Ray lray, ref float closestDist, ref Vector3 location, DrawSymbolMode drawSymbolMode);

    }
}
