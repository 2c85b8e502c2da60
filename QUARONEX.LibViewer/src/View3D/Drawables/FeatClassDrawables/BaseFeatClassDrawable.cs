/*
 * Base class for 3D drawables that each draw one feature layer. It holds the layer, its table and
 * the area-of-interest extent, plus a label cache and a point-symbol resource cache built from the
 * layer's symbology. Symbol size and the largest additional scale factor are computed lazily and
 * cached until an invalidate call nulls them. FeatureLayer_Changed turns layer change flags into
 * calls that rebuild caches, clear bounding boxes and invalidate session shadow maps.
 * GetMaxPointSymbolRadius combines the cached size and scale into a world radius, and
 * DeterminePointSymbolRenderOptions works out one feature's extra scale and rotation from the
 * layer's expressions.
 */
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibGo.Data.Feature;
using System.Numerics;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Helpers.Symbols;
using QUARONEX.LibGo.PropertyBag;
using Vortice.Direct3D11;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.View3D.Mathematics;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Drawing.Vector;
using System.Data;

namespace QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables
{
    /// <summary>
    /// Derived types supply the world bounding box, rendering, ray intersection and frustum
    /// selection. This base keeps the shared caches consistent when the layer or its symbology
    /// changes.
    /// </summary>
    public abstract class BaseFeatClassDrawable : IDisposable
    {
        protected readonly View3DSession session;
        protected readonly FeatureLayer featureLayer;
        protected readonly FeatureTable featureTable;
        protected readonly Extent aoiExtent;

        /// <summary>
        /// Rebuilt by recreateLabelCache and cleared by LocalScalingChanged and DisposeResources.
        /// Entries for deleted rows are removed one by one in FeatureLayer_Changed.
        /// </summary>
        protected DictLabelCache<FeatureRow> dictLabelCache;
        /// <summary>
        /// Holds one resource per PointSymbol3D taken from the layer symbology. It is replaced as a
        /// whole by recreateSymbolResourceCache, never edited in place.
        /// </summary>
        protected MultiPointSymbol3DResourceCache? resourceCache;
        /// <summary>
        /// Null means stale; getSymbolSize fills it again from the resources on next use.
        /// </summary>
        private Cached<SymbolSize>? cachedSymbolSize;
        /// <summary>
        /// Null means stale; getMaxScale fills it again on next use.
        /// </summary>
        private Cached<float>? cachedMaxScale;

        /// <summary>
        /// Set to null by invalidateBBox whenever geometry, heights, deletions or symbol sizes
        /// change.
        /// </summary>
        protected DBoundingBox? _worldBBox;

        /// <summary>
        /// Read by DetermineShadowMapBBox to grow the shadow map box.
        /// </summary>
        public abstract DBoundingBox WorldBBox { get; }

        public abstract void Render(ViewSettings view, ID3D11DeviceContext context);
        public abstract bool Intersect(ViewSettings view, in DRay ray, IntersectMode isecMode, out IntersectInformation closestii);
        public abstract FeatureLayerSelection GetFeaturesInside(ViewSettings activeView, in Vortice.Mathematics.Ray centerRay, in BoundingFrustumEx frustum);
        public abstract DBoundingBox GetFeatureWorldBBox(FeatureRow feature);

        /// <summary>
        /// Walks the layer once and keeps, per axis, the largest absolute value any feature yields,
        /// with startValue as the floor. A null delegate leaves that axis at startValue, and NaN
        /// values are skipped. Example: startValue 0 and X values -5, 3, NaN give x = 5.
        /// </summary>
        protected static Vector3 GetMaxColumnAbsFloatValue(FeatureLayer layer, float startValue, Func<FeatureRow, float>? columnX, Func<FeatureRow, float>? columnY, Func<FeatureRow, float>? columnZ)
        {
            float x = startValue;
            float y = startValue;
            float z = startValue;
            // When no delegate is given, the layer is not enumerated at all and all three axes
            // return startValue.
            bool columnFilter = columnX != null || columnY != null || columnZ != null;

            if (columnFilter)
            {
                foreach (FeatureRow feature in layer)
                {
                    if (columnX != null)
                    {
                        float v = columnX(feature);
                        if (!float.IsNaN(v))
                        {
                            x = Math.Max(x, Math.Abs(v));
                        }
                    }
                    if (columnY != null)
                    {
                        float v = columnY(feature);
                        if (!float.IsNaN(v))
                        {
                            y = Math.Max(y, Math.Abs(v));
                        }
                    }
                    if (columnZ != null)
                    {
                        float v = columnZ(feature);
                        if (!float.IsNaN(v))
                        {
                            z = Math.Max(z, Math.Abs(v));
                        }
                    }
                }
            }
            return new Vector3(x, y, z);
        }

