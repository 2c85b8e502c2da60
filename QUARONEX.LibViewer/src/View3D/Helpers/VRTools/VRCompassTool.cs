/*
 * Draws a white needle mesh, held by the session's HUD, just in front of the left hand in VR.
 * Render writes the material and a world matrix into the session's shared shader parameters, then
 * sets the position-normal-color effect's shaders and draws the needle buffer with them.
 */
using Vortice.Direct3D11;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using System.Numerics;

namespace QUARONEX.LibViewer.View3D.Helpers.VRTools
{
    public class VRCompassTool : VRTool
    {
        private readonly View3DSession session;
        private MaterialShaderData materialShaderData = new MaterialShaderData(Color3Ex.White3);

        public VRCompassTool(View3DSession session)
        {
            this.session = session;
        }

        public override void Render(ViewSettings view, ID3D11DeviceContext context, VRFrameInfo frameInfo)
        {
            SharedShaderParameters shaderParams = session.Content.SharedShaderParameters;
            shaderParams.Material.SetValue(context, materialShaderData);

            ID3D11DeviceContext immediateContext = context;
            // Both size and hand offset follow VrScale: at 75 the needle has scale 1 and sits
            // about 4.17 units along the left hand's direction.
            float scale = frameInfo.VrScale / 75.0f;
            Vector3 position = frameInfo.LocalTracking.LeftHandPosition + frameInfo.GetLeftHandDirection() * (frameInfo.VrScale / 18.0f);
            shaderParams.SetWorldMatrix(immediateContext, scale, position);

            PositionNormalColorEffect effect = session.Content.EffectPositionNormalColor;
            effect.SetShaders(context, Vortice.Direct3D.PrimitiveTopology.TriangleList, EffectModeHelpers.AsDoubleSided(EffectModeHelpers.NoShadowOrViewshed(EffectModeHelpers.NoClipPlanes(view.EffectMode))));
            effect.Draw(context, session.HUD.VbNeedle);
        }
    }
}
