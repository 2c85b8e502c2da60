/*
 * Shows a stack of VR pages as a textured panel on the left controller. The top page's WinForms
 * control is rendered into a bitmap and uploaded as a texture. A right-hand pointer press that
 * hits the panel becomes a left mouse click in control pixels for the top page. That page may push
 * a new page, close itself or ask for a redraw. Size changes of the top control rebuild the quad
 * and bitmap, the texture is recreated lazily on the next Render, and input that misses the panel
 * goes to the pages from top to bottom.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Numerics;
using System.Windows.Forms;
using Vortice.Direct3D;
using Vortice.Direct3D11;
using Vortice.Mathematics;
using QUARONEX.LibGo.Data.DirectXTex;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Helpers.VRPages;
using QUARONEX.LibViewer.View3D.Mathematics;
using Size = System.Drawing.Size;

using Color = System.Drawing.Color;
namespace QUARONEX.LibViewer.View3D.Helpers.VRTools
{
    public sealed class VRPageManager : VRTool
    {
        private readonly View3DSession session;
        private VRPage mainPage;
        private readonly List<VRPage> activePages;

        /// <summary>
        /// The last entry is the page shown and clicked. The list always holds mainPage, because
        /// pops stop at one entry.
        /// </summary>
        private VRPage ActivePage => activePages[^1];

        private MaterialShaderData materialData;
        /// <summary>
        /// CPU-side image of the control with a black border; it is dropped whenever the control
        /// size changes.
        /// </summary>
        private Bitmap? userControlBitmap;
        private readonly float vOffset = 0.004f;
        private readonly VertexPositionNormalTexture[] mapVerts = new VertexPositionNormalTexture[4];
        private VertexBuffer<VertexPositionNormalTexture>? mapBuffer = null;
        private ShaderResourceView<ID3D11Texture2D>? texture = null;
        private bool textureIsInvalid = true;
        /// <summary>
        /// Last measured control size. textureFullSize adds textureBorder on each side, and size is
        /// the panel width in grip space.
        /// </summary>
        private Size userControlSize;
        private Size textureFullSize;
        private int textureBorder;
        float size;
        /// <summary>
        /// Frame time of the previous panel click, compared against doubleClickTime; starts at -1.
        /// </summary>
        private double lastClick = -1;
        private readonly double doubleClickTime;

        /// <summary>
        /// Panel material shared with VRMap2D: mostly diffuse with a smaller emissive part, opaque
        /// and non-metallic.
        /// </summary>
        public static MaterialShaderData CreateMaterial(float difPart = 0.6f, float emissivePart = 0.25f)
        {
            return new MaterialShaderData
            {
                AlbedoFactor = new Color3(difPart),
                OpacityFactor = 1.0f,
                EmissiveFactor = new Color3(emissivePart),
                AlphaClipOff = 0.1f,
                OcclusionFactor = 1.0f,
                RoughnessFactor = 0.5f,
                MetallicFactor = 0,
                NormalMapScale = 1,
            };
        }

        public VRPageManager(View3DSession session, VRPage mainPage)
        {
            this.session = session;
            this.mainPage = mainPage;
            this.mainPage.Parent = this;
            activePages = new List<VRPage>() { mainPage };
            materialData = CreateMaterial();
            textureBorder = 2;
            // Runs before the first Render, so sizes, vertices and the buffer exist by then.
            CheckUserControlSize();
            texture = TextureHelpers.createConstantTexture2D(session.D3dDevice, new RGBA(128, 128, 128, 255), 2, 2);
            // DoubleClickTime is in milliseconds, and dividing by 1000 gives seconds to compare
            // with FrameTiming differences.
            doubleClickTime = SystemInformation.DoubleClickTime / 1000d;
        }

        /// <summary>
        /// Same hand-attached placement as VRMap2D uses, without the xOffset shift. The quad spans
        /// local X 0..1, so scaling by size and shifting by -size/2 centres it on the hand.
        /// </summary>
        public void GetMapMatrix(VRFrameInfo frameInfo, out InstanceMatrix mapMatrix)
        {
            Matrix4x4 matrix = Matrix4x4.CreateRotationX(-MathF.PI / 2) *
                Matrix4x4.CreateScale(size) * Matrix4x4.CreateTranslation(-size / 2, vOffset, -0.026f)
                * frameInfo.LocalTracking.LeftHandGripOrientation *
                Matrix4x4.CreateScale(frameInfo.VrScale) * Matrix4x4.CreateTranslation(
                    frameInfo.LocalTracking.LeftHandPosition);

            InstanceMatrix.Create(in matrix, out mapMatrix);
        }

        /// <summary>
        /// Rebuilds geometry only when the top control's size changes. A 400x300 control with
        /// border 2 gives a 404x304 texture, a size of 0.404 at DPI scaling 1 and a ratio of
        /// 304/404 ≈ 0.752, so the quad spans 1 by 0.752.
        /// </summary>
        private void CheckUserControlSize()
        {
            var userControl = ActivePage.UserControl;
            if (userControl!.Size != userControlSize)
            {
                textureIsInvalid = true;
                userControlSize = userControl.Size;
                textureFullSize = new Size(userControlSize.Width + 2 * textureBorder, userControlSize.Height + 2 * textureBorder);
                size = textureFullSize.Width * 0.001f / GuiHelpers.DpiScaling;
                float ratio = (float)textureFullSize.Height / textureFullSize.Width;
                mapVerts[0] = new VertexPositionNormalTexture(new Vector3(0, ratio, 0), new Vector3(0, 0, 1), new Vector2(0, 0));
                mapVerts[1] = new VertexPositionNormalTexture(new Vector3(0, 0, 0), new Vector3(0, 0, 1), new Vector2(0, 1));
                mapVerts[2] = new VertexPositionNormalTexture(new Vector3(1, ratio, 0), new Vector3(0, 0, 1), new Vector2(1, 0));
                mapVerts[3] = new VertexPositionNormalTexture(new Vector3(1, 0, 0), new Vector3(0, 0, 1), new Vector2(1, 1));
                mapBuffer?.Dispose();
                mapBuffer = VertexBuffer.New(session.D3dDevice, mapVerts);
                (userControlBitmap as IDisposable)?.Dispose();
                // The bitmap is dropped so that CheckTexture allocates one at the new size.
                userControlBitmap = null;
            }
        }

        private void CheckTexture()
        {
            // Redraws only when flagged, and the flag is cleared first.
            if (textureIsInvalid)
            {
                textureIsInvalid = false;
                if (userControlBitmap == null)
                {
                    // A new bitmap is cleared to black once. Later redraws paint only the inner
                    // rectangle, so the border stays black.
                    userControlBitmap = new Bitmap(textureFullSize.Width, textureFullSize.Height);
                    using Graphics g = Graphics.FromImage(userControlBitmap);
                    g.Clear(Color.Black);
                }
                ActivePage.UserControl!.DrawToBitmap(userControlBitmap,
                    new Rectangle(textureBorder, textureBorder, userControlSize.Width, userControlSize.Height));

                // The replacement texture is built from the bitmap first, and the old view is
                // released only after that.
                ShaderResourceView<ID3D11Texture2D> textureNew = TextureHelpers.createTexture2D(session.D3dDevice,
                    userControlBitmap, TextureOptions.SimpleForceSRGB, out _);
                if (texture != null)
                {
                    texture.Dispose();
                }
                texture = textureNew;
            }
        }

        public void InvalidateTexture(VRPage sender)
        {
            // Requests from pages not on top are ignored, since only the top page is shown.
            if (ActivePage == sender)
            {
                textureIsInvalid = true;
            }
        }

        public void InvalidateTexture()
        {
            textureIsInvalid = true;
        }

        public override bool ShowRightHandDirection => true;

        public override void Render(ViewSettings view, ID3D11DeviceContext context, VRFrameInfo frameInfo)
        {
            // The texture is refreshed before drawing, so size or content changes appear in the
            // same frame.
            CheckTexture();
            GetMapMatrix(frameInfo, out InstanceMatrix matrixMap);
            PositionNormalTextureEffect effect = session.Content.EffectPositionNormalTexture;
            SharedShaderParameters shaderParameters = session.Content.SharedShaderParameters;
            shaderParameters.Material.SetValue(context, in materialData);
            effect.SetShaders(context, PrimitiveTopology.TriangleStrip,
                EffectModeHelpers.AsDoubleSided(EffectModeHelpers.NoShadowOrViewshed(EffectModeHelpers.NoClipPlanes(view.EffectMode))));
            shaderParameters.WorldMatrix.SetValue(context, in matrixMap);
            effect.AlbedoTexture.SetResource(context, texture, shaderParameters.SamplerStateAnisotropicWrap);
            effect.EmissiveTexture.SetResource(context, texture, shaderParameters.SamplerStateAnisotropicWrap);
            effect.Draw(context, mapBuffer);
        }

        /// <summary>
        /// Lets the top page handle the click, then applies its outcome in priority order. A
        /// returned page is pushed. Otherwise a close pops and disposes the top page unless it is
        /// the only one left. Otherwise the texture is redrawn only if the page asked for it.
        /// </summary>
        private void PerformClick(MouseEventArgs eventArgs, bool isDoubleClick, Keys modifierKeys)
        {
            VRPage oldPage = ActivePage;
            oldPage.PerformClick(eventArgs, isDoubleClick, modifierKeys, out bool invalidateTexture, out bool closeDialog, out VRPage? newPage);
            if (newPage != null)
            {
                activePages.Add(newPage);
                // A pushed page reports back to this manager, and its control size may differ, so
                // the geometry is rechecked.
                newPage.Parent = this;
                CheckUserControlSize();
                InvalidateTexture();
            }
            else if (closeDialog && activePages.Count > 1)
            {
                activePages.RemoveAt(activePages.Count - 1);
                oldPage.Dispose();
                CheckUserControlSize();
                InvalidateTexture();
            }
            else if (invalidateTexture)
            {
                InvalidateTexture();
            }
        }

        public override bool HandleUserInput(ViewSettings viewOrig, VRFrameInfo currentFrameInfo)
        {
            // Clicks are taken only on the press frame and only when both hands are tracked, since
            // the panel follows the left hand and the ray comes from the right.
            if (currentFrameInfo.PointerButton == VRPointerButtonMode.Pressed && currentFrameInfo.LeftHandTracked && currentFrameInfo.RightHandTracked)
            {
                GetMapMatrix(currentFrameInfo, out InstanceMatrix mapMatrix);
                Matrix4x4.Invert(mapMatrix.Matrix, out Matrix4x4 invMapmatrix);
                Vector3 lpos = currentFrameInfo.LocalTracking.RightHandPosition.TransformCoordinate(ref invMapmatrix);
                Vector3 ldir = Vector3.TransformNormal(currentFrameInfo.GetRightHandDirection(), invMapmatrix);
                Ray ray = new Ray(ref lpos, ref ldir);

                if (Collision.RayIntersectsTriangle(in ray, in mapVerts[0].Position, in mapVerts[1].Position, in mapVerts[2].Position, out float distance) ||
                    Collision.RayIntersectsTriangle(in ray, in mapVerts[1].Position, in mapVerts[2].Position, in mapVerts[3].Position, out distance))
                {
                    Vector3 intersectionPos = ray.Position + distance * ray.Direction;
                    Vector2 intersectionPosPage = intersectionPos.ToVector2();
                    // Vertex X spans 0..1 and Y spans 0..ratio, so both are scaled by the full
                    // width to get pixels. Y is flipped because texture row 0 is at the top, and
                    // the border is removed. With a 404x304 texture, a hit at (0.5, 0.376) gives x
                    // = 202 - 2 = 200 and y = 304 - 151 - 2 = 151.
                    int x = (int)(intersectionPosPage.X * textureFullSize.Width) - textureBorder;
                    int y = textureFullSize.Height - (int)(intersectionPosPage.Y * textureFullSize.Width) - textureBorder;
                    MouseEventArgs mous = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
                    // A click counts as a double click when it follows the previous panel click
                    // within the system double-click time.
                    bool isDoubleClick = currentFrameInfo.FrameTiming - lastClick < doubleClickTime;
                    lastClick = currentFrameInfo.FrameTiming;
                    Keys modifierKeys = Keys.None;
                    if (currentFrameInfo.ModifierControlPressed)
                    {
                        modifierKeys |= Keys.Control;
                    }

                    // A panel hit consumes the input, whatever the page does with the click.
                    PerformClick(mous, isDoubleClick, modifierKeys);
                    return true;
                }
            }

            // Input that does not click the panel goes to the pages from top to bottom, and the
            // first page that handles it ends the walk.
            for (int i = activePages.Count - 1; i >= 0; i--)
            {
                if (activePages[i].HandleUserInput(viewOrig, currentFrameInfo))
                {
                    return true;
                }
            }
            return false;
        }

        public override void OnActivated()
        {
            // Every stacked page is notified, not only the top one.
            foreach (VRPage page in activePages)
            {
                page.OnActivated();
            }
        }

        public override void OnDeactivated()
        {
            foreach (VRPage page in activePages)
            {
                page.OnDeactivated();
            }
        }

        /// <summary>
        /// Availability follows the main page.
        /// </summary>
        public override bool IsAvailable => this.mainPage.IsAvailable;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                mainPage?.Dispose();
                mainPage = null;
                MiscHelpers.Dispose(ref mapBuffer);
                MiscHelpers.Dispose(ref texture);
                (userControlBitmap as IDisposable)?.Dispose();
                userControlBitmap = null;
            }
            base.Dispose(disposing);
        }
    }
}