        /// <summary>
        /// Single-column form of the method above: null column or all-NaN values return startValue
        /// unchanged.
        /// </summary>
        protected static float GetMaxColumnAbsFloatValue(FeatureLayer layer, float startValue, Func<FeatureRow, float>? column)
        {
            float x = startValue;
            if (column != null) 
            { 
                foreach (FeatureRow feature in layer)
                {                    
                    float v = column(feature);
                    if (!float.IsNaN(v))
                    {
                        x = Math.Max(x, Math.Abs(v));
                    }                    
                }
            }
            return x;
        }

        public FeatureLayer FeatureLayer
        {
            get { return featureLayer; }
        }

        public MultiPointSymbol3DResourceCache? ResourceCache
        {
            get { return resourceCache; }
        }

        /// <summary>
        /// featureTable is read from the layer once here, so it stays the table the layer had at
        /// construction.
        /// </summary>
        protected BaseFeatClassDrawable(View3DSession session, FeatureLayer featureLayer, Extent aoiExtent)
        {
            this.session = session;
            this.featureLayer = featureLayer;
            featureTable = featureLayer.FeatureTable;
            this.aoiExtent = aoiExtent;

            // The label cache gets the layer's label text, priority and symbology lookups as
            // delegates, and only rows for which IsValid returns true are labelled.
            dictLabelCache = new DictLabelCache<FeatureRow>(this.session.Content,
                                                            this.featureLayer.GetFeatureLabel,
                                                            this.featureLayer.GetFeature3DLabelPriority,
                                                            this.featureLayer.getSymbology,
                                                            f => f.IsValid());

            // A cache must exist before the rebuild call, because recreateSymbolResourceCache
            // returns early when resourceCache is null.
            resourceCache = new MultiPointSymbol3DResourceCache(this.session.Content);
            recreateSymbolResourceCache();
        }

        /// <summary>
        /// Returns true only when an attribute change touched a height or scale expression; that
        /// path invalidates and returns before the symbology branches below. A complete reload
        /// skips all flag checks and does a full ActiveSymbologyChanged.
        /// </summary>
        public virtual bool FeatureLayer_Changed(FeatureLayerChanges changes, bool clearSymbologyCache, bool renderedFieldAttributeChanged)
        {
            if (changes.IsCompleteReload)
            {
                ActiveSymbologyChanged();
            }
            else
            {
                // Moved geometry changes the world box and, for shadow casters, the session shadow
                // maps and viewsheds.
                if (changes.HasFlag(FeatureLayerChangeFlags.GeometryChanged))
                {
                    if (featureLayer.CastAndReceiveShadows)
                    {
                        session.InvalidateShadowMapsAndViewsheds();
                    }
                    invalidateBBox();
                }

                // Deleting or recreating rows can change the column maxima that getMaxScale scans,
                // so the max scale is cleared along with the bounding box.
                if (changes.HasAnyOf(FeatureLayerChangeFlags.FeatureRowDeleted | FeatureLayerChangeFlags.FeatureRowReCreated))
                {
                    if (featureLayer.CastAndReceiveShadows)
                    {
                        session.InvalidateShadowMapsAndViewsheds();
                    }
                    if (changes.DeletedFeatures != null)
                    {
                        foreach (FeatureRow feature in changes.DeletedFeatures)
                        {
                            dictLabelCache.Remove(feature);
                        }
                    }
                    invalidateBBox();
                    invalidateMaxScale();
                }
                // rows and columns come from the change set; either can be null, which
                // ProcessColumnChanged treats as a change in any column.
                if (changes.HasFlag(FeatureLayerChangeFlags.AttributeChanged))
                {
                    ProcessColumnChanged(changes.ChangedFeatures, changes.ChangedAttributes, out bool heightChanged, out bool scaleChanged);
                    if (heightChanged || scaleChanged)
                    {
                        if (heightChanged)
                        {
                            invalidateBBox();
                        }
                        if (scaleChanged)
                        {
                            invalidateMaxScale();
                        }
                        if (featureLayer.CastAndReceiveShadows)
                        {
                            session.InvalidateShadowMapsAndViewsheds();
                        }
                        // Returning here skips the symbology branches, so labels are not rebuilt
                        // for this change.
                        return true;
                    }
                }
                // ActiveSymbologyChanged rebuilds resources, sizes and boxes; SymbologyChanged
                // only rebuilds labels. GeometryChanged and FeatureRowDeleted therefore also
                // rebuild labels unless an earlier return was taken.
                if (clearSymbologyCache || changes.HasAnyOf(FeatureLayerChangeFlags.ColumnDefinitionChanged | FeatureLayerChangeFlags.FeatureRowReCreated | FeatureLayerChangeFlags.FilterChanged))
                {
                    ActiveSymbologyChanged();
                }
                else if (renderedFieldAttributeChanged || changes.HasAnyOf(FeatureLayerChangeFlags.EditingStopped | FeatureLayerChangeFlags.DestSpatRefChanged | FeatureLayerChangeFlags.GeometryChanged | FeatureLayerChangeFlags.FeatureRowDeleted | FeatureLayerChangeFlags.FeatureRowCreated | FeatureLayerChangeFlags.FilteredEntriesChanged))
                {
                    SymbologyChanged();
                }
            }
            return false;
        }

