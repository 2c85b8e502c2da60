/*
 * Keeps one label texture for the text 1:scale and rebuilds it through the label texture pool
 * whenever the VR world scale changes; each draw checks this first. The label is drawn either near
 * the left hand in tracking space or at the origin of a given matrix. Both paths set the world
 * matrix as they need it and leave it at identity afterwards.
 */
using System;
using System.Globalization;
using System.Numerics;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using Vortice.Direct3D11;
using HorAlign = System.Windows.Forms.HorizontalAlignment;

namespace QUARONEX.LibViewer.View3D.Helpers
{
    /// <summary>
    /// Shows the current VR world scale ("1:250") above the left hand, and in the mirror view.
    /// </summary>
    public sealed class VRScaleLabel : IDisposable
    {
        private readonly View3DSession session;
        private readonly MaterialShaderData material = new MaterialShaderData(Color3Ex.White3);
        /// <summary>
        /// NaN never compares equal, so no scale can match before the first texture is made.
        /// </summary>
        private float shownScale = float.NaN;
        private TextLabelTextureKey textureKey;
        private SharedUsage<LabelTexture> texture;

        public VRScaleLabel(View3DSession session)
        {
            this.session = session;
        }

        /// <summary>Renews the label texture when the world scale has changed since it was made.</summary>
        public void CheckScaleTexture()
        {
            var scale = session.Prop.OculusWorldScale;
            if (texture != null && scale == shownScale)
                return;
            shownScale = scale;
            MiscHelpers.Dispose(ref texture);
            // Whole numbers from 10 up, otherwise up to two decimals: 250.4 shows as 1:250 and 2.5
            // as 1:2.5.
            var text = "1:" + scale.ToString(scale >= 10 ? "0" : "0.##", CultureInfo.CurrentCulture);
            // Rendered at four times the display dpi for a sharper texture: at 96 dpi the font is
            // drawn at 384 dpi with an 8-pixel halo.
            textureKey = new TextLabelTextureKey(text, Labeling.Default, System.Drawing.Color.Black, System.Drawing.Color.White, 4 * GuiHelpers.DisplayDpi);
            texture = session.Content.LabelTexturesPool.GetTextureLabel(textureKey, SymbolCacheInstance.DefaultSymbolCacheInstance);
        }

        /// <summary>Draws the label a little above the left hand, facing the viewer.</summary>
        public void Render(ViewSettings view, ID3D11DeviceContext context, VRFrameInfo frameInfo)
        {
            // Both the offset above the hand and the label height grow with VrScale, so they keep
            // their proportion to the scaled world.
            var pos = frameInfo.LocalTracking.LeftHandPosition + new Vector3(0, 0, 0.08f * frameInfo.VrScale);
            draw(view, context, pos, frameInfo.VrScale * 0.0005f, true);
        }

        /// <summary>Draws the label at the origin of the given matrix (the mirror view's corner).</summary>
        public void Render(ViewSettings view, ID3D11DeviceContext context, in InstanceMatrix matrix)
        {
            session.Content.SharedShaderParameters.WorldMatrix.SetValue(context, matrix);
            draw(view, context, Vector3.Zero, 0.1f, false);
            // Restores identity so that later draws are not placed by this matrix.
            session.Content.SharedShaderParameters.SetWorldMatrixToIdentity(context);
        }

        private void draw(ViewSettings view, ID3D11DeviceContext context, Vector3 localPos, float heightFactor, bool resetWorldMatrix)
        {
            CheckScaleTexture();
            var ssp = session.Content.SharedShaderParameters;
            // Only the hand variant resets here, because its position is given directly; the
            // matrix variant has already set its own world matrix.
            if (resetWorldMatrix)
                ssp.SetWorldMatrixToIdentity(context);
            ssp.Material.SetValue(context, material);
            session.Content.DrawLabel(SymbolCacheInstance.DefaultSymbolCacheInstance, view, EffectModeHelpers.WithAlphaBlending(view.EffectMode), context,
                textureKey, texture.Resource, localPos, heightFactor, 0, Vector3.Zero, HorAlign.Center, true, false);
        }

        public void Dispose()
        {
            MiscHelpers.Dispose(ref texture);
        }
    }
}
