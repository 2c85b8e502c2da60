/*
 * Draws a textured 2D map quad held on the left VR controller and lets the right-hand ray point at
 * it. GetMapMatrix places the quad from the current frame's tracking. Render and
 * TryGetPointedLocation both use that placement; TryGetPointedLocation inverts it to intersect the
 * ray in the quad's own space and turn the hit into a world position. The quad's proportions
 * follow the session's loaded-extent aspect ratio and are rebuilt when that extent changes.
 * Refreshes of the selected MapControl mark the texture invalid and ask streaming for resources,
 * and arrows show the viewer and other tracked users on the map.
 */
using System;
using System.Linq;
using System.Numerics;
using System.Windows.Forms;
using Vortice.Direct3D;
using Vortice.Direct3D11;
using Vortice.Mathematics;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Data.DirectXTex;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Helpers.VRTools;
using QUARONEX.LibViewer.View3D.Helpers.VRPages;
using QUARONEX.LibViewer.View3D.Helpers.CoordTransformation;
using QUARONEX.LibViewer.View3D.MultiUser;
using QUARONEX.LibViewer.View3D.Mathematics;

namespace QUARONEX.LibViewer.View3D.Helpers.VRTools
{
    public class VRMap2D : VRTool
    {
        private readonly View3DSession session;
        private readonly VRArrowRenderer vrArrowRenderer;
        /// <summary>
        /// Red arrow renderer for other users. It is created and disposed by this tool, unlike
        /// vrArrowRenderer, which comes from the caller.
        /// </summary>
        private VRArrowRenderer vrArrowRendererOtherUser;
        private MaterialShaderData materialData;
        /// <summary>
        /// Map width in left-hand grip space before the VR scale is applied; vOffset lifts the quad
        /// off the grip.
        /// </summary>
        private readonly float size = 0.3f;
        private readonly float vOffset = 0.004f;
        /// <summary>
        /// Four corners forming a triangle strip, also used as the hit-test geometry in
        /// TryGetPointedLocation.
        /// </summary>
        private readonly VertexPositionNormalTexture[] mapVerts = new VertexPositionNormalTexture[4];
        /// <summary>
        /// Shift along local X that centres the map when it is narrower than the unit width; set by
        /// createMapVerts.
        /// </summary>
        private float xOffset;
        private VertexBuffer<VertexPositionNormalTexture> mapBuffer = null;
        private ShaderResourceView<ID3D11Texture2D> texture = null;
        private bool textureIsInvalid = true;
        private MapControl mapControl = null;

        /// <summary>
        /// Render draws a teleport marker at teleportPos only when hasTeleportPos is set, and uses
        /// teleportDir only when hasTeleportDir is set.
        /// </summary>
        private bool hasTeleportPos = false;
        private DVector2 teleportPos;
        private bool hasTeleportDir = false;
        private Vector2 teleportDir;

        public VRMap2D(View3DSession session, VRArrowRenderer vrArrowRenderer)
        {
            this.session = session;
            this.vrArrowRenderer = vrArrowRenderer;
            // Pure red (RGBA 1,0,0,1) for both colours, so other users' arrows stand apart from
            // the viewer's own.
            this.vrArrowRendererOtherUser = new VRArrowRenderer(session, new Color4(1, 0, 0, 1), new Color4(1, 0, 0, 1));
            this.session.Main.MapControlClosedEvent += Main_OnMapControlClosedEvent;
            // Calling the handler with a null control only runs the selection step, which picks
            // the initial map control and subscribes to its refreshes.
            Main_OnMapControlClosedEvent(session.Main, null);
            this.materialData = VRPageManager.CreateMaterial();
            createMapVerts();
            // 2x2 mid-grey placeholder, so Render has a texture to bind before any map image
            // exists.
            texture = TextureHelpers.createConstantTexture2D(session.D3dDevice, new RGBA(128, 128, 128, 255), 2, 2);
        }