        /// <summary>
        /// Points are drawn by default; this value decides whether the resource cache gets any
        /// symbols and whether scale changes count.
        /// </summary>
        public virtual DrawSymbolMode DrawPoints
        {
            get { return DrawSymbolMode.On; }
        }

        /// <summary>
        /// Lines are off by default; ProcessColumnChanged still counts scale changes when either
        /// points or lines are drawn.
        /// </summary>
        public virtual DrawSymbolMode DrawLines
        {
            get { return DrawSymbolMode.Off; }
        }

        /// <summary>
        /// Builds a new cache from the base point symbol and, for unique-value or class-break
        /// renderers, every symbol in those sets. With points Off the new cache stays empty. It
        /// does not clear cachedSymbolSize itself, so callers pair it with
        /// invalidatePointSymbolSize as ActiveSymbologyChanged does.
        /// </summary>
        protected void recreateSymbolResourceCache()
        {
            // No cache is created where none is held.
            if (resourceCache == null)
            {
                return;
            }
            MultiPointSymbol3DResourceCache newResourceCache = new MultiPointSymbol3DResourceCache(session.Content);
            if (DrawPoints != DrawSymbolMode.Off)
            {
                newResourceCache.Add(featureLayer.Symbology.PointSymbol3D);
                if (featureLayer.RendererType == FeatureRendererType.UniqueValue)
                {
                    UniqueValueSymbols? uvsym = featureLayer.UniqueValueSymbols;
                    if (uvsym != null)
                    {
                        foreach (KeyValuePair<string, SymbologyWithName> symPair in uvsym.Symbols)
                        {
                            newResourceCache.Add(symPair.Value.Symbology.PointSymbol3D);
                        }
                    }
                }
                else if (featureLayer.RendererType == FeatureRendererType.ClassBreaks)
                {
                    ClassBreakSymbols? cbsym = featureLayer.ClassBreakSymbols;
                    if (cbsym != null)
                    {
                        foreach (ClassBreakSymbol sym in cbsym.symbols)
                        {
                            newResourceCache.Add(sym.Symbology.PointSymbol3D);
                        }
                    }
                }
            }
            // The old cache is handed to MiscHelpers.Dispose before the new one takes the field.
            MiscHelpers.Dispose(ref resourceCache);
            resourceCache = newResourceCache;
        }

        protected void recreateLabelCache()
        {
            dictLabelCache.ReCreate();
        }

        /// <summary>
        /// getMaxScale divides by resource bounding boxes, so when any scaling mode is on, new
        /// symbol sizes also make the max scale stale.
        /// </summary>
        protected void invalidatePointSymbolSize()
        {
            cachedSymbolSize = null;
            if (featureLayer.ScalingMode != AdditionalScalingMode.Off)
            {
                invalidateMaxScale();
            }
        }

