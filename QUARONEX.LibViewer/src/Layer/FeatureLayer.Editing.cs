using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.ColumnInfos;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.Expressions;

namespace QUARONEX.LibViewer.Layer
{
    /// <summary>
    /// Editing, definition query, column info and attribute window members of the feature layer.
    /// </summary>
    public partial class FeatureLayer
    {
        private readonly Dictionary<string, ColumnInfo> columnInfos = new Dictionary<string, ColumnInfo>(StringComparer.OrdinalIgnoreCase);

        private DateTime timeStamp;

        public event FilterChangedEventHandler FilterChanged;

        public event FilterChangedEventHandler SelectionChanged;

        protected override void OnSelectionChanged(object sender, EventArgs e)
        {
            base.OnSelectionChanged(sender, e);
            SelectionChanged?.Invoke(this);
        }

        #region editing

        public bool AllowCreateFeatures => featureTable != null && featureTable.AllowCreateAndDeleteFeatures;

        public bool AllowDeleteFeatures => featureTable != null && featureTable.AllowCreateAndDeleteFeatures;

        /// <summary>
        /// Starts the edit session of the table. With updateEditedLayer the layer becomes the
        /// edited layer when the map has none yet.
        /// </summary>
        public void StartEditing(bool updateEditedLayer = true)
        {
            featureTable.StartEditing();
            if (updateEditedLayer && Main.EditedFeatureLayer == null)
                Main.SetEditedFeatureLayer(this);
        }

        public void StopEditing(ProcessInfo processInfo, bool save = true, bool refreshMaps = true)
        {
            featureTable.StopEditing(processInfo, save);
            if (refreshMaps)
                RefreshMapsIfNeeded(UsedDrawPhasesEx);
        }

        public bool HasUnsavedChanges() => featureTable != null && featureTable.HasUnsavedChanges();

        /// <summary>
        /// A new row of the table, not yet attached; null when the layer allows no new features.
        /// The selected predefined attributes are applied on request.
        /// </summary>
        public FeatureRow CreateNewFeature(bool applyPredefinedAttributes = true)
        {
            if (!AllowCreateFeatures)
                return null;
            FeatureRow feature = featureTable.CreateNewFeature();
            if (applyPredefinedAttributes)
                ApplyPredefinedAttributes(feature);
            return feature;
        }

        public void AttachNewFeature(FeatureRow feature)
        {
            featureTable.AttachNewFeature(feature);
        }

        /// <summary>
        /// Creates and attaches a row with the selected predefined attributes; with toRender the
        /// maps are redrawn for it.
        /// </summary>
        public FeatureRow CreateAndAttachNewFeature(bool toRender = true)
        {
            FeatureRow feature = CreateNewFeature(true);
            if (feature == null)
                return null;
            AttachNewFeature(feature);
            if (toRender)
                RefreshMapsIfNeeded(UsedDrawPhasesEx);
            return feature;
        }

        public void DeleteFeatures(params FeatureRow[] features)
        {
            featureTable.DeleteFeatures(features);
        }

        /// <summary>
        /// Deletes the features after the user confirmed; multipart features turn the question
        /// into a warning.
        /// </summary>
        public void AskAndDeleteFeatures(params FeatureRow[] features)
        {
            if (features == null || features.Length == 0 || !AllowDeleteFeatures)
                return;
            string message = string.Format(ResLibViewerStrings.Delete_the__0__selected_features_, features.Length);
            MessageBoxExIcon icon = MessageBoxExIcon.Question;
            if (features.Any(f => f.Geometry != null && f.Geometry.IsMultiPart()))
            {
                message = ResLibViewerStrings.The_selected_features_contain_multiparts_ + Environment.NewLine + message;
                icon = MessageBoxExIcon.Warning;
            }
            if (MessageBoxEx.Show(message, ResLibViewerStrings.Delete, MessageBoxExButtons.YesNo, icon) == MessageBoxExResult.Yes)
                DeleteFeatures(features);
        }