        /// <summary>
        /// Runs when a map control closes. It drops the subscription if the closed control is the
        /// current one, then selects again: first an overview MapControl, else the first
        /// MapControl, else none.
        /// </summary>
        private void Main_OnMapControlClosedEvent(MapViewerManager manager, IMapControl mapcontrol)
        {
            if (this.mapControl != null)
            {
                if (this.mapControl == mapcontrol)
                {
                    this.mapControl.MapRefreshedEvent -= MapControl_MapRefreshedEvent;
                    this.mapControl = null;
                }
            }
            this.mapControl = this.session.Main.MapControls.OfType<MapControl>().FirstOrDefault(mc => mc.IsOverview) ?? this.session.Main.MapControls.OfType<MapControl>().FirstOrDefault();
            if (mapControl != null)
            {
                this.mapControl.MapRefreshedEvent += MapControl_MapRefreshedEvent;
            }
            // Invalidates even when no control is found, so streaming is asked for resources after
            // every selection.
            InvalidateTexture();
        }

        public void GetMapMatrix(VRFrameInfo frameInfo, out InstanceMatrix matrix)
        {
            // Matrices apply left to right. The quad is shifted by xOffset and rotated -90° about
            // X, so its XY plane lies flat with the +Z normal turned to +Y. It is then scaled to
            // size, centred across the hand, lifted by vOffset and moved -0.026 on Z. Finally it
            // follows the left-hand grip orientation, the VR scale and the left-hand position.
            Matrix4x4 matrixMap = Matrix4x4.CreateTranslation(this.xOffset, 0, 0) * Matrix4x4.CreateRotationX(-MathF.PI / 2) * 
                Matrix4x4.CreateScale(size) * Matrix4x4.CreateTranslation(-size / 2, vOffset, -0.026f) * 
                frameInfo.LocalTracking.LeftHandGripOrientation * 
                Matrix4x4.CreateScale(frameInfo.VrScale) * Matrix4x4.CreateTranslation(
                    frameInfo.LocalTracking.LeftHandPosition);

            InstanceMatrix.Create(in matrixMap, out matrix);
        }

        public bool TryGetPointedLocation(VRFrameInfo frameInfo, out DVector2 pointedWorldPos)
        {
            GetMapMatrix(frameInfo, out var mapMatrix);
            // Inverting the placement brings the right-hand ray into the quad's own vertex space,
            // where the corners in mapVerts can be tested directly.
            Matrix4x4.Invert(mapMatrix.Matrix, out var invMapmatrix);
            
            Vector3 localPos = frameInfo.LocalTracking.RightHandPosition.TransformCoordinate(ref invMapmatrix);
            Vector3 localDir = Vector3.TransformNormal(frameInfo.GetRightHandDirection(), invMapmatrix);

            Ray ray = new Ray(ref localPos, ref localDir);
            // The strip's two triangles (0,1,2) and (1,2,3) cover the whole quad; the second test
            // runs only if the first misses.
            if (Collision.RayIntersectsTriangle(in ray, in mapVerts[0].Position, in mapVerts[1].Position, in mapVerts[2].Position, out float distance) ||
                Collision.RayIntersectsTriangle(in ray, in mapVerts[1].Position, in mapVerts[2].Position, in mapVerts[3].Position, out distance))
            {
                Vector3 intersectionPos = ray.Position + distance * ray.Direction;
                CoordTransformation.GlobalCoordTransform transform = session.Transform;
                // The hit's X and Y in vertex space are taken as loaded-extent coordinates, so
                // dropping Z gives the point that getWorldFromLoadedExtent converts to world
                // coordinates.
                Vector2 loadedExtentPos = intersectionPos.ToVector2();
                pointedWorldPos = transform.getWorldFromLoadedExtent(in loadedExtentPos);
                return true;
            }
            else
            {
                // On a miss the position is zero and the result false, so callers must check the
                // return value.
                pointedWorldPos = DVector2.Zero;
                return false;
            }
        }

        private void MapControl_MapRefreshedEvent(MapControl sender, MapRefresh mapRefresh)
        {
            // Only background, foreground, label, post-processing or height-buffer refreshes
            // invalidate the texture; any other refresh kind is ignored.
            if ((mapRefresh & (MapRefresh.Background | MapRefresh.Foreground | MapRefresh.Labels | MapRefresh.PostProcessing | MapRefresh.HeightBuffer)) != 0)
            {
                InvalidateTexture();
            }
        }

