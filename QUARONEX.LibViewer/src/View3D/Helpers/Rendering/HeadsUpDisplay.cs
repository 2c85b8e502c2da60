/*
 * Draws a heads-up overlay for a 3D view: Direct2D text and lines for the frame rate, streaming
 * state, a heading band with a pitch ladder, a crosshair, a demo watermark and collected render
 * info, plus Direct3D axes, a view frustum and a 3D compass needle. The constructor creates the
 * needle vertex buffer, a translucent brush and a frustum helper, then calls SetScaling to create
 * the three text formats that all text drawing here shares. Each render method takes a view plus a
 * device context or Direct2D target and draws on its own. AddRenderInfo fills a text buffer that
 * renderRenderInfo prints until ClearRenderInfo empties it.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Diagnostics;
using System.Text;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Helpers;
using System.Windows.Forms;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.Numerics;
using Vortice.DirectWrite;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibGo.WinForms.Helpers;

using FontStyle = Vortice.DirectWrite.FontStyle;
namespace QUARONEX.LibViewer.View3D.Helpers.Rendering
{
    public sealed class HeadsUpDisplay : IDisposable
    {
        private readonly View3DSession session;
        /// <summary>
        /// Set by UpdateFramerate on the first frame that the render loop runs and cleared once it
        /// stops, so each new run starts a fresh measurement.
        /// </summary>
        private bool renderLoopActive;
        /// <summary>
        /// Counts frames since lastFrameRateUpdate. It is reset whenever a rate is computed or a
        /// new run starts.
        /// </summary>
        private int Frames;
        private float LastFrameRate;
        private const string evalCopyString = "Demo Version";
        private readonly QUARONEX.LibViewer.View3D.Effects.MaterialShaderData needleMaterial = new(Color3Ex.White3);
        private long lastFrameRateUpdate = Stopwatch.GetTimestamp();
        private readonly Vortice.Direct2D1.ID2D1Brush evalCopyBrush;
        /// <summary>
        /// HUD scale factor: the session's HUD scaling times the DPI scaling. It sizes the fonts
        /// and most pixel offsets.
        /// </summary>
        private float scaling;
        private IDWriteTextFormat textFormatCentered;
        private IDWriteTextFormat textFormatUpperLeft;
        private IDWriteTextFormat textFormatLowerRight;
        public VertexBuffer<VertexPositionNormalColor> VbNeedle { get; private set; }
        /// <summary>
        /// 72 labels, one for each 5 degrees of heading, indexed by heading / 5. "|" marks a long
        /// tick, "I" a short tick, and any other string is printed as a label.
        /// </summary>
        private readonly string[] strCompass = ["N", "I", "|", "15", "|", "I", "30", "I", "|", "NO", "|", "I", "60", "I", "|", "75", "|", "I", "O", "I", "|", "105", "|", "I", "120", "I", "|", "SO", "|", "I", "150", "I", "|", "165", "|", "I", "S", "I", "|", "195", "|", "I", "210", "I", "|", "SW", "|", "I", "240", "I", "|", "255", "|", "I", "W", "I", "|", "285", "|", "I", "300", "I", "|", "NW", "|", "I", "330", "I", "|", "345", "|", "I"];
        /// <summary>
        /// 72 pitch labels, one for each 5 degrees, indexed by (360 + pitch) % 360 / 5. The second
        /// half counts back down, so for example pitch -30 gives index 66, which holds "30".
        /// </summary>
        private readonly string[] strVertical =["0", "I", "10", "I", "20", "I", "30", "I", "40", "I", "50", "I", "60", "I", "70", "I", "80", "I", "90", "I", "100", "I", "110", "I", "120", "I", "130", "I", "140", "I", "150", "I", "160", "I", "170", "I", "180", "I", "170", "I", "160", "I", "150", "I", "140", "I", "130", "I", "120", "I", "110", "I", "100", "I", "90", "I", "80", "I", "70", "I", "60", "I", "50", "I", "40", "I", "30", "I", "20", "I", "10", "I"];
        /// <summary>
        /// Reused on every call to collect line endpoints in pairs. Each even index is a start
        /// point and the next entry is its end point.
        /// </summary>
        private readonly List<Vector2> compassBandVecs = [];
        /// <summary>
        /// Scratch array for the three corners of each marker triangle in renderCompassBand.
        /// </summary>
        private readonly Vector2[] compassBandTris = new Vector2[3];
        private readonly DrawableFrustum view3dFrustum;
        /// <summary>
        /// Eight vertices drawn as a line list, which gives four segments: red along X, lime along
        /// Y, blue along Z, and a white segment whose end is set to the light direction on each
        /// draw.
        /// </summary>
        private readonly VertexPositionColor[] lineVertices;
        /// <summary>
        /// Text collected by AddRenderInfo and printed by renderRenderInfo.
        /// </summary>
        private readonly StringBuilder renderInfo = new();
        private bool isStreaming;
        private bool addedRenderInfo;

        public HeadsUpDisplay(View3DSession session)
        {
            this.session = session;
            createCompassNeedleVerts();
            // Consecutive pairs form the segments. Index 7 stays at the origin here and is
            // overwritten in renderCoordSystem.
            lineVertices =
            [
                new(new Vector3(0, 0, 0), Color4Ex.Red4),
                new(new Vector3(1, 0, 0), Color4Ex.Red4),
                new(new Vector3(0, 0, 0), Color4Ex.Lime4),
                new(new Vector3(0, 1, 0), Color4Ex.Lime4),
                new(new Vector3(0, 0, 1), Color4Ex.Blue4),
                new(new Vector3(0, 0, 0), Color4Ex.Blue4),
                new(new Vector3(0, 0, 0), Color4Ex.White4),
                new(new Vector3(0, 0, 0), Color4Ex.White4),
            ];
            evalCopyBrush = session.Content.D2dContext.CreateSolidColorBrush(new Vortice.Mathematics.Color4(0.5f, 0.5f, 0.5f, 0.31f));
            view3dFrustum = new DrawableFrustum(session.Content, session.Transform, session.Prop.RenderOptions);
            // The text formats are created here, so the object must not draw text before this line
            // has run.
            SetScaling(this.session.Prop.HudScaling * GuiHelpers.DpiScaling);
        }

        /// <summary>
        /// Replaces the three text formats with new ones at 10 * scaling points in Arial. For
        /// example, scaling 1.5 gives 15-point text. The old formats are disposed first so that
        /// repeated calls do not leak them.
        /// </summary>
        public void SetScaling(float scaling)
        {
            this.scaling = scaling;
            MiscHelpers.Dispose(ref textFormatCentered);
            MiscHelpers.Dispose(ref textFormatUpperLeft);
            MiscHelpers.Dispose(ref textFormatLowerRight);
            // The text formats are drawn into zero-size rectangles without wrapping, so the
            // alignment decides which way the text extends from the given point. This format
            // centres text on the point, the next starts text at it, and the last ends text at it.
            textFormatCentered = session.Content.DwFactory.CreateTextFormat("Arial", FontWeight.Normal, FontStyle.Normal, FontStretch.Normal, 10f * this.scaling);
            textFormatCentered.WordWrapping = WordWrapping.NoWrap;
            textFormatCentered.TextAlignment = TextAlignment.Center;
            textFormatCentered.ParagraphAlignment = ParagraphAlignment.Center;
            textFormatUpperLeft = session.Content.DwFactory.CreateTextFormat("Arial", FontWeight.Normal, FontStyle.Normal, FontStretch.Normal, 10f * this.scaling);
            textFormatUpperLeft.WordWrapping = WordWrapping.NoWrap;
            textFormatUpperLeft.TextAlignment = TextAlignment.Leading;
            textFormatUpperLeft.ParagraphAlignment = ParagraphAlignment.Near;
            textFormatLowerRight = session.Content.DwFactory.CreateTextFormat("Arial", FontWeight.Normal, FontStyle.Normal, FontStretch.Normal, 10f * this.scaling);
            textFormatLowerRight.WordWrapping = WordWrapping.NoWrap;
            textFormatLowerRight.TextAlignment = TextAlignment.Trailing;
            textFormatLowerRight.ParagraphAlignment = ParagraphAlignment.Far;
        }

        public void Dispose()
        {
            VbNeedle.Dispose();
            textFormatCentered.Dispose();
            textFormatUpperLeft.Dispose();
            textFormatLowerRight.Dispose();
            evalCopyBrush.Dispose();
            view3dFrustum.DisposeResources();
        }

        /// <summary>
        /// Draws the fps text and the "Streaming..." line in the top right of the viewport. Pass
        /// countFrame as false for redraws that should neither count a frame nor refresh the
        /// streaming state.
        /// </summary>
        public void UpdateFramerate(ViewSettings view, Vortice.Direct2D1.ID2D1RenderTarget d2dTarget, bool countFrame)
        {
            if (session.Config.ShowFps)
            {
                if (session.UserInput.RenderLoop)
                {
                    // The frame is counted before the branch below. On the first frame of a run,
                    // the else branch discards this count.
                    if (countFrame) Frames++;
                    if (renderLoopActive)
                    {
                        if (countFrame)
                        {
                            var now = Stopwatch.GetTimestamp();
                            var timespan = now - lastFrameRateUpdate;
                            // A new rate is computed only after at least one second has passed.
                            // For example, 90 frames in 1.5 seconds gives 90 / 1.5 = 60 fps.
                            if (timespan >= Stopwatch.Frequency)
                            {
                                LastFrameRate = (float)(Frames / (timespan / (double)Stopwatch.Frequency));
                                lastFrameRateUpdate = now;
                                Frames = 0;
                            }
                        }
                        // LastFrameRate stays 0 until the first full second of a run, so nothing
                        // is drawn before then.
                        if (LastFrameRate > 0)
                        {
                            d2dTarget.DrawText($"{LastFrameRate:0.00} fps", textFormatLowerRight, new(view.viewport.X + view.viewport.Width - (int)(scaling * 10), view.viewport.Y + (int)(scaling * 60), 0, 0), session.Prop.getHudBrush(), Vortice.Direct2D1.DrawTextOptions.None, Vortice.DCommon.MeasuringMode.GdiNatural);
                        }
                    }
                    else
                    {
                        // This is the first frame of a render-loop run, so the counters restart
                        // and no rate is drawn on this frame.
                        lastFrameRateUpdate = Stopwatch.GetTimestamp();
                        Frames = 0;
                        LastFrameRate = 0;
                        renderLoopActive = true;
                    }
                }
                else
                {
                    renderLoopActive = false;
                }
            }
            // The streaming state is sampled only on counted frames. Uncounted redraws reuse the
            // last sample.
            if (countFrame)
                isStreaming = session.Streaming.IsStreaming;
            if (isStreaming)
            {
                d2dTarget.DrawText("Streaming...", textFormatLowerRight, new(view.viewport.X + view.viewport.Width - (int)(scaling * 10), view.viewport.Y + (int)(scaling * 45), 0, 0), session.Prop.getHudBrush(), Vortice.Direct2D1.DrawTextOptions.None, Vortice.DCommon.MeasuringMode.GdiNatural);
            }
        }

        /// <summary>
        /// Builds eight triangles (24 vertices): four red ones meeting at a tip at +3 on Y, and
        /// four dark grey ones that mirror them to -3 on Y. The four triangles in each half are
        /// found by flipping the base X between -0.8 and +0.8 and the side point Z between +0.3 and
        /// -0.3.
        /// </summary>
        private void createCompassNeedleVerts()
        {
            var redColor = Color4Ex.Red4;
            var grayColor = System.Drawing.Color.DarkGray.ToColor4();
            Span<VertexPositionNormalColor> vertices = stackalloc VertexPositionNormalColor[24];
            var i = 0;
            var pDest = new Vector3(0, 0, 0.3f);
            var pBase = new Vector3(-0.8f, 0, 0);
            var pNorth = new Vector3(0, 3, 0);
            var normal = Vector3.Normalize(Vector3.Cross(pDest - pBase, pNorth - pBase));
            vertices[i++] = new(pBase, normal, redColor);
            vertices[i++] = new(pDest, normal, redColor);
            vertices[i++] = new(pNorth, normal, redColor);
            pDest.Z *= -1;
            // Whenever the normal is negated, the first two vertices are swapped. The cross
            // product of the swapped order equals the negated one, so each normal agrees with its
            // triangle's winding.
            normal = -Vector3.Normalize(Vector3.Cross(pDest - pBase, pNorth - pBase));
            vertices[i++] = new(pDest, normal, redColor);
            vertices[i++] = new(pBase, normal, redColor);
            vertices[i++] = new(pNorth, normal, redColor);
            pDest.Z *= -1;
            pBase.X *= -1;
            normal = -Vector3.Normalize(Vector3.Cross(pDest - pBase, pNorth - pBase));
            vertices[i++] = new(pDest, normal, redColor);
            vertices[i++] = new(pBase, normal, redColor);
            vertices[i++] = new(pNorth, normal, redColor);
            pDest.Z *= -1;
            normal = Vector3.Normalize(Vector3.Cross(pDest - pBase, pNorth - pBase));
            vertices[i++] = new(pBase, normal, redColor);
            vertices[i++] = new(pDest, normal, redColor);
            vertices[i++] = new(pNorth, normal, redColor);
            pDest.Z *= -1;
            // The red half is complete. Mirroring the tip to -Y builds the grey half with the same
            // sequence of flips.
            pNorth.Y *= -1;
            normal = Vector3.Normalize(Vector3.Cross(pDest - pBase, pNorth - pBase));
            vertices[i++] = new(pBase, normal, grayColor);
            vertices[i++] = new(pDest, normal, grayColor);
            vertices[i++] = new(pNorth, normal, grayColor);
            pDest.Z *= -1;
            normal = -Vector3.Normalize(Vector3.Cross(pDest - pBase, pNorth - pBase));
            vertices[i++] = new(pDest, normal, grayColor);
            vertices[i++] = new(pBase, normal, grayColor);
            vertices[i++] = new(pNorth, normal, grayColor);
            pDest.Z *= -1;
            pBase.X *= -1;
            normal = -Vector3.Normalize(Vector3.Cross(pDest - pBase, pNorth - pBase));
            vertices[i++] = new(pDest, normal, grayColor);
            vertices[i++] = new(pBase, normal, grayColor);
            vertices[i++] = new(pNorth, normal, grayColor);
            pDest.Z *= -1;
            normal = Vector3.Normalize(Vector3.Cross(pDest - pBase, pNorth - pBase));
            vertices[i++] = new(pBase, normal, grayColor);
            vertices[i++] = new(pDest, normal, grayColor);
            vertices[i++] = new(pNorth, normal, grayColor);
            pDest.Z *= -1;

            VbNeedle = VertexBuffer.New(session.D3dDevice, vertices);
        }

        /// <summary>
        /// Draws the axis lines, plus a white line from the origin towards the light (the negated
        /// light direction). Clip planes, lighting and shadows are turned off so the lines keep
        /// their plain vertex colours.
        /// </summary>
        public void renderCoordSystem(ViewSettings view, Vortice.Direct3D11.ID3D11DeviceContext context)
        {
            // This must be set before DrawUserPrimitives, because the white segment follows the
            // current light direction.
            lineVertices[7].Position = -view.RenderOptions.LightDir;
            var shared = session.Content.SharedShaderParameters;
            shared.SetMaterialParametersToWhite(context);
            shared.SetWorldMatrix(context, view.zFar, session.Transform.getLocalFromWorld(view.vOrigin, session.Transform.LoadedWorldBBox.Min));
            var effect = session.Content.EffectPositionColor;
            effect.SetShaders(context, Vortice.Direct3D.PrimitiveTopology.LineList, view.EffectMode.NoClipPlanes().NoLight().NoShadowOrViewshed());
            effect.DrawUserPrimitives(context, lineVertices);
        }

        /// <summary>
        /// Draws the camera frustum of view3D inside another view. The size follows the loaded
        /// extent: for example, viewportScale 1 and a largest extent of 500 give a size of 50.
        /// </summary>
        public void renderEyeObject(ViewSettings view3D, ViewSettings view, Vortice.Direct3D11.ID3D11DeviceContext context)
        {
            var viewSize = view.viewportScale * session.Transform.LoadedLocalExtentMaxLen / 10;
            view3dFrustum.SetData(view3D.vOrigin, view3D.vLook, view3D.vUp, new Vortice.Mathematics.Color4(1, 0, 0, 1), Color4Ex.White4, viewSize, (int)view3D.GetViewportWidth(), (int)view3D.GetViewportHeight(), view3D.FieldOfView);
            view3dFrustum.Draw(view, context, view.EffectMode.NoShadowOrViewshed());
        }

        /// <summary>
        /// Draws the 3D needle in a separate 100 * scaling pixel square viewport with a fixed
        /// 45-degree field of view. It reuses the main view's orientation, so the needle turns with
        /// the camera.
        /// </summary>
        public void renderCompassNeedle(ViewSettings view, Vortice.Direct3D11.ID3D11DeviceContext context)
        {
            if (!session.Prop.ShowCompassNeedle)
                return;
            var viewData = view.getViewData();
            viewData.fieldOfView = 45;
            // use local view to render compass needle
            var viewNeedle = new ViewSettings(session.Content, session.Transform, VPType.vp3D, true, view.RenderOptions, view.ContentStreamer);
            viewNeedle.setViewData(viewData);
            // The needle's own viewport and effect mode replace those of the main view. The
            // finally block restores the main view.
            viewNeedle.initViewport(ViewportMode.only3D, (int)(scaling * 100), (int)(scaling * 100), 0, 0, 1, 100, -1);
            viewNeedle.SetEffectMode(EffectMode.Light);
            try
            {
                viewNeedle.setActiveLight(context);
                // The depth and stencil buffers are cleared so that scene geometry already drawn
                // cannot hide the needle.
                view.RenderTarget.ClearDepthStencil(context, Vortice.Direct3D11.DepthStencilClearFlags.Depth | Vortice.Direct3D11.DepthStencilClearFlags.Stencil, 0, 0);
                var shared = session.Content.SharedShaderParameters;
                shared.Material.SetValue(context, needleMaterial);
                // The world matrix is derived from ten times the negated look vector, so it
                // depends on the current view direction.
                shared.SetWorldMatrix(context, -10 * viewData.vLook);
                var effect = session.Content.EffectPositionNormalColor;
                // Drawn double-sided, so every triangle is visible from both sides.
                effect.SetShaders(context, Vortice.Direct3D.PrimitiveTopology.TriangleList, viewNeedle.EffectMode.AsDoubleSided());
                effect.Draw(context, VbNeedle);
            }
            finally
            {
                // Runs even if drawing throws, so that later 3D drawing uses the main view's state
                // again.
                view.setActive(context, session.ShadowMaps, session.Viewsheds);
            }
        }



        /// <summary>
        /// Draws a heading band along the top edge and a pitch ladder along the left edge, each
        /// with its rounded current value and filled triangle markers. Any exception is logged, not
        /// thrown.
        /// </summary>
        public void renderCompassBand(ViewSettings view, Vortice.Direct2D1.ID2D1RenderTarget d2dTarget)
        {
            if(!session.Prop.ShowCompassBand)
                 return;
            try
            {
                var brush = session.Prop.getHudBrush();

                // Get current view direction
                var lookDir = -view.vLook;
                // off is used below as the heading in degrees, and defA as the vertical angle that
                // is corrected for exaggeration.
                GeometryHelpers.VectorToAngles2(lookDir.ToDVector(), view.vRight.ToDVector(), out double theta, out double defA, out double off);
                // Removes the vertical exaggeration from the displayed pitch. For example, defA 45
                // with exaggeration 2 gives atan(1 / 2), about 26.57 degrees, shown as 27.
                double defB = GeometryHelpers.RadianToDegree(Math.Atan(Math.Tan(GeometryHelpers.DegreeToRadian(defA)) / session.Transform.Exaggeration));

                // Create a viewsetting with a horizontal
                var viewData = view.getViewData();
                // Builds a copy of the view that is level (Z up) with the same right vector. The
                // heading band is then projected without the effect of camera tilt.
                viewData.vUp = new Vector3(0, 0, 1);
                viewData.vLook = Vector3.Cross(viewData.vRight, viewData.vUp);
                var viewHorizontal = new ViewSettings(session.Content, session.Transform, VPType.vp3D, true, view.RenderOptions, view.ContentStreamer);
                viewHorizontal.setViewData(viewData);
                viewHorizontal.initViewport(session.Views.ViewportMode, view.TargetWidth, view.TargetHeight, 0, 0, 0, 0, -1);
                var viewportCenterX = viewHorizontal.viewport.X + viewHorizontal.viewport.Width / 2 + 0.5f;
                var viewportCenterY = viewHorizontal.viewport.Y + viewHorizontal.viewport.Height / 2 + 0.5f;

                // Points unprojected at the left and right edges of the centre row are treated as
                // directions. The angle between them is the horizontal span, in degrees, that the
                // band covers.
                lookDir = viewHorizontal.Unproject(new(viewHorizontal.viewport.X, viewportCenterY, 0));
                var backLeft = lookDir.NormalizedSafe();
                lookDir = viewHorizontal.Unproject(new(viewHorizontal.viewport.X + viewHorizontal.viewport.Width - 1, viewportCenterY, 0));
                var backRight = lookDir.NormalizedSafe();
                double angle = GeometryHelpers.RadianToDegree(MiscHelpers.AcosSafe(Vector3.Dot(backLeft, backRight)));

                int marginX = 8;
                int radius = 5;
                int borderX = 2;
                int cbeX = (int)(scaling * 9);
                int intX = 8;
                int subIntRadius = 5;
                int borderSubIntRadius = 2;
                int subRadIntX = (int)(scaling * 15);
                int borderTri = 4;
                float triangleRadius = 3.5f;

                var camPos = view.vEye;
                // Rows of the heading band from the viewport top. At scaling 1 they are y0 = +8,
                // y1 = +13, y2 = +15, y3 = +24, y4 = +26, y6 = +20 (label centre) and y7 = +31.
                int y0 = (int)view.viewport.Y + marginX;
                int y1 = y0 + radius;
                int y2 = y1 + borderX;
                int y3 = y2 + cbeX;
                int y4 = y3 + borderX;
                int y6 = y2 + cbeX / 2 + 1;
                int y7 = y4 + radius;

                int z0, z1, z2, z3;
                // Columns of the pitch ladder from the viewport left. At scaling 1 they are w0 =
                // +8, w1 = +13, w2 = +15, w3 = +30, w4 = +32, w5 = +37 and w6 = +22 (label
                // centre).
                int w0 = (int)view.viewport.X + intX;
                int w1 = w0 + subIntRadius;
                int w2 = w1 + borderSubIntRadius;
                int w3 = w2 + subRadIntX;
                int w4 = w3 + borderSubIntRadius;
                int w5 = w4 + subIntRadius;
                // Integer division makes this 5 / 2 + 0.5 = 2.5, which is the centre of the w0 to
                // w1 stub.
                float halfSubIntRadius = subIntRadius / 2 + 0.5f;
                int w6 = w2 + subRadIntX / 2;
                

                // The heading is printed below the band and the corrected pitch to the right of
                // the ladder, at the viewport centre row.
                var compassString = (Round.Int(off) % 360).ToString();
                var needleString = Round.Int(defB).ToString();

                d2dTarget.DrawText(compassString, textFormatCentered, new(viewportCenterX, y7 + borderTri + cbeX, 0, 0), brush, Vortice.Direct2D1.DrawTextOptions.None, Vortice.DCommon.MeasuringMode.GdiNatural);
                d2dTarget.DrawText(needleString, textFormatCentered, new(w5 + borderTri + subRadIntX, viewportCenterY, 0, 0), brush, Vortice.Direct2D1.DrawTextOptions.None, Vortice.DCommon.MeasuringMode.GdiNatural);

                compassBandVecs.Clear();
                // The start is rounded down and the end rounded up to multiples of 5, both wrapped
                // into 0 to 355. For example, off 10 and angle 60 give start 340 and end 40, so
                // the loop visits 340, 345, 350, 355, 0 (wrapped from 360) and on to 40.
                var beginCompassAngle = (int)(360 + off - angle / 2) / 5 * 5 % 360;
                var endCompassAngle = (int)Math.Ceiling((off + angle / 2) / 5) * 5 % 360;
                var compassAngle = beginCompassAngle;
                while (true)
                {
                    if (compassAngle == 360)
                        compassAngle = 0;
                    double rotX = GeometryHelpers.DegreeToRadian(-compassAngle);
                    // Builds a point one unit from the camera in the horizontal plane at this
                    // heading. Its projected X is where the tick goes.
                    var vec = camPos + new Vector3((float)Math.Sin(-rotX), (float)Math.Cos(-rotX), 0);
                    vec = viewHorizontal.Project(vec);
                    // Snaps to the centre of a pixel so that one-pixel lines stay sharp.
                    var px = Round.Int(vec.X - 0.5f) + 0.5f;
                    var strValue = strCompass[compassAngle / 5];
                    switch (strValue)
                    {
                        case "|":
                            compassBandVecs.Add(new(px, y0));
                            compassBandVecs.Add(new(px, y7));
                            break;
                        case "I":
                            compassBandVecs.Add(new(px, y2));
                            compassBandVecs.Add(new(px, y3));
                            break;
                        // A labelled tick gets a stub above and a stub below, with the label
                        // between them at y6. Endpoints are always added in pairs for the drawing
                        // loop below.
                        default:
                            compassBandVecs.Add(new(px, y0));
                            compassBandVecs.Add(new(px, y1));
                            compassBandVecs.Add(new(px, y4));
                            compassBandVecs.Add(new(px, y7));
                            d2dTarget.DrawText(strValue, textFormatCentered, new(px, y6, 0, 0), brush, Vortice.Direct2D1.DrawTextOptions.None, Vortice.DCommon.MeasuringMode.GdiNatural);
                            break;
                    }
                    if (compassAngle == endCompassAngle)
                        break;
                    compassAngle += 5;
                }
                var beginningNAngle = -175;
                var endingNAngle = 175;
                var pitchAngle = beginningNAngle;
                while (true)
                {
                    if (pitchAngle == 360)
                        pitchAngle = 0;
                    // Walks pitch from -175 to 175 in 5-degree steps along the current heading. Z
                    // is scaled by the exaggeration so the ticks line up with the exaggerated
                    // scene.
                    var angleVec = GeometryHelpers.AnglesToVector2(1, pitchAngle, off);
                    var thetaVec1 = angleVec.ToVector();
                    thetaVec1 = thetaVec1.ScaledZ(session.Transform.Exaggeration);
                    // The point is placed 100 * zNear from the camera. Only points that project to
                    // a depth strictly between 0 and 1 are drawn.
                    var thetaVec2 = camPos + 100 * view.zNear * thetaVec1;
                    var vec = view.Project(thetaVec2);
                    if (vec.Z > 0 && vec.Z < 1)
                    {
                        var strValue = strVertical[(360 + pitchAngle) % 360 / 5];
                        var py = Round.Int(vec.Y - 0.5f) + 0.5f;
                        switch (strValue)
                        {
                            case "|":
                                compassBandVecs.Add(new(w0, py));
                                compassBandVecs.Add(new(w5, py));
                                break;
                            case "I":
                                compassBandVecs.Add(new(w2, py));
                                compassBandVecs.Add(new(w3, py));
                                break;
                            default:
                                // For non-negative pitch, a short vertical stroke through the
                                // centre of the w0 to w1 stub turns it into a plus mark. Negative
                                // pitches keep only the horizontal stub.
                                if (pitchAngle >= 0)
                                {
                                    compassBandVecs.Add(new(w0 + halfSubIntRadius, py - halfSubIntRadius));
                                    compassBandVecs.Add(new(w0 + halfSubIntRadius, py + halfSubIntRadius));
                                }
                                compassBandVecs.Add(new(w0, py));
                                compassBandVecs.Add(new(w1, py));
                                compassBandVecs.Add(new(w4, py));
                                compassBandVecs.Add(new(w5, py));
                                d2dTarget.DrawText(strValue, textFormatCentered, new(w6, py, 0, 0), brush, Vortice.Direct2D1.DrawTextOptions.None, Vortice.DCommon.MeasuringMode.GdiNatural);
                                break;
                        }
                    }
                    if (pitchAngle >= endingNAngle)
                        break;
                    pitchAngle += 5;
                }

                // Consumes the endpoints two at a time. Every case above adds an even count, so i
                // + 1 is always within range.
                if (compassBandVecs.Count > 0)
                {
                    for (int i = 0; i < compassBandVecs.Count; i += 2)
                    {
                        d2dTarget.DrawLine(compassBandVecs[i], compassBandVecs[i + 1], brush);
                    }
                }


                // Triangles
                z0 = y0;
                // Four markers are added to one path as separate closed figures and filled with a
                // single call. They are a downward triangle above the band at the centre column,
                // an upward one below it, a right-pointing one left of the ladder at the centre
                // row, and a left-pointing one to its right.
                z1 = y7;
                z2 = w0;
                z3 = w5;
                var geometry = session.Content.D2dFactory.CreatePathGeometry();
                var sink = geometry.Open();
                compassBandTris[0] = new Vector2(viewportCenterX, z0);
                compassBandTris[1] = new Vector2(viewportCenterX - triangleRadius, z0 - borderTri);
                compassBandTris[2] = new Vector2(viewportCenterX + triangleRadius, z0 - borderTri);
                sink.BeginFigure(compassBandTris[0], Vortice.Direct2D1.FigureBegin.Filled);
                sink.AddLines(compassBandTris);
                sink.EndFigure(Vortice.Direct2D1.FigureEnd.Closed);
                compassBandTris[0] = new Vector2(viewportCenterX, z1);
                compassBandTris[1] = new Vector2(viewportCenterX + triangleRadius, z1 + borderTri);
                compassBandTris[2] = new Vector2(viewportCenterX - triangleRadius, z1 + borderTri);
                sink.BeginFigure(compassBandTris[0], Vortice.Direct2D1.FigureBegin.Filled);
                sink.AddLines(compassBandTris);
                sink.EndFigure(Vortice.Direct2D1.FigureEnd.Closed);
                compassBandTris[0] = new Vector2(z2, viewportCenterY);
                compassBandTris[1] = new Vector2(z2 - borderTri, viewportCenterY + triangleRadius);
                compassBandTris[2] = new Vector2(z2 - borderTri, viewportCenterY - triangleRadius);
                sink.BeginFigure(compassBandTris[0], Vortice.Direct2D1.FigureBegin.Filled);
                sink.AddLines(compassBandTris);
                sink.EndFigure(Vortice.Direct2D1.FigureEnd.Closed);
                compassBandTris[0] = new Vector2(z3, viewportCenterY);
                compassBandTris[1] = new Vector2(z3 + borderTri, viewportCenterY - triangleRadius);
                compassBandTris[2] = new Vector2(z3 + borderTri, viewportCenterY + triangleRadius);
                sink.BeginFigure(compassBandTris[0], Vortice.Direct2D1.FigureBegin.Filled);
                sink.AddLines(compassBandTris);
                sink.EndFigure(Vortice.Direct2D1.FigureEnd.Closed);
                sink.Close();
                // The sink must be closed before the geometry is filled. The sink and the geometry
                // are created anew on each call and disposed here.
                sink.Dispose();
                d2dTarget.FillGeometry(
                                       geometry, brush);
                geometry.Dispose();
            }
            catch (Exception e) { session.View3DForm.LogException(e, "Exception while Rendering CompassBand"); }
        }

        /// <summary>
        /// Draws the crosshair parts selected by the ShowCrosshair flags at the viewport centre.
        /// The 0.5 offsets keep the lines on pixel centres.
        /// </summary>
        public void renderCrosshair(ViewSettings view, Vortice.Direct2D1.ID2D1RenderTarget d2dTarget, float dist)
        {
            
            if (session.Prop.ShowCrosshair == CrosshairStyle.Disabled)
                return;
            var x = view.viewport.X + view.viewport.Width / 2 + 0.5f;
            var y = view.viewport.Y + view.viewport.Height / 2 + 0.5f;
            var brush = session.Prop.getHudBrush();
            if ((session.Prop.ShowCrosshair & CrosshairStyle.HorizontalLine) != 0)
            {
                var vec = view.vLook;
                // The horizon line is skipped when the view points steeply up or down, with
                // |vLook.Z| at 0.8 or more.
                if (vec.Z < 0.8f && vec.Z > -0.8f)
                {
                    // Projects a point one unit ahead, level with the eye, to find the screen row
                    // of the horizon through the view direction.
                    vec = vec.ReplacedZ(0) + view.vEye;
                    vec = view.Project(vec);
                    var pos = Round.Int(vec.Y - 0.5f) + 0.5f;
                    d2dTarget.DrawLine(new Vector2(x - 50 - 0.5f, pos), new Vector2(x + 50 + 0.5f, pos), brush);
                    d2dTarget.DrawLine(new Vector2(x, pos - 5 + 0.5f), new Vector2(x, pos + 5 - 0.5f), brush);
                    var height = session.Transform.getWorldFromLocalZ(view.vOrigin.Z, view.vEye.Z);
                    // Converting to decimal makes rounding and printing give exactly two decimals.
                    // For example, 12.3456 prints as "12.35 m".
                    var heightstr = Math.Round((decimal)height, 2);
                    d2dTarget.DrawText(heightstr.ToString() + " m", textFormatUpperLeft, new(x + 20, pos, 0, 0), brush, Vortice.Direct2D1.DrawTextOptions.None, Vortice.DCommon.MeasuringMode.GdiNatural);
                }
            }
            if ((session.Prop.ShowCrosshair & CrosshairStyle.CenteredCross) != 0)
            {
                // Draws four 5-pixel arms that leave a 5-pixel gap around the centre.
                d2dTarget.DrawLine(new Vector2(x - 10 - 0.5f, y), new Vector2(x - 5 - 0.5f, y), brush);
                d2dTarget.DrawLine(new Vector2(x + 5 + 0.5f, y), new Vector2(x + 10 + 0.5f, y), brush);
                d2dTarget.DrawLine(new Vector2(x, y - 10 - 0.5f), new Vector2(x, y - 5 - 0.5f), brush);
                d2dTarget.DrawLine(new Vector2(x, y + 5 + 0.5f), new Vector2(x, y + 10 + 0.5f), brush);
                // Passing a distance of 0 or less hides the distance label.
                if (dist > 0)
                {
                    var diststr = Math.Round((decimal)dist, 2);
                    d2dTarget.DrawText(diststr.ToString() + " m", textFormatUpperLeft, new(x + 10, y + 10, 0, 0), brush, Vortice.Direct2D1.DrawTextOptions.None, Vortice.DCommon.MeasuringMode.GdiNatural);
                }
            }
        }

        /// <summary>
        /// Draws the translucent watermark either small near the lower left, or large and tilted in
        /// the centre. The text is drawn at the origin and placed by a transform.
        /// </summary>
        public void renderEvalCopyMessage(ViewSettings view, Vortice.Direct2D1.ID2D1RenderTarget d2dTarget, bool notCentered)
        {
            Vector2 pos;
            float posScale, angle;
            var fontSize = 80.0f;
            if (notCentered)
            {
                pos = new(view.viewport.X + view.viewport.Width * 0.2f, view.viewport.Y + view.viewport.Height * 0.9f);
                // The scale follows the viewport width. For example, width 800 gives 0.3 * 800 /
                // 80 = 3 here, or 5 in the centred case.
                posScale = 0.3f * view.viewport.Width / fontSize;
                angle = 0;
            }
            else
            {
                pos = new(view.viewport.X + view.viewport.Width * 0.5f, view.viewport.Y + view.viewport.Height * 0.5f);
                posScale = 0.5f * view.viewport.Width / fontSize;
                // Rotates by -30 degrees.
                angle = -MathF.PI / 6;
            }
            try
            {
                // With System.Numerics row vectors, this applies rotation, then scale, then
                // translation. The text therefore turns about its own centre before it is moved to
                // pos.
                d2dTarget.Transform = Matrix3x2.CreateRotation(angle) * Matrix3x2.CreateScale(posScale) * Matrix3x2.CreateTranslation(pos);
                d2dTarget.DrawText(evalCopyString, textFormatCentered, new(0, 0, 0, 0), evalCopyBrush, Vortice.Direct2D1.DrawTextOptions.None, Vortice.DCommon.MeasuringMode.GdiNatural);
            }
            finally
            {
                // Restores the identity transform, even on failure, so that later HUD drawing is
                // not rotated or scaled.
                d2dTarget.Transform = Matrix3x2.Identity;
            }
        }

        public void ClearRenderInfo()
        {
            renderInfo.Clear();
            addedRenderInfo = false;
        }

        /// <summary>
        /// The first call after ClearRenderInfo writes a header with the loaded graphics size,
        /// where &gt;&gt; 20 converts bytes to MB. For example, 52,428,800 bytes shows 50 MB.
        /// </summary>
        public void AddRenderInfo(string str)
        {
            if (!addedRenderInfo)
            {
                addedRenderInfo = true;
                renderInfo.AppendLine($"Loaded Graphics Data: {session.Content.CurrentLoadedBytes >> 20} MB");
            }
            renderInfo.AppendLine(str);
        }

        /// <summary>
        /// Draws the active animator's hint in the top right, 75 * scaling below the top, and the
        /// collected render info in the bottom right corner.
        /// </summary>
        public void renderRenderInfo(ViewSettings view, Vortice.Direct2D1.ID2D1RenderTarget d2dTarget)
        {
            var animHintText = session.Viewer.ActiveAnimator?.GetAnimationInfo();
            if (animHintText != null)
            {
                d2dTarget.DrawText(animHintText, textFormatLowerRight, new(view.viewport.X + view.viewport.Width - (int)(scaling * 10), view.viewport.Y + (int)(scaling * 75), 0, 0), session.Prop.getHudBrush(), Vortice.Direct2D1.DrawTextOptions.None, Vortice.DCommon.MeasuringMode.GdiNatural);
            }
            if (renderInfo.Length > 0)
            {
                // TrimEnd removes the newline left by the last AppendLine, so no empty line
                // appears at the bottom.
                d2dTarget.DrawText(renderInfo.ToString().TrimEnd(), textFormatLowerRight, new(view.viewport.Width - (int)(scaling * 10), view.viewport.Height - (int)(scaling * 10), 0, 0), session.Prop.getHudBrush(), Vortice.Direct2D1.DrawTextOptions.None, Vortice.DCommon.MeasuringMode.GdiNatural);
            }
        }
    }
}
