/*
 * Handles one 3D text label: it decides each frame whether the label is shown and at what offset
 * and size, queues a render item, draws it later and hit-tests it against rays. The texture is
 * loaded lazily from a shared pool by TextureKey, either on the calling thread or by handing the
 * label to the content streamer. Add runs DetermineOffsetAndAlignment and
 * DXContent.DetermineLabelAlignment before queuing a Label3DRenderItem, whose RenderItem calls
 * back into RenderInternalImmediate. The pool usage is held until Dispose releases it. Per-index
 * flags live in a single bool until an index above zero is set.
 */
using QUARONEX.LibGo.Drawing.Vector;
using System;
using System.Collections.Generic;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.View3D.Effects;
using System.Numerics;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibGo.Data.DirectXTex;
using Vortice.Mathematics;
using static QUARONEX.LibGo.Numerics.Vector3Extensions;
using Vortice.Direct3D11;
using static QUARONEX.LibGo.Helpers.MiscHelpers;

namespace QUARONEX.LibViewer.View3D.Helpers.Rendering
{
    public sealed class Label3D : IDisposable
    {
        public readonly SharedLabelTexturesPool TexturePool;
        public LabelPlacement3D Placement;
        public LabelTextureKey TextureKey { get; private set; }
        public float Priority;

        /// <summary>
        /// Null until LoadTexture takes a pool usage, and null again after Dispose. Readers copy it
        /// into a local first, so a concurrent Dispose cannot null it between the check and the
        /// use.
        /// </summary>
        private SharedUsage<LabelTexture> textureUsage;

        /// <summary>
        /// state answers for index 0 only while states is null. Once SetState creates the list, the
        /// list answers for every index, including 0.
        /// </summary>
        private bool state;
        private List<bool> states;

        public bool HasTransparencies => TextureKey.HasTransparencies;
        public bool HasHalfTransparencies => TextureKey.HasHalfTransparencies;

        /// <summary>
        /// Returns an already loaded texture at once. Otherwise it loads synchronously when there
        /// is no streamer or the streamer runs on this thread. In any other case it queues the
        /// label with the streamer and reports false for this frame.
        /// </summary>
        public bool TryGetTexture(SymbolCacheInstance cacheInstance, ViewSettings view, out LabelTexture texture)
        {
            var usageCopy = textureUsage;
            if (usageCopy == null)
            {
                if (view.ContentStreamer == null || view.ContentStreamer.IsStreamingSameThread)
                {
                    LoadTexture(cacheInstance, out texture);
                    return texture != null;
                }
                else
                {
                    view.ContentStreamer.AddRenderedLabel(this);
                    texture = null;
                    return false;
                }
            }
            else
            {
                texture = usageCopy.Resource;
                return texture != null;
            }
        }

        /// <summary>
        /// Guards loading and Dispose together, so each label takes at most one pool usage and a
        /// disposed label does not load again.
        /// </summary>
        private readonly object lockObject = new();
        /// <summary>
        /// Returns true only when this call took a new usage. It returns false when a texture was
        /// already loaded or the key is null; texture is set in every case.
        /// </summary>
        public bool LoadTexture(SymbolCacheInstance cacheInstance, out LabelTexture texture)
        {
            var usageCopy = textureUsage;
            if (usageCopy != null)
            {
                texture = usageCopy.Resource;
                return false;
            }

            lock (lockObject)
            {
                // A null key means Dispose has already run.
                if (TextureKey == null)
                {
                    texture = null;
                    return false;
                }
                else if (textureUsage == null)
                {
                    textureUsage = TexturePool.GetTextureLabel(TextureKey, cacheInstance);
                    // TextureKey is replaced by the key stored on the returned texture, so later
                    // HasTransparencies checks and drawing use the key the texture was built from.
                    TextureKey = textureUsage.Resource.Key;
                    texture = textureUsage.Resource;
                    return true;
                }
                else
                {
                    texture = textureUsage.Resource;
                    return false;
                }
            }
        }

        public Label3D(SharedLabelTexturesPool texturePool, LabelPlacement3D placement, LabelTextureKey textureKey, float priority)
        {
            this.TexturePool = texturePool;
            this.Placement = placement;
            this.TextureKey = textureKey;
            this.Priority = priority;
        }

        public bool GetState(int index)
        {
            if (states != null)
            {
                // Indices past the end of the list return false.
                return index < states.Count && states[index];
            }

            return state && index == 0;
        }