        /// <summary>
        /// Fits the quad into a unit square from the aspect ratio. Aspect 2 gives width 0.5, height
        /// 1 and xOffset 0.25; aspect 0.5 gives width 1, height 0.5 and xOffset 0. Corner 0 is
        /// top-left with texture coordinate (0,0), so V runs downward.
        /// </summary>
        private void createMapVerts()
        {
            float aspect = session.Transform.LoadedWorldExtentAspectRatio;
            float width;
            float height;
            if (aspect > 1.0)
            {
                width = 1 / aspect;
                height = 1;
                xOffset = (1 - width) / 2;
            }
            else
            {
                width = 1;
                height = aspect;
                xOffset = 0;
            }
            mapVerts[0] = new VertexPositionNormalTexture(new Vector3(0, height, 0), new Vector3(0, 0, 1), new Vector2(0, 0));
            mapVerts[1] = new VertexPositionNormalTexture(new Vector3(0, 0, 0), new Vector3(0, 0, 1), new Vector2(0, 1));
            mapVerts[2] = new VertexPositionNormalTexture(new Vector3(width, height, 0), new Vector3(0, 0, 1), new Vector2(1, 0));
            mapVerts[3] = new VertexPositionNormalTexture(new Vector3(width, 0, 0), new Vector3(0, 0, 1), new Vector2(1, 1));

            // The old buffer is released before the new one is built, so each rebuild replaces the
            // GPU buffer rather than adding another.
            mapBuffer?.Dispose();
            mapBuffer = VertexBuffer.New(session.D3dDevice, mapVerts);
        }

        /// <summary>
        /// A new loaded extent changes both the aspect ratio and what the map shows, so the
        /// geometry is rebuilt and the texture invalidated.
        /// </summary>
        public override void LoadedWorldExtentChanged()
        {
            createMapVerts();
            InvalidateTexture();
        }

        private void InvalidateTexture()
        {
            textureIsInvalid = true;
            session.Streaming.RequestResources();
        }

        public override void OnActivated()
        {
            // Re-requests resources on activation while the texture is still flagged invalid.
            if (textureIsInvalid)
            {
                InvalidateTexture();
            }
        }

        public override bool ShowRightHandDirection => true;

