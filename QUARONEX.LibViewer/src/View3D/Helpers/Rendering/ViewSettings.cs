/*
 * Keeps the camera and viewport state of one view into the 3D scene, and draws the deferred parts
 * of each frame for that view. initViewport places the viewport inside the render target. It then
 * calls updateViewmatrix, which builds the projection, view, combined and inverse matrices and the
 * culling frustum, and takes the clip range from the scene box when none is given. Those matrices
 * serve projection, unprojection, picking rays, plane transforms and pixel-size estimates. During
 * a frame, other code queues selected objects, transparent objects, labels and buffered instance
 * renderers here. FinishRendering draws them in a fixed order and empties the queues, using the
 * EffectMode flags built by UpdateRenderingOptions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Numerics;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Helpers.CoordTransformation;
using QUARONEX.LibViewer.View3D.Mathematics;
using Vortice.Direct3D11;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Helpers.Rendering
{
    // Holds all information neccessary per viewport and viewing angle.
    // Also capable of rendering itself.
    public partial class ViewSettings
    {
        #region Public attributes

        /// <summary>
        /// Depth-buffer values of the near and far planes. The depth is reversed, so the near plane
        /// is 1 and the far plane is 0. This matches the swapped zFar/zNear arguments in
        /// updateViewmatrix and the depths used by GetRay.
        /// </summary>
        public const float ZNear = 1f;
        public const float ZFar = 0.0f;

        /// <summary>
        /// Vertical field of view in degrees; updateViewmatrix converts it to radians. Writes
        /// through FieldOfView are clamped, and this initializer is the only value set without the
        /// clamp.
        /// </summary>
        private float fieldOfView = DefaultFieldOfView; // Reasonable value for general layouting.

        public const float DefaultFieldOfView = 45.0f; // Reasonable value for general layouting.

        /// <summary>
        /// Degrees of field of view per target pixel, used with GetFieldOfView.
        /// </summary>
        public static readonly double DefaultPixelFieldOfView = 0.05; // Reasonable value for general layouting.

        // Content
        public readonly DXContent Content;
        /// <summary>
        /// Converts between world coordinates (DVector3) and the float local coordinates in which
        /// the camera vectors and matrices are kept.
        /// </summary>
        public readonly GlobalCoordTransform Transform;

        // Viewport
        public readonly VPType vpType;
        /// <summary>
        /// Fixed at construction; chooses the perspective or the orthographic branch in
        /// updateViewmatrix and getCustomFrustum.
        /// </summary>
        public readonly bool isPerspective;

        // Render options
        public readonly GlobalRenderOptions RenderOptions;

        // Content streamer
        public readonly DXContentStreamer ContentStreamer;

        // Matrices
        public Matrix4x4 viewMatrix;
        /// <summary>
        /// Written only by updateViewmatrix, and kept consistent with each other there;
        /// invViewProjMatrix feeds Unproject and TransformPlane.
        /// </summary>
        public Matrix4x4 projMatrix;
        public Matrix4x4 viewProjMatrix;
        public Matrix4x4 invViewProjMatrix;

        /// <summary>
        /// The clip range actually used for the current matrices. It stays 0 until updateViewmatrix
        /// runs, and GetLinearDepth and GetDepthSample read it.
        /// </summary>
        public float zNear = 0.0f; // Near Clip
        public float zFar = 0.0f; // Far  Clip
        /// <summary>
        /// Size of the whole render target, not of this view's viewport; the viewport may be only a
        /// tile of it.
        /// </summary>
        public int TargetWidth;
        public int TargetHeight;
        public Viewport viewport;
        /// <summary>
        /// True when the viewport covers only a part of the render target.
        /// </summary>
        public bool IsClipped;

        // Position
        public DVector3 vOrigin; // Origin of camera object.
        /// <summary>
        /// The camera looks along -vLook: updateViewmatrix aims it at vEye - vLook.
        /// </summary>
        public Vector3 vEye; // World coordinates of eye relative to origin.
        public Vector3 vHead; // World coordinates of head relative to origin.
        /// <summary>
        /// Rebuilt from viewProjMatrix at the end of every updateViewmatrix call.
        /// </summary>
        public BoundingFrustumEx Frustum;

        // Source & Destination vectors
        public Vector3 vLook;
        public Vector3 vUp;
        public Vector3 vRight;

        // Unitless restriction factor of the current view size.
        public float viewportScale; // 0.5 means that we see 50% smaller items

        // True if the axis are inverted on this view,
        // i.e. true if looking down the  negative axis direction.
        public bool inverted = false;

        /// <summary>
        /// Width over height used for the projection, either taken from the target size or passed
        /// to initViewport.
        /// </summary>
        public float aspectRatio = 1.0f;

        // Fixed viewport settings, so that layout operations within a WinForms layout process do not get disturbed by the viewport size.
        private float? viewportWidth, viewportHeight, viewportHeightEx;

        /// <summary>
        /// 128 x 128 occupancy grid over normalized device coordinates. It is allocated on the
        /// first frame that makes an overlap plan and cleared on each later one.
        /// </summary>
        private bool[] labelOverlaps;

        #endregion Public attributes

        /// <summary>
        /// Values are clamped to 0.001 to 120 degrees; for example, setting 200 stores 120.
        /// setViewData and SetValuesFrom also pass through this clamp.
        /// </summary>
        public float FieldOfView
        {
            get => fieldOfView;
            set => fieldOfView = MiscHelpers.Clamp(value, 0.001f, 120f);
        }

        /// <summary>
        /// Scales a per-pixel angle by the target height; for example, 0.05 * 900 pixels gives 45
        /// degrees.
        /// </summary>
        public static double GetFieldOfView(double pixelFieldOfView, int targetHeight)
        {
            return pixelFieldOfView * targetHeight;
        }

        public DVector3 GetWorldHeadPosition()
        {
            return Transform.getWorldFromLocal(in vOrigin, in vHead);
        }

        public DVector3 GetWorldEyePosition()
        {
            return Transform.getWorldFromLocal(in vOrigin, in vEye);
        }

        /// <summary>
        /// The fixed value from SetAutoSizeInfo wins over the live viewport size; passing null
        /// there restores the live size.
        /// </summary>
        public float GetViewportWidth()
        {
            if (viewportWidth.HasValue) return viewportWidth.Value;
            return viewport.Width;
        }

        public float GetViewportHeight()
        {
            if (viewportHeight.HasValue) return viewportHeight.Value;
            return viewport.Height;
        }

        /// <summary>
        ///  Viewport height without dpi scaling.
        /// </summary>
        public float GetViewportHeightEx()
        {
            if (viewportHeightEx.HasValue) return viewportHeightEx.Value;
            return viewport.Height / GuiHelpers.DpiScaling;
        }

        /// <summary>
        /// Size of a pixel in radians, theoretically.
        /// </summary>
        public float GetViewportSizePixel()
        {
            // 2 * pi * (fov / 360) is the field of view in radians, spread over the unscaled
            // height. For example, 45 degrees over 1000 pixels gives about 0.785 / 1000 = 0.000785
            // radians per pixel.
            return 2f * MathF.PI * (FieldOfView / 360f) / GetViewportHeightEx();
        }

        /// <summary>
        /// Estimates how many local units one pixel covers at pos.
        /// </summary>
        public float GetToPixelFactor(Vector3 pos)
        {
            // In perspective-type views the factor grows linearly with the distance from the head
            // and with the field of view relative to 45 degrees. At 45 degrees, a distance of 100,
            // DPI scaling 1 and a height of 850, it is 0.85 * 100 / 850 = 0.1.
            if (vpType == VPType.vp3D || vpType == VPType.vpShadowMap)
            {
                return RenderOptions.DpiScaling * (FieldOfView / DefaultFieldOfView) * 0.85f * (pos - vHead).Length() / GetViewportHeight();
            }
            else
            {
                // Orthographic views have the same factor everywhere: the visible extent (scene
                // extent times viewportScale) over the shorter viewport side.
                return (float)(RenderOptions.DpiScaling * Transform.LoadedLocalExtentMaxLen * viewportScale / Math.Min(GetViewportWidth(), GetViewportHeight()));
            }
        }

        /// <summary>
        /// Takes the largest factor over the eight box corners, so the coarsest pixel size anywhere
        /// in the box wins; the start value 0 keeps the result from going negative.
        /// </summary>
        public float GetToPixelFactor(in BoundingBox bbox)
        {
            float result = 0;
            Span<Vector3> corners = stackalloc Vector3[8];
            bbox.GetCorners(corners);

            foreach (Vector3 cornerLocalF in corners)
            {
                result = Math.Max(result, GetToPixelFactor(cornerLocalF));
            }

            return result;
        }

        /// <summary>
        /// Copies the head position and the fixed layout sizes, so that both views size items the
        /// same way while a WinForms layout is running.
        /// </summary>
        public void SetAutoSizeInfo(ViewSettings other)
        {
            vHead = other.vHead;
            viewportWidth = other.viewportWidth;
            viewportHeight = other.viewportHeight;
            viewportHeightEx = other.viewportHeightEx;
        }

        public void SetAutoSizeInfo(Vector3 vHead, float? viewportWidth, float? viewportHeight, float? viewportHeightEx)
        {
            this.vHead = vHead;
            this.viewportWidth = viewportWidth;
            this.viewportHeight = viewportHeight;
            this.viewportHeightEx = viewportHeightEx;
        }

        #region rendering information and methods

        /// <summary>
        /// Reads Selected while FinishRendering draws the selected objects and Transparent during
        /// its transparent pass. It is reset to Normal when FinishRendering ends and in
        /// ClearCollectedObjects.
        /// </summary>
        public ObjectDrawMode DrawMode { get; private set; } = ObjectDrawMode.Normal;
        private readonly List<BaseLayer> selectedObjects = new();
        private readonly List<TransparentObject> transparentObjects = new();
        private readonly List<Label3DRenderItem> preparedLabels = new();
        private readonly List<Label3DRenderItem> noDepthLabels = new();

        public void AddSelectedObject(BaseLayer item)
        {
            selectedObjects.Add(item);
        }

        /// <summary>
        /// The sort key is the distance along the viewing direction. The camera looks along -vLook,
        /// so an object at vEye - 5 * vLook (unit vLook) gets 5; objects behind the eye get
        /// negative values.
        /// </summary>
        public void AddTransparentObject(IRenderItem item, Vector3 objectCenter, EffectMode effectMode)
        {
            float dist = Vector3.Dot(vLook, vEye - objectCenter);
            transparentObjects.Add(new TransparentObject(item, objectCenter, dist, effectMode));
        }

        [SafeMultiRef]
        public void ProjectSimple(in Vector3 source, out Vector3 projPos)
        {
            // Computes the homogeneous w from the fourth matrix column. Vector3.Transform keeps
            // only x, y and z, so the divide by w below turns the result into normalized device
            // coordinates.
            float w = source.X * viewProjMatrix.M14 + source.Y * viewProjMatrix.M24 + source.Z * viewProjMatrix.M34 + viewProjMatrix.M44;
            projPos = Vector3.Transform(source, viewProjMatrix);
            projPos *= 1.0f / w;
        }

        public void AddLabel(Label3DRenderItem label)
        {
            preparedLabels.Add(label);
        }

        public EffectMode EffectMode { get; private set; } = EffectMode.None;
        /// <summary>
        /// Both flags are set only through UpdateRenderingOptions and SetLabelingSettings.
        /// </summary>
        public bool ProcessAllLabels { get; private set; } = false;
        public bool MakeLabelOverlapPlan { get; private set; } = false;

        public void SetEffectMode(EffectMode newMode)
        {
            this.EffectMode = newMode;
        }

        /// <summary>
        /// Each renderer appears once; the loops below keep taking the first entry until the list
        /// is empty.
        /// </summary>
        public readonly UniqueList<BufferedInstanceRenderer> BufferedInstanceRenderers = new();

        public void ClearBufferedInstances()
        {
            // The loop ends only because each renderer's call takes that renderer out of this
            // list; a renderer that stayed in the list would be called again and again.
            while (BufferedInstanceRenderers.Count > 0)
            {
                BufferedInstanceRenderers.First().ClearBufferedInstances(this);
            }
        }

        public void DrawAndClearBufferedInstances(ViewSettings view, ID3D11DeviceContext context)
        {
            while (BufferedInstanceRenderers.Count > 0)
            {
                BufferedInstanceRenderers.First().DrawAndClearBufferedInstances(view, context);
            }
        }

        /// <summary>
        /// Draws what was queued during the frame, in a fixed order: selected objects, buffered
        /// instances, labels (opaque ones right away), transparent objects and labels sorted by the
        /// comparer, buffered instances queued by them, and last the labels that ignore depth. All
        /// queues are emptied on success and on failure.
        /// </summary>
        public void FinishRendering(SymbolCacheInstance cacheInstance, ID3D11DeviceContext context)
        {
            try
            {
                if (selectedObjects.Count > 0)
                {
                    DrawMode = ObjectDrawMode.Selected;

                    foreach (var component in selectedObjects)
                    {
                        // Each selected layer renders again while DrawMode is Selected.
                        component.tryRenderLayer(this, context);
                    }
                }

                // Flushes the instances batched during the opaque and selected passes before
                // labels and transparent objects are drawn over them.
                DrawAndClearBufferedInstances(this, context);

                if (preparedLabels.Count > 0)
                {
                    var commonParams = Content.SharedShaderParameters;

                    // Labels are drawn with white material, identity world matrix and
                    // alpha-blended, alpha-clipped, double-sided shaders without shadow or
                    // viewshed. These states stay set for the whole label loop.
                    commonParams.SetMaterialParametersToWhite(context);
                    commonParams.SetWorldMatrixToIdentity(context);

                    Content.EffectPositionTexture.SetShaders(context, Vortice.Direct3D.PrimitiveTopology.TriangleList, EffectModeHelpers.WithAlphaBlending(EffectModeHelpers.WithAlphaClip(EffectModeHelpers.NoShadowOrViewshed(EffectModeHelpers.AsDoubleSided(EffectMode)))));

                    if (MakeLabelOverlapPlan)
                    {
                        if (labelOverlaps == null)
                        {
                            labelOverlaps = new bool[128 * 128];
                        }
                        else
                        {
                            // The grid is reused between frames, so every cell must be reset
                            // before labels claim cells again.
                            for (int i = 0; i < labelOverlaps.Length; i++)
                            {
                                labelOverlaps[i] = false;
                            }
                        }
                    }

                    // Sorting decides which label wins a contested grid cell: labels earlier in
                    // the sorted order claim cells first.
                    preparedLabels.Sort(Label3DRenderItem.ComparePriorityAndDist);
                    LabelVertices labelVertices = default;

                    foreach (var labelItem in preparedLabels)
                    {
                        LabelTextureKey key = labelItem.label.TextureKey;

                        Content.DetermineLabelVertices(cacheInstance, key, labelItem.localPos, labelItem.lPos, labelItem.vRight,
                        labelItem.vUp, labelItem.labelSizeScale, labelItem.labelOffset, labelItem.label.Placement.Alignment,
                        labelItem.label.Placement.ShowHandle, ref labelVertices);

                        if (Content.DetermineLabelProjectedExtent(ref labelVertices, this, out Vector2 labelMin, out Vector2 labelMax))
                        {
                            // Maps the NDC range -1..1 onto cells 0..128 and clamps to 0..127. For
                            // example, labelMin.X = -0.5 gives column 32 and labelMax.X = 0.25
                            // gives column 80.
                            int labelLeft = Math.Max(0, (int)((labelMin.X + 1f) * 64f));
                            int labelTop = Math.Max(0, (int)((labelMin.Y + 1f) * 64f));
                            int labelRight = Math.Min(127, (int)((labelMax.X + 1f) * 64f));
                            int labelBottom = Math.Min(127, (int)((labelMax.Y + 1f) * 64f));

                            // A label projected wholly outside one side gives left > right or top
                            // > bottom and is skipped.
                            if (labelLeft <= labelRight && labelTop <= labelBottom)
                            {
                                if (MakeLabelOverlapPlan)
                                {
                                    bool anyOverlaps = false;

                                    // Stops at the first cell that is already taken.
                                    for (int y = labelTop; y <= labelBottom && !anyOverlaps; y++)
                                    {
                                        for (int x = labelLeft; x <= labelRight && !anyOverlaps; x++)
                                        {
                                            anyOverlaps |= labelOverlaps[y * 128 + x];
                                        }
                                    }

                                    // A label with no conflicts marks its whole cell rectangle as
                                    // taken, so later labels that touch it are hidden.
                                    if (!anyOverlaps)
                                    {
                                        for (int y = labelTop; y <= labelBottom; y++)
                                        {
                                            for (int x = labelLeft; x <= labelRight; x++)
                                            {
                                                labelOverlaps[y * 128 + x] = true;
                                            }
                                        }
                                    }

                                    // Stores per state index whether the label was shown in this
                                    // plan; hidden labels are not drawn at all.
                                    labelItem.label.SetState(labelItem.stateIndex, !anyOverlaps);

                                    if (anyOverlaps) continue;
                                }

                                if (labelItem.label.TryGetTexture(cacheInstance, this, out LabelTexture texture))
                                {
                                    // Labels that ignore depth are deferred to the very end.
                                    // Labels with partial transparency join the depth-sorted
                                    // transparent pass. All others are drawn now.
                                    if (!labelItem.label.Placement.DepthTest)
                                    {
                                        noDepthLabels.Add(labelItem);
                                    }
                                    else if (labelItem.label.HasHalfTransparencies)
                                    {
                                        transparentObjects.Add(new TransparentObject(labelItem, labelItem.lPos, labelItem.dist, EffectMode));
                                    }
                                    else
                                    {
                                        Content.DrawPreparedLabelLight(ref labelVertices, context, texture);
                                    }
                                }
                            }
                        }
                    }
                }

                if (transparentObjects.Count > 0)
                {
                    // Sorting needs at least two items; the comparer gets this view so it can
                    // judge the stored distances.
                    if (transparentObjects.Count > 1)
                    {
                        var comparer = new TransparentObjectComparer(this);
                        transparentObjects.Sort(comparer);
                    }

                    DrawMode = ObjectDrawMode.Transparent;

                    foreach (var component in transparentObjects)
                    {
                        // One failing item is logged and skipped, so the rest of the transparent
                        // pass still draws.
                        try
                        {
                            component.RenderItem.RenderItem(this, context, component.EffectMode);
                        }
                        catch (Exception e)
                        {
                            GlobalLog.LogError(e);
                        }
                    }

                    // Flushes the instances that the transparent items batched.
                    DrawAndClearBufferedInstances(this, context);
                }

                if (noDepthLabels.Count > 0)
                {
                    context.OMSetDepthStencilState(Content.DisabledDepthState);

                    try
                    {
                        // Drawn in reverse of the sorted order, so the label sorted first is drawn
                        // last and ends on top while depth testing is off.
                        for (int i=noDepthLabels.Count-1; i>=0; i--)
                        {
                            noDepthLabels[i].RenderItem(this, context, EffectMode);
                        }
                    }
                    finally
                    {
                        // The normal depth state is restored even when a label throws.
                        context.OMSetDepthStencilState(Content.EnabledDepthState);
                    }
                }
            }
            catch
            {
                // On failure, batched instances are dropped without drawing before the exception
                // is rethrown, so the next frame starts with no stale batches.
                ClearBufferedInstances();
                throw;
            }
            finally
            {
                // Runs on success and on failure, so queued items never carry over into the next
                // frame.
                selectedObjects.Clear();
                transparentObjects.Clear();
                preparedLabels.Clear();
                noDepthLabels.Clear();

                DrawMode = ObjectDrawMode.Normal;
            }
        }

        /// <summary>
        /// Drops everything queued for this frame without drawing it.
        /// </summary>
        public void ClearCollectedObjects()
        {
            ClearBufferedInstances();

            selectedObjects.Clear();
            transparentObjects.Clear();
            preparedLabels.Clear();
            noDepthLabels.Clear();

            DrawMode = ObjectDrawMode.Normal;
        }

        /// <summary>
        /// Stored here by SetRenderTarget; it is null until that is called.
        /// </summary>
        public CombinedRenderTarget? RenderTarget { get; private set; } = null;

        public void SetRenderTarget(CombinedRenderTarget renderTarget)
        {
            this.RenderTarget = renderTarget;
        }

        public void SetRenderingOptionsWithoutColors()
        {
            // Starts again from no flags, so earlier color, light or shadow flags are removed.
            // UpdateRenderingOptions adds its flags only after this call.
            this.EffectMode = EffectMode.None;

            {
                // Counts enabled planes and stops at 6. Any enabled plane selects the six-plane
                // clip shader variant.
                int clipPlaneUsage = 0;
                foreach (var plane in RenderOptions.ClipPlanes)
                {
                    if (plane.Enabled)
                    {
                        clipPlaneUsage++;
                        if (clipPlaneUsage == 6) break;
                    }
                }
                if (clipPlaneUsage > 0)
                {
                    this.EffectMode |= EffectMode.ClipPlanes6;
                }
            }
        }

        /// <summary>
        /// Builds EffectMode from scene properties on top of the colorless base flags. Light is
        /// always added; shadows need a shadow map object, and cascades need more than one cascade.
        /// </summary>
        public void UpdateRenderingOptions(SceneProps prop, ShadowMaps shadowMaps, bool processAllLabels, bool makeLabelOverlapPlan)
        {
            ProcessAllLabels = processAllLabels;
            MakeLabelOverlapPlan = makeLabelOverlapPlan;

            SetRenderingOptionsWithoutColors();

            this.EffectMode |= EffectMode.WithColors;

            if (prop.Viewshed)
            {
                this.EffectMode |= EffectMode.Viewsheds;

                if (prop.ViewshedSoft)
                {
                    this.EffectMode |= EffectMode.ViewshedSoft;
                }

                if (!prop.ViewshedTriOriCheck)
                {
                    this.EffectMode |= EffectMode.ViewshedNoNormalCheck;
                }
            }

            this.EffectMode |= EffectMode.Light;

            if (prop.Shadows && shadowMaps != null)
            {
                this.EffectMode |= EffectMode.Shadow;

                if (shadowMaps.CascadeCount > 1)
                {
                    this.EffectMode |= EffectMode.ShadowCascades;
                }
            }

            // Fog takes effect only with a gradient background.
            if (prop.BackgroundMode == BackgroundMode.ColorGradient)
            {
                if (prop.UseFog)
                {
                    this.EffectMode |= EffectMode.Fog;
                }
            }

            if (prop.Wireframe)
            {
                this.EffectMode |= EffectMode.Wireframe;
            }
        }
        #endregion rendering information and methods

        #region special methods

        /// <summary>
        /// The viewport and matrices are not set here; initViewport or initViewportSpecial must run
        /// before the view is used for drawing or projection.
        /// </summary>
        public ViewSettings(DXContent content, GlobalCoordTransform transform, VPType _vpNum, bool isPerspective, GlobalRenderOptions renderOptions, DXContentStreamer contentStreamer)
        {
            Content = content;
            Transform = transform;
            vpType = _vpNum;
            this.isPerspective = isPerspective;

            aspectRatio = 1.0f;

            RenderOptions = renderOptions;
            ContentStreamer = contentStreamer;
        }

        public static readonly string[] strVPType = new String[] {
            "ViewportX",
            "ViewportY",
            "ViewportZ",
            "Viewport3D"
        };

        /// <summary>
        /// Snapshot of the camera state that can be stored and restored. It holds no matrices,
        /// viewport or head and eye positions.
        /// </summary>
        public ViewSettingsData getViewData()
        {
            ViewSettingsData result = new();

            result.inverted = inverted;
            result.vOrigin = vOrigin;
            result.vLook = vLook;
            result.vRight = vRight;
            result.vUp = vUp;

            result.viewportScale = viewportScale;

            result.fieldOfView = FieldOfView;

            return result;
        }

        /// <summary>
        /// Matrices are not rebuilt here; call initViewport or updateViewmatrix afterwards for the
        /// restored camera to take effect.
        /// </summary>
        public void setViewData(ViewSettingsData data)
        {
            inverted = data.inverted;
            vOrigin = data.vOrigin;
            vLook = data.vLook;
            vRight = data.vRight;
            vUp = data.vUp;

            viewportScale = data.viewportScale;

            FieldOfView = data.fieldOfView;
        }
        #endregion special methods

        /// <summary>
        /// Tells whether this view is part of the given layout. For example, the Z view appears in
        /// every mode except only3D, and the 3D view in every mode except onlyZViewport.
        /// </summary>
        public bool isRendered(ViewportMode viewportMode)
        {
            switch (vpType)
            {
                case VPType.vpX:
                    return viewportMode == ViewportMode.smallViewports || viewportMode == ViewportMode.bigViewports;
                case VPType.vpY:
                    return viewportMode == ViewportMode.smallViewports || viewportMode == ViewportMode.bigViewports;
                case VPType.vpZ:
                    return viewportMode != ViewportMode.only3D;
                case VPType.vp3D:
                    return viewportMode != ViewportMode.onlyZViewport;
                default:
                    return false;
            }
        }

        //
        // Viewport configuration.
        //

        public void initViewport(ViewportMode viewportMode, int targetWidth, int targetHeight, float projectionOffsetX = 0, float projectionOffsetY = 0, float zNear = 0, float zFar = 0, float aspecRatio = -1)
        {
            // Places this view's viewport inside the target for the given layout, then rebuilds
            // the matrices. For modes not handled for a view type, viewport and IsClipped keep
            // their previous values.
            TargetWidth = targetWidth;
            TargetHeight = targetHeight;

            if (vpType == VPType.vpX)
            {
                if (viewportMode == ViewportMode.smallViewports)
                {
                    // Small tiles leave a margin of one hundredth of the target width on both
                    // sides. For a 1000 x 800 target, the X tile starts at (500, 600) and measures
                    // 240 x 190.
                    viewport = new Viewport(targetWidth / 2, 3 * targetHeight / 4,
                        (targetWidth / 4) - (targetWidth / 100), (targetHeight / 4) - (targetWidth / 100));
                    IsClipped = true;

                }
                else if (viewportMode == ViewportMode.bigViewports)
                {
                    // Big layouts split the target into quadrants. Math.Ceiling gives odd sizes
                    // the extra pixel, so the tiles fill the target.
                    viewport = new Viewport(0, targetHeight / 2,
                        targetWidth / 2, (int)Math.Ceiling(0.5 * targetHeight));
                    IsClipped = true;
                }
            }
            else if (vpType == VPType.vpY)
            {
                if (viewportMode == ViewportMode.smallViewports)
                {
                    viewport = new Viewport((3 * targetWidth) / 4, targetHeight / 2,
                        (targetWidth / 4) - (targetWidth / 100), (targetHeight / 4) - (targetWidth / 100));
                    IsClipped = true;
                }
                else if (viewportMode == ViewportMode.bigViewports)
                {
                    viewport = new Viewport(targetWidth / 2, 0,
                        (int)Math.Ceiling(0.5 * targetWidth), targetHeight / 2);
                    IsClipped = true;
                }
            }
            else if (vpType == VPType.vpZ)
            {
                if (viewportMode == ViewportMode.ZViewportAnd3D)
                {
                    viewport = new Viewport((2 * targetWidth) / 3, (2 * targetHeight) / 3,
                        (targetWidth / 3) - (targetWidth / 100), (targetHeight / 3) - (targetWidth / 100));
                    IsClipped = true;
                }
                else if (viewportMode == ViewportMode.smallViewports)
                {
                    viewport = new Viewport((3 * targetWidth) / 4, (3 * targetHeight) / 4,
                        (targetWidth / 4) - (targetWidth / 100), (targetHeight / 4) - (targetWidth / 100));
                    IsClipped = true;
                }
                else if (viewportMode == ViewportMode.bigViewports)
                {
                    viewport = new Viewport(targetWidth / 2, targetHeight / 2,
                        (int)Math.Ceiling(0.5 * targetWidth), (int)Math.Ceiling(0.5 * targetHeight));
                    IsClipped = true;
                }
                else if (viewportMode == ViewportMode.onlyZViewport)
                {
                    viewport = new Viewport(0, 0, targetWidth, targetHeight);
                    IsClipped = false;
                }
            }
            else
            {
                if (viewportMode == ViewportMode.bigViewports)
                {
                    viewport = new Viewport(0, 0, targetWidth / 2, targetHeight / 2);
                    IsClipped = true;
                }
                else
                {
                    viewport = new Viewport(0, 0, targetWidth, targetHeight);
                    IsClipped = false;
                }
            }

            // A negative aspecRatio (the default) uses the whole target's proportions, not the
            // viewport's; for example, 1000 x 800 gives 1.25.
            aspectRatio = aspecRatio < 0 ? targetWidth / (float)targetHeight : aspecRatio;

            updateViewmatrix(projectionOffsetX, projectionOffsetY, zNear, zFar);
        }

        /// <summary>
        /// Uses a given viewport rectangle and a ready projection matrix instead of deriving them
        /// from the layout.
        /// </summary>
        public void initViewportSpecial(int vpOffsetX, int vpOffsetY, int targetWidth, int targetHeight, bool isClipped, in Matrix4x4 _projMatrix, float zNear, float zFar)
        {
            TargetWidth = targetWidth;
            TargetHeight = targetHeight;

            viewport = new Viewport(vpOffsetX, vpOffsetY, targetWidth, targetHeight);
            IsClipped = isClipped;
            aspectRatio = targetWidth / (float)targetHeight;

            updateViewmatrix(in _projMatrix, zNear, zFar);
        }

        /// <summary>
        /// Equal zNear and zFar, including the default 0 and 0, choose the clip range from the
        /// scene box.
        /// </summary>
        public void updateViewmatrix(float projectionOffsetX = 0, float projectionOffsetY = 0, float zNear = 0, float zFar = 0)
        {
            Matrix4x4 projMatrix;

            if (isPerspective)
            {
                if (zNear == zFar)
                {
                    DeterminePerspectiveZNearZFar(out zNear, out zFar);
                }

                // Far and near are passed in swapped order to get the reversed depth of ZNear and
                // ZFar. The translation shifts the projected image by the offsets in NDC units,
                // because the offset is scaled by w before the divide.
                projMatrix = Matrix4x4Ex.PerspectiveFovRH(GeometryHelpers.DegreeToRadian(FieldOfView), aspectRatio, zFar, zNear) * Matrix4x4.CreateTranslation(projectionOffsetX, projectionOffsetY, 0);
            }
            else
            {
                float projWidth, projHeight;
                if (zNear == zFar)
                {
                    DetermineOrthoZNearZFar(out zNear, out zFar);
                    // The visible width follows the zoom: viewportScale 0.5 with a scene extent of
                    // 200 shows 100 units.
                    projWidth = viewportScale * Transform.LoadedLocalExtentMaxLen;
                }
                else
                {
                    projWidth = viewportScale * (zFar - zNear);
                }

                projHeight = projWidth;

                // The longer side is widened. A projection of 100 x 100 becomes 125 x 100 at
                // aspect 1.25, or 100 x 125 at aspect 0.8.
                if (aspectRatio > 1f)
                {
                    projWidth *= aspectRatio;
                }
                else if (aspectRatio < 1f)
                {
                    projHeight /= aspectRatio;
                }

                projMatrix = Matrix4x4Ex.OrthoRH(projWidth, projHeight, zFar, zNear);
            }

            updateViewmatrix(in projMatrix, zNear, zFar);
        }

        /// <summary>
        /// In perspective views the look and up vectors are normalized first. vRight is the
        /// horizontal part of up x look, so it stays level even when the camera is tilted. In
        /// orthographic views vRight is left as it was.
        /// </summary>
        public void updateViewmatrix(in Matrix4x4 _projMatrix, float zNear, float zFar)
        {
            Vector3 target;

            if (isPerspective)
            {
                vLook = vLook.NormalizedSafe();
                vUp = vUp.NormalizedSafe();
                Vector3 right = Vector3.Cross(vUp, vLook);
                Vector3 rightFlat = right.ReplacedZ(0);
                vRight = rightFlat.NormalizedSafe();
                target = vEye - vLook;
                viewMatrix = Matrix4x4Ex.LookAtRH(ref vEye, ref target, ref vUp);
            }
            else
            {
                target = vEye - vLook;
                viewMatrix = Matrix4x4Ex.LookAtRH(ref vEye, ref target, ref vUp);
            }

            projMatrix = _projMatrix;
            this.zNear = zNear;
            this.zFar = zFar;

            // Row-vector order: points are multiplied by the view matrix first, then by the
            // projection.
            viewProjMatrix = Matrix4x4.Multiply(viewMatrix, projMatrix);
            Matrix4x4.Invert(viewProjMatrix, out invViewProjMatrix);

            Frustum = new(in viewProjMatrix);
        }

        //
        // Projections.
        //
        /// <summary>
        /// Clip range of a perspective view: the far plane just behind the farthest point of the
        /// scene box as seen from the eye, the near plane a small fraction of it (the reversed
        /// depth buffer keeps its precision over such ranges).
        /// </summary>
        public void DeterminePerspectiveZNearZFar(out float zNear, out float zFar)
        {
            var bbox = Transform.GetTotalWorldBBox();
            // Distances are measured in local units, the same units as the camera and the
            // matrices.
            var eyeToCenter = Transform.getLocalFromWorldVector(bbox.getCenter() - GetWorldEyePosition()).Length();
            var radius = Transform.getLocalFromWorldVector(bbox.getDiag()).Length() * 0.5f;
            // Example: eye-to-center distance 100 and box radius 20 give zFar = 120 * 1.01 = 121.2
            // and zNear = max(0.001212, 0.001) = 0.001212; zFar is never less than 1.
            zFar = Math.Max((eyeToCenter + radius) * 1.01f, 1f);
            zNear = Math.Max(zFar * 1e-5f, 1e-3f);
        }

        public void DetermineOrthoZNearZFar(out float zNear, out float zFar)
        {
            var bbox = Transform.GetTotalWorldBBox();
            var center = bbox.getCenter();
            // Uses the full diagonal length as the half-range, so the range around the origin is
            // twice the box diagonal.
            var radius = Transform.getLocalFromWorldVector(bbox.getDiag()).Length();

            zNear = -radius;
            zFar = radius;

            // Axis views are also recentered: vOrigin moves to the box center along that view's
            // axis, which changes the camera position as a side effect.
            switch (vpType)
            {
                case VPType.vp3D:
                    break;
                case VPType.vpX:
                    vOrigin.X = center.X;
                    break;
                case VPType.vpY:
                    vOrigin.Y = center.Y;
                    break;
                case VPType.vpZ:
                    vOrigin.Z = center.Z;
                    break;
            }
        }

        public BoundingFrustumEx getCustomFrustum(Rectangle rect)
        {
            // The rectangle corners are unprojected with the inverse projection only, giving
            // points in view space; their x and y become the bounds of an off-center projection.
            Matrix4x4 invProject;
            Matrix4x4.Invert(projMatrix, out invProject);

            // Bottom-left in screen pixels maps to the smaller x and y in view space, and
            // top-right to the larger ones.
            var startLocation = new Vector3(rect.Left, rect.Bottom, 0);
            var endLocation = new Vector3(rect.Right, rect.Top, 0);

            ViewportExtensions.UnprojectWithInverted(in viewport, in startLocation, in invProject, out Vector3 startNearPoint);
            ViewportExtensions.UnprojectWithInverted(in viewport, in endLocation, in invProject, out Vector3 endFarPoint);

            Matrix4x4 rectProjMatrix;

            if (isPerspective)
            {
                rectProjMatrix = Matrix4x4Ex.PerspectiveOffCenterRH(startNearPoint.X, endFarPoint.X, startNearPoint.Y, endFarPoint.Y, zFar, zNear);
            }
            else
            {
                rectProjMatrix = Matrix4x4Ex.OrthoOffCenterRH(startNearPoint.X, endFarPoint.X, startNearPoint.Y, endFarPoint.Y, zFar, zNear);
            }

            // Combining with the current view matrix gives a frustum that covers only the screen
            // rectangle, with the same clip range.
            Matrix4x4 newMatrix = viewMatrix * rectProjMatrix;
            return new(in newMatrix);
        }

        //
        // Viewport invertion. Commonly used to treat left-handed coordinate systems.
        //
        public void setInverted(bool invert)
        {
            // Repeating the current setting does nothing. A change flips look and right, so the
            // view points down the opposite axis, and rebuilds the matrices with an automatic clip
            // range and no projection offset.
            if (invert == inverted) return;
            vLook = vLook * -1;
            vRight = vRight * -1;
            inverted = invert;
            updateViewmatrix();
        }

        /// <summary>
        /// Fills the viewport by drawing a quad that covers all of NDC (-1..1) at the given depth.
        /// The depth state always writes, so color and depth are both replaced.
        /// </summary>
        public void ClearViewport(ID3D11DeviceContext context, in Vortice.Mathematics.Color4 color, float depth, ShadowMaps? shadowMaps)
        {
            context.OMSetDepthStencilState(Content.AlwaysWriteDepthState);

            try
            {
                var effect = Content.EffectPosition;

                var shaderParams = Content.SharedShaderParameters;
                // The identity view-projection makes the vertex positions count directly as clip
                // coordinates.
                var commonData = new CommonShaderData { ViewProj = Matrix4x4.Identity };
                shaderParams.CommonData.SetValue(context, in commonData);

                shaderParams.SetWorldMatrixToIdentity(context);

                var matData = new MaterialShaderData(color);
                shaderParams.Material.SetValue(context, in matData);

                effect.SetShaders(context, Vortice.Direct3D.PrimitiveTopology.TriangleStrip, EffectMode.DoubleSided);

                const float zOffset = 0f;
                // Four vertices as a triangle strip form two triangles covering the screen.
                Span<VertexPosition> vertices = stackalloc VertexPosition[2 * 2];
                vertices[0] = new VertexPosition(-1f, -1f, depth + zOffset);
                vertices[1] = new VertexPosition(1f, -1f, depth + zOffset);
                vertices[2] = new VertexPosition(-1f, 1f, depth + zOffset);
                vertices[3] = new VertexPosition(1f, 1f, depth + zOffset);

                effect.DrawUserPrimitives(context, vertices);
            }
            finally
            {
                // The identity matrix overwrote the shared common data, so this view's parameters
                // are set again even when drawing fails.
                context.OMSetDepthStencilState(Content.EnabledDepthState);

                Content.SharedShaderParameters.SetCommonParameters(context, this, shadowMaps);
            }
        }

        /// <summary>
        /// Binds this viewport and uploads the camera, clip-plane, shadow and viewshed parameters,
        /// buffers and samplers before this view is drawn.
        /// </summary>
        public void setActive(ID3D11DeviceContext context, ShadowMaps? shadowMaps, Viewsheds? viewsheds)
        {
            context.RSSetViewport(viewport);
            Content.SharedShaderParameters.SetCommonAndClipPlanesParameters(context, this, shadowMaps, viewsheds);
            Content.SharedShaderParameters.SetConstantBufferBindings(context);
            Content.SharedShaderParameters.SetSamplers(context);
        }

        /// <summary>
        /// Lighter setup: viewport and common parameters only, without shadow maps, clip planes,
        /// buffer bindings or samplers.
        /// </summary>
        public void setActiveLight(ID3D11DeviceContext context)
        {
            context.RSSetViewport(viewport);
            Content.SharedShaderParameters.SetCommonParameters(context, this, null);
        }

        /// <summary>
        /// Maps screen pixels and depth back to local coordinates through the inverse
        /// view-projection; in reversed depth, 1 is the near plane and 0 the far plane.
        /// </summary>
        public Vector3 Unproject(Vector3 vec)
        {
            ViewportExtensions.UnprojectWithInverted(in viewport, in vec, in invViewProjMatrix, out var result);
            return result;
        }

        /// <summary>
        /// Project in desktop coordinates (left to right, top to bottom) with depth in [0,1]
        /// </summary>
        public Vector3 Project(Vector3 vec)
        {
            return viewport.Project(vec, viewProjMatrix);
        }

        /// <summary>
        /// Maps the sample to -1..1 first. Example with zNear 1 and zFar 100: a sample of 0.5
        /// becomes 0, giving 200 / 101 = about 1.98.
        /// </summary>
        public float GetLinearDepth(float depthSample)
        {
            float zFar = this.zFar;
            float zNear = this.zNear;
            depthSample = 2f * depthSample - 1f;
            return (2f * zFar * zNear) / (zNear + zFar - depthSample * (zNear - zFar));
        }

        /// <summary>
        /// Inverse of GetLinearDepth for the same range: 1.98 gives 200 / 1.98 = 101, so the
        /// numerator is 0, and (0 + 1) / 2 = 0.5.
        /// </summary>
        public float GetDepthSample(float linearDepth)
        {
            float zFar = this.zFar;
            float zNear = this.zNear;
            return (((zNear + zFar - ((2f * zFar * zNear) / linearDepth)) / (zNear - zFar)) + 1f) / 2f;
        }

        public Vector2 GetRenderTargetTextureCoordinate(float X, float Y)
        {
            // Dividing by size minus one maps the first pixel to 0 and the last to 1; for example,
            // with width 101, X = viewport.X + 100 gives 1.
            return new Vector2((X - viewport.X) / (viewport.Width - 1), (Y - viewport.Y) / (viewport.Height - 1));
        }

        public bool isPointInside(float X, float Y)
        {
            // Half-open test: the right and bottom edges lie outside the viewport.
            return X >= viewport.X && X < viewport.X + viewport.Width && Y >= viewport.Y && Y < viewport.Y + viewport.Height;
        }

        /// <summary>
        /// Transforms a plane from world coordinates to local coordinates of this ViewSettings.
        /// The normalized device coordinate system is used.
        /// </summary>
        public Vector4 TransformPlane(in Plane plane)
        {
            // Planes map with the inverse transpose. With row vectors, transforming (normal, D) by
            // the transpose of the inverse view-projection gives the plane in clip space.
            Matrix4x4 M = Matrix4x4.Transpose(invViewProjMatrix);
            return Vector4.Transform(new Vector4(plane.Normal, plane.D), M);
        }

        public Ray GetRay(float px, float py)
        {
            // Reversed depth: depth 1 is the near plane and 0 the far plane. The direction is not
            // normalized; its length is the span from near to far plane through that pixel.
            var nearPoint = Unproject(new Vector3(px, py, 1f));
            var farPoint = Unproject(new Vector3(px, py, 0f));

            var direction = farPoint - nearPoint;
            return new(ref nearPoint, ref direction);
        }

        /// <summary>
        /// Copies the camera and clip range but not vRight, the matrices or the viewport;
        /// updateViewmatrix must run before the copied camera is used.
        /// </summary>
        public void SetValuesFrom(ViewSettings other, bool isOtherView)
        {
            this.FieldOfView = other.FieldOfView;
            this.vOrigin = other.vOrigin;
            this.vLook = other.vLook;
            this.vUp = other.vUp;
            this.vHead = other.vHead;
            this.vEye = other.vEye;
            this.zNear = other.zNear;
            this.zFar = other.zFar;

            this.EffectMode = other.EffectMode;
            SetLabelingSettings(other.ProcessAllLabels, other.MakeLabelOverlapPlan, isOtherView);
        }

        public void SetLabelingSettings(bool processAllLabels, bool makeLabelOverlapPlan, bool isOtherView)
        {
            // The overlap grid is only kept for one view; any other view asking for it loses both
            // label flags.
            if (isOtherView && makeLabelOverlapPlan)
            {
                // "MakeLabelOverlapPlan" works only for the main view.
                this.ProcessAllLabels = false;
                this.MakeLabelOverlapPlan = false;
            }
            else
            {
                this.ProcessAllLabels = processAllLabels;
                this.MakeLabelOverlapPlan = makeLabelOverlapPlan;
            }
        }
    }
}
