/*
 * Provides a generic base for map layers whose features (T) have keys (TK) and attribute columns
 * (TC). Subclasses supply the data access through abstract members: columns, values, geometry and
 * candidate features for an extent. On top of these the class builds selection by point, extent or
 * polygon, snapping and tracing, drawing, label placement, and the Normal, UniqueValue,
 * ClassBreaks, ShiftVector and Ellipse renderers. Drawing and labeling first call PrepareDrawing,
 * which builds the unique-value or class-break symbol table on demand, and then getSymbology picks
 * each feature's symbology from that table. Resolved renderer columns are cached and reset
 * whenever the setting behind them changes, and many accessors lock the layer instance itself.
 * Event handlers for the selection, the layer tree and the manager settings are wired once and
 * removed in RemoveLayerInternal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.GDI;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing.Vector.UI;
using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using static QUARONEX.LibGo.PropertyBag.PropBag;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.UITypeEditors;
using QUARONEX.LibGo.WinForms.UITypeEditors;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.Expressions;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.UITypeEditors;
using QUARONEX.LibViewer.View3D.Controls;

namespace QUARONEX.LibViewer.Layer
{
    #region base BaseFeatureLayer class

    /// <summary>
    /// T and TC are constrained to reference types, so the code can null-check features and columns
    /// and compare columns with ReferenceEquals. TK has no constraint, so a key can be a value
    /// type.
    /// </summary>
    public abstract class BaseFeatureLayer<T, TK, TC> : BaseFeatureLayer, IUniqueValueSymbolsComputer, IClassBreakSymbolsInfo, ISnappingLayer, ILayerWithSubLayers
        where T : class
        where TC : class
    {
        /// <summary>
        /// Per-map-info cache entries registered with the manager's LayerCacheManager.
        /// RemoveLayerCache unloads them, which clearMapExtentCache does after every property edit.
        /// </summary>
        protected readonly BlockCache<DrawMapInfo, LayerCacheEntry> cachedEntries;
        /// <summary>
        /// Assigned once in the constructor and returned unchanged by the sealed SpatialReference
        /// override, so subclasses cannot report a different reference.
        /// </summary>
        protected readonly ISpatRef SourceSpatRef;
        #region abstract methods

        /// <summary>Gets the columns as IEnumerable<TC>.</summary>
        public abstract IEnumerable<TC> Columns { get; }

        /// <summary>Finds the first column of the given name.</summary>
        public abstract TC FindColumn(string columnName);

        /// <summary>Finds the first column, that can be converted to double.</summary>
        public abstract TC FindNumericColumn(string columnName);

        /// <summary>Returns the name of the specified column.</summary>
        public abstract string GetColumnName(TC column);

        /// <summary>
        /// Used by FeatureColumn.Type and by updatePropertyBagAttributes, which sorts the columns
        /// into numeric and DateTime lists from this type.
        /// </summary>
        public abstract Type GetColumnType(TC column);
        #endregion

        public sealed override ISpatRef SpatialReference
        {
            get { return SourceSpatRef; }
        }

        #region Symbology & stuff

        /// <summary>
        /// Null means the table has not been built yet. PrepareDrawing fills it on demand, and the
        /// UniqueRendererFields setter sets it back to null so that the next draw rebuilds it for
        /// the new fields.
        /// </summary>
        protected UniqueValueSymbols uniqueValues;
        /// <summary>
        /// Same lifecycle as uniqueValues: PrepareDrawing creates it or refreshes its min/max, and
        /// the ClassBreakRendererField setter clears it.
        /// </summary>
        protected ClassBreakSymbols classBreaks;

        #endregion

        #region Event Handling

        /// <summary>
        /// Guards wireMainEvents and unwireMainEvents. Both FinishInit and OnAddingToTree call
        /// wireMainEvents, and without this flag each handler would be attached twice and run twice
        /// per event.
        /// </summary>
        private bool mainEventsWired;

        #endregion

        /// <summary>
        /// Owns every ManagedExpression of this layer. clearUsedColumnsCache asks it to drop
        /// compiled expressions so that they are compiled again against the current columns.
        /// </summary>
        public readonly ExpressionManager<T, TK, TC> ExpressionManager;
        /// <summary>
        /// A null field means "not resolved yet", while a Cached wrapping null means "resolved, but
        /// no listed column exists". This keeps a failed lookup from being repeated on every
        /// feature.
        /// </summary>
        protected Cached<TC[]> uniqueValueFieldsCache;
        private Cached<TC> classBreakRendererFieldCache;

        /// <summary>
        /// Set while ReCreateSubLayersInternal adds nodes, so that SubNodesInserted does not treat
        /// the rebuild as a user reordering and re-sort uniqueValues.
        /// </summary>
        private bool SuspendSubNodesInsertedEvent;

        #region constructors

        /// <summary>
        /// The base constructor runs first, so ShapeType and Symbology are already usable here. The
        /// expressions are created before anything reads them, and the passed selection replaces
        /// the instance created by the field initializer, so the events wired later attach to the
        /// caller's selection.
        /// </summary>
        protected BaseFeatureLayer(MapViewerManager main, string name, GeometryType shapeType, ISpatRef sourceSpatRef, Selection<TK> selection)
            : base(main, name, shapeType)
        {
            this.cachedEntries = new BlockCache<DrawMapInfo, LayerCacheEntry>(main.LayerCacheManager);

            this.ExpressionManager = new ExpressionManager<T, TK, TC>(this);
            // The label expression is created with both flags false, unlike the eight other
            // expressions, which all use true, true.
            labelExpression = ExpressionManager.CreateExpression(false, false);
            label3DPriorityExpression = ExpressionManager.CreateExpression(true, true);
            additionalRotationField = ExpressionManager.CreateExpression(true, true);
            additionalScalingField = ExpressionManager.CreateExpression(true, true);
            shiftVectorXField = ExpressionManager.CreateExpression(true, true);
            shiftVectorYField = ExpressionManager.CreateExpression(true, true);
            ellipseXAxisField = ExpressionManager.CreateExpression(true, true);
            ellipseYAxisField = ExpressionManager.CreateExpression(true, true);
            ellipseRotationField = ExpressionManager.CreateExpression(true, true);

            // Polygon, multipolygon and rectangle layers get centered labels. The labeling is read
            // into a LabelingSettings, changed and then written back as a whole, because
            // Symbology.Labeling is replaced rather than edited in place.
            if (ShapeType == GeometryType.Polygon || ShapeType == GeometryType.MultiPolygon || ShapeType == GeometryType.Rectangle)
            {
                var ls = LabelingSettings.Create(Symbology.Labeling);
                ls.Alignment = ContentAlignment.MiddleCenter;
                Symbology.Labeling = ls.GetLabeling();
            }

            // Point and multipoint layers, plus the two geometry types given here only by their
            // numeric values, start with the Default 3D label placement.
            if (ShapeType == GeometryType.Point || ShapeType == GeometryType.MultiPoint || ShapeType == (GeometryType)11 || ShapeType == (GeometryType)10)
                Symbology.LabelPlacement3D = LabelPlacement3D.Default;

            // Each new layer gets a random color on its primary symbology parts, so layers added
            // one after another are told apart on the map.
            Symbology.CreateSymbolWithColor(ColorHelpers.getRandomColor(), null, GetPrimarySymbologyParts(), false);

            // hollow fill for points and lines seems to be a sensible default. Feature types with hollow fill brush by default:
            if (ShapeType == GeometryType.Line || ShapeType == GeometryType.Polyline ||
                ShapeType == GeometryType.Point || ShapeType == GeometryType.MultiPoint)
            {
                // Point and line layers start with a hollow fill. The fill brush is set after
                // CreateSymbolWithColor so that the random symbol does not override it.
                Symbology.FillBrush = FillBrush.Hollow;
            }

            this.SourceSpatRef = sourceSpatRef;
            this.selection = selection;
            // Overrides the property initializer of true: the initializer runs before the
            // constructor body, so only shapes whose ToDimension() is at least 2 start with label
            // shifting allowed.
            AllowLabelShifting = ShapeType.ToDimension() >= 2;
        }

        #endregion

        /// <summary>
        /// Runs the subclass hook under the layer lock, then unloads the cached entries.
        /// RemoveLayerCache takes the same lock again, which the reentrant Monitor allows.
        /// </summary>
        protected void clearMapExtentCache()
        {
            lock (this)
            {
                clearMapExtentCacheInternal();
            }
            RemoveLayerCache();
        }

        protected virtual void clearMapExtentCacheInternal()
        {
        }

        /// <summary>
        /// Handler for selection.SelectionChanged, attached by wireMainEvents. It redraws the
        /// selection phase and then tells the manager which layer's selection changed.
        /// </summary>
        protected virtual void OnSelectionChanged(object sender, EventArgs e)
        {
            RefreshMapsIfNeeded(MapRefresh.Selection);
            Main.FeatureSelectionChanged(this);
        }

        /// <summary>
        /// Builds the property grid entries. The symbology properties come first, then every
        /// [PropGrid] property of this layer under "General"; the code then regroups the labeling
        /// entries and attaches editors, restricted enum lists and expression bindings. The
        /// renderer list offers ShiftVector and Ellipse only for Point layers, which matches the
        /// check in the RendererType setter.
        /// </summary>
        protected virtual void InitPropBag()
        {
            SymbologyPropertyBagHelpers.InitSymbologyPropertyBag(propbag, this, Symbology, symbPropType, Main.SymbolLists);
            propbag.addProperties(this, "General", new Attribute[] { new PropGridAttribute() }, false, false);

            propbag[nameof(Symbology.ShowLabel)].Category = "Labeling";
            propbag[nameof(Labeling)].Category = "Labeling";
            propbag[nameof(Symbology.ShowLabel3D)].Category = "Labeling3D";
            propbag[nameof(LabelPlacement3D)].Category = "Labeling3D";
            propbag[nameof(LabelExpression)].setAttribute(new FeatureLayerColumnsAttribute(this));
            // Only None, SimpleUpright and Simple can be chosen for RotateLabelsMode.
            // SimpleUpright is also the property's initial value.
            var rl = LocalizedEnums.Default.GetEnumLocalization<PathDirectionComputationMode>().GetRestrictedList(PathDirectionComputationMode.None, PathDirectionComputationMode.SimpleUpright, PathDirectionComputationMode.Simple);
            propbag[nameof(RotateLabelsMode)].setListConverter(rl);

            propbag[nameof(UniqueValueSymbols)].SetAttribute(new UniqueValueSymbolsComputerAttribute(this));
            propbag[nameof(ClassBreakSymbols)].setAttribute(new ClassBreakSymbolsInfoAttribute(this));

            var renderertypes = new List<FeatureRendererType>();
            renderertypes.Add(FeatureRendererType.Normal);
            renderertypes.Add(FeatureRendererType.UniqueValue);
            renderertypes.Add(FeatureRendererType.ClassBreaks);
            if (ShapeType == GeometryType.Point)
            {
                renderertypes.Add(FeatureRendererType.ShiftVector);
                renderertypes.Add(FeatureRendererType.Ellipse);
            }
            propbag[nameof(RendererType)].setListConverter(LocalizedEnums.Default.GetEnumLocalization<FeatureRendererType>().GetRestrictedList(renderertypes));
            var placementMods = new List<LabelPlacementMode>();
            placementMods.Add(LabelPlacementMode.Default);
            // The placement list depends on dimension. A shape with ToDimension() of 1 gets
            // Default and AlongLines; one with 2 or more also gets RotatedInsidePolygon. The
            // LabelPlacementMode setter enforces the same limits.
            if (ShapeType.ToDimension() >= 2) placementMods.Add(LabelPlacementMode.RotatedInsidePolygon);
            if (ShapeType.ToDimension() >= 1) placementMods.Add(LabelPlacementMode.AlongLines);
            propbag[nameof(LabelPlacementMode)].setListConverter(LocalizedEnums.Default.GetEnumLocalization<LabelPlacementMode>().GetRestrictedList(placementMods));
            propbag[nameof(VectorLine)].SetAttribute(new SymbologyListsAttribute(Main.SymbolLists));

            // Each expression property is bound to its ManagedExpression object. PropValueEdited
            // reads this attribute back to compile-check the edited expression.
            propbag[nameof(LabelExpression)].SetAttribute(new ManagedExpressionAttribute(labelExpression));
            propbag[nameof(AdditionalRotationField)].SetAttribute(new ManagedExpressionAttribute(additionalRotationField));
            propbag[nameof(AdditionalScalingField)].SetAttribute(new ManagedExpressionAttribute(additionalScalingField));
            propbag[nameof(EllipseRotationField)].SetAttribute(new ManagedExpressionAttribute(ellipseRotationField));
            propbag[nameof(EllipseXAxisField)].SetAttribute(new ManagedExpressionAttribute(ellipseXAxisField));
            propbag[nameof(EllipseYAxisField)].SetAttribute(new ManagedExpressionAttribute(ellipseYAxisField));
            propbag[nameof(ShiftVectorXField)].SetAttribute(new ManagedExpressionAttribute(shiftVectorXField));
            propbag[nameof(ShiftVectorYField)].SetAttribute(new ManagedExpressionAttribute(shiftVectorYField));
        }

        /// <summary>
        /// Localizes the bag and fills the column lists (this needs Columns to be available). It
        /// then sets visibility, draws the icon, wires the events and registers this layer under
        /// keyObject with the cache manager.
        /// </summary>
        protected virtual void FinishInit()
        {
            propbag.Localize(LocalizedLayerProperties);

            updatePropertyBagAttributes();
            UpdatePropertyVisibility();

            setLayerIcon();
            wireMainEvents();
            Main.LayerCacheManager.AddUser(keyObject, this);
        }

        /// <summary>
        /// Lazily wraps each column in a FeatureColumn struct. Every enumeration walks Columns
        /// again and returns fresh wrappers.
        /// </summary>
        public override IEnumerable<IFeatureColumn> BaseColumns
        {
            get { return Columns.Select(c => (IFeatureColumn)new FeatureColumn(this, c)); }
        }

        /// <summary>
        /// Adapter that exposes a TC column as IFeatureColumn by forwarding Name and Type to the
        /// owning layer's GetColumnName and GetColumnType.
        /// </summary>
        private readonly struct FeatureColumn : IFeatureColumn
        {
            public readonly BaseFeatureLayer<T, TK, TC> Layer;
            public readonly TC Column;

            public FeatureColumn(BaseFeatureLayer<T, TK, TC> layer, TC column)
            {
                this.Layer = layer;
                this.Column = column;
            }

            public string Name
            {
                get { return Layer.GetColumnName(Column); }
            }

            public Type Type
            {
                get { return Layer.GetColumnType(Column); }
            }
        }

        /// <summary>
        /// Adapter that exposes a T feature as IFeature. It stores only the layer and the feature,
        /// so Key, Geometry and values are computed again through the layer on each access.
        /// </summary>
        private readonly struct Feature : IFeature
        {
            public readonly BaseFeatureLayer<T, TK, TC> Layer;
            public readonly T Feat;

            public Feature(BaseFeatureLayer<T, TK, TC> layer, T feature)
            {
                this.Layer = layer;
                this.Feat = feature;
            }

            public readonly IFeatureKey Key
            {
                get { return new FeatureKey(Layer.GetFeatureKey(Feat)); }
            }

            public DGeometry Geometry
            {
                get { return Layer.GetFeatureGeometry(Feat); }
            }

            /// <summary>
            /// Calls GetFeatureGeometry on every access and returns DBoundingBox.Empty when the
            /// feature has no geometry.
            /// </summary>
            public DBoundingBox WorldBBox => Geometry?.GetBoundingBox() ?? DBoundingBox.Empty;

            public readonly object this[IFeatureColumn column]
            {
                // Unboxes the argument as this layer's FeatureColumn to reach the TC, so the
                // column must come from a BaseColumns of the same generic layer type.
                get { return Layer.GetFeatureValue(Feat, ((FeatureColumn)column).Column); }
            }
        }

        #region FeatureTable specific methods

        /// <summary>
        /// Enumerates every feature. Min/max, quantile breaks, unique-value computation and
        /// SelectAll all make a full pass through it.
        /// </summary>
        public abstract IEnumerable<T> EnumerateFeatures();
        public abstract IEnumerable<T> EnumerateSelectedFeatures();
        public abstract IEnumerable<T> EnumerateSelectedFeaturesOrdered();
        /// <summary>
        /// A false result means the feature has no value for the column. Min/max, quantile breaks
        /// and class-break symbology skip such features instead of converting them.
        /// </summary>
        public abstract bool TryGetFeatureValue(T feature, TC column, out object value);

        /// <summary>Raw values (e.g. unrounded)</summary>
        public abstract object GetFeatureValue(T feature, TC column);
        /// <summary>Raw values (e.g. unrounded)</summary>
        public abstract string GetFeatureValueString(T feature, TC column);
        #endregion
        /// <summary>
        /// Wraps a raw TK key as IFeatureKey, both for Feature.Key and for the selection key
        /// enumeration.
        /// </summary>
        private readonly struct FeatureKey : IFeatureKey
        {
            public readonly TK Key;

            public FeatureKey(TK key)
            {
                this.Key = key;
            }
        }
        /// <summary>
        /// A lazy LINQ projection: nothing is read until the caller enumerates, and this wrapper
        /// takes no lock.
        /// </summary>
        public override IEnumerable<IFeature> BaseEnumerateFeatures
        {
            get { return from f in EnumerateFeatures() select (IFeature)new Feature(this, f); }
        }

        public override IEnumerable<IFeature> BaseEnumerateSelectedFeatures
        {
            get { return from f in EnumerateSelectedFeatures() select (IFeature)new Feature(this, f); }
        }

        /// <summary>
        /// Projects the keys stored in the selection directly, without touching the features.
        /// </summary>
        public override IEnumerable<IFeatureKey> BaseEnumerateAllSelectedFeatureKeys
        {
            get { return selection.Select(k => (IFeatureKey)new FeatureKey(k)); }
        }

        #region Filter
        /// <summary>
        /// The returned objects are of the same type as the ones of the GetFeature methods and can be used in them
        /// </summary>
        protected abstract IReadOnlyList<T> GetRelevantFeatures(SymbolCacheInstance cacheInstance, DrawMapInfo mapInfo, float dpiFactor, bool cachingAllowed, out bool hasFeatures, out bool useCaching);
        /// <summary>
        /// Supplies coarse candidates for an extent. Selection, snapping, tracing and hit-testing
        /// follow it with an exact geometry test.
        /// </summary>
        protected abstract IEnumerable<T> GetRelevantFeatures(Extent extent);
        #endregion

        #region Geometry access

        public abstract DGeometry GetFeatureGeometry(T feature);
        #endregion

        #region keys

        public abstract TK GetFeatureKey(T feature);

        public abstract bool IsValidFeatureKey(TK key);

        /// <summary>
        /// Wraps a single feature in the private Feature adapter for callers that work with
        /// IFeature.
        /// </summary>
        protected IFeature GetFeature(T feature)
        {
            return new Feature(this, feature);
        }
        #endregion
        #region Value and Type Access
        /// <summary>
        /// The base ignores useRawValue and returns the raw value. Overrides can format or round
        /// the value when useRawValue is false.
        /// </summary>
        public virtual object GetFeatureValueEx(T feature, TC column, bool? useRawValue = null)
        {
            return GetFeatureValue(feature, column);
        }

        public virtual Type GetColumnTypeEx(TC column, bool? useRawValue = null)
        {
            return GetColumnType(column);
        }
        /// <summary>Gets the FeatureValue formatted, so that the returned type is String. Only String and Numeric Column values are currently supported.</summary>
        public object GetFormattedFeatureValue(T feature, TC column)
        {
            // Passes useRawValue false, so any formatting depends entirely on an override of
            // GetFeatureValueEx. In the base class the result equals GetFeatureValue.
            return GetFeatureValueEx(feature, column, false);
        }
        /// <summary>Gets the ColumnType, so that the returned type is String. Only String and Numeric Column types are currently supported.</summary>
        public Type GetFormattedColumnType(TC column)
        {
            return GetColumnTypeEx(column, false);
        }
        #endregion

        public override IEnumerable<string> ColumnNames
        {
            get { return Columns.Select(GetColumnName); }
        }

        #region Project related properties and methods

        /// <summary>
        /// Splits UniqueRendererFields on ';', trims each name and keeps only the names FindColumn
        /// resolves. For example, "Name; Type;Missing" gives [Name, Type]. When nothing resolves,
        /// null is cached, and getUniqueValueFields keeps returning it until
        /// uniqueRendererFieldsChanged or clearUsedColumnsCache resets the cache.
        /// </summary>
        protected TC[] getUniqueValueFields()
        {
            if (uniqueValueFieldsCache == null)
            {
                List<TC> list = new List<TC>();
                if (UniqueRendererFields != null)
                    foreach (string s_ in UniqueRendererFields.Split(';'))
                    {
                        string s = s_.Trim();
                        TC column = FindColumn(s);
                        if (column != null)
                            list.Add(column);
                    }
                TC[] res = list.Count > 0 ? list.ToArray() : null;
                uniqueValueFieldsCache = new Cached<TC[]>(res);
            }
            return uniqueValueFieldsCache.Value;
        }

        /// <summary>
        /// Resolves ClassBreakRendererField through FindNumericColumn, so a missing or non-numeric
        /// column caches null and turns off class-break symbology and PrepareDrawing's class-break
        /// branch.
        /// </summary>
        protected TC getClassBreakRendererField()
        {
            if (classBreakRendererFieldCache == null)
            {
                classBreakRendererFieldCache = new Cached<TC>(FindNumericColumn(ClassBreakRendererField));
            }
            return classBreakRendererFieldCache.Value;
        }

        /// <summary>
        /// Hook called after RendererType receives a value different from the current one.
        /// </summary>
        protected virtual void RendererChanged()
        {
        }

        /// <summary>
        /// hadDisabled tells an override whether the table being replaced had any disabled entries.
        /// </summary>
        protected virtual void UniqueValuesChanged(bool hadDisabled)
        {
        }

        protected void uniqueRendererFieldsChanged()
        {
            uniqueValueFieldsCache = null;
        }

        protected virtual void ClassBreaksChanged(bool hadDisabled)
        {
        }

        protected void classBreakRendererFieldChanged()
        {
            classBreakRendererFieldCache = null;
        }

        /// <summary>
        /// Drops compiled expressions and both resolved-field caches, so the next draw resolves
        /// column names against the current columns.
        /// </summary>
        protected virtual void clearUsedColumnsCache()
        {
            ExpressionManager.ClearCompiledExpressions();
            uniqueValueFieldsCache = null;
            classBreakRendererFieldCache = null;
        }

        protected bool ContainsRenderingField(UniqueList<TC> columns)
        {
            return columns.Any(c => IsRenderingField(c));
        }

        /// <summary>
        /// Reports whether the renderer currently depends on the column, matching by reference
        /// against the resolved columns. ShiftVector and Ellipse count only when both their X and Y
        /// expressions exist. Rotation and scaling expressions count whatever the renderer is. For
        /// example, ClassBreaks on POP with rotation expression "[ANGLE]" makes both POP and ANGLE
        /// rendering fields.
        /// </summary>
        protected bool IsRenderingField(TC dataColumn)
        {
            if (rendererType == FeatureRendererType.UniqueValue)
            {
                TC[] values = getUniqueValueFields();
                if (values != null)
                    foreach (TC column in values)
                        if (ReferenceEquals(column, dataColumn))
                            return true;
            }
            else if (rendererType == FeatureRendererType.ClassBreaks)
            {
                if (ReferenceEquals(getClassBreakRendererField(), dataColumn))
                    return true;
            }
            else if (rendererType == FeatureRendererType.ShiftVector)
            {
                var exprX = shiftVectorXField.GetExpression();
                if (exprX != null)
                {
                    var exprY = shiftVectorYField.GetExpression();
                    if (exprY != null && (exprX.ReferencesColumn(dataColumn)|| exprY.ReferencesColumn(dataColumn)))
                        return true;
                }
            }
            else if (rendererType == FeatureRendererType.Ellipse)
            {
                var exprX = ellipseXAxisField.GetExpression();
                if (exprX != null)
                {
                    var exprY = ellipseYAxisField.GetExpression();
                    if (exprY != null)
                        if (exprX.ReferencesColumn(dataColumn) || exprY.ReferencesColumn(dataColumn))
                            return true;
                }
            }

            if (AdditionalRotation)
            {
                var expr = additionalRotationField.GetExpression();
                if (expr != null && expr.ReferencesColumn(dataColumn))
                    return true;
            }

            if (AdditionalScaling != AdditionalScalingType.Off)
            {
                var expr = additionalScalingField.GetExpression();
                if (expr != null && expr.ReferencesColumn(dataColumn))
                    return true;
            }

            return false;
        }

        protected bool ContainsLabelingField(UniqueList<TC> dataColumns)
        {
            // A missing or uncompiled label expression makes no column a labeling field.
            var expr = labelExpression.GetExpression();
            if (expr != null && dataColumns.Any(expr.ReferencesColumn))
                return true;
            return false;
        }

        protected bool IsLabelingField(TC dataColumn)
        {
            var expr = labelExpression.GetExpression();
            if (expr != null && expr.ReferencesColumn(dataColumn))
                return true;
            return false;
        }

        protected bool ContainsLabel3DPriorityField(UniqueList<TC> dataColumns)
        {
            // Same test as ContainsLabelingField, applied to the expression that gives the 3D
            // label priority.
            var expr = label3DPriorityExpression.GetExpression();
            if (expr != null && dataColumns.Any(expr.ReferencesColumn))
                return true;
            return false;
        }

        protected bool IsLabel3DPriorityField(TC dataColumn)
        {
            var expr = label3DPriorityExpression.GetExpression();
            if (expr != null && expr.ReferencesColumn(dataColumn))
                return true;
            return false;
        }
        #endregion

        #region own properties and methods

        #region changing selection

        /// <summary>
        /// Registers as a cache user and rewires events when the layer enters the tree, so a layer
        /// that was removed and then added again resumes receiving events.
        /// </summary>
        protected override void OnAddingToTree()
        {
            Main.LayerCacheManager.AddUser(keyObject, this);
            wireMainEvents();
            base.OnAddingToTree();
        }

        /// <summary>
        /// Detaches the handlers after the base removal, so a removed layer stops reacting to
        /// selection, tree and settings events.
        /// </summary>
        public override void RemoveLayerInternal()
        {
            base.RemoveLayerInternal();
            unwireMainEvents();
        }

        /// <summary>
        /// Identity under which this layer registers as a user of the LayerCacheManager.
        /// </summary>
        protected readonly KeyObject keyObject = new KeyObject();

        /// <summary>
        /// Reused by getUniqueValueKey to join multi-field keys without allocating a new builder
        /// for every feature.
        /// </summary>
        protected readonly StringBuilder sb = new StringBuilder();

        /// <summary>
        /// The constructor replaces this initializer's instance with the Selection passed in.
        /// </summary>
        protected readonly Selection<TK> selection = new Selection<TK>();

        public Selection<TK> Selection { get { return selection; } }

        public override int SelectedFeaturesCount
        {
            get { return selection.Count; }
        }

        /// <summary>
        /// Returns 0 without any change when features are not selectable or the shape type is
        /// Unknown. When the layer node is not fully checked, feats stays null and that null is
        /// still passed on to SetFeatureSelection.
        /// </summary>
        public override int SelectFeatures(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, DVector2 pos, int toleranceInPixels, bool add, bool removeIfSelected)
        {
            if (!FeatureSelectable || ShapeType == GeometryType.Unknown)
                return 0;
            IEnumerable<TK> feats = null;
            if (nodeStates == null || nodeStates.IsFullyChecked(this))
            {
                feats = GetFeatures(mapInfo, pos, toleranceInPixels).Select(GetFeatureKey);
            }
            return SetFeatureSelection(add, removeIfSelected, feats);
        }

        /// <summary>
        /// Selects the features whose geometry stands in the given relation to the polygon; the
        /// arguments and guards follow the point overload.
        /// </summary>
        public override int SelectFeatures(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, DMultiPolygon polygon, bool add, bool removeIfSelected, GeometryRelation geometryRelation = GeometryRelation.Intersects, string relatePattern = null)
        {
            if (!FeatureSelectable || ShapeType == GeometryType.Unknown)
                return 0;
            IEnumerable<TK> feats = null;
            if (nodeStates == null || nodeStates.IsFullyChecked(this))
            {
                feats = GetFeatures(mapInfo, polygon, geometryRelation, relatePattern).Select(GetFeatureKey);
            }
            return SetFeatureSelection(add, removeIfSelected, feats);
        }

        public override int SelectFeatures(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Extent extent, bool add, bool removeIfSelected)
        {
            if (!FeatureSelectable || ShapeType == GeometryType.Unknown)
                return 0;
            IEnumerable<TK> feats = null;
            if (nodeStates == null || nodeStates.IsFullyChecked(this))
            {
                feats = GetFeatures(mapInfo, extent).Select(GetFeatureKey);
            }
            return SetFeatureSelection(add, removeIfSelected, feats);
        }

        /// <summary>
        /// Wraps a single key in an array; a null key passes a null sequence on.
        /// </summary>
        public int SetFeatureSelection(bool add, bool removeIfSelected, TK feature)
        {
            return SetFeatureSelection(add, removeIfSelected, feature != null ? new[] { feature } : null);
        }

        /// <summary>
        /// Filters out keys that IsValidFeatureKey rejects, lazily while SetSelection enumerates. A
        /// null sequence stays null.
        /// </summary>
        public virtual int SetFeatureSelection(bool add, bool removeIfSelected, IEnumerable<TK> feats)
        {
            return selection.SetSelection(add, removeIfSelected, feats?.Where(IsValidFeatureKey));
        }

        public virtual int UpdateFeatureSelection(IEnumerable<TK> feats)
        {
            return selection.UpdateSelection(feats?.Where(IsValidFeatureKey));
        }

        /// <summary>
        /// The count check lets an empty selection return 0 without taking the lock.
        /// </summary>
        public override int ClearFeatureSelection()
        {
            if (selection.Count > 0)
            {
                lock (this)
                {
                    return selection.ClearSelection();
                }
            }
            return 0;
        }

        /// <summary>
        /// Adds this layer together with the list of hit keys when GetTopMostLayer finds a feature
        /// at the position.
        /// </summary>
        public override void GetLayers(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, DVector2 pos, LayerCollection layers)
        {
            object featureInfo;
            var l = GetTopMostLayer(nodeStates, mapInfo, pos, out featureInfo);
            if (l != null)
                layers.Add(l, featureInfo);
        }

        /// <summary>
        /// Adds this layer with the keys of its features hit by the extent, and only when at least
        /// one is hit.
        /// </summary>
        public override void GetLayers(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Extent extent, bool includeBgLayers, LayerCollection layers)
        {
            if (ShapeType != GeometryType.Unknown)
            {
                if (nodeStates == null || nodeStates.IsFullyChecked(this))
                {
                    var l = GetFeatures(mapInfo, extent).Select(GetFeatureKey).ToList();
                    if (l.Count > 0)
                        layers.Add(this, l);
                }
            }
        }

        /// <summary>
        /// The pick tolerance is FeatureEditingSettings.SnapDistPixel. On a hit, featureInfo holds
        /// the List of matching keys; otherwise both results are null.
        /// </summary>
        public override BaseLayer GetTopMostLayer(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, DVector2 pos, out object featureInfo)
        {
            if (ShapeType != GeometryType.Unknown)
            {
                if (nodeStates == null || nodeStates.IsFullyChecked(this))
                {
                    var l = GetFeatures(mapInfo, pos, Main.FeatureEditingSettings.SnapDistPixel).Select(GetFeatureKey).ToList();
                    if (l.Count > 0)
                    {
                        featureInfo = l;
                        return this;
                    }
                }
            }
            featureInfo = null;
            return null;
        }
        #endregion

        /// <summary>
        /// An iterator whose lock is taken on the first MoveNext and held until the enumeration
        /// finishes or is disposed, so callers should not keep it half-read. A null relation
        /// predicate from GeometryHelpers yields nothing.
        /// </summary>
        public IEnumerable<T> GetFeatures(DrawMapInfo mapInfo, DMultiPolygon polygon, GeometryRelation geometryRelation = GeometryRelation.Intersects, string relatePattern = null)
        {
            if (ShapeType != GeometryType.Unknown)
            {
                lock (this)
                {
                    var func = GeometryHelpers.GetGeometryRelationFunc(geometryRelation, ShapeType, GeometryType.MultiPolygon, relatePattern);
                    if (func != null)
                    {
                        foreach (var feature in GetRelevantFeatures(polygon.Extent))
                        {
                            var geom = GetFeatureGeometry(feature);
                            if (func(geom, polygon))
                                yield return feature;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When GetFullExtent gives a value that misses the search extent, nothing is enumerated. A
        /// null full extent (the base default) skips that pre-check. The copy into tempExtent
        /// exists because Extent.Intersects takes both arguments by ref.
        /// </summary>
        public IEnumerable<T> GetFeatures(DrawMapInfo mapInfo, Extent extent)
        {
            if (ShapeType != GeometryType.Unknown)
            {
                lock (this)
                { //Seems null in Wpf
                    Extent? fullExtent = this.GetFullExtent();
                    Extent tempExtent = fullExtent ?? Extent.Empty;
                    if (fullExtent == null || Extent.Intersects(ref tempExtent, ref extent))
                        foreach (var feature in GetRelevantFeatures(extent))
                        {
                            var geom = GetFeatureGeometry(feature);
                            if (geom != null && geom.HitTest(extent))
                                yield return feature;
                        };
                }
            }
        }

        public IEnumerable<T> GetFeatures(DrawMapInfo mapInfo, DVector2 pos, int toleranceInPixels)
        {
            if (ShapeType != GeometryType.Unknown)
            {
                lock (this)
                { //Seems null in Wpf
                    // The pixel tolerance becomes map units through MinCellSize. For example, 0.5
                    // units per pixel times 5 pixels gives 2.5. Without a mapInfo the tolerance is
                    // 0, so only exact hits count. The square search box is only a prefilter;
                    // HitTest(pos, tol) decides.
                    double tol = mapInfo == null ? 0.0 : mapInfo.MinCellSize * toleranceInPixels;
                    Extent extent = new Extent(pos, pos);
                    extent.Expand(tol);
                    Extent? fullExtent = this.GetFullExtent();
                    Extent tempExtent = fullExtent ?? Extent.Empty;
                    if (fullExtent == null || Extent.Intersects(ref tempExtent, ref extent))

                        foreach (var feature in GetRelevantFeatures(extent))
                        {
                            var geom = GetFeatureGeometry(feature);
                            if (geom != null && geom.HitTest(pos, tol))
                                yield return feature;
                        };
                }
            }
        }
        #endregion

        #region Snapping

        /// <summary>
        /// Candidates come from the whole view extent widened by maxSnapDist, not from a box around
        /// pos. Line snapping needs both the caller's checkLines and this layer's SnapLines, and
        /// the filter override is set for non-point layers with Tracing on.
        /// </summary>
        public override void AddSnapPositions(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, DVector2 pos, double maxSnapDist, bool checkLines, List<SnapPosition> snapPositions)
        {
            if (ShapeType != GeometryType.Unknown && Snapping)
            {
                if (nodeStates == null || nodeStates.IsFullyChecked(this))
                {
                    var e = mapInfo.Extent;
                    e.Expand(maxSnapDist);

                    lock (this)
                    {
                        bool addFilterOverride = ShapeType != GeometryType.Point && ShapeType != GeometryType.MultiPoint && Tracing;
                        foreach (var feature in GetRelevantFeatures(e))
                            GetFeatureGeometry(feature)?.AddSnapPositions(pos, maxSnapDist, checkLines && SnapLines, addFilterOverride, this, snapPositions);
                    }
                }
            }
        }

        /// <summary>
        /// Each candidate is converted to a polyline and kept only if that polyline still hits the
        /// view extent. Point layers never take part.
        /// </summary>
        public override void AddTraceLines(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, List<DPolyline> lines)
        {
            if (ShapeType != GeometryType.Unknown && ShapeType != GeometryType.Point && ShapeType != GeometryType.MultiPoint && Tracing)
            {
                if (nodeStates == null || nodeStates.IsFullyChecked(this))
                {
                    lock (this)
                    {
                        foreach (var feature in GetRelevantFeatures(mapInfo.Extent))
                        {
                            var tl = GetFeatureGeometry(feature)?.ToPolyline(false, false);
                            if (tl != null && tl.HitTest(mapInfo.Extent))
                                lines.Add(tl);
                        }
                    }
                }
            }
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Builds the active symbol table on demand under the layer lock. For UniqueValue, once the
        /// fields resolve, it computes every value with random symbols, raises the change hooks and
        /// rebuilds the sub-nodes. For ClassBreaks, if no table exists it creates five
        /// green-yellow-red classes over the column's min/max; if the table has stale min/max it
        /// only updates the range. The UniqueValueSymbols and ClassBreakSymbols getters call this
        /// too, so reading them can build a table.
        /// </summary>
        public void PrepareDrawing()
        {
            lock (this)
            {
                if (rendererType == FeatureRendererType.UniqueValue && uniqueValues == null)
                {
                    if (getUniqueValueFields() != null)
                    {
                        uniqueValues = new UniqueValueSymbols(symbPropType, new OrderedListDictionary<string, SymbologyWithName>(), false);
                        ComputeUniqueValues(uniqueValues, out bool modified, false, out string[] unused);
                        OnActiveSymbologyChanged();
                        propbag.OnPropBagChanged();
                        ReCreateSubLayers();
                    }
                }
                else if (rendererType == FeatureRendererType.ClassBreaks)
                {
                    if (classBreaks == null || !classBreaks.MinMaxUpToDate)
                    {
                        var column = getClassBreakRendererField();
                        if (column != null)
                        {
                            var mm = GetFeatureValueMinMax(column);
                            if (classBreaks == null)
                            {
                                var cbSettings = new ClassBreakSymbolsSettings(mm.Min, mm.Max, symbPropType);
                                cbSettings.CreateClassSymbols(5, "green-yellow-red", ColorRampManager.Default.getColorRamp("green-yellow-red"), GetPrimarySymbologyParts(), true);
                                classBreaks = cbSettings.Create();
                                OnActiveSymbologyChanged();
                                ReCreateSubLayers();
                            }
                            else
                            {
                                classBreaks.UpdateMinMax(mm.Min, mm.Max);
                            }
                            propbag.OnPropBagChanged();
                        }
                    }
                }
            }
        }

        protected virtual void OnActiveSymbologyChanged() { }

        protected virtual MinMax GetFeatureValueMinMax(TC column)
        {
            double min = double.MaxValue, max = double.MinValue;
            foreach (var feature in EnumerateFeatures())
            {
                object o;
                if (TryGetFeatureValue(feature, column, out o))
                {
                    double val = Convert.ToDouble(o, CultureInfo.InvariantCulture);
                    if (val > max) max = val;
                    if (val < min) min = val;
                }
            }
            return new MinMax(min, max);
        }

        /// <summary>
        /// Same scan, but on computed values, skipping NaN results instead of features without a
        /// value.
        /// </summary>
        protected virtual MinMax GetFeatureValueMinMax(Func<T, double> func)
        {
            double min = double.MaxValue, max = double.MinValue;
            foreach (var feature in EnumerateFeatures())
            {
                double val = func(feature);
                if (!double.IsNaN(val))
                {
                    if (val > max) max = val;
                    if (val < min) min = val;
                }
            }
            return new MinMax(min, max);
        }

        /// <summary>
        /// Normal, ShiftVector and Ellipse, as well as every lookup that fails, use the layer's own
        /// Symbology. A found class symbology first gets the layer's transparency and symbol scale
        /// written into the stored object. When LabelPerClass is off, a copy is returned whose
        /// labeling and 3D placement come from the layer. An empty unique key never matches a
        /// class.
        /// </summary>
        public virtual Symbology getSymbology(T feature)
        {
            if (rendererType == FeatureRendererType.Normal)
            {
                return Symbology;
            }
            else if (rendererType == FeatureRendererType.UniqueValue)
            {
                if (getUniqueValueFields() != null && uniqueValues != null)
                {
                    string uniqueKey = getUniqueValueKey(feature);
                    if (!string.IsNullOrEmpty(uniqueKey) && uniqueValues.TryGetValue(uniqueKey, out SymbologyWithName symb))
                    {
                        var sym = adjustTransparency(symb.Symbology);
                        if (!LabelPerClass)
                        {
                            sym = sym.CreateCopy();
                            sym.Labeling = this.Symbology.Labeling;
                            sym.LabelPlacement3D = this.Symbology.LabelPlacement3D;
                        }
                        return sym;
                    }
                }
            }
            else if (rendererType == FeatureRendererType.ClassBreaks)
            {
                var column = getClassBreakRendererField();
                if (column != null && classBreaks != null && TryGetFeatureValue(feature, column, out object fieldValue))
                {
                    var sym = adjustTransparency(classBreaks.GetSymbology(Convert.ToDouble(fieldValue, CultureInfo.InvariantCulture)));
                    if (!LabelPerClass)
                    {
                        sym = sym.CreateCopy();
                        sym.Labeling = this.Symbology.Labeling;
                        sym.LabelPlacement3D = this.Symbology.LabelPlacement3D;
                    }
                    return sym;
                }
            }
            return Symbology;
        }

        /// <summary>
        /// FromGeometry is resolved per feature from the type of its geometry; a feature without
        /// geometry yields NoSymbologyProperty.
        /// </summary>
        public virtual SymbologyPropertyType getSymbologyPropertyType(T feature)
        {
            var symbType = symbPropType;
            if (symbType == SymbologyPropertyType.FromGeometry)
            {
                var geom = GetFeatureGeometry(feature);
                if (geom != null)
                    symbType = GetSymbologyPropertyType(geom.GeoType);
                else
                    symbType = SymbologyPropertyType.NoSymbologyProperty;
            }
            return symbType;
        }

        /// <summary>
        /// Draws the features in the map extent, each with the symbology its renderer gives it (the layer's
        /// transparency is in that symbology), in the background phase that UsedDrawPhases names; checked
        /// layers in their scale range only, as DrawSelections and PlaceLabels.
        /// </summary>
        public override void DrawBgGraphics(ILayerCheckStateProvider nodeStates, QUARONEX.LibGo.Drawing.Vector.DrawMapInfo mapInfo, QUARONEX.LibViewer.Rendering.Renderer renderer)
        {
            if (ShapeType == GeometryType.Unknown)
                return;
            lock (this)
            {
                if (!nodeStates.IsChecked(this) || !HasFeatures || !IsInScaleRange(mapInfo.MapScale))
                    return;
                // Reference-scale rendering scales symbols by ReferenceScale / MapScale. For
                // example, 50000 / 25000 gives 2, so symbols are drawn twice as large at the
                // closer scale. AbsoluteSize scaling keeps the factor at 1.
                float dpifactor = 1f;
                if (ReferenceScaleRendering && AdditionalScaling != AdditionalScalingType.AbsoluteSize)
                    dpifactor = (float)(ReferenceScale / mapInfo.MapScale);
                PrepareDrawing();
                try
                {
                    // Caching is not allowed here, and both out values are discarded. An exception
                    // goes to OnDrawException and ends this layer's loop without propagating.
                    foreach (var feat in GetRelevantFeatures(renderer.CacheInstance, mapInfo, dpifactor, false, out _, out _))
                    {
                        var geom = GetFeatureGeometry(feat);
                        if (geom != null)
                            renderer.DrawGeometry(geom, mapInfo, getSymbology(feat), dpifactor);
                    }
                }
                catch (Exception e)
                {
                    OnDrawException(e);
                }
            }
        }

        /// <summary>Draws the selection within the specified extent onto the specified graphicsObject. The drawing performed by this method should be fast, because it is drawn in the main thread, but uses already rendered map images.</summary>
        public override void DrawSelections(ILayerCheckStateProvider nodeStates, QUARONEX.LibGo.Drawing.Vector.DrawMapInfo mapInfo, QUARONEX.LibViewer.Rendering.Renderer renderer)
        {
            // Every selected feature is drawn with the global SelectedSymbology at factor 1,
            // whatever its class or the reference scale.
            if (ShapeType == GeometryType.Unknown)
                return;
            lock (this)
            {
                if (selection.Count > 0
                    && nodeStates.IsChecked(this)
                    && IsInScaleRange(mapInfo.MapScale))
                {
                    PrepareDrawing();
                    try
                    {
                        foreach (var feat in EnumerateSelectedFeatures())
                        {
                            var geom = GetFeatureGeometry(feat);
                            if (geom != null)
                                renderer.DrawGeometry(geom, mapInfo, Main.ViewingSettings.SelectedSymbology, 1f);
                        }
                    }
                    catch (Exception e)
                    {
                        OnDrawException(e);
                    }
                }
            }
        }
        #endregion

        #region Labeling

        /// <summary>
        /// When the manager prevents overlaps, the candidates are walked back to front. Only
        /// features that hit the full map extent and give a non-empty text are offered. The
        /// labeling style comes from getSymbology, so it follows the class when LabelPerClass is
        /// on. For AlongLines, a LabelDistance of 100 at dpifactor 2 spaces the labels 200 apart.
        /// </summary>
        protected void placeLabels(LabelManager labelManager, IReadOnlyList<T> possibleFeats, float dpifactor, float transparency)
        {
            PrepareDrawing();

            var possibleFeatsList = labelManager.PreventOverlaps ? new ReversedReadOnlyList<T>(possibleFeats) : possibleFeats;
            var extent = labelManager.MapInfo.FullExtent;
            var labelExpr = labelExpression.GetExpression();
            if (labelExpr != null)
            {
                if (LabelPlacementMode == LabelPlacementMode.AlongLines)
                {
                    var dist = LabelDistance * dpifactor;
                    foreach (var f in possibleFeatsList)
                    {
                        var geom = GetFeatureGeometry(f);
                        if (geom != null && geom.HitTest(extent))
                        {
                            string text = labelExpr.GetValueAsString(f);
                            if (!string.IsNullOrEmpty(text))
                            {
                                var sym = getSymbology(f);
                                labelManager.TryAddLabelsAlongLines(geom, dist, RotateLabelsMode, text, sym.Labeling, dpifactor, transparency);
                            }
                        }
                    }
                }
                else
                {
                    foreach (var f in possibleFeatsList)
                    {
                        var geom = GetFeatureGeometry(f);
                        if (geom != null && geom.HitTest(extent))
                        {
                            string text = labelExpr.GetValueAsString(f);
                            if (!string.IsNullOrEmpty(text))
                            {
                                var sym = getSymbology(f);
                                labelManager.TryAddLabel(geom, OneLabelPerFeature, true, true, AllowLabelShifting, LabelPlacementMode == LabelPlacementMode.RotatedInsidePolygon, FitInsidePolygonMode, text, sym.Labeling, dpifactor, transparency);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns early when the layer is hidden, has no features or is out of scale range, when
        /// labels are switched off or out of label range, when no label expression compiles, and
        /// for AlongLines with ClipLinesWithLabels. An expression error is only flagged inside the
        /// lock, and any exception becomes a short on-screen message.
        /// </summary>
        public override void PlaceLabels(ILayerCheckStateProvider nodeStates, LabelManager labelManager)
        {
            try
            {
                bool exprError = false;
                if (ShapeType == GeometryType.Unknown)
                    return;
                lock (this)
                {
                    if (!nodeStates.IsChecked(this) || !HasFeatures || !IsInScaleRange(labelManager.MapInfo.MapScale))
                        return;

                    if (!Main.DrawFeatureLabels || !Symbology.ShowLabel || !IsInLabelScaleRange(labelManager.MapInfo.MapScale) || (LabelPlacementMode == LabelPlacementMode.AlongLines && ClipLinesWithLabels)
                        || labelExpression.GetExpression(ref exprError) == null)
                        return;

                    float dpifactor = 1f;
                    if (ReferenceScaleRendering && AdditionalScaling != AdditionalScalingType.AbsoluteSize)
                        dpifactor = (float)(ReferenceScale / labelManager.MapInfo.MapScale);

                    var possibleFeats = GetRelevantFeatures(labelManager.CacheInstance, labelManager.MapInfo, dpifactor, false, out bool hasFeats, out bool useCaching);
                    if (!hasFeats)
                        return;
                    placeLabels(labelManager, possibleFeats, dpifactor, LayerTransparency);
                }
                //Do not put the Message in the lock statement above. It results
                //in "deadlocks" between UI an this Thread (also other locks are involved.
                if (exprError)
                    Main.ShowMessage(Name + ": " + ResLibViewerStrings.Expression + " " + ResLibViewerStrings.Error, 1000);
            }
            catch (Exception ex)
            {
                Main.ShowMessage(Name + ": " + ex.Message, 1000);
            }
        }

        /// <summary>
        /// Shows the expression error message itself and returns null when there is no usable label
        /// expression.
        /// </summary>
        public string GetFeatureLabel(T feat)
        {
            bool exprError = false;
            var labelExpr = labelExpression.GetExpression(ref exprError);
            if (exprError)
                Main.ShowMessage(Name + ": " + ResLibViewerStrings.Expression + " " + ResLibViewerStrings.Error, 1000);
            if (labelExpr == null)
                return null;
            return labelExpr.GetValueAsString(feat);
        }

        /// <summary>
        /// A missing expression or a NaN result gives priority 0.
        /// </summary>
        public float GetFeature3DLabelPriority(T feat)
        {
            bool exprError = false;
            var labelExpr = label3DPriorityExpression.GetExpression(ref exprError);
            if (exprError)
                Main.ShowMessage(Name + ": " + ResLibViewerStrings.Expression + " " + ResLibViewerStrings.Error, 1000);
            if (labelExpr != null)
            {
                float val = labelExpr.GetValueAsFloat(feat);
                if (!float.IsNaN(val))
                    return val;
            }
            return 0.0f;
        }
        #endregion

        #region baseclass overrides

        /// <summary>
        /// The scale is rounded before an inclusive comparison. With a range of 1000 to 50000,
        /// scale 50000.4 rounds to 50000 and is shown, while 50000.6 rounds to 50001 and is not.
        /// With UseLabelScaleRange off, every scale is in range.
        /// </summary>
        public bool IsInLabelScaleRange(double scale)
        {
            if (UseLabelScaleRange && (Math.Round(scale, 0) < MinLabelScale || Math.Round(scale, 0) > MaxLabelScale))
                return false;
            else
                return true;
        }

        /// <summary>
        /// One field gives its value as an invariant string; several are joined with "; ", for
        /// example "Zurich; 3". A null value converts to an empty string, and a one-field key that
        /// is empty gets no class symbology. The shared sb keeps multi-field calls from allocating
        /// a new builder.
        /// </summary>
        protected string getUniqueValueKey(T feat)
        {
            var fieldArr = getUniqueValueFields();
            if (fieldArr.Length == 1)
            {
                return Convert.ToString(GetFeatureValue(feat, fieldArr[0]), CultureInfo.InvariantCulture);
            }
            else
            {
                sb.Length = 0;
                for (int i = 0; i < fieldArr.Length; i++)
                {
                    if (i > 0) sb.Append("; ");
                    object field = GetFeatureValue(feat, fieldArr[i]);
                    sb.Append(Convert.ToString(field, CultureInfo.InvariantCulture));
                }
                return sb.ToString();
            }
        }

        #region UniqueValueSymbols

        /// <summary>Implement a custom name generation, if the value needs a nice name which is independend of the else nice name which is based on the value.</summary>
        protected virtual string getUniqueValueName(T feat)
        {
            return null;
        }

        /// <summary>
        /// Adds a random-colored entry for every non-empty key not yet in the table, leaving
        /// existing entries untouched. modified reports whether the count changed. When requested,
        /// unusedSymbols lists the table keys that no feature produced. For example, table {A, B,
        /// C} with features A and D adds D, marks A and D as seen, and returns [B, C]. The return
        /// value is always true.
        /// </summary>
        public bool ComputeUniqueValues(UniqueValueSymbols uniqueValues, out bool modified, bool determineUnusedSymbols, out string[] unusedSymbols)
        {
            int start = uniqueValues.SymbolCount;
            UniqueList<string> uniqueList = null;
            if (determineUnusedSymbols)
            {
                uniqueList = new UniqueList<string>(start);
            }
            foreach (var f in EnumerateFeatures())
            {
                string key = getUniqueValueKey(f);
                if (!string.IsNullOrEmpty(key))
                {
                    string existingKey;
                    bool alreadyPresent = uniqueValues.ContainsKey(key, out existingKey);
                    if (alreadyPresent)
                    {
                        if (determineUnusedSymbols)
                        {
                            uniqueList.Add(existingKey);
                        }
                    }
                    else
                    {
                        if (determineUnusedSymbols)
                        {
                            uniqueList.Add(key);
                        }
                        uniqueValues.AddOrUpdate(key, new SymbologyWithName(getRandomSymbology(), getUniqueValueName(f), true));
                    }
                }
            }
            modified = start != uniqueValues.SymbolCount;
            if (determineUnusedSymbols)
            {
                var count = uniqueValues.SymbolCount - uniqueList.Count;
                unusedSymbols = new string[count];
                if (count != 0)
                {
                    int i = 0;
                    foreach (var kvp in uniqueValues.Symbols)
                    {
                        if (!uniqueList.Contains(kvp.Key))
                        {
                            unusedSymbols[i++] = kvp.Key;
                        }
                    }
                }
            }
            else
            {
                unusedSymbols = null;
            }
            return true;
        }
        #endregion

        #region ClassBreakSymbols

        /// <summary>
        /// Builds quantile-like breaks from distinct sorted values and their counts. A break is
        /// emitted when the next value would push the running count over ceil(total / classCount).
        /// For example, 1,1,2,3,3,3,4 with 3 classes uses threshold 3 and gives breaks 2, 3 and
        /// then the maximum 4. Missing classes are padded with max+1, max+2 and so on. No values
        /// gives an all-zero array; classCount ≤ 0 or no column gives null.
        /// </summary>
        public double[] GetQuantileClassBreaks(int classCount)
        {
            var column = getClassBreakRendererField();
            if (classCount > 0 && column != null)
            {
                Dictionary<double, int> colValuesCount = new Dictionary<double, int>();
                int totalCount = 0;
                foreach (var feat in EnumerateFeatures())
                {
                    if (TryGetFeatureValue(feat, column, out object fieldValue))
                    {
                        double val = Convert.ToDouble(fieldValue, CultureInfo.InvariantCulture);
                        if (!colValuesCount.TryGetValue(val, out int count))
                        {
                            colValuesCount.Add(val, 1);
                        }
                        else
                        {
                            colValuesCount[val] = ++count;
                        }
                        totalCount++;
                    }
                }
                if (totalCount == 0)
                {
                    return new double[classCount];
                }
                var vals = new double[colValuesCount.Count];
                colValuesCount.Keys.CopyTo(vals, 0);
                var counts = new int[colValuesCount.Count];
                colValuesCount.Values.CopyTo(counts, 0);
                Array.Sort(vals, counts);

                List<double> breaks = new List<double>();
                int perClassThreshold = (int)Math.Ceiling(totalCount / (double)classCount);
                int currentCount = 0;
                for (int i = 0; i < counts.Length - 1; i++)
                {
                    currentCount += counts[i];
                    if (currentCount + counts[i + 1] > perClassThreshold)
                    {
                        breaks.Add(vals[i]);
                        currentCount = 0;
                        if (breaks.Count == classCount)
                            break;
                    }
                }
                if (breaks.Count < classCount && !breaks.Contains(vals[vals.Length - 1]))
                    breaks.Add(vals[vals.Length - 1]);
                // in case we exceeded the totalCount, we can angle the failing classes by decreasing
                // the perClassThreshold. But, this does normally not happen.
                int multi = 1;
                while (breaks.Count < classCount)
                {
                    breaks.Add(vals[vals.Length - 1] + multi);
                    multi++;
                }
                return breaks.ToArray();
            }
            return null;
        }

        #endregion

        #region propBag

        /// <summary>Forces the update of the attributes .[FieldInfo("...")] that are used for editing property of a feature layer. This is normally done using the use of OnExtensionStatesChanged. But some times this is not the case... if you add fields in internal mode, this is not called.</summary>
        public override void ExtensionStatesChanged()
        {
            updatePropertyBagAttributes();
            base.ExtensionStatesChanged();
        }

        /// <summary>Determines the attributes .[FieldInfo("...")] that are used for editing property of a feature layer and calls updatePropertyBagAttributesInternal.</summary>
        protected void updatePropertyBagAttributes()
        {
            propbag.SuspendPropBagChanges();
            try
            {
                List<string> allFields = new List<string>();
                List<string> numericFields = new List<string>();
                List<string> dateTimeFields = new List<string>();
                foreach (TC column in Columns)
                {
                    string columnName = GetColumnName(column);
                    Type columnType = GetColumnType(column);
                    allFields.Add(columnName);
                    if (columnType.IsNumericType())
                        numericFields.Add(columnName);
                    if (columnType == typeof(DateTime))
                        dateTimeFields.Add(columnName);
                }
                updatePropertyBagAttributesInternal(allFields, numericFields, dateTimeFields);
            }
            finally { propbag.ResumePropBagChanges(); }
        }
        #endregion

        /// <summary>
        /// Hands every feature key to SetFeatureSelection with add and removeIfSelected both false.
        /// </summary>
        public override void SelectAll()
        {
            SetFeatureSelection(false, false, EnumerateFeatures().Select(GetFeatureKey));
        }

        /// <summary>
        /// ToList evaluates the inverted key set before the selection changes. Without it, the lazy
        /// Where would read Selection while SetSelection is modifying it.
        /// </summary>
        public override void InvertSelection()
        {
            SetFeatureSelection(false, false, EnumerateFeatures().Select(GetFeatureKey).Where(k => !Selection.Contains(k)).ToList());
        }

        #endregion

        #region use

        /// <summary>
        /// A layer that is not adjustable only opens the properties, and only when it has a
        /// property bag. The 3D symbol part is edited for a ViewerControl when the layer is in the
        /// 3D extent, uses 3D symbology and is not shown as a texture. With Alt pressed, a
        /// point-map-symbol layer edits its point symbol. When no form exists for the part, the
        /// properties dialog opens instead.
        /// </summary>
        public override void OnNodeIconDoubleClick(IMapControl mapControl)
        {
            if (!IsLayerAdjustable)
            {
                if (SupportsPropBag)
                    Main.ShowLayerProperties(this);
                return;
            }
            SymbologyPart symbolPart;
            bool interact3D = mapControl is ViewerControl
                && IsIn3DExtent && UseSymbology3D
                && !Main.View3dExtension.LayerTextureStates.IsChecked(this);
            if (symbPropType == SymbologyPropertyType.PointMapSymbol && CurrentKeyState.IsAltPressed())
            {
                symbolPart = interact3D ? SymbologyPart.PointSymbol3D : SymbologyPart.PointSymbol;
            }
            else
            {
                symbolPart = Symbology.GetPrimarySymbologyPart(symbPropType, interact3D);
            }
            var symbolSelectForm = EditSymbologyHelper.CreateChangeSymbolForm(symbolPart, Symbology, Main.SymbolLists);
            if (symbolSelectForm != null)
            {
                using (symbolSelectForm)
                {
                    var es = new LayerEditSymbologyHelper(this, Symbology, GetPropBag());
                    symbolSelectForm.RegisterHandler(es.SymbolChanged);
                    if (symbolSelectForm.ShowDialogEx() == DialogResult.OK)
                        es.SymbolChanged(symbolSelectForm.Part, symbolSelectForm.CurrentBaseSymbol);
                }
            }
            else if (SupportsPropBag)
            {
                Main.ShowLayerProperties(this);
            }
        }

        public void UpdateIcon()
        {
            setLayerIcon();
        }

        /// <summary>
        /// Picks the icon from the shape type and draws the table image for Unknown. A layer whose
        /// features are not selectable gets an overlay mark, and subclasses can adjust the icon
        /// before it becomes the node icon. It is called again after property edits and
        /// selectability changes, since the icon reflects both.
        /// </summary>
        protected void setLayerIcon()
        {
            var cacheInstance = SymbolCacheInstance.DefaultSymbolCacheInstance;
            Bitmap bitmap;
            switch (ShapeType)
            {
                case GeometryType.Polygon:
                    bitmap = Symbology.GetPolygonIcon(cacheInstance);
                    break;
                case GeometryType.Polyline:
                case GeometryType.Line:
                case GeometryType.GeometryCollection:
                    bitmap = Symbology.GetPolylineIcon(cacheInstance);
                    break;
                case GeometryType.Point:
                    bitmap = Symbology.GetPointIcon(cacheInstance);
                    break;
                case GeometryType.MultiPoint:
                    bitmap = Symbology.GetMultiPointIcon(cacheInstance);
                    break;
                case GeometryType.Rectangle:
                    bitmap = Symbology.GetRectangleIcon(cacheInstance);
                    break;
                case GeometryType.Unknown:
                    bitmap = new Bitmap(Symbology.DefaultIconSize, Symbology.DefaultIconSize);
                    using (Graphics g = Graphics.FromImage(bitmap))
                    {
                        g.DrawImage(ResLibViewerImages.table, 0, 0, bitmap.Width, bitmap.Height);
                    }
                    break;
                default:
                    {
                        bitmap = Symbology.GetUnknownGeometryIcon(cacheInstance);
                        break;
                    }
            }
            if (!featureSelectable)
            {
                bitmap.DrawOverlayIcon(ResLibViewerImages.NotSelectable, OverlayIconPosition.TopLeft, GuiHelpers.DpiScaling);
            }
            AdjustLayerIcon(bitmap);
            NodeIcon = new ImageIconDrawer(bitmap);
        }

        protected virtual void AdjustLayerIcon(Bitmap icon)
        {
        }

        /// <summary>
        /// Handler for the whole tree's NodesInserted event, so it reacts only when the inserted
        /// nodes belong to this layer and no rebuild is in progress.
        /// </summary>
        protected void SubNodesInserted(object sender, TreeChildrenEventArgs e)
        {
            if (!SuspendSubNodesInsertedEvent && e.Node == this)
                OnSubNodesMoved();
        }

        /// <summary>
        /// After the user reorders the class nodes, the unique-value table is re-sorted into the
        /// order of its UniqueValueSymbologyNode children.
        /// </summary>
        protected virtual void OnSubNodesMoved()
        {
            if (rendererType == FeatureRendererType.UniqueValue && uniqueValues != null)
            {
                uniqueValues = uniqueValues.CreateSorted(SubNodes.OfType<UniqueValueSymbologyNode>().Select(n => n.UniqueValue));
            }
        }

        /// <summary>Gets the relevant extent for the symbology depending on the dpiFactor and the resulting symbol size. The origin must be included in the returned extent.</summary>
        protected virtual Extent GetRelevantExtent(SymbolCacheInstance cacheInstance, DrawMapInfo mapInfo, float dpifactor)
        {
            return Symbology.GetAdjustedExtent(cacheInstance, mapInfo, dpifactor, symbPropType == SymbologyPropertyType.Point);
        }

        /// <summary>
        /// Wrapped in Begin/EndTreeUpdate, with the end in finally so that an exception does not
        /// leave the tree suspended. It clears the caches and 3D shadows, compile-checks edited
        /// expressions and shows a message box on error, redraws the used phases (plus labels for
        /// ShowLabel or a null spec) and redraws the icon. A SymbolScale edit rebuilds the class
        /// nodes, since their symbols carry the scale.
        /// </summary>
        public override void PropValueEdited(APropSpec spec)
        {
            Main.BeginTreeUpdate();
            try
            {
                clearMapExtentCache();
                Main.View3dExtension?.Session?.InvalidateShadowMapsAndViewsheds();
                base.PropValueEdited(spec);

                var mea = spec?.GetAttribute<ManagedExpressionAttribute>();
                if (mea != null && mea.Expression != null)
                {
                    if (!mea.Expression.CheckExpression(out string errorMsg))
                        MessageBoxEx.Show(spec.Value?.ToString() + Environment.NewLine + Environment.NewLine + errorMsg, ResLibViewerStrings.Could_not_compile_expression);
                }

                var ml = MapRefresh.DelayedDrawing | UsedDrawPhases;
                if (spec == null || spec.Name == nameof(Symbology.ShowLabel))
                    ml |= MapRefresh.Labels;
                RefreshMapsIfNeeded(ml);
                setLayerIcon();
                if (spec != null && spec.Name == nameof(Symbology.SymbolScale))
                {
                    if (rendererType == FeatureRendererType.ClassBreaks || rendererType == FeatureRendererType.UniqueValue)
                        ReCreateSubLayers();
                }
            }
            finally
            {
                Main.EndTreeUpdate();
            }
        }

        /// <summary>
        /// Handler for the manager's SettingsChangedEvent; settings such as HasProperMapScale
        /// decide what the grid shows.
        /// </summary>
        protected virtual void MainSettingsChanged(MapViewerManager main)
        {
            UpdatePropertyVisibility();
        }

        /// <summary>
        /// Recomputes which properties the grid shows from the current state, inside a suspended
        /// bag. alwaysBrowsable is false for layers without symbology properties and hides nearly
        /// all style entries. As a side effect it stores isLabelingUsed. When a class renderer has
        /// its field set, the base symbol entries switch to the Other_ resource texts.
        /// </summary>
        public override void UpdatePropertyVisibility()
        {
            propbag.SuspendPropBagChanges();
            try
            {
                propbag[nameof(OnScreenInfo)].Browsable = propbag[nameof(OnScreenLogo)].Browsable = Main.AppConfig.IsExtensionEnabled("OnScreenInfo") && Main.HasProperMapScale && UseCheckBox;
                // Deactivated for now (not properly implemented)
                propbag[nameof(Snapping)].Browsable = false;
                propbag[nameof(SnapLines)].Browsable = false;
                propbag[nameof(Tracing)].Browsable = false;
                propbag[nameof(MetaDataString)].Browsable = false;

                propbag[nameof(FeatureSelectable)].Browsable = ShapeType != GeometryType.Unknown;

                SymbologyPart part = Symbology.MergeSymbologyParts(GetSymbologyParts());

                SymbologyPropertyBagHelpers.UpdatePropertyVisibility(propbag, symbPropType, UseSymbology3D, part);

                // Hidden because LayerTransparency and CompositeTransparency set the symbology's
                // transparency.
                propbag[nameof(Symbology.Transparency)].Browsable = false;
                bool alwaysBrowsable = symbPropType != SymbologyPropertyType.NoSymbologyProperty;
                propbag[nameof(RendererType)].Browsable = alwaysBrowsable;
                propbag[nameof(LayerTransparency)].Browsable = alwaysBrowsable;
                propbag[nameof(CompositeTransparency)].Browsable = alwaysBrowsable;
                propbag[nameof(UseScaleRange)].Browsable = alwaysBrowsable && Main.HasProperMapScale;
                propbag[nameof(MinScale)].Browsable = alwaysBrowsable && UseScaleRange;
                propbag[nameof(MaxScale)].Browsable = alwaysBrowsable && UseScaleRange;

                propbag[nameof(AdditionalRotation)].Browsable = alwaysBrowsable && (ShapeType == GeometryType.Point || ShapeType == GeometryType.MultiPoint);
                propbag[nameof(AdditionalScaling)].Browsable = alwaysBrowsable && (ShapeType == GeometryType.Point || ShapeType == GeometryType.MultiPoint || ShapeType == GeometryType.Polyline || ShapeType == GeometryType.Line);

                bool l2d = alwaysBrowsable && Symbology.ShowLabel;
                bool l3d = alwaysBrowsable && UseSymbology3D && Symbology.ShowLabel3D;
                isLabelingUsed = l2d || l3d;
                propbag[nameof(LabelExpression)].Browsable = isLabelingUsed;
                propbag[nameof(LabelPerClass)].Browsable = isLabelingUsed && symbPropType != SymbologyPropertyType.NoSymbologyProperty && (rendererType == FeatureRendererType.ClassBreaks || rendererType == FeatureRendererType.UniqueValue);
                propbag[nameof(LabelPlacementMode)].Browsable = isLabelingUsed && ShapeType.ToDimension() >= 1;
                propbag[nameof(FitInsidePolygonMode)].Browsable = l2d && Symbology.ShowLabel && ShapeType.ToDimension() >= 2 && labelPlacementMode != LabelPlacementMode.AlongLines;
                propbag[nameof(OneLabelPerFeature)].Browsable = isLabelingUsed && labelPlacementMode != LabelPlacementMode.AlongLines;
                propbag[nameof(AllowLabelShifting)].Browsable = l2d && Symbology.ShowLabel && labelPlacementMode != LabelPlacementMode.AlongLines;
                propbag[nameof(LabelDistance)].Browsable = l2d && labelPlacementMode == LabelPlacementMode.AlongLines;
                propbag[nameof(RotateLabelsMode)].Browsable = l2d && labelPlacementMode == LabelPlacementMode.AlongLines;
                propbag[nameof(ClipLinesWithLabels)].Browsable = l2d && labelPlacementMode == LabelPlacementMode.AlongLines;
                propbag[nameof(UseLabelScaleRange)].Browsable = l2d;
                propbag[nameof(MinLabelScale)].Browsable = l2d && UseLabelScaleRange;
                propbag[nameof(MaxLabelScale)].Browsable = l2d && UseLabelScaleRange;

                propbag[nameof(UniqueRendererFields)].Browsable = alwaysBrowsable && rendererType == FeatureRendererType.UniqueValue;
                propbag[nameof(UniqueValueSymbols)].Browsable = alwaysBrowsable && rendererType == FeatureRendererType.UniqueValue && !string.IsNullOrEmpty(uniqueRendererFields);
                propbag[nameof(DrawOrderUniqueValues)].Browsable = alwaysBrowsable && rendererType == FeatureRendererType.UniqueValue && !string.IsNullOrEmpty(uniqueRendererFields);

                propbag[nameof(ClassBreakRendererField)].Browsable = alwaysBrowsable && rendererType == FeatureRendererType.ClassBreaks;
                propbag[nameof(ClassBreakSymbols)].Browsable = alwaysBrowsable && rendererType == FeatureRendererType.ClassBreaks && !string.IsNullOrEmpty(classBreakRendererField);

                propbag[nameof(AdditionalRotationField)].Browsable = alwaysBrowsable && AdditionalRotation;
                propbag[nameof(AdditionalScalingField)].Browsable = alwaysBrowsable && AdditionalScaling != AdditionalScalingType.Off;

                propbag[nameof(ShiftVectorXField)].Browsable = propbag[nameof(ShiftVectorYField)].Browsable = alwaysBrowsable && rendererType == FeatureRendererType.ShiftVector;
                propbag[nameof(EllipseXAxisField)].Browsable = propbag[nameof(EllipseYAxisField)].Browsable = propbag[nameof(EllipseRotationField)].Browsable = alwaysBrowsable && rendererType == FeatureRendererType.Ellipse;
                propbag[nameof(MaxScaleFactor)].Browsable = alwaysBrowsable && AdditionalScaling == AdditionalScalingType.DefinedScaling;
                propbag[nameof(ScaleFactor)].Browsable = alwaysBrowsable && (rendererType == FeatureRendererType.ShiftVector || rendererType == FeatureRendererType.Ellipse);
                propbag[nameof(VectorLine)].Browsable = alwaysBrowsable && (rendererType == FeatureRendererType.ShiftVector || rendererType == FeatureRendererType.Ellipse);

                propbag[nameof(ReferenceScaleRendering)].Browsable = alwaysBrowsable && Main.HasProperMapScale && AdditionalScaling != AdditionalScalingType.AbsoluteSize;
                propbag[nameof(ReferenceScale)].Browsable = alwaysBrowsable && ReferenceScaleRendering && AdditionalScaling != AdditionalScalingType.AbsoluteSize;
                if ((rendererType == FeatureRendererType.UniqueValue && !string.IsNullOrEmpty(uniqueRendererFields))
                    || (rendererType == FeatureRendererType.ClassBreaks && !string.IsNullOrEmpty(classBreakRendererField)))
                {
                    propbag[nameof(FillBrush)].DisplayName = ResLayerProperties.Other_FillBrush_DisplayName;
                    propbag[nameof(FillBrush)].Description = ResLayerProperties.Other_FillBrush_Description;
                    propbag[nameof(PointSymbol)].DisplayName = ResLayerProperties.Other_PointSymbol_DisplayName;
                    propbag[nameof(PointSymbol)].Description = ResLayerProperties.Other_PointSymbol_Description;
                    propbag[nameof(Symbology.LinePen)].DisplayName = ResLayerProperties.Other_LinePen_DisplayName;
                    propbag[nameof(Symbology.LinePen)].Description = ResLayerProperties.Other_LinePen_Description;
                    propbag[nameof(PointSymbol3D)].DisplayName = ResLayerProperties.Other_PointSymbol3D_DisplayName;
                    propbag[nameof(PointSymbol3D)].Description = ResLayerProperties.Other_PointSymbol3D_Description;
                    propbag[nameof(LineSymbol3D)].DisplayName = ResLayerProperties.Other_LineSymbol3D_DisplayName;
                    propbag[nameof(LineSymbol3D)].Description = ResLayerProperties.Other_LineSymbol3D_Description;
                    propbag[nameof(Symbology.TopMaterial3D)].DisplayName = ResLayerProperties.Other_TopMaterial3D_DisplayName;
                    propbag[nameof(Symbology.TopMaterial3D)].Description = ResLayerProperties.Other_TopMaterial3D_Description;
                    propbag[nameof(Symbology.SideMaterial3D)].DisplayName = ResLayerProperties.Other_SideMaterial3D_DisplayName;
                    propbag[nameof(Symbology.SideMaterial3D)].Description = ResLayerProperties.Other_SideMaterial3D_Description;
                    if (LabelPerClass)
                    {
                        propbag[nameof(Labeling)].DisplayName = ResLayerProperties.Other_Labeling_DisplayName;
                        propbag[nameof(Labeling)].Description = ResLayerProperties.Other_Labeling_Description;
                        propbag[nameof(LabelPlacement3D)].DisplayName = ResLayerProperties.Other_LabelPlacement3D_DisplayName;
                        propbag[nameof(LabelPlacement3D)].Description = ResLayerProperties.Other_LabelPlacement3D_Description;
                    }
                    else
                    {
                        propbag[nameof(Labeling)].DisplayName = ResLayerProperties.Labeling_DisplayName;
                        propbag[nameof(Labeling)].Description = ResLayerProperties.Labeling_Description;
                        propbag[nameof(LabelPlacement3D)].DisplayName = ResLayerProperties.LabelPlacement3D_DisplayName;
                        propbag[nameof(LabelPlacement3D)].Description = ResLayerProperties.LabelPlacement3D_Description;
                    }
                }
                else
                {
                    propbag[nameof(FillBrush)].DisplayName = ResLayerProperties.FillBrush_DisplayName;
                    propbag[nameof(FillBrush)].Description = ResLayerProperties.FillBrush_Description;
                    propbag[nameof(PointSymbol)].DisplayName = ResLayerProperties.PointSymbol_DisplayName;
                    propbag[nameof(PointSymbol)].Description = ResLayerProperties.PointSymbol_Description;
                    propbag[nameof(Symbology.LinePen)].DisplayName = ResLayerProperties.LinePen_DisplayName;
                    propbag[nameof(Symbology.LinePen)].Description = ResLayerProperties.LinePen_Description;
                    propbag[nameof(Labeling)].DisplayName = ResLayerProperties.Labeling_DisplayName;
                    propbag[nameof(Labeling)].Description = ResLayerProperties.Labeling_Description;
                    propbag[nameof(PointSymbol3D)].DisplayName = ResLayerProperties.PointSymbol3D_DisplayName;
                    propbag[nameof(PointSymbol3D)].Description = ResLayerProperties.PointSymbol3D_Description;
                    propbag[nameof(LineSymbol3D)].DisplayName = ResLayerProperties.LineSymbol3D_DisplayName;
                    propbag[nameof(LineSymbol3D)].Description = ResLayerProperties.LineSymbol3D_Description;
                    propbag[nameof(Symbology.TopMaterial3D)].DisplayName = ResLayerProperties.TopMaterial3D_DisplayName;
                    propbag[nameof(Symbology.TopMaterial3D)].Description = ResLayerProperties.TopMaterial3D_Description;
                    propbag[nameof(Symbology.SideMaterial3D)].DisplayName = ResLayerProperties.SideMaterial3D_DisplayName;
                    propbag[nameof(Symbology.SideMaterial3D)].Description = ResLayerProperties.SideMaterial3D_Description;
                    propbag[nameof(LabelPlacement3D)].DisplayName = ResLayerProperties.LabelPlacement3D_DisplayName;
                    propbag[nameof(LabelPlacement3D)].Description = ResLayerProperties.LabelPlacement3D_Description;
                }
            }
            finally { propbag.ResumePropBagChanges(); }
        }

        #region ILayerWithSubLayers implementation and Sym stuff
        /// <summary>
        /// The rebuild goes through the manager, which calls back the explicit
        /// ReCreateSubLayersInternal implementation.
        /// </summary>
        public void ReCreateSubLayers()
        {
            Main.ReCreateSubLayersFor(this);
        }

        /// <summary>
        /// Removes the old sub-layers from the layer selection before clearing them, so the
        /// selection does not keep detached nodes. It then adds a header node naming the field,
        /// followed by one node per unique value in sorted order or per class. Each class symbology
        /// gets the layer's transparency and scale first, errors are logged instead of thrown, and
        /// the suppression flag is reset in finally.
        /// </summary>
        void ILayerWithSubLayers.ReCreateSubLayersInternal()
        {
            SuspendSubNodesInsertedEvent = true;

            Main.BeginTreeUpdate();
            try
            {
                foreach (var layer in SubNodes.OfType<BaseLayer>())
                    Main.LayerSelection.SelectedLayers.Remove(layer);
                ClearSubNodes();
                if (rendererType == FeatureRendererType.UniqueValue)
                {
                    if (uniqueValues != null)
                    {
                        SubNodes.Add(new SimpleLabelNode(Main, ResLibViewerStrings.Attribute + ": " + UniqueRendererFields));
                        foreach (var k in uniqueValues.EnumerateSortedKeys())
                        {
                            adjustTransparency(uniqueValues[k].Symbology);
                            SubNodes.Add(new UniqueValueSymbologyNode(Main, k, uniqueValues[k], uniqueValues.SymbologyType, LayerAdjustable));
                        }
                    }
                }
                else if (rendererType == FeatureRendererType.ClassBreaks)
                {
                    SubNodes.Add(new SimpleLabelNode(Main, ResLibViewerStrings.Attribute + ": " + ClassBreakRendererField));
                    if (classBreaks != null)
                    {
                        for (int i = 0; i < classBreaks.symbols.Length; i++)
                        {
                            var col = classBreaks.symbols[i];
                            adjustTransparency(col.Symbology);
                            SubNodes.Add(new ClassBreakSymbologyNode(Main, i, col.ClassBreak, col.Symbology, classBreaks.GetClassLabel(i), classBreaks.SymbologyType, col.Enabled));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex, "Could not recreate SubLayers");
            }
            finally
            {
                Main.EndTreeUpdate();
                SuspendSubNodesInsertedEvent = false;
            }
        }
        #endregion
        #endregion

        #region creation of SymbologyValues
        /// <summary>
        /// A copy of the layer symbology with a random color on its primary parts, so new unique
        /// classes keep the layer's other settings.
        /// </summary>
        protected Symbology getRandomSymbology()
        {
            var symb = Symbology.CreateCopy();
            var color = ColorHelpers.getRandomColor();
            symb.CreateSymbolWithColor(color, null, GetPrimarySymbologyParts(), false);
            return symb;
        }

        /// <summary>
        /// Changes the given object in place, copying the layer's transparency and symbol scale
        /// into it, and returns that same object.
        /// </summary>
        protected Symbology adjustTransparency(Symbology symbology)
        {
            symbology.Transparency = Symbology.Transparency;
            symbology.SymbolScale = Symbology.SymbolScale;
            return symbology;
        }
        # endregion

        #region LayerCache & Dispose

        /// <summary>
        /// Unloads every cached entry under the layer lock.
        /// </summary>
        public void RemoveLayerCache()
        {
            lock (this)
            {
                cachedEntries.UnloadEntries();
            }
        }
        #endregion

        #region undo-redo

        /// <summary>
        /// Changing either renderer field makes its setter replace the matching symbol table. The
        /// undo group therefore records the current table together with the field change, so that
        /// undoing restores both. When the table spec is not available, the base undo is used.
        /// </summary>
        protected override IUndoRedoOperation CreatePropertyChangeUndo(APropSpec propSpec)
        {
            if (propSpec.Name == nameof(ClassBreakRendererField))
            {
                var propBackup = propSpec.PropBag.getSpecIfAvailable(nameof(ClassBreakSymbols));
                if (propBackup != null)
                {
                    var undoGroup = new UndoRedoOperationGroup();
                    undoGroup.Add(new PropertyChangeOperation(this, propBackup.Name, propBackup.DisplayName, propBackup.Value, false));
                    undoGroup.Add(new PropertyChangeOperation(this, propSpec.Name, propSpec.DisplayName, propSpec.Value, true));
                    return undoGroup;
                }
            }
            else if (propSpec.Name == nameof(UniqueRendererFields))
            {
                var propBackup = propSpec.PropBag.getSpecIfAvailable(nameof(UniqueValueSymbols));
                if (propBackup != null)
                {
                    var undoGroup = new UndoRedoOperationGroup();
                    undoGroup.Add(new PropertyChangeOperation(this, propBackup.Name, propBackup.DisplayName, propBackup.Value, false));
                    undoGroup.Add(new PropertyChangeOperation(this, propSpec.Name, propSpec.DisplayName, propSpec.Value, true));
                    return undoGroup;
                }
            }
            return base.CreatePropertyChangeUndo(propSpec);
        }
        #endregion

        #region abstract parts
        /// <summary>This methods enumerates all columns, and depending of the DataTable / DataReader implementations they are sorted by DataType or given order in the file.
        /// </summary>
        protected virtual void updatePropertyBagAttributesInternal(List<string> allFields, List<string> numericFields, List<string> dateTimeFields)
        {
            // The multi-select editor joins names with ';', the same separator that
            // getUniqueValueFields and the UniqueRendererFields setter split on. Class breaks list
            // only numeric columns, as FindNumericColumn requires.
            MultiSelectTypeEditor.setMultiSelectEditor(propbag[nameof(UniqueRendererFields)], allFields, ';');
            propbag[nameof(ClassBreakRendererField)].setListConverter(numericFields);
            propbag[nameof(UniqueValueSymbols)].SetAttribute(new SymbologyListsAttribute(Main.SymbolLists));
            propbag[nameof(ClassBreakSymbols)].SetAttribute(new SymbologyListsAttribute(Main.SymbolLists));
        }

        public virtual bool UseSymbology3D => false;

        public virtual SymbologyPart GetPrimarySymbologyParts()
        {
            return Symbology.GetPrimarySymbologyParts(symbPropType, CanDraw3D);
        }

        public virtual IEnumerable<SymbologyPart> GetClassBreakSymbologyParts()
        {
            // Class tables include labeling parts only when LabelPerClass and ShowLabel are both
            // on, since otherwise getSymbology uses the layer's labeling.
            return Symbology.GetSymbologyParts(symbPropType, LabelPerClass && Symbology.ShowLabel);
        }

        public virtual IEnumerable<SymbologyPart> GetUniqueValueSymbologyParts()
        {
            return Symbology.GetSymbologyParts(symbPropType, LabelPerClass && Symbology.ShowLabel);
        }

        public virtual IEnumerable<SymbologyPart> GetSymbologyParts()
        {
            return Symbology.GetSymbologyParts(symbPropType, Symbology.ShowLabel);
        }
        #endregion

        #region Style

        /// <summary>
        /// Percent from 0 to 100, clamped by the LayerTransparency setter.
        /// </summary>
        private int layerTransparency = 0;
        private bool compositeTransparency;
        protected bool isLabelingUsed;
        protected ManagedExpression<T, TK, TC> labelExpression;
        protected ManagedExpression<T, TK, TC> label3DPriorityExpression;
        protected FeatureRendererType rendererType;
        private string uniqueRendererFields;
        private string classBreakRendererField;
        private LabelPlacementMode labelPlacementMode;
        private int labelDistance = 100;

        [PropGrid]
        [Category(PropBagCategory.Symbology)]
        [NumberEditorInfo(0, 100, 0)]
        public int LayerTransparency
        {
            get { return layerTransparency; }
            set
            {
                // Out-of-range input is clamped: 150 becomes 100 and -5 becomes 0. The value
                // reaches the symbology only when composite transparency is off.
                value = MiscHelpers.Clamp(value, 0, 100);
                layerTransparency = value;
                if (!compositeTransparency)
                    Symbology.Transparency = layerTransparency;
            }
        }

        [PropGrid]
        [Category(PropBagCategory.Symbology)]
        public bool CompositeTransparency
        {
            get { return compositeTransparency; }
            set
            {
                // When composite, the symbology's own transparency is forced to 0. Switching back
                // restores layerTransparency.
                compositeTransparency = value;
                if (compositeTransparency)
                    Symbology.Transparency = 0;
                else
                    Symbology.Transparency = layerTransparency;
            }
        }

        [PropGrid]
        [NotCombineable]
        [Category("Labeling")]
        [Editor(typeof(AttributeListAndExpressionTypeEditor), typeof(UITypeEditor))]
        public string LabelExpression
        {
            get { return labelExpression.ExpressionString; }
            set { labelExpression.ExpressionString = value; }
        }

        [PropGrid]
        [Category("Labeling")]
        public bool LabelPerClass { get; set; }

        [PropGrid]
        [Category(PropBagCategory.Symbology)]
        public FeatureRendererType RendererType
        {
            get { return rendererType; }
            set
            {
                // Ellipse and ShiftVector are accepted only on Point layers. Rotation and Scaled
                // are not stored: they switch on AdditionalRotation or DefinedScaling and set
                // Normal. For example, Rotation on a polygon layer just gives Normal, because
                // AdditionalRotation ignores non-point shapes.
                bool renderChanged = (rendererType != value);
                if (value != rendererType)
                {
                    if (ShapeType == GeometryType.Point || (value != FeatureRendererType.Ellipse && value != FeatureRendererType.ShiftVector))
                    {
                        if (value == FeatureRendererType.Rotation)
                        {
                            AdditionalRotation = true;
                            rendererType = FeatureRendererType.Normal;
                        }
                        else if (value == FeatureRendererType.Scaled)
                        {
                            AdditionalScaling = AdditionalScalingType.DefinedScaling;
                            rendererType = FeatureRendererType.Normal;
                        }
                        else
                        {
                            rendererType = value;
                        }
                        ReCreateSubLayers();
                    }
                }
                if (renderChanged)
                {
                    RendererChanged();
                }
            }
        }

        [PropGrid]
        [Category(PropBagCategory.Symbology)]
        [Editor(typeof(MultiPenEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public MultiPen VectorLine
        {
            get { return Symbology.LinePen; }
            set { Symbology.LinePen = value; }
        }

        [PropGrid]
        [NotCombineable]
        [Category(PropBagCategory.Symbology)]
        public string UniqueRendererFields
        {
            get { return uniqueRendererFields; }
            set
            {
                // A case-insensitive match with the current value changes nothing. Every listed
                // name must exist (compared in upper case), otherwise the whole assignment is
                // ignored. For example, "Name; Typ" is ignored when no Typ column exists. An empty
                // placeholder table is passed to UniqueValuesChanged, and the table is then nulled
                // so that PrepareDrawing rebuilds it for the new fields.
                if (!string.Equals(value, uniqueRendererFields, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        if ((from col in value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim().ToUpper()).ToArray()
                             where !ColumnNames.Select(s => s.ToUpper()).Contains(col)
                             select col).Any())
                            return;
                    }

                    bool hadDisabled = uniqueValues?.HasDisabled() == true;
                    uniqueRendererFields = value;
                    uniqueRendererFieldsChanged();
                    uniqueValues = new UniqueValueSymbols(symbPropType, new OrderedListDictionary<string, SymbologyWithName>(), false);
                    UniqueValuesChanged(hadDisabled);
                    uniqueValues = null;
                    if (rendererType == FeatureRendererType.UniqueValue)
                        ReCreateSubLayers();
                }
            }
        }

        [PropGrid]
        [NotCombineable]
        [Category(PropBagCategory.Symbology)]
        [Editor(typeof(UniqueValueSymbolsTypeEditor), typeof(UITypeEditor))]
        public UniqueValueSymbols UniqueValueSymbols
        {
            get
            {
                // Reading the property runs PrepareDrawing, so the first read can build the table.
                PrepareDrawing();
                return uniqueValues;
            }
            set
            {
                bool hadDisabled = uniqueValues?.HasDisabled() == true;
                // A value of another SymbologyType leaves the current table in place, while
                // UniqueValuesChanged and the node rebuild still run.
                if (value == null || value.SymbologyType == symbPropType) uniqueValues = value;
                UniqueValuesChanged(hadDisabled);
                if (rendererType == FeatureRendererType.UniqueValue)
                    ReCreateSubLayers();
            }
        }

        /// <summary>
        /// An unknown value or an unchanged state does nothing. PropValueEditing runs before the
        /// copy replaces the table and PropValueEdited after, so the property machinery sees the
        /// old value and then the new one.
        /// </summary>
        public void UpdateUniqueValueState(string uniqueValue, bool enabled)
        {
            if (UniqueValueSymbols.TryGetValue(uniqueValue, out SymbologyWithName symbol))
            {
                if (symbol.Enabled != enabled)
                {
                    // this copy is needed to distinguish between diff and new object, since only a difference is stored by the undo
                    var uvs = UniqueValueSymbols.CreateCopy(UniqueValueSymbols);
                    uvs.AddOrUpdate(uniqueValue, new SymbologyWithName(symbol.Symbology, symbol.Name, enabled));
                    var spec = GetPropBag()[nameof(UniqueValueSymbols)];
                    PropValueEditing(spec);
                    bool hadDisabled = uniqueValues?.HasDisabled() == true;
                    uniqueValues = uvs;
                    UniqueValuesChanged(hadDisabled);
                    PropValueEdited(spec);
                }
            }
        }

        [PropGrid]
        [Category(PropBagCategory.Symbology)]
        public bool DrawOrderUniqueValues { get; set; }

        [PropGrid]
        [NotCombineable]
        [Category(PropBagCategory.Symbology)]
        public string ClassBreakRendererField
        {
            get { return classBreakRendererField; }
            set
            {
                // Uses ordinal comparison, unlike UniqueRendererFields, and does not check that
                // the name exists. An unknown name just resolves to null later. The
                // placeholder-then-null step mirrors UniqueRendererFields.
                if (value != classBreakRendererField)
                {
                    bool hadDisabled = classBreaks?.HasDisabled() == true;
                    classBreakRendererField = value;
                    classBreakRendererFieldChanged();
                    classBreaks = new ClassBreakSymbols(0d, 0d, symbPropType, null, Array.Empty<ClassBreakSymbol>(), true);
                    ClassBreaksChanged(hadDisabled);
                    classBreaks = null;
                    if (rendererType == FeatureRendererType.ClassBreaks)
                        ReCreateSubLayers();
                }
            }
        }

        public void UpdateClassBreakState(int classIdx, bool enabled)
        {
            // A null table or an index past the end does nothing, because the null-conditional
            // comparison is then false.
            if (classBreaks?.symbols.Length > classIdx)
            {
                var cb = classBreaks.symbols[classIdx];
                if (cb != null && cb.Enabled != enabled)
                {
                    bool hadDisabled = classBreaks?.HasDisabled() == true;
                    // this copy is needed to distinguish between diff and new object, since only a difference is stored by the undo
                    var cbNew = ClassBreakSymbols.CreateCopy(classBreaks, classBreaks.MinMaxUpToDate);
                    cbNew.symbols[classIdx] = new ClassBreakSymbol(cb.ClassBreak, cb.Symbology, cb.Name, enabled);
                    var spec = GetPropBag()[nameof(ClassBreakSymbols)];
                    PropValueEditing(spec);
                    classBreaks = cbNew;
                    ClassBreaksChanged(hadDisabled);
                    PropValueEdited(spec);
                }
            }
        }

        [PropGrid]
        [NotCombineable]
        [Category(PropBagCategory.Symbology)]
        [Editor(typeof(ClassBreakSymbolsTypeEditor), typeof(UITypeEditor))]
        public ClassBreakSymbols ClassBreakSymbols
        {
            get
            {
                // Like UniqueValueSymbols, reading runs PrepareDrawing, which can create the table
                // or refresh its min/max.
                PrepareDrawing();
                return classBreaks;
            }
            set
            {
                bool hadDisabled = classBreaks?.HasDisabled() == true;
                if (value == null || value.SymbologyType == symbPropType) classBreaks = value;
                ClassBreaksChanged(hadDisabled);
                if (rendererType == FeatureRendererType.ClassBreaks)
                    ReCreateSubLayers();
            }
        }

        [PropGrid]
        [NotCombineable]
        [Category(PropBagCategory.Symbology)]
        [Editor(typeof(AttributeListAndExpressionTypeEditor), typeof(UITypeEditor))]
        public string ShiftVectorXField
        {
            get { return shiftVectorXField.ExpressionString; }
            set { shiftVectorXField.ExpressionString = value; }
        }

        [PropGrid]
        [NotCombineable]
        [Category(PropBagCategory.Symbology)]
        [Editor(typeof(AttributeListAndExpressionTypeEditor), typeof(UITypeEditor))]
        public string ShiftVectorYField
        {
            get { return shiftVectorYField.ExpressionString; }
            set { shiftVectorYField.ExpressionString = value; }
        }

        [PropGrid]
        [NotCombineable]
        [Category(PropBagCategory.Symbology)]
        [Editor(typeof(AttributeListAndExpressionTypeEditor), typeof(UITypeEditor))]
        public string EllipseXAxisField
        {
            get { return ellipseXAxisField.ExpressionString; }
            set { ellipseXAxisField.ExpressionString = value; }
        }

        [PropGrid]
        [NotCombineable]
        [Category(PropBagCategory.Symbology)]
        [Editor(typeof(AttributeListAndExpressionTypeEditor), typeof(UITypeEditor))]
        public string EllipseYAxisField
        {
            get { return ellipseYAxisField.ExpressionString; }
            set { ellipseYAxisField.ExpressionString = value; }
        }

        [PropGrid]
        [NotCombineable]
        [Category(PropBagCategory.Symbology)]
        [Editor(typeof(AttributeListAndExpressionTypeEditor), typeof(UITypeEditor))]
        public string EllipseRotationField
        {
            get { return ellipseRotationField.ExpressionString; }
            set { ellipseRotationField.ExpressionString = value; }
        }


        [PropGrid]
        [Browsable(false)]
        [NotExportable]
        [Obsolete]
        public string NumericRendererField
        {
            // The getter always returns null. A non-blank setter spreads the column onto the
            // class-break field and, wrapped in brackets as "[name]", onto the rotation, scaling,
            // shift-X and ellipse-X expressions.
            get { return null; }
            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    ClassBreakRendererField = value;
                    AdditionalRotationField = "[" + value + "]";
                    AdditionalScalingField = "[" + value + "]";
                    ShiftVectorXField = "[" + value + "]";
                    EllipseXAxisField = "[" + value + "]";
                }
            }
        }

        [PropGrid]
        [Browsable(false)]
        [NotExportable]
        [Obsolete]
        public string NumericRendererField2
        {
            // A non-blank value becomes "[name]" for the shift-vector Y and ellipse Y expressions.
            get { return null; }
            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    ShiftVectorYField = "[" + value + "]";
                    EllipseYAxisField = "[" + value + "]";
                }
            }
        }

        [PropGrid]
        [Browsable(false)]
        [NotExportable]
        [Obsolete]
        public string NumericRendererField3
        {
            get { return null; }
            set
            {
                // A non-blank value becomes "[name]" for the ellipse rotation expression.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    EllipseRotationField = "[" + value + "]";
                }
            }
        }

        [PropGrid]
        [Category(PropBagCategory.Symbology)]
        public AdditionalScalingType AdditionalScaling { get; set; }

        [PropGrid]
        [NotCombineable]
        [Category(PropBagCategory.Symbology)]
        [Editor(typeof(AttributeListAndExpressionTypeEditor), typeof(UITypeEditor))]
        public string AdditionalScalingField
        {
            get { return additionalScalingField.ExpressionString; }
            set { additionalScalingField.ExpressionString = value; }
        }

        [PropGrid]
        [Category(PropBagCategory.Symbology)]
        public bool AdditionalRotation
        {
            get { return additionalRotation; }
            set
            {
                // just PointSymbols
                if (ShapeType == GeometryType.Point || ShapeType == GeometryType.MultiPoint)
                    additionalRotation = value;
            }
        }

        [PropGrid]
        [NotCombineable]
        [Category(PropBagCategory.Symbology)]
        [Editor(typeof(AttributeListAndExpressionTypeEditor), typeof(UITypeEditor))]
        public string AdditionalRotationField
        {
            get { return additionalRotationField.ExpressionString; }
            set { additionalRotationField.ExpressionString = value; }
        }
        private QUARONEX.LibViewer.Helpers.Expressions.ManagedExpression<T, TK, TC> shiftVectorXField;
        private QUARONEX.LibViewer.Helpers.Expressions.ManagedExpression<T, TK, TC> shiftVectorYField;
        private QUARONEX.LibViewer.Helpers.Expressions.ManagedExpression<T, TK, TC> ellipseXAxisField;
        private QUARONEX.LibViewer.Helpers.Expressions.ManagedExpression<T, TK, TC> ellipseYAxisField;
        private QUARONEX.LibViewer.Helpers.Expressions.ManagedExpression<T, TK, TC> ellipseRotationField;
        private QUARONEX.LibViewer.Helpers.Expressions.ManagedExpression<T, TK, TC> additionalScalingField;
        private bool additionalRotation;
        private QUARONEX.LibViewer.Helpers.Expressions.ManagedExpression<T, TK, TC> additionalRotationField;

        [PropGrid]
        [Category(PropBagCategory.Symbology)]
        public bool ReferenceScaleRendering { get; set; }

        [PropGrid]
        [Category(PropBagCategory.Symbology)]
        public double ScaleFactor { get; set; } = 1d;

        [PropGrid]
        [Category(PropBagCategory.Symbology)]
        public float MaxScaleFactor { get; set; } = 10f;

        /// <summary>
        /// Used by DrawBgGraphics and PlaceLabels as the numerator of the symbol factor when
        /// ReferenceScaleRendering is on.
        /// </summary>
        [PropGrid]
        [Category(PropBagCategory.Symbology)]
        public double ReferenceScale { get; set; } = 50000d;

        [PropGrid]
        [Category("Labeling")]
        public LabelPlacementMode LabelPlacementMode
        {
            get
            {
                return labelPlacementMode;
            }
            set
            {
                // Rejects RotatedInsidePolygon when ShapeType.ToDimension() is below 2 and
                // AlongLines when it is below 1, leaving the current mode unchanged.
                if ((value == LabelPlacementMode.RotatedInsidePolygon && ShapeType.ToDimension() < 2) || (value == LabelPlacementMode.AlongLines && ShapeType.ToDimension() < 1))
                    return;
                labelPlacementMode = value;
            }
        }

        [PropGrid]
        [Category("Labeling")]
        [Browsable(false)]
        [NotExportable]
        [Obsolete("Old Property")]
        public bool DrawLabelsAlongLines
        {
            get { return labelPlacementMode == LabelPlacementMode.AlongLines; }
            // Writes the backing field directly, so this setter skips the dimension check of
            // LabelPlacementMode.
            set { labelPlacementMode = value ? LabelPlacementMode.AlongLines : LabelPlacementMode.Default; }
        }

        [PropGrid]
        [Category("Labeling")]
        [Browsable(false)]
        [NotExportable]
        [Obsolete("Old Property")]
        public bool TryFitLabelIntoPolygon
        {
            get { return labelPlacementMode == LabelPlacementMode.RotatedInsidePolygon; }
            // False leaves the mode unchanged; only true sets RotatedInsidePolygon.
            set { if (value) labelPlacementMode = LabelPlacementMode.RotatedInsidePolygon; }
        }

        [PropGrid]
        [Category("Labeling")]
        [Browsable(false)]
        [NotExportable]
        [Obsolete("Old Property")]
        public bool TryFitLabelIntoPolygonOnlyIfWithin
        {
            get { return (FitInsidePolygonMode & FitLabelMode.CheckContainment) != 0; }
            set { FitInsidePolygonMode = value ? FitLabelMode.CheckContainment : FitLabelMode.Off; }
        }

        /// <summary>The distance between a point/label</summary>
        [PropGrid]
        [Category("Labeling")]
        public int LabelDistance
        {
            get { return labelDistance; }
            // Values under 10 become 10; for example, 4 is stored as 10.
            set { if (value < 10) value = 10; labelDistance = value; }
        }

        [PropGrid]
        [Category("Labeling")]
        public PathDirectionComputationMode RotateLabelsMode { get; set; } = PathDirectionComputationMode.SimpleUpright;

        [PropGrid]
        [Category("Labeling")]
        public bool ClipLinesWithLabels { get; set; } = true;

        [PropGrid]
        [Category("Labeling")]
        public FitLabelMode FitInsidePolygonMode { get; set; } = FitLabelMode.CheckContainment;

        [PropGrid]
        [Category("Labeling")]
        public bool OneLabelPerFeature { get; set; } = true;

        [PropGrid]
        [Category("Labeling")]
        public bool AllowLabelShifting { get; set; } = true;

        /// <summary>Checks if the .[U:MapViewerManager.ViewingOptions+ViewerSettings.UseLabelScaleRange Global setting is checked]. If true and the label scale range is defined, the labels are only shown if the scale of the mapView is within this range. </summary>
        [PropGrid]
        [Category("Labeling")]
        public bool UseLabelScaleRange { get; set; }

        /// <summary>If UseLabelScaleRange is checked, the labels are only shown if the scale of the mapView is greater than this value. </summary>
        [PropGrid]
        [Category("Labeling")]
        public double MinLabelScale { get; set; }

        [PropGrid]
        [Category("Labeling")]
        public double MaxLabelScale { get; set; } = 1e9;

        #endregion

        #region Snapping and Selection

        private bool snapping = true;

        [PropGrid]
        [Category(PropBagCategory.Snapping)]
        public bool Snapping
        {
            get { return snapping; }
            // Turning snapping off also clears SnapLines and Tracing, while turning either of
            // those on turns snapping back on.
            set { snapping = value; if (!snapping) snapLines = tracing = false; }
        }

        private bool snapLines = true;

        [PropGrid]
        [Category(PropBagCategory.Snapping)]
        public bool SnapLines
        {
            get { return snapLines; }
            set { snapLines = value; if (snapLines) snapping = true; }
        }

        private bool tracing = true;

        [PropGrid]
        [Category(PropBagCategory.Snapping)]
        public bool Tracing
        {
            get { return tracing; }
            set { tracing = value; if (tracing) snapping = true; }
        }

        private bool featureSelectable = true;

        [PropGrid]
        [Category(PropBagCategory.Selection)]
        public bool FeatureSelectable
        {
            get { return featureSelectable; }
            set
            {
                // Turning selectability off clears the current selection at once.
                featureSelectable = value;
                if (!featureSelectable)
                    ClearFeatureSelection();
            }
        }
        #endregion

        #region props
        /// <summary>
        /// Subclasses override this flag; when false, drawing and labeling return early.
        /// </summary>
        protected virtual bool HasFeatures => true;
        public string GetSnapLabelText(Snapped snapped)
        {
            return SimpleSnapInfo.GetSimpleSnapLabelText(Name, snapped);
        }

        #endregion

        /// <summary>
        /// Only the layer's own children can be dropped here, which allows reordering class nodes
        /// but not moving other nodes in. An empty drag returns true.
        /// </summary>
        public override bool IsNodeValidDropTarget(int dropPosIndex, IEnumerable<INode> draggedNodes)
        {
            return draggedNodes.All(n => n.ParentNode == this);
        }

        #region Extent

        /// <summary>
        /// The base returns null, which skips the full-extent pre-check in GetFeatures and makes
        /// GetMapExtent return Extent.Empty.
        /// </summary>
        public virtual Extent? GetFullExtent()
        { return null; }

        public override Extent GetMapExtent(ILayerCheckStateProvider nodeStates)
        {
            if (nodeStates == null || nodeStates.IsChecked(this))
            {
                var mex = GetFullExtent();
                if (mex != null) return mex.Value;
            }
            return Extent.Empty;
        }
        #endregion

        #region EventHandling

        /// <summary>
        /// Attaches the selection, tree-insert and settings handlers; the flag makes repeated calls
        /// harmless.
        /// </summary>
        private void wireMainEvents()
        {
            if (!mainEventsWired)
            {
                mainEventsWired = true;
                selection.SelectionChanged += OnSelectionChanged;
                Main.HiddenRootLayer.GetTreeModelEvents().NodesInserted += SubNodesInserted;
                Main.SettingsChangedEvent += MainSettingsChanged;
            }
        }

        private void unwireMainEvents()
        {
            if (mainEventsWired)
            {
                mainEventsWired = false;
                selection.SelectionChanged -= OnSelectionChanged;
                Main.HiddenRootLayer.GetTreeModelEvents().NodesInserted -= SubNodesInserted;
                Main.SettingsChangedEvent -= MainSettingsChanged;
            }
        }

        #endregion

        /// <summary>
        /// For a known shape type, returns the fixed phase bits 0x24, adding 8 when ShowLabel is
        /// on. Unknown shapes use no phases.
        /// </summary>
        public override MapRefresh UsedDrawPhases { get { return (ShapeType != GeometryType.Unknown) ? (MapRefresh)(0x24 | (Symbology.ShowLabel ? 8 : 0)) : MapRefresh.Nothing; } }

        public override decimal SortIndex
        {
            get
            {
                // Sorts layers by geometry type inside band 10: a type whose value is 3 gets
                // 10.03. The decimal arithmetic keeps that fraction exact.
                return 10 + (int)ShapeType * .01M;
            }
        }

        protected void RefreshMapsIfNeeded(MapRefresh mapRefresh)
        {
            Main.RefreshMapsIfNeeded(this, mapRefresh);
        }

        /// <summary>
        /// The icon is redrawn because setLayerIcon adds the not-selectable overlay from
        /// featureSelectable.
        /// </summary>
        protected override void SetFeatureSelectable(bool selectable)
        {
            FeatureSelectable = selectable;
            UpdateIcon();
        }
    }
    #endregion
}