        public override void Render(ViewSettings view, ID3D11DeviceContext context, VRFrameInfo frameInfo)
        {
            GetMapMatrix(frameInfo, out InstanceMatrix matrixMap);
            PositionNormalTextureEffect effect = session.Content.EffectPositionNormalTexture;
            SharedShaderParameters shaderParameters = session.Content.SharedShaderParameters;
            shaderParameters.Material.SetValue(context, in materialData);
            // Draws a double-sided triangle strip with clip planes, shadows and viewshed turned
            // off in the effect mode.
            effect.SetShaders(context, PrimitiveTopology.TriangleStrip,
                EffectModeHelpers.AsDoubleSided(EffectModeHelpers.NoShadowOrViewshed(EffectModeHelpers.NoClipPlanes(view.EffectMode))));
            shaderParameters.WorldMatrix.SetValue(context, in matrixMap);
            // The texture is bound as albedo and emissive under a lock on this instance and drawn.
            // Both slots are then unbound, so the map texture is not left bound for later draws.
            lock (this)
            {
                effect.AlbedoTexture.SetResource(context, texture, shaderParameters.SamplerStateAnisotropicWrap);
                effect.EmissiveTexture.SetResource(context, texture, shaderParameters.SamplerStateAnisotropicWrap);
                effect.Draw(context, mapBuffer);
                effect.AlbedoTexture.SetResource(context, null, null);
                effect.EmissiveTexture.SetResource(context, null, null);
            }


            // The viewer's own marker sits at the head position converted to world coordinates,
            // points along the negated horizontal look direction and has size 0.02.
            RenderArrow(view, context, frameInfo, session.Transform.getWorldFromLocal(view.vOrigin, frameInfo.LocalTracking.HeadPosition).getVec2(),
                -view.vLook.ToVector2(), 0.02f, in matrixMap, this.vrArrowRenderer);
            if (hasTeleportPos)
            {
                // The teleport marker, smaller at 0.015, shows only while the pointer button is
                // pressed or held. Without a stored direction it reuses the viewer's heading.
                if (frameInfo.PointerButton == VRPointerButtonMode.Pressed || frameInfo.PointerButton == VRPointerButtonMode.Held)
                {
                    RenderArrow(view, context, frameInfo, teleportPos,
                        hasTeleportDir ? teleportDir : -view.vLook.ToVector2(), 0.015f, in matrixMap, this.vrArrowRenderer);
                }
            }

            // Other users are drawn only when a client exists, and each must be visible and have a
            // tracked head.
            if (session.Client != null)
            {
                foreach (User user in session.Client.OtherUsers)
                {
                    if (user.Visible)
                    {
                        ref UserObjectState head = ref user.State.Head;
                        if (head.Flags.HasFlag(UserObjectFlags.IsTracked))
                        {
                            Matrix4x4 matrix = Matrix4x4.CreateFromQuaternion(head.Orientation);
                            DVector2 pos = head.Position.getVec2();
                            // The head's forward vector is its orientation applied to +Z. Its
                            // horizontal part, negated like the viewer's own direction, gives the
                            // arrow heading.
                            Vector3 dir = new Vector3(0, 0, 1);
                            dir.TransformCoordinate(ref matrix, ref dir);
                            RenderArrow(view, context, frameInfo, pos,
                                -dir.ToVector2(), 0.015f, in matrixMap, this.vrArrowRendererOtherUser);
                            if (user.ShowLabel)
                            {
                                // The map world matrix and the user's label material are set again
                                // here, so the label does not rely on state left by the arrow
                                // draw.
                                shaderParameters.WorldMatrix.SetValue(context, in matrixMap);
                                shaderParameters.Material.SetValue(context, in user.LabelMaterial);
                                // The label sits at the head's map position, lifted 2*vOffset, and
                                // grows along local +Y. Its size is 0.05 and its thickness 0.05/20
                                // = 0.0025, in vertex-space units.
                                Vector3 pos1 = new Vector3(session.Transform.getLoadedExtentFromWorld(in pos), 2 * vOffset);
                                float size = 0.05f;
                                float thickness = size / 20;
                                SymbolCacheInstance cache = SymbolCacheInstance.DefaultSymbolCacheInstance;
                                LabelTexture labelTexture = user.GetLabelTexture(cache, session.Content, out LabelTextureKey key);
                                session.Content.DrawLabel(cache, view.EffectMode, context, key,
                                    labelTexture, pos1, pos1 + new Vector3(0, size, 0),
                                    new Vector3(1, 0, 0), new Vector3(0, 1, 0), thickness, size, HorizontalAlignment.Center, false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Places an arrow on the map. The world position becomes a vertex-space point lifted
        /// 2*vOffset above the quad; the arrow is turned about Z, scaled by size, moved there and
        /// then carried by the map matrix.
        /// </summary>
        public void RenderArrow(ViewSettings view, ID3D11DeviceContext context, VRFrameInfo frameInfo, DVector2 wpos,
            Vector2 ldir, float size, in InstanceMatrix matrixMap, VRArrowRenderer arrowRenderer)
        {
            Vector3 lpos = new Vector3(session.Transform.getLoadedExtentFromWorld(in wpos), 2 * vOffset);
            Vector3 dir = new Vector3(ldir, 0);
            Vector3 dirNormalized = dir.NormalizedSafe();
            // acos of the dot product with +Y gives an unsigned angle in [0, π], and negating it
            // for positive X picks the other side. For dir (1,0) the angle is π/2, flipped to
            // -π/2, and CreateRotationZ(-π/2) turns +Y onto (1,0).
            float angle = (float)MiscHelpers.AcosSafe(Vector3.Dot(dirNormalized, new Vector3(0, 1, 0)));
            if (dirNormalized.X > 0)
            {
                angle *= -1;
            }
            Matrix4x4 matrixTeleport = Matrix4x4.CreateRotationZ(angle) * Matrix4x4.CreateScale(size) * Matrix4x4.CreateTranslation(lpos) *
                matrixMap.Matrix;
            InstanceMatrix.Create(in matrixTeleport, out InstanceMatrix instanceTeleport);
            arrowRenderer.RenderArrow(view, context, in instanceTeleport);
        }

        /// <summary>
        /// Unsubscribes from the map-control event and releases the buffer, the texture and the red
        /// arrow renderer; the passed-in vrArrowRenderer is not disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                session.Main.MapControlClosedEvent -= Main_OnMapControlClosedEvent;
                MiscHelpers.Dispose(ref mapBuffer);
                MiscHelpers.Dispose(ref texture);
                MiscHelpers.Dispose(ref vrArrowRendererOtherUser);
            }
            base.Dispose(disposing);
        }
    }
}