        /// <summary>
        /// Lets each resource widen one shared SymbolSize through its ref parameter. The
        /// null-forgiving operator means this relies on resourceCache being set.
        /// </summary>
        protected SymbolSize getSymbolSize()
        {
            if (cachedSymbolSize == null)
            {
                SymbolSize sz = new SymbolSize();
                foreach (MultiPointSymbol3DResource resource in resourceCache!.EnumerateResources())
                {
                    resource.GetSymbolSize(ref sz);
                }
                cachedSymbolSize = sz;
            }
            return cachedSymbolSize.Value;
        }

        /// <summary>
        /// Public so callers outside the drawable can force the next getMaxScale to scan the layer
        /// again.
        /// </summary>
        public void invalidateMaxScale()
        {
            cachedMaxScale = null;
        }

        /// <summary>
        /// Yields an upper bound for the additional scale any feature gets, never below 1. The
        /// value is cached, so every mode branch scans all features only on the first call after an
        /// invalidation.
        /// </summary>
        protected float getMaxScale()
        {
            if (cachedMaxScale == null)
            {
                float maxScale = 1f;
                if (featureLayer.ScalingMode == AdditionalScalingMode.ScaleToSizeZ)
                {
                    var columnZ = featureLayer.sizeZExpression.GetExpression();
                    // Without a Z expression this is NaN, the test below fails, and maxScale stays
                    // 1.
                    float maxColumnZ = columnZ != null ? GetMaxColumnAbsFloatValue(featureLayer, 0, columnZ.GetValueAsFloat) : float.NaN;
                    if (maxColumnZ > 0f)
                    {
                        // float.MaxValue marks that no resource had a positive depth; then the
                        // ratio is skipped and maxScale stays 1.
                        float minResourceDepth = float.MaxValue;
                        if (resourceCache != null)
                        {
                            foreach (MultiPointSymbol3DResource res in resourceCache.EnumerateResources())
                            {
                                if (res.TryGetBoundingBox(featureLayer.ScaleToSizeUnit, out var lbbox))
                                {
                                    float resourceLengthDepth = lbbox.Depth;
                                    if (resourceLengthDepth > 0f)
                                    {
                                        minResourceDepth = Math.Min(minResourceDepth, resourceLengthDepth);
                                    }
                                }
                            }
                        }
                        if (minResourceDepth < float.MaxValue)
                        {
                            // Example: largest absolute Z value 20 and smallest positive symbol
                            // depth 4 give 20 / 4 = 5.
                            maxScale = Math.Max(maxScale, maxColumnZ / minResourceDepth);
                        }
                    }
                }
                else if (featureLayer.ScalingMode == AdditionalScalingMode.ScaleToSize)
                {
                    // Each axis is handled independently and the largest ratio wins. Example: max
                    // X 10 over min width 2 gives 5, max Y 3 over min height 1 gives 3, so
                    // maxScale is 5.
                    var columnX = featureLayer.sizeXExpression.GetExpression();
                    var columnY = featureLayer.sizeYExpression.GetExpression();
                    var columnZ = featureLayer.sizeZExpression.GetExpression();
                    Vector3 maxColumn = GetMaxColumnAbsFloatValue(featureLayer, 0f, 
                        columnX != null ? columnX.GetValueAsFloat : null,
                        columnY != null ? columnY.GetValueAsFloat : null,
                        columnZ != null ? columnZ.GetValueAsFloat : null);

                    // Smallest positive extent per axis over all resources, measured in the
                    // layer's ScaleToSizeUnit to match the column values.
                    float minResourceWidth = float.MaxValue;
                    float minResourceHeight = float.MaxValue;
                    float minResourceDepth = float.MaxValue;

                    if (resourceCache != null)
                    {
                        foreach (MultiPointSymbol3DResource res in resourceCache.EnumerateResources())
                        {
                            if (res.TryGetBoundingBox(featureLayer.ScaleToSizeUnit, out var lbbox))
                            {
                                float resourceLengthX = lbbox.Width;
                                if (resourceLengthX > 0f)
                                {
                                    minResourceWidth = Math.Min(minResourceWidth, resourceLengthX);
                                }
                                float resourceLengthY = lbbox.Height;
                                if (resourceLengthY > 0f)
                                {
                                    minResourceHeight = Math.Min(minResourceHeight, resourceLengthY);
                                }
                                float resourceLengthZ = lbbox.Depth;
                                if (resourceLengthZ > 0f)
                                {
                                    minResourceDepth = Math.Min(minResourceDepth, resourceLengthZ);
                                }
                            }
                        }
                    }
                    // An axis with no expression, only zero or NaN values, or no resource with a
                    // positive extent adds nothing.
                    if (maxColumn.X > 0 && minResourceWidth < float.MaxValue)
                    {
                        maxScale = Math.Max(maxScale, maxColumn.X / minResourceWidth);
                    }
                    if (maxColumn.Y > 0 && minResourceHeight < float.MaxValue)
                    {
                        maxScale = Math.Max(maxScale, maxColumn.Y / minResourceHeight);
                    }
                    if (maxColumn.Z > 0 && minResourceDepth < float.MaxValue)
                    {
                        maxScale = Math.Max(maxScale, maxColumn.Z / minResourceDepth);
                    }
                }
                else if (featureLayer.ScalingMode == AdditionalScalingMode.Scale)
                {
                    var columnX = featureLayer.scaleXExpression.GetExpression();
                    var columnY = featureLayer.scaleYExpression.GetExpression();
                    var columnZ = featureLayer.scaleZExpression.GetExpression();
                    Vector3 maxColumn = GetMaxColumnAbsFloatValue(featureLayer, 1f,
                        columnX != null ? columnX.GetValueAsFloat : null,
                        columnY != null ? columnY.GetValueAsFloat : null,
                        columnZ != null ? columnZ.GetValueAsFloat : null);

                    // In Scale mode the column values are the scale factors themselves, so the
                    // maximum absolute component is used with a floor of 1, because rendering uses
                    // 1 for a missing axis or a NaN value. If no expressions are set, this is 1.
                    maxScale = maxColumn.GetMaxComponent();
                }
                // Every mode, including Off, stores a value here, so the scan runs again only
                // after invalidateMaxScale.
                cachedMaxScale = maxScale;
            }
            return cachedMaxScale.Value;
        }