        /// <summary>
        /// Fills the features with the values of the selected predefined attributes. The
        /// placeholders [DateTime.Now], [Environment.UserName], [Layer.WorkingUnit] and
        /// [SpatialJoin(layer;field;distance)] are resolved per feature; empty values are skipped.
        /// </summary>
        public void ApplyPredefinedAttributes(params FeatureRow[] features)
        {
            if (string.IsNullOrEmpty(SelectedPredefinedAttributes) || !PredefinedAttributes.TryGetValue(SelectedPredefinedAttributes, out var predefined))
                return;
            foreach (FeatureRow feature in features)
            {
                foreach (var kvp in predefined.AppliedValues)
                {
                    DataColumn column = featureTable.FindColumn(kvp.Key);
                    if (column == null || string.IsNullOrEmpty(kvp.Value) || !AllowManualEditing(column.Ordinal))
                        continue;
                    try
                    {
                        object value = getPredefinedValue(kvp.Value, feature);
                        feature[column] = value == null ? DBNull.Value : Convert.ChangeType(value, column.DataType, CultureInfo.InvariantCulture);
                    }
                    catch (Exception ex)
                    {
                        GlobalLog.LogWarning(ex, Name + ": " + kvp.Key);
                    }
                }
            }
        }

        private object getPredefinedValue(string value, FeatureRow feature)
        {
            if ("[DateTime.Now]".Equals(value, StringComparison.InvariantCultureIgnoreCase))
                return DateTime.Now;
            if ("[Environment.UserName]".Equals(value, StringComparison.InvariantCultureIgnoreCase))
                return Environment.UserName;
            if ("[Layer.WorkingUnit]".Equals(value, StringComparison.InvariantCultureIgnoreCase))
                return CurrentWorkingUnit;
            if (value.StartsWith("[SpatialJoin(", StringComparison.InvariantCultureIgnoreCase))
            {
                string[] data = value.Substring(13, value.IndexOf(')') - 13).Split(';');
                FeatureLayer joinLayer = Main.FeatureLayers.FirstOrDefault(l => l.Name == data[0].Trim());
                if (joinLayer == null || feature.Geometry == null)
                    return null;
                double distance = data.Length > 2 ? double.Parse(data[2].Trim(), CultureInfo.InvariantCulture) : 0;
                DGeometry geometry = feature.Geometry;
                FeatureRow joined = joinLayer.FeatureTable.GetFeatures(geometry.Extent.GetExpanded(distance))
                    .Where(f => f.Geometry != null)
                    .Select(f => (Feature: f, Distance: geometry.ComputeDistance(f.Geometry)))
                    .Where(p => p.Distance <= distance)
                    .OrderBy(p => p.Distance)
                    .Select(p => p.Feature)
                    .FirstOrDefault();
                return joined == null ? null : joined[data[1].Trim()] is DBNull ? null : joined[data[1].Trim()];
            }
            return value;
        }

        #endregion

        #region expressions and filter

        /// <summary>
        /// The working unit this layer's table is filtered to, or null.
        /// </summary>
        public string CurrentWorkingUnit => creationInfo?.WorkingUnitFilter?.WorkingUnit;

        public IEnumerable<FeatureRow> EnumerateDataRows() => this;

        public FeatureExpression<FeatureRow> CreateExpression(string expression)
        {
            return GenericFieldCalculatorExpression<FeatureRow, FeatureRow, DataColumn>.CreateExpression(expression, this, true);
        }

