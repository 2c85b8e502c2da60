/*
 * Imports a feature layer's settings from XML, builds new layers over shared feature tables, and
 * sets up the layer's property grid. ImportLayerPropertiesFromXml loads the base and property-bag
 * values, applies 3D settings and fix-ups, then hands over to ImportAdditionalSettingsFromXml.
 * That method loads predefined attributes, column helpers (through ImportColumnHelpers) and the
 * feature edit constraint. Every static factory ends in Create(SharedUsageOffer...). InitPropBag
 * orders properties and restricts enum choices by geometry, and UpdatePropertyVisibility shows or
 * hides properties from the geometry type, 3D viewer state and the current modes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.FeatureEditConstraints;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.UITypeEditors;
using QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables;
using QUARONEX.LibViewer.View3D.Enums;

namespace QUARONEX.LibViewer.Layer
{
    public partial class FeatureLayer
    {
        /// <summary>
        /// Loads the settings that sit beside the plain property values, in this order: predefined
        /// attributes, column helpers, edit constraint. The first and last sections each have their
        /// own try/catch, so a failure there is logged with the layer name and the later sections
        /// still load. Column helper entries catch their own errors per node inside
        /// ImportColumnHelpers.
        /// </summary>
        private void ImportAdditionalSettingsFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            try
            {
                XmlNode predefinedNode = xmlNode.SelectSingleNode("PredefinedAttributesList");
                if (predefinedNode != null)
                {
                    PredefinedFeatureAttributes.ImportListFromXmlNode(PredefinedAttributes, predefinedNode, importSettings, errorLogger);
                    string selected = null;
                    // The selection is applied only when the optional value is present; otherwise
                    // the current selection stays as it is.
                    if (XmlHelper.importOptionalValue<string>(importSettings, predefinedNode, "SelectedPredefinedAttributes", ref selected, errorLogger))
                    {
                        SetSelectedPredefinedAttributes(selected);
                    }
                    // Runs only when this layer is already the edited one, so
                    // SetEditedFeatureLayer is called again with the same layer after its
                    // predefined list has been replaced.
                    if (Main.EditedFeatureLayer == this)
                    {
                        Main.SetEditedFeatureLayer(this);
                    }
                }
            }
            catch (Exception ex)
            {
                errorLogger.LogException(ex, Name + ": Error loading PredefinedAttributesList");
            }

            // Helper changes are applied inside a Main suspension scope, which is disposed before
            // the edit constraint is read.
            using (Main.Suspension())
            {
                UniqueList<DataColumn> changedColumns = ImportColumnHelpers(importSettings, xmlNode, errorLogger);
                FeatureTable table = FeatureTable;
                // Auto-value updates are held back while each changed column is reported. The
                // finally block resumes them even if a ColumnHelperChanged call throws, so the
                // table is not left suspended.
                table.SuspendUpdateAutoValues();
                try
                {
                    foreach (DataColumn column in changedColumns)
                    {
                        table.ColumnHelperChanged(column);
                    }
                }
                finally
                {
                    table.ResumeUpdateAutoValues();
                }
            }

            try
            {
                bool consistencyChecked = false;
                XmlNode editNode = xmlNode.SelectSingleNode("FeatureEdit");
                if (editNode != null)
                {
                    // No edit constraint is imported during an active edit session. The error is
                    // logged, the node is skipped, and the layer keeps its current constraint.
                    if (Editing)
                    {
                        errorLogger.LogError(Name + ": " + ResLibViewerStrings.Can_not_import_Edit_Constraint_while_editing_);
                    }
                    else
                    {
                        // The type named in FeatureEditType is resolved globally. If the name is
                        // missing, the type can't be resolved, no import or support method is
                        // cached for it, or it reports no support for this layer's shape type and
                        // Z-awareness, the node is ignored without an error.
                        string editTypeName = string.Empty;
                        if (XmlHelper.importOptionalAttribute<string>(importSettings, editNode, "FeatureEditType", ref editTypeName, errorLogger))
                        {
                            Type editType = XmlHelper.GetGlobalType(editTypeName);
                            if (editType != null)
                            {
                                Func<LayerExportImportSettings, XmlNode, FeatureTable, ImportErrorLogger, BaseFeatureEditConstraint> importMethod = FeatureEditContraintImportMethodCache.GetImportMethod(editType);
                                Func<GeometryType, bool, bool> isSupported = FeatureEditContraintIsSupportedCache.GetMethod(editType);
                                if (isSupported != null && isSupported(ShapeType, ZAware) && importMethod != null)
                                {
                                    // The import method may return null. The constraint is
                                    // assigned only when an object comes back, so a failed import
                                    // leaves the previous constraint in place.
                                    BaseFeatureEditConstraint constraint = importMethod(importSettings, editNode, featureTable, errorLogger);
                                    if (constraint != null)
                                    {
                                        // The stored ConsistencyChecked flag is carried over only
                                        // when the settings say the target can't be a different
                                        // layer. Otherwise the constraint keeps whatever value its
                                        // import method gave it.
                                        if (!importSettings.MightBeDifferentLayer && XmlHelper.importOptionalAttribute<bool>(importSettings, editNode, "ConsistencyChecked", ref consistencyChecked, errorLogger))
                                        {
                                            constraint.ConsistencyChecked = consistencyChecked;
                                        }
                                        FeatureEditConstraint = constraint;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                errorLogger.LogException(ex, Name + ": Error loading FeatureEdit");
            }
        }

        /// <summary>
        /// Reads two sections that both key entries by ColumnName. ColumnInfos entries go through
        /// ImportFromXmlFallback, and ColumnHelpers entries go through ImportFromXml. ColumnHelpers
        /// is processed second, so for a column listed in both, its values are applied after the
        /// fallback ones. Returns the columns whose helper was created or updated, which the caller
        /// then reports to the table.
        /// </summary>
        public UniqueList<System.Data.DataColumn> ImportColumnHelpers(ExportImportSettings importSettings, XmlNode layerNode, ImportErrorLogger errorLogger)
        {
            UniqueList<DataColumn> result = new UniqueList<DataColumn>();

            XmlNode columnInfosNode = layerNode.SelectSingleNode("ColumnInfos");
            if (columnInfosNode != null)
            {
                foreach (XmlNode infoNode in columnInfosNode.SelectNodes("ColumnInfo"))
                {
                    try
                    {
                        string columnName = null;
                        // If the ColumnName attribute can't be read, this entry is skipped and the
                        // loop goes on to the next one.
                        if (XmlHelper.importAttribute<string>(importSettings, infoNode, "ColumnName", ref columnName, errorLogger))
                        {
                            // The DataColumnCollection indexer returns null for an unknown name.
                            // An entry naming a column the table lacks is skipped quietly and is
                            // not added to the result.
                            DataColumn column = FeatureTable.Columns[columnName];
                            if (column != null)
                            {
                                FeatureTable.GetOrCreateColumnHelper(column).ImportFromXmlFallback(importSettings, infoNode, errorLogger);
                                result.Add(column);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The catch sits inside the loop, so a bad entry is logged with the layer
                        // name and the remaining entries are still imported.
                        errorLogger.LogError(Name + " " + ResLibViewerStrings.Attribute_Edit_Help + ": " + ex.Message);
                    }
                }
            }

            XmlNode columnHelpersNode = layerNode.SelectSingleNode("ColumnHelpers");
            if (columnHelpersNode != null)
            {
                foreach (XmlNode helperNode in columnHelpersNode.SelectNodes("ColumnHelper"))
                {
                    try
                    {
                        string columnName = null;
                        if (XmlHelper.importAttribute<string>(importSettings, helperNode, "ColumnName", ref columnName, errorLogger))
                        {
                            DataColumn column = FeatureTable.Columns[columnName];
                            if (column != null)
                            {
                                FeatureTable.GetOrCreateColumnHelper(column).ImportFromXml(importSettings, helperNode, errorLogger);
                                result.Add(column);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        errorLogger.LogError(Name + " " + ResLibViewerStrings.Attribute_Edit_Help + ": " + ex.Message);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Inside one suspension scope the steps run in this order: base import, node-removal flag,
        /// same-layer defaults, property bag import, 3D settings, extrusion fix-up, 3D symbol
        /// generation, change notification. The additional settings are imported only after the
        /// scope is disposed.
        /// </summary>
        public override void ImportLayerPropertiesFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            using (Main.Suspension())
            {
                baseImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);

                bool disallowNodeRemoval = false;
                if (XmlHelper.importOptionalAttribute<bool>(importSettings, xmlNode, "DisallowNodeRemoval", ref disallowNodeRemoval, errorLogger))
                {
                    // The XML stores the negated flag. For example, DisallowNodeRemoval="true"
                    // sets node removal to not allowed.
                    SetIsNodeRemoveAllowed(!disallowNodeRemoval);
                }

                // For a same-layer import, LabelPerClass is forced on. For polygon or line
                // symbology, TopMaterial3D is set to the Placeholder sentinel before the property
                // import. If the imported values leave it untouched, the reference check further
                // down generates 3D symbols from the 2D ones.
                if (!importSettings.MightBeDifferentLayer)
                {
                    LabelPerClass = true;
                    if (symbPropType == SymbologyPropertyType.Polygon || symbPropType == SymbologyPropertyType.Line)
                    {
                        Symbology.TopMaterial3D = Material3D.Placeholder;
                    }
                }

                // The property bag is read from the layer node first and then from the Settings3D
                // node. A value present in both ends up with the Settings3D one, because that read
                // runs last.
                propbag.ImportPropertiesFromXml(importSettings, xmlNode, errorLogger, true, null, LoadPropFlag.None);

                XmlNode settings3DNode = xmlNode.SelectSingleNode("Settings3D");
                if (settings3DNode != null)
                {
                    propbag.ImportPropertiesFromXml(importSettings, settings3DNode, errorLogger, true, null, LoadPropFlag.None);
                    // Point and multipoint layers load their 3D settings through
                    // BasePointPropsBak. Every other shape type takes the line/polygon loader.
                    if (ShapeType == GeometryType.Point || ShapeType == GeometryType.MultiPoint)
                    {
                        new BasePointPropsBak().LoadProperties(this, importSettings, settings3DNode, errorLogger);
                    }
                    else
                    {
                        new BaseLinePolyFeatClassDrawableBak().LoadProperties(this, importSettings, settings3DNode, errorLogger);
                    }
                }

                // A layer imported with DrawExtruded false is turned into one with extrusion mode
                // Off and DrawExtruded true. For example, DrawExtruded=false gives
                // ZValueModeExtrusion=Off and DrawExtruded=true, so the "not extruded" state is
                // carried by the extrusion mode alone.
                if (!DrawExtruded)
                {
                    ZValueModeExtrusion = ExtrusionHeightMode.Off;
                    DrawExtruded = true;
                }

                // ReferenceEquals tests for the sentinel instance itself, not for an equal
                // material. One creator, built from the layer's current point, size and shading
                // settings, is applied to the main symbology and to every class-break and
                // unique-value symbology that exists.
                if (ReferenceEquals(Symbology.TopMaterial3D, Material3D.Placeholder))
                {
                    NewSymbol3DFrom2DCreator creator = new NewSymbol3DFrom2DCreator(symbPropType == SymbologyPropertyType.Line, PointType, SizeUnit, SizeMeter, SizeScene, Shading, Roughness, Metallic);
                    creator.CreateNewSymb3DFrom2D(Symbology);
                    if (classBreaks != null)
                    {
                        foreach (ClassBreakSymbol symbol in classBreaks.symbols)
                        {
                            creator.CreateNewSymb3DFrom2D(symbol.Symbology);
                        }
                    }
                    if (uniqueValues != null)
                    {
                        foreach (KeyValuePair<string, SymbologyWithName> entry in uniqueValues.Symbols)
                        {
                            creator.CreateNewSymb3DFrom2D(entry.Value.Symbology);
                        }
                    }
                }

                // One change notification is raised after all imported values are in place, while
                // the suspension is still active.
                PropValueEdited(null);
            }
            // Runs outside the suspension scope, after all property values and 3D symbols have
            // been set.
            ImportAdditionalSettingsFromXml(importSettings, xmlNode, errorLogger);
        }

        /// <summary>
        /// Only forwards to CreateFromTable, so it behaves exactly like that method.
        /// </summary>
        [System.Obsolete("Use CreateFromLoader (if you are opening an existing table) or CreateFromTable (if you own fcData and want to transfer ownership to the layer), otherwise get a SharedUsageOffer and call the Create(SharedUsageOffer<FeatureTable> ...) overload.")]
        public static FeatureLayer Create(FeatureTable fcData, MapViewerManager main, string name)
        {
            return CreateFromTable(fcData, main, name);
        }

        /// <summary>
        /// Wraps the caller's table in a shared usage registered in main's OpenedFeatureTablesCache
        /// and passes a share offer to the new layer. The local usage is disposed when the block
        /// ends, after the layer has been built from the offer.
        /// </summary>
        public static FeatureLayer CreateFromTable(FeatureTable fcData, MapViewerManager main, string name = null)
        {
            using (QUARONEX.LibGo.Helpers.SharedUsage<FeatureTable> usage = main.OpenedFeatureTablesCache.MakeShared(fcData))
            {
                return Create(usage.OfferShare(), main, name);
            }
        }

        /// <summary>
        /// Opens the table through the loader as a shared usage in main's cache. It reprojects to
        /// targetSpatRef when that is set and otherwise to main's DataLayerSpatialReference, then
        /// builds the layer from a share offer like CreateFromTable does.
        /// </summary>
        public static FeatureLayer CreateFromLoader(QUARONEX.LibGo.Helpers.ProcessInfo processInfo, FeatureTableLoader loader, MapViewerManager main, string name = null, QUARONEX.LibGo.Helpers.Setting<QUARONEX.LibGo.CoordinateSystems.ISpatRef> targetSpatRef = default(QUARONEX.LibGo.Helpers.Setting<QUARONEX.LibGo.CoordinateSystems.ISpatRef>))
        {
            using (QUARONEX.LibGo.Helpers.SharedUsage<FeatureTable> usage = loader.OpenExistingShared(processInfo, main.OpenedFeatureTablesCache, targetSpatRef.IsSet ? targetSpatRef.Value : main.DataLayerSpatialReference, null, null))
            {
                return Create(usage.OfferShare(), main, name);
            }
        }

        /// <summary>
        /// The common end point of all the factory methods: the layer is constructed from the share
        /// offer.
        /// </summary>
        public static FeatureLayer Create(QUARONEX.LibGo.Helpers.SharedUsageOffer<FeatureTable> usageOffer, MapViewerManager main, string name)
        {
            return new FeatureLayer(usageOffer, main, name);
        }

        /// <summary>
        /// After the base setup, this moves 3D properties into place, binds the expression
        /// properties' editor attributes to this layer, limits the Z and extrusion mode lists to
        /// what the geometry supports, and attaches a ManagedExpressionAttribute over each
        /// expression's backing field.
        /// </summary>
        protected override void InitPropBag()
        {
            base.InitPropBag();

            propbag.MovePropertyAfter("SideMaterial3D", "ZValueModeExtrusion");
            // With line symbology, TopMaterial3D is placed after ExtrusionWidthMode. With any
            // other symbology it goes after HeightExpression.
            if (symbPropType == SymbologyPropertyType.Line)
            {
                propbag.MovePropertyAfter("TopMaterial3D", "ExtrusionWidthMode");
            }
            else
            {
                propbag.MovePropertyAfter("TopMaterial3D", "HeightExpression");
            }
            if (symbPropType == SymbologyPropertyType.Line || symbPropType == SymbologyPropertyType.Polygon)
            {
                propbag.MovePropertyAfter("PointSymbol3D", "DrawPointsMode");
                propbag.MovePropertyAfter("LineSymbol3D", "DrawLinesMode");
            }

            propbag["Label3DPriorityExpression"].setAttribute(new FeatureLayerColumnsAttribute(this));
            propbag["FeatureEditConstraint"].setAttribute(new FeatureLayerAttribute(this));
            propbag["HeightOffsetExpression"].setAttribute(new FeatureLayerAttribute(this));
            propbag["HeightExpression"].setAttribute(new FeatureLayerAttribute(this));
            propbag["ExtrusionHeightExpression"].setAttribute(new FeatureLayerAttribute(this));
            propbag["ExtrusionWidthExpression"].setAttribute(new FeatureLayerAttribute(this));
            propbag["TopMaterialRotationExpression"].setAttribute(new FeatureLayerAttribute(this));
            propbag["SizeXExpression"].setAttribute(new FeatureLayerAttribute(this));
            propbag["SizeYExpression"].setAttribute(new FeatureLayerAttribute(this));
            propbag["SizeZExpression"].setAttribute(new FeatureLayerAttribute(this));
            propbag["ScaleXExpression"].setAttribute(new FeatureLayerAttribute(this));
            propbag["ScaleYExpression"].setAttribute(new FeatureLayerAttribute(this));
            propbag["ScaleZExpression"].setAttribute(new FeatureLayerAttribute(this));
            propbag["RotateXExpression"].setAttribute(new FeatureLayerAttribute(this));
            propbag["RotateYExpression"].setAttribute(new FeatureLayerAttribute(this));
            propbag["RotateZExpression"].setAttribute(new FeatureLayerAttribute(this));
            propbag["ScaleLineExpression"].setAttribute(new FeatureLayerAttribute(this));

            // The list is built in display order. A Z-aware polygon gets ZAware, ZMin, ZMax,
            // Defaults, AttributeValues; a Z-aware point gets ZAware, Defaults, AttributeValues; a
            // layer that is not Z-aware gets only Defaults and AttributeValues.
            List<ZValueModeEnum> zValueModes = new List<ZValueModeEnum>();
            if (ZAware)
            {
                zValueModes.Add(ZValueModeEnum.ZAware);
                if (ShapeType == GeometryType.Polygon || ShapeType == GeometryType.Line)
                {
                    zValueModes.Add(ZValueModeEnum.ZMin);
                    zValueModes.Add(ZValueModeEnum.ZMax);
                }
            }
            zValueModes.Add(ZValueModeEnum.Defaults);
            zValueModes.Add(ZValueModeEnum.AttributeValues);
            propbag["ZValueMode"].setListConverter(LocalizedEnums.Default.GetEnumLocalization<ZValueModeEnum>().GetRestrictedList(zValueModes));

            // Off, Defaults and AttributeValues are always offered. ZRange is added between them
            // only for Z-aware layers.
            List<ExtrusionHeightMode> extrusionModes = new List<ExtrusionHeightMode>();
            extrusionModes.Add(ExtrusionHeightMode.Off);
            if (ZAware)
            {
                extrusionModes.Add(ExtrusionHeightMode.ZRange);
            }
            extrusionModes.Add(ExtrusionHeightMode.Defaults);
            extrusionModes.Add(ExtrusionHeightMode.AttributeValues);
            propbag["ZValueModeExtrusion"].setListConverter(LocalizedEnums.Default.GetEnumLocalization<ExtrusionHeightMode>().GetRestrictedList(extrusionModes));

            // Each expression property is given a ManagedExpressionAttribute built over the
            // matching expression field of this layer.
            propbag["ExtrusionHeightExpression"].SetAttribute(new Attribute[] { new ManagedExpressionAttribute(extrusionHeightExpression) });
            propbag["ExtrusionWidthExpression"].SetAttribute(new Attribute[] { new ManagedExpressionAttribute(extrusionWidthExpression) });
            propbag["HeightExpression"].SetAttribute(new Attribute[] { new ManagedExpressionAttribute(heightExpression) });
            propbag["HeightOffsetExpression"].SetAttribute(new Attribute[] { new ManagedExpressionAttribute(heightOffsetExpression) });
            propbag["Label3DPriorityExpression"].SetAttribute(new Attribute[] { new ManagedExpressionAttribute(label3DPriorityExpression) });
            propbag["RotateXExpression"].SetAttribute(new Attribute[] { new ManagedExpressionAttribute(rotateXExpression) });
            propbag["RotateYExpression"].SetAttribute(new Attribute[] { new ManagedExpressionAttribute(rotateYExpression) });
            propbag["RotateZExpression"].SetAttribute(new Attribute[] { new ManagedExpressionAttribute(rotateZExpression) });
            propbag["ScaleLineExpression"].SetAttribute(new Attribute[] { new ManagedExpressionAttribute(scaleLineExpression) });
            propbag["ScaleXExpression"].SetAttribute(new Attribute[] { new ManagedExpressionAttribute(scaleXExpression) });
            propbag["ScaleYExpression"].SetAttribute(new Attribute[] { new ManagedExpressionAttribute(scaleYExpression) });
            propbag["ScaleZExpression"].SetAttribute(new Attribute[] { new ManagedExpressionAttribute(scaleZExpression) });
            propbag["SizeXExpression"].SetAttribute(new Attribute[] { new ManagedExpressionAttribute(sizeXExpression) });
            propbag["SizeYExpression"].SetAttribute(new Attribute[] { new ManagedExpressionAttribute(sizeYExpression) });
            propbag["SizeZExpression"].SetAttribute(new Attribute[] { new ManagedExpressionAttribute(sizeZExpression) });
            propbag["TopMaterialRotationExpression"].SetAttribute(new Attribute[] { new ManagedExpressionAttribute(topMaterialRotationExpression) });
        }

        /// <summary>
        /// The TimeStampField dropdown is limited to the date/time fields passed in, on top of the
        /// lists the base class sets.
        /// </summary>
        protected override void updatePropertyBagAttributesInternal(List<string> allFields, List<string> numericFields, List<string> dateTimeFields)
        {
            base.updatePropertyBagAttributesInternal(allFields, numericFields, dateTimeFields);
            propbag["TimeStampField"].setListConverter(dateTimeFields);
        }

        /// <summary>
        /// Property bag change notifications are suspended for the whole update. The finally block
        /// resumes them even when an exception is thrown.
        /// </summary>
        public override void UpdatePropertyVisibility()
        {
            propbag.SuspendPropBagChanges();
            try
            {
                base.UpdatePropertyVisibility();

                // A layer with GeometryType.None hides every geometry-related property, including
                // all 3D ones, because they all require hasGeometry.
                bool hasGeometry = ShapeType != GeometryType.None;
                bool timeLineEnabled = Main.AppConfig.IsExtensionEnabled("TimeLine");

                propbag["Connection"].Browsable = Main.AppConfig.IsExtensionEnabled("AddData");
                propbag["OnTheFlyProjection"].Browsable = hasGeometry;
                propbag["ZAware"].Browsable = hasGeometry;
                propbag["Measured"].Browsable = hasGeometry;
                // LoadCondition is shown only when it already has a value.
                propbag["LoadCondition"].Browsable = !string.IsNullOrEmpty(LoadCondition);
                propbag["DefinitionQuery"].Browsable = true;
                propbag["UseAsSearchLayer"].Browsable = false;
                propbag["SearchFields"].Browsable = false;
                propbag["UseDefinitionQuery"].Browsable = HasDefinitionQuery;
                propbag["FeatureEditConstraint"].Browsable = hasGeometry && IsEditSessionPossible;
                propbag["IsStatusLayer"].Browsable = ShapeType == GeometryType.Polygon && !ZAware && IsEditSessionPossible && Main.AppConfig.IsExtensionEnabled("StatusLayer");
                propbag["UseForTimeLine"].Browsable = timeLineEnabled && hasGeometry;
                // Each timeline property also depends on the one before it. TimeStamp is shown
                // only for the Layer stamp type and TimeStampField only for the Attribute type.
                propbag["TimeStampType"].Browsable = timeLineEnabled && UseForTimeLine;
                propbag["TimeStamp"].Browsable = timeLineEnabled && UseForTimeLine && TimeStampType == TimeStampType.Layer;
                propbag["TimeStampField"].Browsable = timeLineEnabled && UseForTimeLine && TimeStampType == TimeStampType.Attribute;

                // When no 3D viewer is open, show3D and all the shape flags derived from it are
                // false, so every 3D property is hidden.
                bool show3D = Main.Is3dViewerOpen && hasGeometry;
                bool isPoint = show3D && (ShapeType == GeometryType.Point || ShapeType == GeometryType.MultiPoint);
                bool isLine = show3D && ShapeType == GeometryType.Line;
                bool isPolygon = show3D && ShapeType == GeometryType.Polygon;
                // && binds tighter than ||, so this reads isPoint || ((isLine || isPolygon) &&
                // DrawPointsMode != Off). Point layers always show point symbols; lines and
                // polygons show them only when point drawing is on.
                bool showPointSymbols = isPoint || (isLine || isPolygon) && DrawPointsMode != DrawSymbolMode.Off;
                bool isLineOrPolygon = isLine || isPolygon;

                propbag["ZValueMode"].Browsable = show3D;
                propbag["HeightOffsetExpression"].Browsable = isLineOrPolygon && ZValueMode == ZValueModeEnum.ZAware;
                propbag["DefaultHeight"].Browsable = show3D && (ZValueMode == ZValueModeEnum.Defaults || ZValueMode == ZValueModeEnum.AttributeValues);
                propbag["HeightExpression"].Browsable = show3D && ZValueMode == ZValueModeEnum.AttributeValues;
                propbag["PointSymbol3D"].Browsable = showPointSymbols;
                propbag["LabelPlacement3D"].Browsable = show3D && Symbology.ShowLabel3D;
                propbag["Label3DPriorityExpression"].Browsable = show3D && Symbology.ShowLabel3D;
                propbag["LabelDistance3D"].Browsable = show3D && Symbology.ShowLabel3D && LabelPlacementMode == LabelPlacementMode.AlongLines;
                propbag["HideLabelWithSymbol"].Browsable = show3D && Symbology.ShowLabel3D && isPoint;
                propbag["AlignTopMaterialMode"].Browsable = isPolygon;
                propbag["TopMaterialRotationExpression"].Browsable = isPolygon && (AlignTopMaterialMode == AlignTopMaterialMode.AttributeValues || AlignTopMaterialMode == AlignTopMaterialMode.FirstSegmentAndAttribute);
                propbag["ZValueModeExtrusion"].Browsable = isLineOrPolygon;
                propbag["DefaultExtrusionHeight"].Browsable = isLineOrPolygon && (ZValueModeExtrusion == ExtrusionHeightMode.Defaults || ZValueModeExtrusion == ExtrusionHeightMode.AttributeValues);
                propbag["ExtrusionHeightExpression"].Browsable = isLineOrPolygon && ZValueModeExtrusion == ExtrusionHeightMode.AttributeValues;
                propbag["ExtrusionWidthMode"].Browsable = isLine;
                propbag["DefaultExtrusionWidth"].Browsable = isLine && (ExtrusionWidthMode == ExtrusionWidthMode.Defaults || ExtrusionWidthMode == ExtrusionWidthMode.AttributeValues);
                propbag["ExtrusionWidthExpression"].Browsable = isLine && ExtrusionWidthMode == ExtrusionWidthMode.AttributeValues;
                propbag["DrawPointsMode"].Browsable = isLineOrPolygon;
                // Polygons always show DrawLinesMode. Lines show it only when extruded in height
                // or in width.
                propbag["DrawLinesMode"].Browsable = isPolygon || isLine && (ZValueModeExtrusion != ExtrusionHeightMode.Off || ExtrusionWidthMode != ExtrusionWidthMode.Off);

                // The same list is used for both draw modes. Top and Bottom are offered only when
                // height extrusion is on; for example, with ZValueModeExtrusion Off the choices
                // are just Off and On.
                if (isLineOrPolygon)
                {
                    DrawSymbolMode[] drawModes;
                    if (ZValueModeExtrusion != ExtrusionHeightMode.Off)
                    {
                        drawModes = new DrawSymbolMode[] { DrawSymbolMode.Off, DrawSymbolMode.On, DrawSymbolMode.Top, DrawSymbolMode.Bottom };
                    }
                    else
                    {
                        drawModes = new DrawSymbolMode[] { DrawSymbolMode.Off, DrawSymbolMode.On };
                    }
                    RestrictedLocalizedList drawModeList = LocalizedEnums.Default.GetEnumLocalization<DrawSymbolMode>().GetRestrictedList(drawModes);
                    propbag["DrawPointsMode"].setListConverter(drawModeList);
                    propbag["DrawLinesMode"].setListConverter(drawModeList);
                }

                propbag["ScalingMode"].Browsable = showPointSymbols;
                propbag["RotationMode"].Browsable = showPointSymbols;
                // ScaleToSizeZ shows only the Z size expression alongside the unit, while
                // ScaleToSize shows all three size expressions.
                propbag["ScaleToSizeUnit"].Browsable = showPointSymbols && (ScalingMode == AdditionalScalingMode.ScaleToSize || ScalingMode == AdditionalScalingMode.ScaleToSizeZ);
                propbag["SizeXExpression"].Browsable = showPointSymbols && ScalingMode == AdditionalScalingMode.ScaleToSize;
                propbag["SizeYExpression"].Browsable = showPointSymbols && ScalingMode == AdditionalScalingMode.ScaleToSize;
                propbag["SizeZExpression"].Browsable = showPointSymbols && (ScalingMode == AdditionalScalingMode.ScaleToSize || ScalingMode == AdditionalScalingMode.ScaleToSizeZ);
                propbag["ScaleXExpression"].Browsable = showPointSymbols && ScalingMode == AdditionalScalingMode.Scale;
                propbag["ScaleYExpression"].Browsable = showPointSymbols && ScalingMode == AdditionalScalingMode.Scale;
                propbag["ScaleZExpression"].Browsable = showPointSymbols && ScalingMode == AdditionalScalingMode.Scale;
                propbag["RotateXExpression"].Browsable = showPointSymbols && RotationMode == AdditionalRotationMode.On;
                propbag["RotateYExpression"].Browsable = showPointSymbols && RotationMode == AdditionalRotationMode.On;
                propbag["RotateZExpression"].Browsable = showPointSymbols && RotationMode == AdditionalRotationMode.On;

                // Polygons need line drawing on to show line scaling. Lines show it either when
                // not extruded at all or when line drawing is on. For example, a line with both
                // extrusion modes Off shows it whatever DrawLinesMode is.
                bool showLineScaling = isPolygon && DrawLinesMode != DrawSymbolMode.Off
                    || isLine && (ZValueModeExtrusion == ExtrusionHeightMode.Off && ExtrusionWidthMode == ExtrusionWidthMode.Off || DrawLinesMode != DrawSymbolMode.Off);
                propbag["LineScalingMode"].Browsable = showLineScaling;
                propbag["ScaleLineExpression"].Browsable = showLineScaling && LineScalingMode == AdditionalLineScalingMode.Scale;
                // Shadow casting is offered for any geometry layer while the 3D viewer is open.
                propbag["CastAndReceiveShadows"].Browsable = show3D;
            }
            finally
            {
                propbag.ResumePropBagChanges();
            }
        }
    }
}