        /// <summary>
        /// The radius is the larger of the metre size and the scene size times the transform's
        /// extent length, then the pixel size if present, all times the max scale. Example:
        /// SizeMeter 2, SizeScene 0, SizePixel 0 and maxScale 5 give 10 on every axis.
        /// </summary>
        public void GetMaxPointSymbolRadius(ViewSettings activeView, in Vortice.Mathematics.BoundingBox lbbox, out Vector3 maxPointSymbolRadius)
        {
            SymbolSize sz = getSymbolSize();
            float maxScale = getMaxScale();

            float symbolRadius = Math.Max(sz.SizeMeter, sz.SizeScene * session.Transform.LoadedLocalExtentMaxLenThousands);

            // Compute pixel -> world and use the larger one
            if (sz.SizePixel > 0f)
            {
                symbolRadius = Math.Max(symbolRadius, sz.SizePixel * activeView.GetToPixelFactor(lbbox));
            }
            // Scaling comes after the pixel term, so pixel-sized symbols are also enlarged by the
            // largest per-feature factor.
            symbolRadius *= maxScale;

            maxPointSymbolRadius = new Vector3(symbolRadius);
            // Only exaggeration above 1 changes the vector; its Z component goes through ScaledZ
            // with that factor.
            if (session.Transform.Exaggeration > 1f)
            {
                maxPointSymbolRadius = maxPointSymbolRadius.ScaledZ(session.Transform.Exaggeration);
            }
        }

        /// <summary>
        /// Light path: only the label cache is rebuilt; resources, sizes and boxes are kept.
        /// </summary>
        public virtual void SymbologyChanged()
        {
            recreateLabelCache();
        }

        /// <summary>
        /// The resources are rebuilt before the size, scale and box caches are cleared, so the next
        /// lazy reads measure the new symbols.
        /// </summary>
        public virtual void ActiveSymbologyChanged()
        {
            recreateLabelCache();
            recreateSymbolResourceCache();
            invalidatePointSymbolSize();
            invalidateBBox();
            if (featureLayer.CastAndReceiveShadows)
            {
                session.InvalidateShadowMapsAndViewsheds();
            }
        }