        /// <summary>
        /// Checks a definition query: an expression must compile, a where clause must be accepted
        /// as a row filter of the table.
        /// </summary>
        public bool IsValidWhereClause(string whereClause, bool isExpression, out string reason)
        {
            reason = null;
            if (string.IsNullOrWhiteSpace(whereClause))
                return true;
            try
            {
                if (isExpression)
                    CreateExpression(whereClause);
                else
                    using (DataView view = new DataView(featureTable))
                        view.RowFilter = whereClause;
                return true;
            }
            catch (Exception ex)
            {
                reason = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Sets the definition query and whether it is used, and rebuilds the filtered view.
        /// </summary>
        public void SetDefinitionQuery(DefinitionQuery query, bool use, bool projectChanged, bool refreshForm)
        {
            definitionQuery = query ?? new DefinitionQuery();
            useDefinitionQuery = use;
            TemporaryFilterFuncChanged();
            if (projectChanged)
                Main.ProjectWasChanged();
            if (refreshForm)
                refreshDefinitionQueryForm();
        }

        #endregion

        /// <summary>
        /// The feature's unique-value class is switched on; features of no class count as on.
        /// </summary>
        private bool UniqueValueIsEnabled(FeatureRow feature)
        {
            if (rendererType != FeatureRendererType.UniqueValue || uniqueValues == null || getUniqueValueFields() == null)
                return true;
            string key = getUniqueValueKey(feature);
            return string.IsNullOrEmpty(key) || !uniqueValues.TryGetValue(key, out SymbologyWithName symbology) || symbology.Enabled;
        }

        /// <summary>
        /// The feature's class-break class (found as the renderer finds it) is switched on; features
        /// without a value count as on.
        /// </summary>
        private bool ClassBreakIsEnabled(FeatureRow feature)
        {
            if (rendererType != FeatureRendererType.ClassBreaks || classBreaks == null || classBreaks.symbols.Length == 0)
                return true;
            DataColumn column = getClassBreakRendererField();
            if (column == null || !TryGetFeatureValue(feature, column, out object value) || value == null || value is DBNull)
                return true;
            double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            ClassBreakSymbol classSymbol = classBreaks.symbols.FirstOrDefault(s => number <= s.ClassBreak) ?? classBreaks.symbols[^1];
            return classSymbol.Enabled;
        }

        /// <summary>
        /// An edited feature carries a rendered value the renderer has no class for yet: a new
        /// unique value, or a class-break value outside the classes' range.
        /// </summary>
        private bool RenderedValueEdited(IEnumerable<FeatureRow> changedFeatures)
        {
            if (changedFeatures == null)
                return false;
            if (rendererType == FeatureRendererType.UniqueValue && uniqueValues != null && getUniqueValueFields() != null)
            {
                return changedFeatures.Any(f => f.IsValid() && getUniqueValueKey(f) is string key && !string.IsNullOrEmpty(key) && !uniqueValues.TryGetValue(key, out _));
            }
            if (rendererType == FeatureRendererType.ClassBreaks && classBreaks != null)
            {
                DataColumn column = getClassBreakRendererField();
                return column != null && changedFeatures.Any(f => f.IsValid() && TryGetFeatureValue(f, column, out object value) && value != null && value is not DBNull
                    && (Convert.ToDouble(value, CultureInfo.InvariantCulture) < classBreaks.Min || Convert.ToDouble(value, CultureInfo.InvariantCulture) > classBreaks.Max));
            }
            return false;
        }

        #region transformation

        /// <summary>
        /// Takes a transformation entered in the georeferencing form, without reloading that form.
        /// </summary>
        public void SetEnteredCustomTransformation(CustomTransformation transformation)
        {
            customTransformation = transformation;
            setTransformations();
        }

        /// <summary>
        /// Reprojects the table into the map's spatial reference through the custom
        /// transformation, or without one when none is set.
        /// </summary>
        private void setTransformations()
        {
            if (featureTable == null)
                return;
            QUARONEX.LibGo.CoordinateSystems.ICoordTransform forwardTransform = customTransformation?.CreateForwardTransform();
            QUARONEX.LibGo.CoordinateSystems.ICoordTransform backwardTransform = customTransformation?.CreateBackwardTransform();
            using (ProcessInfo.Create(out var procInfo, ResLibGoDataStrings.Loading_Data___))
                featureTable.ChangeDestSpatRef(procInfo, Main.SpatialReference, forwardTransform, backwardTransform);
        }

        #endregion

        #region column infos

        public ColumnInfo GetColumnInfo(DataColumn column)
        {
            return columnInfos.TryGetValue(column.ColumnName, out var info) ? info : null;
        }

        /// <summary>
        /// Sets the info of its column, replacing and disposing an earlier one.
        /// </summary>
        public void SetColumnInfo(ColumnInfo columnInfo)
        {
            if (columnInfos.TryGetValue(columnInfo.Column, out var old) && !ReferenceEquals(old, columnInfo))
                old.Dispose();
            DataColumn column = featureTable.FindColumn(columnInfo.Column);
            if (column != null)
                columnInfo.CheckColumnProperties(column);
            columnInfos[columnInfo.Column] = columnInfo;
            columnInfoChanged(column);
        }

        public void RemoveColumnInfo(string columnName)
        {
            if (columnInfos.Remove(columnName, out var old))
            {
                old.Dispose();
                columnInfoChanged(featureTable.FindColumn(columnName));
            }
        }

        private void columnInfoChanged(DataColumn column)
        {
            if (column != null)
                featureTable.ColumnHelperChanged(column);
            Main.ProjectWasChanged();
        }

        /// <summary>
        /// Sets the column infos held by the "ColumnInfo" children of the node; entries for
        /// columns the table lacks are logged and skipped.
        /// </summary>
        public static void ImportColumnInfos(FeatureLayer layer, ExportImportSettings importSettings, XmlNode columnInfosNode, ImportErrorLogger errorLogger)
        {
            if (columnInfosNode == null)
                return;
            foreach (XmlNode infoNode in columnInfosNode.SelectNodes("ColumnInfo"))
            {
                try
                {
                    ColumnInfo info = ColumnInfo.ImportFromXml(importSettings, infoNode, errorLogger);
                    if (info == null)
                        continue;
                    if (layer.featureTable.FindColumn(info.Column) == null)
                        errorLogger.LogError(layer.Name + ": " + info.Column);
                    else
                        layer.SetColumnInfo(info);
                }
                catch (Exception ex)
                {
                    errorLogger.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Holds back the change events (and so the attribute window refreshes) until
        /// <see cref="ResumeAttributeRefresh" />.
        /// </summary>
        public void SuspendAttributeRefresh() => Main.ChangeEventSuspender.Suspend();

        public void ResumeAttributeRefresh() => Main.ChangeEventSuspender.Resume();

        #endregion

        #region attribute windows

        public BaseDockableFeatureAttributesForm GetOrCreateFeatureAttributesForm(string persistString)
        {
            if (dockableAttributesForm == null || dockableAttributesForm.IsDisposed)
            {
                var form = new DockableFeatureAttributesForm(this, persistString);
                form.FormClosed += (sender, args) =>
                {
                    if (ReferenceEquals(dockableAttributesForm, form))
                        dockableAttributesForm = null;
                };
                dockableAttributesForm = form;
            }
            return dockableAttributesForm;
        }

        public DockableFeatureAttributeTableForm GetOrCreateFeatureAttributeTableForm(string persistString, bool selected)
        {
            if (dockableAttributeTableForm == null || dockableAttributeTableForm.IsDisposed)
            {
                var form = new DockableFeatureAttributeTableForm(this, persistString, selected);
                form.FormClosed += (sender, args) =>
                {
                    if (ReferenceEquals(dockableAttributeTableForm, form))
                        dockableAttributeTableForm = null;
                };
                dockableAttributeTableForm = form;
            }
            return dockableAttributeTableForm;
        }

        private void OnExportFeatureTable(object sender, EventArgs e) => showExportForm(false);

        private void OnExportTable(object sender, EventArgs e) => showExportForm(true);

        /// <summary>
        /// Exports the layer's features, or only their attributes as a table.
        /// </summary>
        private void showExportForm(bool noGeometry)
        {
            try
            {
                GuiHelpers.ShowDialogEx(new ExportFeatureClassForm(this, noGeometry));
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        public void ShowAttributesForm(FeatureRow feature)
        {
            var form = GetOrCreateFeatureAttributesForm(dockableAttributesForm?.PersistString ?? Guid.NewGuid().ToString());
            form.Show(Main.DockPanel, Main.Form);
            form.FeatureAttributes?.FillFeature(feature);
        }

        public override void ShowAttributeTable()
        {
            GetOrCreateFeatureAttributeTableForm(dockableAttributeTableForm?.PersistString ?? Guid.NewGuid().ToString(), false).Show(Main.DockPanel, Main.Form);
        }

        public override void HideAttributeTable()
        {
            dockableAttributeTableForm?.Close();
        }

        #endregion
    }
}
