/*
 * Keeps one geometry buffer per feature of a line or polygon layer and uses those buffers to draw,
 * label, hit-test and frustum-select the features in a 3D view. Buffers live in a dictionary keyed
 * by feature row. Layer, column, symbology and scaling events only mark buffers stale, either all
 * of them or a queue of single rows. UpdateBuffers rebuilds them lazily, and the world bounding
 * box getter and the per-feature box query call it before they read the cache. Subclasses fill
 * each buffer through UpdateBuffer, reading heights and symbology from the two helper methods
 * here, which use the expressions captured before a full rebuild.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Vector;
using Vortice.Mathematics;

using System;
using System.Collections.Generic;
using System.Data;

using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector.Helpers;

using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Helpers.Symbols;
using QUARONEX.LibViewer.View3D.Mathematics;
using QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables.Helpers;

using System.Numerics;
using Vortice.Direct3D11;

using QUARONEX.LibGo.Numerics;
using QUARONEX.LibViewer.Helpers.Expressions;

namespace QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables
{
    /// <summary>
    /// Base for drawables whose features are held as TB buffers of TG parts; TB needs a
    /// parameterless constructor because buffers are created on demand for each feature.
    /// </summary>
    public abstract class BaseLinePolyFeatClassDrawable<TB, TG> : BaseFeatClassDrawable where TB : PolyBuffer<TG>, new() where TG : DGeometry
    {
        /// <summary>
        /// When set, a feature gets a buffer only if its geometry hit-tests the area-of-interest
        /// extent. When clear, every feature with a geometry is buffered.
        /// </summary>
        protected bool checkAoiExtent;

        /// <summary>
        /// Holds the offset expression for Z-aware layers; it stays null in every other Z mode. Set
        /// by PrepareFeatureEntryGeneration.
        /// </summary>
        protected GenericFieldCalculatorExpression<FeatureRow, FeatureRow, DataColumn> heightOffsetExpression;
        /// <summary>
        /// Holds the base height expression. It is non-null only when heights come from attribute
        /// values and the layer defines an expression.
        /// </summary>
        protected GenericFieldCalculatorExpression<FeatureRow, FeatureRow, DataColumn> baseHeightExpression;
        /// <summary>
        /// Holds the extrusion height expression. It is non-null only in attribute-value extrusion
        /// mode.
        /// </summary>
        protected GenericFieldCalculatorExpression<FeatureRow, FeatureRow, DataColumn> extrusionHeightExpression;
        /// <summary>
        /// Holds the per-feature line width factor. It is non-null only when lines are drawn and
        /// the layer's scaling mode is Scale.
        /// </summary>
        protected GenericFieldCalculatorExpression<FeatureRow, FeatureRow, DataColumn> lineScaleExpression;

        /// <summary>
        /// Maps each buffered feature to its buffer; a feature without geometry, or outside the AOI
        /// while checkAoiExtent is set, has no entry. Whoever removes an entry must dispose the
        /// buffer first.
        /// </summary>
        protected Dictionary<FeatureRow, TB> cachedBuffers = new Dictionary<FeatureRow, TB>();
        /// <summary>
        /// Rows waiting for an incremental rebuild. It is left empty while allBuffersInvalid is
        /// set, because a full rebuild already covers every row.
        /// </summary>
        protected readonly UniqueList<FeatureRow> changedFeatures = new UniqueList<FeatureRow>();
        /// <summary>
        /// Starts true, so the first call to UpdateBuffers builds every buffer from scratch.
        /// </summary>
        protected bool allBuffersInvalid = true;

        /// <summary>
        /// Fills or refills one buffer from one feature. It is called for both new and reused
        /// buffers, so it must replace any previous content.
        /// </summary>
        protected abstract void UpdateBuffer(TB buffer, FeatureRow feature);

        protected BaseLinePolyFeatClassDrawable(View3DSession session, FeatureLayer featureLayer, Extent aoiExtent) : base(session, featureLayer, aoiExtent)
        {
        }

        /// <summary>
        /// Reports whether a change to the given columns could alter buffer geometry. Each clause
        /// pairs an active mode with the expression that mode uses, and a null column list counts
        /// as "every column changed". For example, in Z-aware mode a change to a column read only
        /// by the base height expression returns false.
        /// </summary>
        protected virtual bool ColumnChangeAffectsBuffer(UniqueList<DataColumn> columns)
        {
            return featureLayer.ZValueMode == ZValueModeEnum.AttributeValues && featureLayer.heightExpression is not null && (columns is null || featureLayer.heightExpression.ReferencesColumn(columns)) ||
                   featureLayer.ZValueMode == ZValueModeEnum.ZAware && featureLayer.heightOffsetExpression is not null && (columns is null || featureLayer.heightOffsetExpression.ReferencesColumn(columns)) ||
                   featureLayer.ZValueModeExtrusion == ExtrusionHeightMode.AttributeValues && featureLayer.extrusionHeightExpression is not null && (columns is null || featureLayer.extrusionHeightExpression.ReferencesColumn(columns)) ||
                   DrawLines != 0 && featureLayer.LineScalingMode == AdditionalLineScalingMode.Scale && featureLayer.scaleLineExpression is not null && (columns is null || featureLayer.scaleLineExpression.ReferencesColumn(columns));
        }

        protected sealed override void ProcessColumnChanged(UniqueList<FeatureRow> rows, UniqueList<DataColumn> columns, out bool heightChanged, out bool scaleChanged)
        {
            // The base may already report a height change; the buffer-specific check below only
            // widens that result.
            base.ProcessColumnChanged(rows, columns, out heightChanged, out scaleChanged);

            if (heightChanged || ColumnChangeAffectsBuffer(columns))
            {
                // Any change that reshapes buffers is reported to the caller as a height change,
                // even when only the extrusion or line scale was affected.
                heightChanged = true;

                // A null row list means every row is affected, so the whole cache is rebuilt and
                // the queue is dropped.
                if (rows is null)
                {
                    allBuffersInvalid = true;
                    changedFeatures.Clear();
                }
                else if (!allBuffersInvalid)
                {
                    changedFeatures.AddRange(rows);
                }
            }
        }

        public override bool FeatureLayer_Changed(FeatureLayerChanges changes, bool clearSymbologyCache, bool renderedFieldAttributeChanged)
        {
            bool result = base.FeatureLayer_Changed(changes, clearSymbologyCache, renderedFieldAttributeChanged);

            // A complete reload is left to the base call; only partial changes are turned into
            // queue entries and removals here.
            if (!changes.IsCompleteReload)
            {
                // Rows whose geometry changed or whose row object was recreated are queued for a
                // rebuild, unless a full rebuild is already pending.
                if (!allBuffersInvalid && changes.HasFlag(FeatureLayerChangeFlags.GeometryChanged |
                                                            FeatureLayerChangeFlags.FeatureRowReCreated) && changes.ChangedFeatures is not null)
                {
                    changedFeatures.AddRange(changes.ChangedFeatures);
                }

                // Buffers of deleted rows are released at once rather than on the next update, and
                // the rows leave the queue so UpdateBuffers never rebuilds them.
                if (changes.DeletedFeatures is not null)
                {
                    foreach (FeatureRow f in changes.DeletedFeatures)
                    {
                        if (cachedBuffers.TryGetValue(f, out TB buffer))
                        {
                            buffer.Dispose();
                            cachedBuffers.Remove(f);
                        }

                        changedFeatures.Remove(f);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Union of the world boxes of every part of every cached buffer, cached in _worldBBox. It
        /// stays DBoundingBox.Empty when no feature has a buffer, and callers use that emptiness to
        /// skip rendering and picking.
        /// </summary>
        public override DBoundingBox WorldBBox
        {
            get
            {
                if (_worldBBox is null)
                {
                    // Brings the buffers up to date first, so the box is computed from current
                    // geometry.
                    UpdateBuffers();

                    DBoundingBox bbox = DBoundingBox.Empty;

                    foreach (TB b in cachedBuffers.Values)
                    {
                        foreach (PolyBufferPart<TG> p in b.Parts)
                        {
                            bbox.Include(p.WorldBBox);
                        }
                    }

                    _worldBBox = bbox;
                }
                return _worldBBox.Value;
            }
        }

        /// <summary>
        /// Disposes every cached buffer and empties the cache. The invalidation flags are left as
        /// they are.
        /// </summary>
        public override void DisposeResources()
        {
            base.DisposeResources();

            foreach (TB b in cachedBuffers.Values)
            {
                b.Dispose();
            }
            cachedBuffers.Clear();
        }

        /// <summary>
        /// A symbology change can alter line radius, transparency and point symbols of any feature,
        /// so every buffer is rebuilt on the next update.
        /// </summary>
        public override void ActiveSymbologyChanged()
        {
            base.ActiveSymbologyChanged();

            allBuffersInvalid = true;
            changedFeatures.Clear();
        }

        /// <summary>
        /// Line widths in scene units depend on the local extent scale, so a scaling change also
        /// forces a full rebuild.
        /// </summary>
        public override void LocalScalingChanged()
        {
            base.LocalScalingChanged();

            allBuffersInvalid = true;
            changedFeatures.Clear();
        }

        /// <summary>
        /// Takes the layer's height, offset, extrusion and line scale expressions afresh before the
        /// buffers are generated; each is null when its value does not come from attributes.
        /// </summary>
        protected virtual void PrepareFeatureEntryGeneration(ref bool expressionError)
        {
            // Each assignment keeps the expression only for the mode that reads it. Any expression
            // that fails to compile sets expressionError through the ref parameter.
            baseHeightExpression = featureLayer.ZValueMode == ZValueModeEnum.AttributeValues ? featureLayer.heightExpression?.GetExpression(ref expressionError) : null;
            heightOffsetExpression = featureLayer.ZValueMode == ZValueModeEnum.ZAware ? featureLayer.heightOffsetExpression?.GetExpression(ref expressionError) : null;
            extrusionHeightExpression = featureLayer.ZValueModeExtrusion == ExtrusionHeightMode.AttributeValues ? featureLayer.extrusionHeightExpression?.GetExpression(ref expressionError) : null;
            lineScaleExpression = DrawLines != 0 && featureLayer.LineScalingMode == AdditionalLineScalingMode.Scale ? featureLayer.scaleLineExpression?.GetExpression(ref expressionError) : null;
        }

        /// <summary>
        /// Runs only when something is stale. A full rebuild also refreshes the captured
        /// expressions, while the incremental path reuses the ones captured at the last full
        /// rebuild. A change that alters which expressions apply must therefore set
        /// allBuffersInvalid, not queue rows.
        /// </summary>
        protected void UpdateBuffers()
        {
            if (allBuffersInvalid || changedFeatures.Count > 0)
            {
                if (allBuffersInvalid)
                {
                    bool expressionError = false;

                    PrepareFeatureEntryGeneration(ref expressionError);

                    // An expression error is reported but does not stop the rebuild; features
                    // whose expression is null fall back to the layer defaults in
                    // GetFeatureBaseHeightAndExtrusion.
                    if (expressionError)
                    {
                        featureLayer.Main.ShowMessage(featureLayer.Name + ": " + ResLibViewerStrings.Expression + " " + ResLibViewerStrings.Error, 1000);
                    }

                    // The old cache is kept aside so that new buffers are built into a fresh
                    // dictionary. The finally block then disposes the old buffers even if building
                    // throws part way through.
                    Dictionary<FeatureRow, TB> oldBuffers = cachedBuffers;

                    try
                    {
                        cachedBuffers = new Dictionary<FeatureRow, TB>();

                        foreach (FeatureRow f in featureLayer)
                        {
                            if (f.Geometry is not null)
                            {
                                if (!checkAoiExtent || f.Geometry.HitTest(aoiExtent))
                                {
                                    // The buffer is registered before UpdateBuffer runs, so it is
                                    // in cachedBuffers, and will be disposed with them, even if
                                    // filling it fails.
                                    TB b = new TB();
                                    cachedBuffers.Add(f, b);

                                    UpdateBuffer(b, f);
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (oldBuffers is not null)
                        {
                            foreach (TB b in oldBuffers.Values)
                            {
                                b.Dispose();
                            }
                            oldBuffers.Clear();
                        }
                    }
                }
                else
                {
                    // Each queued row ends in one of three states. A valid row with geometry
                    // inside the AOI gets its buffer created or refilled. A row now outside the
                    // AOI, invalid, or without geometry loses any buffer it had.
                    foreach (FeatureRow f in changedFeatures)
                    {
                        if (f.IsValid() && f.Geometry is not null)
                        {
                            if (!checkAoiExtent || f.Geometry.HitTest(aoiExtent))
                            {
                                if (!cachedBuffers.TryGetValue(f, out TB b))
                                {
                                    b = new TB();
                                    cachedBuffers.Add(f, b);
                                }
                                UpdateBuffer(b, f);
                            }
                            else if (cachedBuffers.TryGetValue(f, out TB b))
                            {
                                b.Dispose();
                                cachedBuffers.Remove(f);
                            }
                        }
                        else if (cachedBuffers.TryGetValue(f, out TB b))
                        {
                            b.Dispose();
                            cachedBuffers.Remove(f);
                        }
                    }
                }

                // Both flags are reset only after a completed pass; an exception above leaves them
                // set, so the next call tries again.
                allBuffersInvalid = false;
                changedFeatures.Clear();
            }
        }

        /// <summary>
        /// Resolves the heights a buffer is built from. For Z-aware layers useBaseHeight is false
        /// and the base is 0, because Z comes from the geometry and only the offset applies. NaN
        /// expression results fall back to the layer default, or to 0 for the offset.
        /// </summary>
        public void GetFeatureBaseHeightAndExtrusion(FeatureRow feature, DGeometry geometry,
                                                        out bool useBaseHeight, out double baseHeight, out double offsetHeight, out double extrusionHeight)
        {
            useBaseHeight = featureLayer.ZValueMode != ZValueModeEnum.ZAware;
            baseHeight = useBaseHeight ? featureLayer.DefaultHeight : 0;

            if (featureLayer.ZValueMode == ZValueModeEnum.AttributeValues)
            {
                if (baseHeightExpression is not null)
                {
                    baseHeight = baseHeightExpression.GetValueAsDouble(feature);
                    if (double.IsNaN(baseHeight))
                        baseHeight = featureLayer.DefaultHeight;
                }
                else
                {
                    baseHeight = featureLayer.DefaultHeight;
                }
            }
            else if (featureLayer.ZValueMode == ZValueModeEnum.ZMin)
            {
                baseHeight = geometry.MinZ;
            }
            else if (featureLayer.ZValueMode == ZValueModeEnum.ZMax)
            {
                baseHeight = geometry.MaxZ;
            }

            offsetHeight = 0;
            // The offset expression is non-null only in Z-aware mode, so in every other mode the
            // offset stays 0.
            if (heightOffsetExpression is not null)
            {
                offsetHeight = heightOffsetExpression.GetValueAsDouble(feature);
                if (double.IsNaN(offsetHeight))
                    offsetHeight = 0;
            }

            // Hier einmalig bestimmen, weil relativ teuer
            if (featureLayer.ZValueModeExtrusion == ExtrusionHeightMode.AttributeValues)
            {
                if (extrusionHeightExpression is not null)
                {
                    extrusionHeight = extrusionHeightExpression.GetValueAsDouble(feature);
                    if (double.IsNaN(extrusionHeight))
                        extrusionHeight = featureLayer.DefaultExtrusionHeight;
                }
                else
                {
                    extrusionHeight = featureLayer.DefaultExtrusionHeight;
                }
            }
            else if (featureLayer.ZValueModeExtrusion == ExtrusionHeightMode.ZRange)
            {
                extrusionHeight = geometry.MaxZ - geometry.MinZ;
            }
            else if (featureLayer.ZValueModeExtrusion == ExtrusionHeightMode.Defaults)
            {
                extrusionHeight = featureLayer.DefaultExtrusionHeight;
            }
            else
            {
                // Any other extrusion mode means no extrusion.
                extrusionHeight = 0;
            }
        }

        /// <summary>
        /// Gathers everything a subclass needs to style one feature. The point symbol is resolved
        /// only when points are drawn; otherwise pointSymbol is null and scale and rotation are
        /// zero vectors.
        /// </summary>
        public void GetFeatureSymbology(FeatureRow feature, out Symbology symbology,
                                        out MultiPointSymbol3DResource pointSymbol, out Vector3 pointSymbolScale, out Vector3 pointSymbolRotation,
                                        out LineSymbol3D lineSymbol3D, out DrawSymbolMode drawLinesMode, out float lineRadius, out bool linesAreTransparent)
        {
            symbology = FeatureLayer.getSymbology(feature);

            pointSymbol = null;
            pointSymbolScale = new Vector3();
            pointSymbolRotation = new Vector3();

            if (DrawPoints != 0)
            {
                pointSymbol = ResourceCache.GetResource(symbology.PointSymbol3D);
                if (pointSymbol is not null)
                {
                    DeterminePointSymbolRenderOptions(feature, pointSymbol, out pointSymbolScale, out pointSymbolRotation);
                }
            }

            drawLinesMode = DrawLines;

            lineSymbol3D = null;
            if (drawLinesMode != 0)
            {
                lineSymbol3D = symbology.LineSymbol3D;
            }

            // No usable line symbol switches line drawing off for this feature. A lineRadius of -1
            // and drawLinesMode 0 tell the buffer builder that no lines are wanted.
            if (lineSymbol3D is null || lineSymbol3D.IsEmpty)
            {
                //fallback
                lineSymbol3D = LineSymbol3D.PixelLine;

                drawLinesMode = 0;
                lineRadius = -1;
                linesAreTransparent = false;
            }
            else
            {
                // A non-pixel line style gets a radius of half its width. For example SizeMeter 4
                // gives a radius of 2, and a scale expression result of 1.5 then makes it 3.
                if (lineSymbol3D.Style != LineSymbol3DStyle.PixelLine)
                {
                    if (lineSymbol3D.SizeUnit == SizeUnit.Scene)
                    {
                        // A scene-unit size is scaled by the loaded local extent factor, which is
                        // why a local scaling change forces a full rebuild.
                        lineRadius = 0.5f * lineSymbol3D.SizeScene * session.Transform.LoadedLocalExtentMaxLenThousands;
                    }
                    else if (lineSymbol3D.SizeUnit == SizeUnit.Meter)
                    {
                        lineRadius = 0.5f * lineSymbol3D.SizeMeter;
                    }
                    else
                    {
                        lineRadius = 0;
                    }

                    if (lineScaleExpression is not null)
                    {
                        // A negative factor is clamped to 0 and collapses the line; a NaN factor
                        // leaves the radius unchanged.
                        float d = lineScaleExpression.GetValueAsFloat(feature);
                        if (!float.IsNaN(d))
                        {
                            lineRadius *= Math.Max(0f, d);
                        }
                    }
                }
                else
                {
                    // Pixel lines have no geometric radius; -1 marks them for screen-space
                    // drawing.
                    lineRadius = -1;
                }

                // Any alpha below 255 marks the lines transparent; Render sends transparent line
                // meshes to the view's transparent object list instead of drawing them at once.
                linesAreTransparent = lineSymbol3D.Color.A != 255;
            }
        }

        /// <summary>
        /// Returns the union of the feature's part boxes. A feature without a buffer, for example
        /// one outside the AOI, yields DBoundingBox.Empty.
        /// </summary>
        public override DBoundingBox GetFeatureWorldBBox(FeatureRow feature)
        {
            UpdateBuffers();

            if (cachedBuffers.TryGetValue(feature, out TB buffer))
            {
                // A single part needs no union, so its box is returned as is.
                if (buffer.Parts.Length == 1)
                {
                    return buffer.Parts[0].WorldBBox;
                }

                DBoundingBox bbox = DBoundingBox.Empty;

                foreach (PolyBufferPart<TG> p in buffer.Parts)
                {
                    bbox.Include(p.WorldBBox);
                }

                return bbox;
            }

            return DBoundingBox.Empty;
        }

        /// <summary>
        /// Culls first the whole layer and then each part against the frustum. It draws opaque
        /// meshes directly, defers transparent ones to the view, and then places labels. The label
        /// section runs even when the layer box is outside the frustum.
        /// </summary>
        public override void Render(ViewSettings view, ID3D11DeviceContext context)
        {
            // Layers that neither cast nor receive shadows contribute nothing to a shadow map
            // pass.
            if (view.vpType == VPType.vpShadowMap && !featureLayer.CastAndReceiveShadows)
            {
                return;
            }

            DBoundingBox _worldBBox = WorldBBox;
            if (_worldBBox.isEmpty)
            {
                return;
            }

            BoundingBox boxLocal = session.Transform.getLocalFromWorld(in view.vOrigin, in _worldBBox);

            bool checkBoundingBox = false;
            Vector3 psymRadius = new Vector3();

            // Point symbols can extend beyond the geometry, so the cull box grows by the largest
            // symbol radius; otherwise symbols at the layer edge would be culled while still
            // visible.
            if (DrawPoints != 0)
            {
                checkBoundingBox = true;

                GetMaxPointSymbolRadius(view, in boxLocal, out psymRadius);
                boxLocal = boxLocal.Expanded(in psymRadius);
            }

            bool hit = Collision.FrustumIntersectsBox(in view.Frustum, in boxLocal);

            featureLayer.PrepareDrawing();

            SymbolCacheInstance symbolCacheInstance = SymbolCacheInstance.DefaultSymbolCacheInstance;

            if (hit)
            {
                Selection<FeatureRow> selection = featureLayer.SelectedFeatures;
                Color3 selectedColor = view.RenderOptions.SelectedColor;
                BoundingBox boxLocal2;
                // Selection highlighting is skipped in shadow passes and when nothing is selected,
                // which also avoids a Contains lookup for each part.
                bool isSelOn = view.vpType != VPType.vpShadowMap && selection.Count > 0;

                EffectMode effectMode = view.EffectMode.WithShadowOrViewshed(featureLayer.CastAndReceiveShadows);

                // Shared render options for every point symbol of this pass; only the position
                // changes for each point.
                SymbolRenderOptions renderOptions = new SymbolRenderOptions()
                {
                    DistanceCheck = true,
                    LoadedLocalExtentMaxLenThousands = session.Transform.LoadedLocalExtentMaxLenThousands
                };
                renderOptions.SetScale(Vector3.One);
                renderOptions.SetRotation();
                renderOptions.DetermineBBox = false;

                SymbolRenderData symbolRenderData = new SymbolRenderData();

                MaterialShaderData mDataSel = new MaterialShaderData(selectedColor); // that's to avoid boxing
                // The selection material is wrapped once and reused for every selected line mesh
                // in this pass.
                Boxed<MaterialShaderData> boxedDataSel = new Boxed<MaterialShaderData>(ref mDataSel);

                bool featureIsSelected = false;

                DrawSymbolMode effectiveShowPointSymbols = DrawPoints;

                foreach (KeyValuePair<FeatureRow, TB> val in cachedBuffers)
                {
                    TB buffer = val.Value;

                    foreach (PolyBufferPart<TG> poly in buffer.Parts)
                    {
                        boxLocal2 = session.Transform.getLocalFromWorld(in view.vOrigin, in poly.WorldBBox);
                        // Uses the same point symbol margin as the layer-level test, so parts are
                        // culled consistently with the whole layer.
                        if (checkBoundingBox)
                        {
                            boxLocal2 = boxLocal2.Expanded(in psymRadius);
                        }

                        if (Collision.FrustumIntersectsBox(in view.Frustum, in boxLocal2))
                        {
                            if (isSelOn)
                            {
                                featureIsSelected = selection.Contains(val.Key);
                            }

                            if (poly.PolyMesh is not null)
                            {
                                // Meshes with half transparencies are handed to the view together
                                // with their box centre instead of being drawn in this pass.
                                if (poly.PolyMesh.HasHalfTransparencies)
                                {
                                    view.AddTransparentObject(poly.PolyMesh, boxLocal2.GetCenter(), effectMode);
                                }
                                else
                                {
                                    poly.PolyMesh.RenderItem(view, context, effectMode);
                                }
                            }

                            if (poly.PointSymbols is not null)
                            {
                                // The part's point symbol configures the shared options and
                                // returns the resource to draw. Each point is then placed by
                                // adding its offset to the part origin converted to local
                                // coordinates.
                                MultiPointSymbol3DResource pointSymbol = poly.PointSymbols.SetSymbolRenderOptions(ref renderOptions);
                                Vector3 posOrigin = session.Transform.getLocalFromWorld(view.vOrigin, poly.Origin);
                                foreach (Vector3 pvec in poly.PointSymbols.EnumeratePoints(effectiveShowPointSymbols))
                                {
                                    renderOptions.SetPosition(posOrigin + pvec);

                                    pointSymbol.Render(view, context, effectMode, in renderOptions, ref symbolRenderData, out _);
                                }
                            }

                            if (poly.LineMesh is not null)
                            {
                                // Selected features have their lines drawn with the selection
                                // colour in mode On, even where the layer draws no lines or only
                                // some of them.
                                if (featureIsSelected)
                                {
                                    poly.LineMesh.Render(view, context, effectMode, boxedDataSel, DrawSymbolMode.On);
                                }
                                else if (poly.LineMesh.DrawSymbolMode != 0)
                                {
                                    // LinesAreTransparent comes from the buffer, so transparent
                                    // lines of any part of the feature are deferred with the
                                    // part's box centre.
                                    if (buffer.LinesAreTransparent)
                                    {
                                        view.AddTransparentObject(poly.LineMesh, boxLocal2.GetCenter(), effectMode);
                                    }
                                    else
                                    {
                                        poly.LineMesh.RenderItem(view, context, effectMode);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Labels are never drawn into shadow maps. Their positions come from the cached
            // buffers, independent of the frustum test above.
            if (view.vpType != VPType.vpShadowMap && featureLayer.Symbology.ShowLabel3D)
            {
                Label3D label;
                BoundingBox boxLabel = BoundingBoxEx.Empty;
                DVector3 pos;
                Vector3 posLocal;

                bool oneLabelPerFeature = featureLayer.OneLabelPerFeature;
                bool chkDist = featureLayer.LabelPlacementMode == LabelPlacementMode.AlongLines;
                double labelDist = 0;
                // Along-line placement needs a minimum spacing, converted here from the metric
                // label distance to world units.
                if (chkDist)
                {
                    labelDist = view.Transform.getWorldFromMetricXYLen(featureLayer.LabelDistance3D);
                }

                foreach (KeyValuePair<FeatureRow, TB> val in cachedBuffers)
                {
                    TB buffer = val.Value;

                    label = dictLabelCache.GetLabel(val.Key);
                    if (label is not null)
                    {
                        // iLabel counts every label point, including skipped ones, so it stays
                        // aligned with the label's per-index state.
                        int iLabel = 0;
                        foreach ((DVector2 position, int startPt, double t, PolyBufferPart<TG> poly, DPath path) labelInfo in buffer.EnumerateLabelPoints(oneLabelPerFeature, chkDist, labelDist))
                        {
                            if (view.ProcessAllLabels || label.GetState(iLabel))
                            {
                                // The placement's offset sign chooses whether a label sits on the
                                // top or the bottom of an extruded feature.
                                int signed = label.Placement.GetOffsetSign();

                                double height;
                                // For Z-aware lines the label height is interpolated on the path,
                                // using the segment and fraction from the enumerator or, when
                                // startPt is negative, the segment nearest to the label position.
                                if (labelInfo.path is not null && featureLayer.ZValueMode == ZValueModeEnum.ZAware)
                                {
                                    int segidx;
                                    double segOffRel;
                                    if (labelInfo.startPt >= 0)
                                    {
                                        segidx = labelInfo.startPt;
                                        segOffRel = labelInfo.t;
                                    }
                                    else
                                    {
                                        segidx = labelInfo.path.getNearestSegment(labelInfo.position, out _, out segOffRel);
                                    }
                                    double z = labelInfo.path.GetHeight(segidx, segOffRel);

                                    // Adds the offset, then the extrusion on the side the sign
                                    // points to. For example z 5, offset 2 and extrusion 10 give
                                    // 17 for a sign of 0 or more; a sign below 0 with extrusion
                                    // -10 also gives 17.
                                    height = z + buffer.OffsetHeight;

                                    if (signed >= 0 && buffer.ExtrusionHeight > 0)
                                    {
                                        height += buffer.ExtrusionHeight;
                                    }
                                    else if (signed < 0 && buffer.ExtrusionHeight < 0)
                                    {
                                        height -= buffer.ExtrusionHeight;
                                    }

                                    pos = new DVector3(in labelInfo.position, height);
                                    posLocal = session.Transform.getLocalFromWorld(view.vOrigin, pos);
                                    // The label box spans the part's full Z range at the label
                                    // position, so the label is tied to the whole vertical extent
                                    // of the part.
                                    boxLabel = new BoundingBox(
                                        posLocal.ReplacedZ(session.Transform.getLocalFromWorldZ(view.vOrigin.Z, labelInfo.poly.WorldBBox.Min.Z)),
                                        posLocal.ReplacedZ(session.Transform.getLocalFromWorldZ(view.vOrigin.Z, labelInfo.poly.WorldBBox.Max.Z))
                                    );
                                }
                                else
                                {
                                    // Without a Z-aware path the label sits on the top or the
                                    // bottom of the part's world box.
                                    if (signed >= 0)
                                        height = labelInfo.poly.WorldBBox.Max.Z;
                                    else
                                        height = labelInfo.poly.WorldBBox.Min.Z;

                                    pos = new DVector3(in labelInfo.position, height);
                                    posLocal = session.Transform.getLocalFromWorld(view.vOrigin, pos);
                                }

                                // The label is added at the local position under its index; the
                                // label object decides how to place and show it.
                                label.Add(symbolCacheInstance, view, context, in posLocal, in boxLabel, iLabel);
                            }

                            iLabel++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Subclasses may override which line mode is used; DrawPoints is sealed to the layer's
        /// point mode.
        /// </summary>
        public override DrawSymbolMode DrawLines => featureLayer.DrawLinesMode;

        public sealed override DrawSymbolMode DrawPoints => featureLayer.DrawPointsMode;

        /// <summary>
        /// Finds the closest hit along the ray among polygon meshes, line meshes and point symbols.
        /// Each hit must be no farther than the current closest, so the later of two equal
        /// distances wins. The feature of the kept hit is reported in closestii.
        /// </summary>
        public override bool Intersect(ViewSettings view, in DRay ray, IntersectMode isecMode, out IntersectInformation closestii)
        {
            DBoundingBox _worldBBox = WorldBBox;
            if (_worldBBox.isEmpty)
            {
                closestii = IntersectInformation.NoIntersection;
                return false;
            }

            BoundingBox boxLocal = session.Transform.getLocalFromWorld(in view.vOrigin, in _worldBBox);

            DrawSymbolMode drawLines = DrawLines;
            DrawSymbolMode drawPts = DrawPoints;

            bool checkBoundingBox = false;
            Vector3 psymradius = new Vector3();

            if (drawPts != 0)
            {
                checkBoundingBox = true;

                GetMaxPointSymbolRadius(view, in boxLocal, out psymradius);
            }

            // don't do this when drawing lines only in selection!!!
            if (drawLines != DrawSymbolMode.Off)
            {
                checkBoundingBox = true;

                // Lines are picked with a tolerance of at least two pixels, measured at the layer
                // box, so thin or pixel lines can still be hit.
                psymradius = Vector3.Max(psymradius, new Vector3(2 * view.GetToPixelFactor(in boxLocal)));
            }

            if (checkBoundingBox)
            {
                boxLocal = boxLocal.Expanded(in psymradius);
            }

            Ray rayLocal = session.Transform.getLocalFromWorld(in view.vOrigin, in ray);
            float currentMinDist;

            // A box entry beyond parameter 1 of the local ray is treated as out of range, both
            // here and for each part below.
            if (!Collision.RayIntersectsBox(in rayLocal, in boxLocal, out currentMinDist) || currentMinDist > 1)
            {
                closestii = IntersectInformation.NoIntersection;
                return false;
            }

            closestii = IntersectInformation.NoIntersection;
            bool hit = false;

            SymbolRenderOptions renderOptions = new SymbolRenderOptions()
            {
                LoadedLocalExtentMaxLenThousands = session.Transform.LoadedLocalExtentMaxLenThousands,
                DetermineBBox = false,
                DistanceCheck = true,
            };
            renderOptions.SetScale(Vector3.One);
            renderOptions.SetRotation();

            SymbolRenderData renderData = new SymbolRenderData();

            foreach (KeyValuePair<FeatureRow, TB> val in cachedBuffers)
            {
                foreach (PolyBufferPart<TG> poly in val.Value.Parts)
                {
                    BoundingBox boxPartLocal = session.Transform.getLocalFromWorld(in view.vOrigin, in poly.WorldBBox);

                    if (checkBoundingBox)
                    {
                        boxPartLocal = boxPartLocal.Expanded(in psymradius);
                    }

                    if (Collision.RayIntersectsBox(in rayLocal, in boxPartLocal, out currentMinDist) && currentMinDist <= 1)
                    {
                        if (poly.PolyMesh is not null)
                        {
                            // Polygon meshes are tested with the world ray and report a ray
                            // distance, while line meshes and point symbols use the local ray.
                            if (poly.PolyMesh.Intersects(view, in ray, out float rayDist) && rayDist <= closestii.Dist)
                            {
                                hit = true;
                                closestii = new IntersectInformation(in ray, rayDist, val.Key);
                            }
                        }

                        if (poly.LineMesh is not null)
                        {
                            DrawSymbolMode drawLines2 = drawLines;
                            // Selected features have their lines tested as fully drawn, matching
                            // how Render draws them.
                            if (drawLines2 != DrawSymbolMode.On && featureLayer.Selection.Contains(val.Key))
                            {
                                drawLines2 = DrawSymbolMode.On;
                            }

                            if (drawLines2 != 0)
                            {
                                // The current closest distance is the limit for the line test; on
                                // a hit the test lowers it and returns the intersection point in
                                // local coordinates, which is converted back to world coordinates.
                                float maxrayDist = (float)closestii.Dist;
                                Vector3 isectpoint = new Vector3();
                                if (poly.LineMesh.Intersects(view, in rayLocal, ref maxrayDist, ref isectpoint, drawLines2))
                                {
                                    hit = true;
                                    DVector3 isectWorld = view.Transform.getWorldFromLocal(in view.vOrigin, in isectpoint);
                                    closestii = new IntersectInformation(in isectWorld, maxrayDist, val.Key);
                                }
                            }
                        }

                        if (drawPts != 0 && poly.PointSymbols is not null)
                        {
                            MultiPointSymbol3DResource pointSymbol = poly.PointSymbols.SetSymbolRenderOptions(ref renderOptions);

                            Vector3 posOrigin = session.Transform.getLocalFromWorld(in view.vOrigin, in poly.Origin);
                            foreach (Vector3 pvec in poly.PointSymbols.EnumeratePoints(drawPts))
                            {
                                renderOptions.SetPosition(posOrigin + pvec);

                                // Each point symbol instance is tested at its own position; a hit
                                // replaces the result only if it is no farther than the current
                                // closest.
                                if (pointSymbol.Intersects(view, in renderOptions, ref renderData, out _, in rayLocal, out float rayDist) && rayDist <= closestii.Dist)
                                {
                                    hit = true;
                                    closestii = new IntersectInformation(in ray, rayDist, val.Key);
                                }
                            }
                        }
                    }
                }
            }

            return hit;
        }

        /// <summary>
        /// Collects the features that the frustum contains or crosses. The whole layer is tested
        /// first, then each part, and the first qualifying part adds its feature and stops the loop
        /// over that feature's parts.
        /// </summary>
        public override FeatureLayerSelection GetFeaturesInside(ViewSettings activeView, in Ray centerRay, in BoundingFrustumEx frustum)
        {
            FeatureLayerSelection result = new FeatureLayerSelection(featureLayer);

            DBoundingBox _worldBBox = WorldBBox;
            if (_worldBBox.isEmpty)
            {
                return result;
            }

            BoundingBox boxLocal = session.Transform.getLocalFromWorld(in activeView.vOrigin, in _worldBBox);

            if (Collision.FrustumContainsBox(in frustum, in boxLocal) == ContainmentType.Disjoint)
            {
                return result;
            }

            // For Z-aware layers the path Z values are relative, so the line test combines them
            // with the offset rather than the base height.
            bool zIsRealZ = featureLayer.ZValueMode != ZValueModeEnum.ZAware;
            DrawSymbolMode drawlines = DrawLines;
            DrawSymbolMode drawPoints = DrawPoints;

            foreach (KeyValuePair<FeatureRow, TB> val in cachedBuffers)
            {
                TB buffer = val.Value;

                bool featureIsInside = false;

                foreach (PolyBufferPart<TG> poly in buffer.Parts)
                {
                    BoundingBox boxLocalB = session.Transform.getLocalFromWorld(in activeView.vOrigin, in poly.WorldBBox);

                    ContainmentType insideB = Collision.FrustumContainsBox(in frustum, in boxLocalB);
                    // A part wholly inside the frustum qualifies without any geometry test.
                    // Disjoint parts are skipped.
                    if (insideB == ContainmentType.Contains)
                    {
                        featureIsInside = true;
                    }
                    else if (insideB == ContainmentType.Intersects)
                    {
                        // there's still a chance that the linestring is crossed by the frustum twice
                        // hit check is accomplished by checking frustum BBox lines, that's ok

                        // polygon 
                        if (poly.PolyMesh is not null)
                        {
                            if (poly.PolyMesh.IntersectsFrustum(activeView, in centerRay, in frustum))
                            {
                                featureIsInside = true;
                            }
                        }

                        // polyline
                        if (!featureIsInside)
                        {
                            DrawSymbolMode drawLines2 = drawlines;
                            if (drawLines2 != DrawSymbolMode.On && featureLayer.Selection.Contains(val.Key))
                            {
                                drawLines2 = DrawSymbolMode.On;
                            }

                            if (drawLines2 != 0)
                            {
                                foreach (DPath path in poly.Geometry.EnumeratePaths())
                                {
                                    // The bottom outline is tested when there is no extrusion or
                                    // bottom lines are drawn. The top outline sits one extrusion
                                    // higher; for example base 100 and extrusion 20 put it at 120.
                                    if (buffer.ExtrusionHeight == 0 || (drawLines2 & DrawSymbolMode.Bottom) != 0)
                                    {
                                        if (IntersectionHelpers.IsLineInside(activeView, session.Transform, path, in frustum, zIsRealZ, buffer.BaseHeight, buffer.OffsetHeight))
                                        {
                                            featureIsInside = true;
                                            break;
                                        }
                                    }

                                    if (buffer.ExtrusionHeight != 0 && (drawLines2 & DrawSymbolMode.Top) != 0)
                                    {
                                        if (IntersectionHelpers.IsLineInside(activeView, session.Transform, path, in frustum, zIsRealZ,
                                                                             buffer.BaseHeight + buffer.ExtrusionHeight, buffer.OffsetHeight + buffer.ExtrusionHeight))
                                        {
                                            featureIsInside = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        // polypoints
                        if (!featureIsInside && drawPoints != 0 && poly.PointSymbols is not null)
                        {
                            // Point symbols count by their anchor point only: any point not
                            // disjoint from the frustum qualifies the feature, whatever the
                            // symbol's size.
                            Vector3 posOrigin = session.Transform.getLocalFromWorld(in activeView.vOrigin, in poly.Origin);

                            foreach (Vector3 pvec in poly.PointSymbols.EnumeratePoints(drawPoints))
                            {
                                Vector3 pos = posOrigin + pvec;
                                if (Collision.FrustumContainsPoint(in frustum, in pos) != ContainmentType.Disjoint)
                                {
                                    featureIsInside = true;
                                    break;
                                }
                            }
                        }
                    }

                    if (featureIsInside)
                    {
                        // The feature is added once, and the remaining parts are not checked.
                        result.Selected.Add(val.Key);
                        break;
                    }
                }
            }

            return result;
        }
    }
}