        /// <summary>
        /// With columns null, any height or scale expression is assumed affected. Otherwise a flag
        /// is set only when an expression of the active mode references one of the changed columns.
        /// </summary>
        protected virtual void ProcessColumnChanged(UniqueList<FeatureRow>? rows, UniqueList<DataColumn>? columns,
            out bool heightChanged, out bool scaleChanged)
        {
            if (columns == null)
            {
                heightChanged = featureLayer.ZValueMode == ZValueModeEnum.AttributeValues && featureLayer.heightExpression != null;
                // Scale only counts when something is drawn as points or lines and a scaling mode
                // is active.
                scaleChanged = (DrawPoints != DrawSymbolMode.Off || DrawLines != DrawSymbolMode.Off) && featureLayer.ScalingMode != AdditionalScalingMode.Off;
            }
            else
            {
                heightChanged = featureLayer.ZValueMode == ZValueModeEnum.AttributeValues && featureLayer.heightExpression != null &&
                                featureLayer.heightExpression.ReferencesColumn(columns);
                // Only the expressions for the current ScalingMode are checked; the
                // null-conditional with == true treats a missing expression as not referencing the
                // column.
                scaleChanged = (DrawPoints != DrawSymbolMode.Off || DrawLines != DrawSymbolMode.Off) && (
                               (featureLayer.ScalingMode == AdditionalScalingMode.ScaleToSizeZ &&
                                    featureLayer.sizeZExpression?.ReferencesColumn(columns) == true) ||
                               (featureLayer.ScalingMode == AdditionalScalingMode.ScaleToSize &&
                                    (featureLayer.sizeXExpression?.ReferencesColumn(columns) == true ||
                                     featureLayer.sizeYExpression?.ReferencesColumn(columns) == true ||
                                     featureLayer.sizeZExpression?.ReferencesColumn(columns) == true))
                               ||
                               (featureLayer.ScalingMode == AdditionalScalingMode.Scale &&
                                    (featureLayer.scaleXExpression?.ReferencesColumn(columns) == true ||
                                     featureLayer.scaleYExpression?.ReferencesColumn(columns) == true ||
                                     featureLayer.scaleZExpression?.ReferencesColumn(columns) == true)));
            }
        }


        /// <summary>
        /// Sizes depend on local scaling, so labels, symbol size, max scale when scaling is on, and
        /// the world box are all invalidated.
        /// </summary>
        public virtual void LocalScalingChanged()
        {
            dictLabelCache.ClearCache();
            invalidatePointSymbolSize();
            invalidateBBox();
        }

        /// <summary>
        /// Clears cached labels only; the label cache and resource cache objects stay usable, and
        /// Dispose goes further.
        /// </summary>
        public virtual void DisposeResources()
        {
            dictLabelCache.ClearCache();
        }

        /// <summary>
        /// Also clears the session transform's world box, which depends on this drawable's box.
        /// </summary>
        public void invalidateBBox()
        {
            _worldBBox = null;
            session.Transform.InvalidateWorldBBox();
        }

        /// <summary>
        /// Runs the virtual DisposeResources first so derived types release their own resources,
        /// then disposes the label cache and resource cache.
        /// </summary>
        public void Dispose()
        {
            DisposeResources();
            dictLabelCache.Dispose();
            MiscHelpers.Dispose(ref resourceCache);
        }

        /// <summary>
        /// Any property edit is treated as a full symbology change, rebuilding labels, resources
        /// and boxes.
        /// </summary>
        public virtual void PropValueEdited(PropBag.APropSpec spec)
        {
            ActiveSymbologyChanged();
        }

        /// <summary>
        /// The base only widens bbox with this layer's world box when it casts shadows and the box
        /// is not empty. preferredResolution and viewDependent are left as passed.
        /// </summary>
        public virtual void DetermineShadowMapBBox(ref DBoundingBox bbox, ref float preferredResolution, ref bool viewDependent)
        {
            if (featureLayer.CastAndReceiveShadows)
            {
                DBoundingBox lwbbox = WorldBBox;
                if (!lwbbox.isEmpty)
                {
                    bbox.Include(lwbbox);
                }
            }
        }

