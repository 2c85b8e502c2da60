/*
 * Renders, picks and frustum-selects the point features of one feature layer in the 3D view; a
 * subclass turns feature rows into point entries, each exposing a world box and the world points
 * to draw. The lazily built whole-layer box is the early reject for selection, picking and
 * rendering, widened by symbol size for culling and shadow maps. For each feature,
 * SetSymbolRenderOptions picks the symbol and writes scale and rotation into one options value
 * reused across the loop, while positions are set per point. When numeric dip-direction and dip
 * columns exist, Render also draws one batched triangle per point showing the dip.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Helpers.Symbols;
using QUARONEX.LibViewer.View3D.Mathematics;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Numerics;
using Vortice.Mathematics;
using Vortice.Direct3D;
using Vortice.Direct3D11;
using System.Data;
using System.Globalization;
using System.Runtime.InteropServices;

namespace QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables
{
    /// <summary>
    /// TP is a struct entry pairing a feature row with its point geometry; the Intersect, Render
    /// and selection loops all iterate these entries rather than raw rows.
    /// </summary>
    public abstract class BasePointFeatClassDrawable<TP> : BaseFeatClassDrawable where TP: struct, IPointFeatureEntry
    {
        /// <summary>
        /// Set only in the constructor; the dip triangles in Render are drawn only when both
        /// columns were found.
        /// </summary>
        private DataColumn dipDirAttributeColumn;
        private DataColumn dipAttributeColumn;
        public abstract IEnumerable<TP> EnumerateFeatures(IEnumerable<FeatureRow> features);
        /// <summary>
        /// Kept as a field and cleared before and after each batch, so its capacity is reused from
        /// one Render call to the next.
        /// </summary>
        private List<VertexPositionNormalColor> triList = new List<VertexPositionNormalColor>();

        protected BasePointFeatClassDrawable(View3DSession session, FeatureLayer featureLayer, Extent aoiExtent) :
            base(session, featureLayer, aoiExtent)
        {
            // "Dip_Dir" is tried before "DipDir"; a column of either name that is not numeric is
            // ignored.
            if (featureTable.Columns.TryFindColumn("Dip_Dir", out DataColumn col) && col.DataType.IsNumericType())
            {
                dipDirAttributeColumn = col;
            }
            else if (featureTable.Columns.TryFindColumn("DipDir", out col) && col.DataType.IsNumericType())
            {
                dipDirAttributeColumn = col;
            }
            // Dip is looked up only after a dip-direction column was found, so a table with "Dip"
            // alone draws no dip triangles.
            if (dipDirAttributeColumn != null && featureTable.Columns.TryFindColumn("Dip", out col) && col.DataType.IsNumericType())
            {
                dipAttributeColumn = col;
            }
        }

        public IEnumerable<TP> EnumerateFeatures() => EnumerateFeatures(featureLayer);

        public override DBoundingBox GetFeatureWorldBBox(FeatureRow feature)
        {
            // Wraps the single row so the subclass enumeration can be reused, and returns the
            // first entry's box; if the row yields no entry, the empty box is returned.
            foreach (var targetFeature in EnumerateFeatures(feature.FromSingleItem()))
            {
                return targetFeature.WorldBBox;
            }
            return DBoundingBox.Empty;
        }

        /// <summary>The box of all features, computed on first use and kept until invalidateBBox.</summary>
        public override DBoundingBox WorldBBox
        {
            get
            {
                // The null check makes the enumeration run once; later reads return the stored
                // value.
                if (_worldBBox is null)
                {
                    DBoundingBox bbox = DBoundingBox.Empty;
                    foreach (var entry in EnumerateFeatures())
                    {
                        // Starts from the empty box, so a layer without entries stays empty, and
                        // the callers below then return at once.
                        bbox.Include(entry.WorldBBox);
                    }
                    _worldBBox = bbox;
                }
                return _worldBBox.Value;
            }
        }

        public override FeatureLayerSelection GetFeaturesInside(ViewSettings activeView, in Ray centerRay, in BoundingFrustumEx frustum)
        {
            FeatureLayerSelection flr = new FeatureLayerSelection(featureLayer);
            DBoundingBox wbbox = WorldBBox;
            // An empty layer yields an empty selection for this layer rather than null.
            if (wbbox.isEmpty)
            {
                return flr;
            }
            BoundingBox bbox = session.Transform.getLocalFromWorld(activeView.vOrigin, wbbox);
            // Whole-layer test before the per-feature loop; if the layer box is fully outside the
            // frustum no point can be inside.
            if (Collision.FrustumContainsBox(frustum, bbox) == ContainmentType.Disjoint)
            {
                return flr;
            }
            foreach (TP psi in EnumerateFeatures())
            {
                bool contained = false;
                // A feature is selected as soon as one of its points is inside or on the frustum;
                // only point positions count, not symbol size.
                foreach (DVector3 p in psi.EnumeratePoints())
                {
                    Vector3 pos = session.Transform.getLocalFromWorld(activeView.vOrigin, p);
                    if (Collision.FrustumContainsPoint(frustum, pos) != ContainmentType.Disjoint)
                    {
                        contained = true;
                        break;
                    }
                }
                if (contained)
                {
                    flr.Selected.Add(psi.Feature);
                }
            }
            return flr;
        }
        public override bool Intersect(ViewSettings view, in DRay ray, IntersectMode isecMode, out IntersectInformation closestii)
        {
            DBoundingBox wBoundingBox = WorldBBox;
            if (wBoundingBox.isEmpty)
            {
                closestii = IntersectInformation.NoIntersection;
                return false;
            }
            Ray localRay = session.Transform.getLocalFromWorld(view.vOrigin, ray);
            // Labels are considered only when the layer both shows 3D labels and allows label
            // picking.
            bool showLabels = featureLayer.Symbology.ShowLabel3D && featureLayer.IntersectLabels;
            if (!showLabels)
            {
                // Without labels, a ray missing the symbol-widened layer box, or hitting it beyond
                // a distance of 1 along the local ray, cannot hit any symbol, so the per-point
                // loop is skipped; with labels this prefilter is skipped because labels are tested
                // on their own below.
                BoundingBox boundingBox = GetAdjustedBoundingBox(view, wBoundingBox);
                if (!Collision.RayIntersectsBox(localRay, boundingBox, out float dist) || dist > 1f)
                {
                    closestii = IntersectInformation.NoIntersection;
                    return false;
                }
            }
            closestii = IntersectInformation.NoIntersection;
            bool result = false;
            // In Approx mode symbol boxes are computed so a point without a box hit can fall back
            // to a small pixel-sized box.
            bool determineBBox = (isecMode & IntersectMode.Approx) != 0;
            SymbolRenderOptions symbolRenderOptions = new SymbolRenderOptions()
            {
                LoadedLocalExtentMaxLenThousands = session.Transform.LoadedLocalExtentMaxLenThousands,
                DetermineBBox = determineBBox,
                DistanceCheck = true
            };
            symbolRenderOptions.SetScale(System.Numerics.Vector3.One);
            symbolRenderOptions.SetRotation();
            SymbolRenderData srd = new SymbolRenderData();
            Label3D? cachedLabel = null;
            SymbolCacheInstance sci = SymbolCacheInstance.DefaultSymbolCacheInstance;
            foreach (TP psi in EnumerateFeatures())
            {
                // Features whose symbology has no cached 3D resource cannot be hit and are
                // skipped.
                MultiPointSymbol3DResource? pss = SetSymbolRenderOptions(psi.Feature, ref symbolRenderOptions);
                if (pss == null)
                {
                    continue;
                }
                if (showLabels)
                {
                    cachedLabel = dictLabelCache.GetLabel(psi.Feature);
                    // The label hit test takes the symbol box, so boxes are computed whenever a
                    // label exists, even outside Approx mode.
                    symbolRenderOptions.DetermineBBox = determineBBox || cachedLabel != null;
                }
                foreach (DVector3 wpoint in psi.EnumeratePoints())
                {
                    symbolRenderOptions.SetPosition(session.Transform.getLocalFromWorld(view.vOrigin, wpoint));
                    // A hit counts only if it is no farther than the best so far; closestii is
                    // replaced on each accepted hit, so after the loop it holds the nearest, with
                    // a later hit winning a tie.
                    bool intersects = pss.Intersects(view, symbolRenderOptions, ref srd, out BoundingBox bbox, localRay, out float distance) &&
                        distance <= closestii.Dist;
                    if (!intersects && cachedLabel != null)
                    {
                        intersects = cachedLabel.Intersects(sci, view, localRay,
                            symbolRenderOptions.Position, bbox, out distance) && distance <= closestii.Dist;
                    }
                    // Fallback for symbols that produced no box: a cube of half-size five pixels
                    // around the point, e.g. a pixel factor of 0.2 gives dx = 1 and a box 2 local
                    // units wide.
                    if (!intersects && determineBBox && bbox.IsEmpty())
                    {
                        float dx = 5 * view.GetToPixelFactor(symbolRenderOptions.Position);
                        bbox = new BoundingBox(
                            symbolRenderOptions.Position.Subtracted(dx),
                            symbolRenderOptions.Position.Added(dx));
                        intersects = Collision.RayIntersectsBox(localRay, bbox, out distance) && distance <= closestii.Dist;
                    }
                    if (intersects)
                    {
                        result = true;
                        closestii = new IntersectInformation(ray, distance, psi.Feature);
                    }
                }
            }
            return result;
        }
        public override void Render(ViewSettings view, ID3D11DeviceContext context)
        {
            // Layers that do not cast shadows add nothing to a shadow-map pass.
            if ((view.vpType == VPType.vpShadowMap) && !featureLayer.CastAndReceiveShadows)
            {
                return;
            }
            DBoundingBox wBBox = WorldBBox;
            if (wBBox.isEmpty)
            {
                return;
            }
            // Labels are never drawn into a shadow map.
            bool showLabels = (view.vpType != VPType.vpShadowMap) && featureLayer.Symbology.ShowLabel3D;
            bool oneLabelPerFeature = featureLayer.OneLabelPerFeature;
            BoundingBox localBBox = GetAdjustedBoundingBox(view, wBBox);
            // Frustum culling with the symbol-widened box is only done when labels are off; with
            // labels on, every feature is processed so labels still get their per-point handling.
            if (!showLabels && (Collision.FrustumIntersectsBox(view.Frustum, localBBox) == false))
            {
                return;
            }
            featureLayer.PrepareDrawing();
            SymbolCacheInstance? sci = SymbolCacheInstance.DefaultSymbolCacheInstance;
            QUARONEX.LibGo.Collections.Selection<FeatureRow> selectedFeatures = featureLayer.SelectedFeatures;
            // When false, isSelected keeps its initial false for every feature, since it is only
            // reassigned inside the check below.
            bool hasSelectedFeatures = (view.vpType != VPType.vpShadowMap) && (selectedFeatures.Count > 0);
            SharedShaderParameters sharedResources = session.Content.SharedShaderParameters;


            SymbolRenderOptions symbolRenderOptions = new SymbolRenderOptions
            {
                DistanceCheck = true,
                LoadedLocalExtentMaxLenThousands = session.Transform.LoadedLocalExtentMaxLenThousands
            };
            symbolRenderOptions.SetScale(System.Numerics.Vector3.One);
            symbolRenderOptions.SetRotation();
            SymbolRenderData srd = new SymbolRenderData();
            BufferedInstanceRenderer bir = view.RenderOptions.SelectionBoxInstanceRenderer;
            BoundingBox localBB;
            bool isSelected = false;
            Label3D cachedLabel = null;
            EffectMode displayEffectMode = view.EffectMode.WithShadowOrViewshed(featureLayer.CastAndReceiveShadows);

            foreach (TP psi in EnumerateFeatures())
            {
                if (hasSelectedFeatures)
                {
                    isSelected = selectedFeatures.Contains(psi.Feature);
                }
                if (showLabels)
                {
                    cachedLabel = dictLabelCache.GetLabel(psi.Feature);
                }
                // Symbol boxes are needed both to place a label and to size the selection box;
                // both inputs must be set before SetSymbolRenderOptions, which keeps
                // DetermineBBox.
                symbolRenderOptions.DetermineBBox = isSelected || cachedLabel != null;
                MultiPointSymbol3DResource? pss = SetSymbolRenderOptions(psi.Feature, ref symbolRenderOptions);
                if (pss == null)
                {
                    continue;
                }
                // i is the point index within the feature, used as the label slot for GetState and
                // Add.
                int i = 0;
                foreach (DVector3 wpoint in psi.EnumeratePoints())
                {
                    symbolRenderOptions.SetPosition(session.Transform.getLocalFromWorld(view.vOrigin, wpoint));
                    bool drawn = pss.Render(view, context, displayEffectMode, symbolRenderOptions, ref srd, out localBB);
                    if (cachedLabel != null)
                    {
                        // A label is drawn if its symbol passed the distance check, or if the
                        // layer does not hide labels together with their symbol.
                        if (srd.IsInDistanceRange ||
                            (featureLayer.HideLabelWithSymbol == false))
                        {
                            if (view.ProcessAllLabels || cachedLabel.GetState(i))
                            {
                                cachedLabel.Add(sci, view, context, symbolRenderOptions.Position, localBB, i);
                                if (oneLabelPerFeature)
                                {
                                    // Clearing the label here stops the remaining points of this
                                    // feature from adding labels; the next feature fetches its
                                    // label again.
                                    cachedLabel = null;
                                }
                            }
                        }
                    }
                    if (isSelected)
                    {
                        // Same five-pixel fallback box as in Intersect; visibility is then decided
                        // by the frustum, since no symbol box was reported.
                        if (localBB.IsEmpty())
                        {
                            float dx = 5 * view.GetToPixelFactor(symbolRenderOptions.Position);
                            localBB = new BoundingBox(
                                symbolRenderOptions.Position.Subtracted(dx),
                                symbolRenderOptions.Position.Added(dx));
                            drawn = Collision.FrustumIntersectsBox(view.Frustum, localBB);
                        }
                        if (drawn)
                        {
                            Vector3 size = localBB.Max - localBB.Min;
                            InstanceMatrix instance;
                            // Scales a unit box by the box size and moves it to the box minimum,
                            // so the instance covers exactly localBB.
                            InstanceMatrix.ScalingTranslation(size, localBB.Min, out instance);
                            // The selection box is drawn without shadow or viewshed effects
                            // regardless of the layer setting.
                            bir.DrawInstanceBuffered(view, context, view.EffectMode.NoShadowOrViewshed(), instance);
                        }
                    }
                    i++;
                }
            }
            if ((dipDirAttributeColumn != null) && (dipAttributeColumn != null))
            {
                sharedResources.SetMaterialParametersToWhite(context);
                sharedResources.SetWorldMatrixToIdentity(context);
                PositionNormalColorEffect pnce = session.Content.EffectPositionNormalColor;
                VertexPositionNormalColor vxc1;
                vxc1.Color = new Color4(1f, 0f, 0f, 1f);
                VertexPositionNormalColor vxc2;
                vxc2.Color = new Color4(0f, 0.5f, 0f, 1f);
                VertexPositionNormalColor vxc3;
                vxc3.Color = new Color4(0f, 0.5f, 0f, 1f);
                // Double-sided mode keeps each flat triangle visible from both sides.
                pnce.SetShaders(context, PrimitiveTopology.TriangleList, view.EffectMode.AsDoubleSided());
                Vector3 ldir, normal, ydir;
                Vector3 upVector = new Vector3(0, 0, 1);
                float exaggeration = session.Transform.Exaggeration;
                double dipDir, dip;
                // Triangle size follows the loaded extent, e.g. a factor of 0.5 gives quadSize 8.
                float quadSize = 16.0f * session.Transform.LoadedLocalExtentMaxLenThousands;
                // Bring Dip directions into local coordinates (changed when using elevation exaggeration)
                triList.Clear();
                foreach (TP psi in EnumerateFeatures())
                {
                    // Features with a null dip direction or dip get no triangle; values are
                    // converted with the invariant culture so the decimal separator does not
                    // depend on the machine.
                    if ((psi.Feature.IsNull(dipDirAttributeColumn)) || (psi.Feature.IsNull(dipAttributeColumn)))
                    {
                        continue;
                    }
                    foreach (DVector3 p in psi.EnumeratePoints())
                    {
                        dipDir = Convert.ToDouble(psi.Feature[dipDirAttributeColumn], CultureInfo.InvariantCulture);
                        dip = Convert.ToDouble(psi.Feature[dipAttributeColumn], CultureInfo.InvariantCulture);
                        Vector3 pos = session.Transform.getLocalFromWorld(view.vOrigin, p);
                        // Unit direction from the dip direction and the negated dip; the z scaling
                        // by exaggeration and renormalising keeps the tilt matching the stretched
                        // terrain.
                        DVector3 wpoint = GeometryHelpers.AnglesToVector3(1, -dip, dipDir);
                        Vector3 dir = wpoint.ToVector();
                        Vector3 scaledDir = dir.ScaledZ(exaggeration);
                        ldir = scaledDir.NormalizedSafe();
                        // A nearly vertical direction has no usable cross product with the up
                        // vector, so the sideways axis is taken from the horizontal direction at
                        // zero dip along the same dip direction.
                        if (Math.Abs(ldir.X) < 0.01f && Math.Abs(ldir.Y) < 0.01f)
                        {
                            wpoint = GeometryHelpers.AnglesToVector3(1, 0, dipDir);
                            ydir = wpoint.ToVector();
                            normal = Vector3.Cross(ldir, ydir);
                            normal = normal.NormalizedSafe();
                        }
                        else
                        {
                            // Normal is the horizontal sideways axis, perpendicular to both the
                            // dip direction and up; ydir completes the frame and becomes the
                            // lighting normal.
                            normal = Vector3.Cross(ldir, upVector);
                            normal = normal.NormalizedSafe();
                            ydir = Vector3.Cross(ldir, normal);
                            ydir = ydir.NormalizedSafe();
                        }
                        vxc1.Normal = ydir;
                        vxc2.Normal = ydir;
                        vxc3.Normal = ydir;
                        // One red vertex half a quadSize behind the point and two green vertices
                        // 0.3 quadSize ahead, each one quadSize to a side; with quadSize 8 that is
                        // 4 back, 2.4 forward and 16 wide.
                        vxc1.Position = pos - quadSize * (ldir * 0.5f);
                        vxc2.Position = pos + quadSize * (ldir * 0.3f + normal);
                        vxc3.Position = pos + quadSize * (ldir * 0.3f - normal);
                        triList.Add(vxc1);
                        triList.Add(vxc2);
                        triList.Add(vxc3);
                        // Vertices are added three at a time, so the flush occurs at 2049
                        // vertices, exactly 683 whole triangles, and never splits a triangle.
                        if (triList.Count > 2048)
                        {
                            pnce.DrawUserPrimitives(context, CollectionsMarshal.AsSpan(triList));
                            triList.Clear();
                        }
                    }
                }
                // Draws the remainder smaller than one full batch.
                if (triList.Count > 0)
                {
                    pnce.DrawUserPrimitives(context, CollectionsMarshal.AsSpan(triList));
                    triList.Clear();
                }
            }
        }

        /// <summary>
        /// Moves the world box into view-local coordinates and pads it by the largest point symbol
        /// radius, so symbols reaching beyond their points are not culled or missed by picking.
        /// </summary>
        public BoundingBox GetAdjustedBoundingBox(ViewSettings activeView, in DBoundingBox wbbox)
        {
            BoundingBox bbox = session.Transform.getLocalFromWorld(activeView.vOrigin, wbbox);
            GetMaxPointSymbolRadius(activeView, bbox, out Vector3 expand);
            return bbox.Expanded(expand);
        }

        /// <summary>
        /// Only widens the caller's box; preferredResolution and viewDependent are left unchanged.
        /// </summary>
        public sealed override void DetermineShadowMapBBox(ref DBoundingBox bbox, ref float preferredResolution, ref bool viewDependent)
        {
            if (featureLayer.CastAndReceiveShadows)
            {
                SymbolSize size = getSymbolSize();
                float maxScale = getMaxScale();
                float len = size.SizeMeter;
                // A zero symbol size or an empty layer adds nothing to the shadow box.
                if (len > 0)
                {
                    DBoundingBox wbbox = WorldBBox;
                    if (!wbbox.isEmpty)
                    {
                        // Padding is symbol size times the largest scale, multiplied by the
                        // exaggeration only when it exceeds 1; e.g. size 2, scale 3 and
                        // exaggeration 2 pad each axis by 12 local units.
                        len *= maxScale;
                        if (session.Transform.Exaggeration > 1f)
                        {
                            len *= session.Transform.Exaggeration;
                        }
                        Vector3 lv = new Vector3(len);
                        DVector3 wv = session.Transform.getWorldFromLocalVector(lv);
                        wbbox.Expand(wv);
                        bbox.Include(ref wbbox);
                    }
                }
            }
        }
        /// <summary>
        /// Returns null when the feature's symbology has no 3D point resource, which callers treat
        /// as skip; otherwise writes this feature's scale and rotation into the caller's options,
        /// overwriting the previous feature's values.
        /// </summary>
        protected MultiPointSymbol3DResource? SetSymbolRenderOptions(FeatureRow feature, ref SymbolRenderOptions symbolRenderOptions)
        {
            MultiPointSymbol3DResource? pss = resourceCache.GetResource(featureLayer.getSymbology(feature).PointSymbol3D);
            if (pss == null)
            {
                return null;
            }
            DeterminePointSymbolRenderOptions(feature, pss, out Vector3 scale, out Vector3 rotation);
            symbolRenderOptions.SetScale(scale);
            symbolRenderOptions.SetRotation(rotation);
            return pss;
        }
    }

    /// <summary>
    /// Entry for one multipoint feature; Height set to NaN means the points keep their own z,
    /// otherwise all points sit at that height.
    /// </summary>
    public readonly struct MultiPointFeatureEntry : IPointFeatureEntry
    {
        private readonly FeatureRow feature;
        public readonly DMultiPoint MultiPoint;
        public readonly double Height;

        public FeatureRow Feature => feature;

        public MultiPointFeatureEntry(FeatureRow feature, DMultiPoint multiPoint, double height)
        {
            this.feature = feature;
            MultiPoint  = multiPoint;
            Height      = height;
        }
        public DBoundingBox WorldBBox
        {
            get
            {
                // With NaN the box comes from the 3D points; otherwise it is the 2D extent
                // flattened at Height, e.g. Height 120 gives a box whose z min and max are both
                // 120.
                if (double.IsNaN(Height))
                {
                    return MultiPoint.GetBoundingBox();
                }
                Extent ext = MultiPoint.Extent;
                return new DBoundingBox(ref ext, Height, Height);
            }
        }
        public IEnumerable<DVector3> EnumeratePoints()
        {
            if(double.IsNaN(Height))
            {
                return MultiPoint.AllPoints3D;
            }
            // Copied into a local because the lambda cannot capture members of a readonly struct's
            // this.
            double height = Height;
            return MultiPoint.Points.Select(p => new DVector3(ref p, height));
        }
    }
}