        /// <summary>
        /// Example: SetState(3, true) on a new label creates a list with capacity 4, pads it with
        /// false up to four entries and sets entry 3. Index 0 writes the list once it exists and
        /// the single bool before that.
        /// </summary>
        public void SetState(int index, bool val)
        {
            if (index > 0)
            {
                if (states == null)
                    states = new List<bool>(index + 1);
                while (index >= states.Count)
                {
                    states.Add(default);
                }
                states[index] = val;
            }
            else if (states != null)
            {
                states[index] = val;
            }
            else
            {
                state = val;
            }
        }

        /// <summary>
        /// Returns false when the label is hidden by its distance limits or a Hide size flag.
        /// Otherwise it outputs the monitor-alignment flag, the offset along local Z and the size
        /// scale.
        /// </summary>
        private bool DetermineOffsetAndAlignment(ViewSettings view, in Vector3 lpos, in BoundingBox symbolBBox, out bool labelMonitorAlign, out float loffset, out float labelSizeScale)
        {
            var placementCopy = Placement; // The Content Streaming might change the placement while it is processed here. We use a copy to prevent issues which
            // in the end also might crash the subsequent code.
            if (placementCopy.MinDistanceMeter > 0 || placementCopy.MaxDistanceMeter > 0)
            {
                // Distances are compared squared. The max limit only applies when it is larger
                // than the min: with Min 10 and Max 5 only the min applies. With Min 0 and Max
                // 100, the label hides once distSq reaches 10000.
                var minDistSq = Square(placementCopy.MinDistanceMeter);
                var maxDistSq = float.MaxValue;
                if (placementCopy.MaxDistanceMeter > placementCopy.MinDistanceMeter)
                {
                    maxDistSq = Square(placementCopy.MaxDistanceMeter);
                }

                // The head-to-label vector is converted to metric units before measuring, so the
                // limits are in meters.
                var distSq = view.Transform.getMetricFromLocalVector(lpos - view.vHead).LengthSquared();
                if (distSq < minDistSq || distSq >= maxDistSq)
                {
                    labelMonitorAlign = false;
                    loffset = 0;
                    labelSizeScale = 0;
                    return false;
                }
            }
            // Automatic means aligned to the monitor except when rendering in VR.
            labelMonitorAlign = placementCopy.MonitorAligned == LabelMonitorAlignment.True || (placementCopy.MonitorAligned == LabelMonitorAlignment.Automatic && !view.RenderOptions.IsVR);

            if (placementCopy.OffsetUnit == SizeUnit.Meter)
            {
                loffset = placementCopy.OffsetMeter * view.RenderOptions.Exaggeration;
            }
            else if (placementCopy.OffsetUnit == SizeUnit.Scene)
            {
                loffset = placementCopy.OffsetScene * view.Transform.LoadedLocalExtentMaxLenThousands;
            }
            else
            {
                loffset = placementCopy.OffsetPixel * view.GetToPixelFactor(lpos);
            }

            // A nonzero offset is pushed out to at least the symbol box's top, or its bottom for
            // negative offsets. Example: lpos.Z 2, Max.Z 5 and offset 1 become max(1, 3) = 3.
            if (loffset > 0)
            {
                loffset = Math.Max(loffset, symbolBBox.Max.Z - lpos.Z);
            }
            else if (loffset < 0)
            {
                loffset = Math.Min(loffset, symbolBBox.Min.Z - lpos.Z);
            }

            if (placementCopy.SizeUnit == SizeUnit.Pixel)
            {
                labelSizeScale = placementCopy.SizePixelFactor * view.GetToPixelFactor(lpos);
                // For monitor-aligned pixel labels, the scale is multiplied by the absolute cosine
                // between the look direction and the direction to the label. A label 60 degrees
                // off axis gets half the scale.
                if (labelMonitorAlign)
                {
                    var vViewDir = lpos - view.vHead;
                    var vDirection = vViewDir.NormalizedSafe();
                    labelSizeScale *= Math.Abs(Vector3.Dot(vDirection, view.vLook));
                }
            }
            else
            {
                if (placementCopy.SizeUnit == SizeUnit.Meter)
                {
                    labelSizeScale = placementCopy.SizeMeterFactor;
                }
                else
                {
                    // local scene
                    labelSizeScale = placementCopy.SizeSceneFactor * view.Transform.LoadedLocalExtentMaxLenThousands;
                }
                // Pixel limits are converted to local size at lpos. Either flag in each pair
                // enables that check, and Hide wins over clamping when both are set.
                if (placementCopy.RestrictSize != RestrictLabelSizeFlags.None)
                {
                    var toPixelFactor = view.GetToPixelFactor(lpos);
                    if ((placementCopy.RestrictSize & (RestrictLabelSizeFlags.RestrictMin | RestrictLabelSizeFlags.HideWhenSmaller)) != 0)
                    {
                        var minSize = placementCopy.MinPixelFactor * toPixelFactor;
                        if (labelSizeScale < minSize)
                        {
                            if ((placementCopy.RestrictSize & RestrictLabelSizeFlags.HideWhenSmaller) != 0)
                                return false;
                            labelSizeScale = minSize;
                        }
                    }
                    if ((placementCopy.RestrictSize & (RestrictLabelSizeFlags.RestrictMax | RestrictLabelSizeFlags.HideWhenLarger)) != 0)
                    {
                        var maxSize = placementCopy.MaxPixelFactor * toPixelFactor;
                        if (labelSizeScale > maxSize)
                        {
                            if ((placementCopy.RestrictSize & RestrictLabelSizeFlags.HideWhenLarger) != 0)
                                return false;
                            labelSizeScale = maxSize;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Nothing is drawn here: a render item carrying stateIndex is queued on the view for later
        /// drawing.
        /// </summary>
        public void Add(SymbolCacheInstance cacheInstance, ViewSettings view, ID3D11DeviceContext context, in Vector3 localPos, in BoundingBox symbolBBox, int stateIndex)
        {
            if (DetermineOffsetAndAlignment(view, localPos, symbolBBox, out var labelMonitorAlign, out float loffset, out var labelSizeScale) == false)
                return; // Hidden because outside min/max distance or due size restriction

            // Offset and alignment are computed along the local Z axis, the same axis the offset
            // was clamped on above.
            Vector3 vAxisZ = new Vector3(0, 0, 1);
            if (!DXContent.DetermineLabelAlignment(view, localPos, loffset, vAxisZ, labelMonitorAlign, out var lPos, out var vRight, out var vUp))
                return;

            // Labels whose position gives zero or less along vLook relative to the eye are
            // dropped. Positive values are stored as dist for sorting.
            var dist = Vector3.Dot(view.vLook, (view.vEye - lPos));
            if (dist <= 0)
                return;

            view.AddLabel(new Label3DRenderItem(cacheInstance, this, localPos, lPos, vRight, vUp, labelSizeScale, loffset, dist, stateIndex));
        }

        /// <summary>
        /// Draws nothing while the texture is unavailable, for example while the label is queued
        /// with the content streamer.
        /// </summary>
        public void RenderInternalImmediate(SymbolCacheInstance cacheInstance, ViewSettings view, EffectMode effectMode, ID3D11DeviceContext context, Vector3 localPos, Vector3 lPos, Vector3 vRight, Vector3 vUp, float labelSizeScale, float labelOffset)
        {
            if (TryGetTexture(cacheInstance, view, out var texture))
            {
                var shaderParameters = view.Content.SharedShaderParameters;
                // White material and an identity world are set first, so values left on the shared
                // parameters by earlier draws do not affect the label.
                shaderParameters.SetMaterialParametersToWhite(context);
                shaderParameters.SetWorldMatrixToIdentity(context);
                view.Content.DrawLabel(cacheInstance, effectMode, context, TextureKey, texture, localPos, lPos, vRight, vUp, labelSizeScale, labelOffset, Placement.Alignment, Placement.ShowHandle);
            }
        }

        /// <summary>
        /// Uses the same offset and size logic as Add, so hits match what was drawn. A hidden label
        /// reports float.MaxValue, which loses any nearest-hit comparison.
        /// </summary>
        public bool Intersects(SymbolCacheInstance cacheInstance, ViewSettings view, in Ray ray, in Vector3 lpos, in BoundingBox symbolBBox, out float iSecDist)
        {
            if (DetermineOffsetAndAlignment(view, lpos, symbolBBox, out var labelMonitorAlign, out var loffset, out var labelSizeScale) == false)
            {
                iSecDist = float.MaxValue;
                return false;
            }

            Vector3 direction = new Vector3(0, 0, 1);
            return view.Content.IntersectLabel(cacheInstance, view, ray, TextureKey, lpos, labelSizeScale, loffset, direction, Placement.Alignment, labelMonitorAlign, Placement.ShowHandle, out iSecDist);
        }

        /// <summary>
        /// The key is cleared under the lock, so a concurrent LoadTexture sees null and takes no
        /// new usage. The usage is disposed once; a second call finds null and returns.
        /// </summary>
        public void Dispose()
        {
            lock (lockObject)
            {
                TextureKey = null;
                var oldUsage = textureUsage;
                textureUsage = null;
                if (oldUsage == null)
                    return;
                oldUsage.Dispose();
            }
        }
    }

}