        /// <summary>
        /// Per-feature scale and rotation for one point symbol. Size modes divide column values by
        /// the symbol's bounding box in ScaleToSizeUnit, Scale mode uses values as factors, and any
        /// missing expression or NaN value gives 1 for scale and 0 for rotation.
        /// </summary>
        public void DeterminePointSymbolRenderOptions(FeatureRow feature, MultiPointSymbol3DResource symbol,
            out Vector3 additionalScale, out Vector3 additionalRotation)
        {
            if (featureLayer.ScalingMode == AdditionalScalingMode.ScaleToSizeZ ||
                featureLayer.ScalingMode == AdditionalScalingMode.ScaleToSize)
            {
                // A symbol without a bounding box in that unit cannot be sized, so it keeps scale
                // One.
                if (symbol.TryGetBoundingBox(featureLayer.ScaleToSizeUnit, out var lbbox))
                {
                    if (featureLayer.ScalingMode == AdditionalScalingMode.ScaleToSizeZ)
                    {
                        var columnZ = featureLayer.sizeZExpression.GetExpression();
                        if (columnZ != null)
                        {
                            float z = columnZ.GetValueAsFloat(feature);
                            if (!float.IsNaN(z))
                            {
                                // Uniform scale from depth alone. Example: size value 6 and symbol
                                // depth 2 give (3, 3, 3).
                                additionalScale = new Vector3(z / lbbox.Depth);
                            }
                            else
                            {
                                additionalScale = Vector3.One;
                            }
                        }
                        else
                        {
                            additionalScale = Vector3.One;
                        }
                    }
                    else
                    {
                        // Per-axis sizing. Example: X value 4 over width 2 gives x = 2, while an
                        // absent Y expression leaves y = 1.
                        float x = 1f;
                        float y = 1f;
                        float z = 1f;
                        var columnX = featureLayer.sizeXExpression.GetExpression();
                        if (columnX != null)
                        {
                            float cx = columnX.GetValueAsFloat(feature);
                            if (!float.IsNaN(cx))
                            {
                                x = cx / lbbox.Width;
                            }
                        }
                        var columnY = featureLayer.sizeYExpression.GetExpression();
                        if (columnY != null)
                        {
                            float cy = columnY.GetValueAsFloat(feature);
                            if (!float.IsNaN(cy))
                            {
                                y = cy / lbbox.Height;
                            }
                        }
                        var columnZ = featureLayer.sizeZExpression.GetExpression();
                        if (columnZ != null)
                        {
                            float cz = columnZ.GetValueAsFloat(feature);
                            if (!float.IsNaN(cz))
                            {
                                z = cz / lbbox.Depth;
                            }
                        }
                        additionalScale = new Vector3(x, y, z);
                    }
                }
                else
                {
                    additionalScale = Vector3.One;
                }
            }
            else if (featureLayer.ScalingMode == AdditionalScalingMode.Scale)
            {
                // Column values are used directly as factors, with 1 for any axis without a usable
                // value.
                float x = 1f;
                float y = 1f;
                float z = 1f;

                var columnX = featureLayer.scaleXExpression.GetExpression();
                if (columnX != null)
                {
                    float cx = columnX.GetValueAsFloat(feature);
                    if (!float.IsNaN(cx))
                    {
                        x = cx;
                    }
                }
                var columnY = featureLayer.scaleYExpression.GetExpression();
                if (columnY != null)
                {
                    float cy = columnY.GetValueAsFloat(feature);
                    if (!float.IsNaN(cy))
                    {
                        y = cy;
                    }
                }
                var columnZ = featureLayer.scaleZExpression.GetExpression();
                if (columnZ != null)
                {
                    float cz = columnZ.GetValueAsFloat(feature);
                    if (!float.IsNaN(cz))
                    {
                        z = cz;
                    }
                }
                additionalScale = new Vector3(x, y, z);
            }
            else
            {
                additionalScale = Vector3.One;
            }

            // Rotation values are passed through unchanged per axis; with rotation off the result
            // is Zero.
            if (featureLayer.RotationMode == AdditionalRotationMode.On)
            {
                float x = 0f;
                float y = 0f;
                float z = 0f;
                var columnX = featureLayer.rotateXExpression.GetExpression();
                if (columnX != null)
                {
                    float cx = columnX.GetValueAsFloat(feature);
                    if (!float.IsNaN(cx))
                    {
                        x = cx;
                    }
                }
                var columnY = featureLayer.rotateYExpression.GetExpression();
                if (columnY != null)
                {
                    float cy = columnY.GetValueAsFloat(feature);
                    if (!float.IsNaN(cy))
                    {
                        y = cy;
                    }
                }
                var columnZ = featureLayer.rotateZExpression.GetExpression();
                if (columnZ != null)
                {
                    float cz = columnZ.GetValueAsFloat(feature);
                    if (!float.IsNaN(cz))
                    {
                        z = cz;
                    }
                }
                additionalRotation = new Vector3(x, y, z);
            }
            else
            {
                additionalRotation = Vector3.Zero;
            }
        }
    }
}
