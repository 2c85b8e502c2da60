using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;

using QUARONEX.LibGo;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Attributes;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.UITypeEditors;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.FeatureEditConstraints;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.UITypeEditors;
using QUARONEX.LibViewer.View3D.Enums;

namespace QUARONEX.LibViewer.Layer
{

    /// <summary>
    /// Represents a layer of features such as points, lines, or polygons.
    /// </summary>
    public partial class FeatureLayer : BaseFeatureLayer<FeatureRow, FeatureRow, DataColumn>, QUARONEX.LibGo.Data.Feature.IFeatureRowList, ICollection, IReadOnlyList<FeatureRow>, IWorkingUnitLayer, IExpressionCreator
    {
        #region Properties

        /// <summary>
        /// Gets the Connection (read-only for display)
        /// </summary>
        [PropGrid]
        [NotCombineable]
        [Category("Source")]
        [Editor(typeof(TextTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string Connection
        {
            get
            {
                // Connection information from the table takes priority. When there is none, a
                // missing file path means a file geodatabase source.
                if (featureTable.ConnectionInfo != null)
                    return featureTable.ConnectionInfo;
                if (creationInfo.FilePath == null)
                    return ResLibViewerStrings.Database_Connection; // no filepath => filegeodatabase
                return DataSource;
            }
        }

        /// <summary>
        /// Gets the Layer (read-only).
        /// </summary>
        [PropGrid]
        [NotCombineable]
        [Category("Source")]
        public string Layer => FeatureTable.TableName;

        /// <summary>
        /// Gets the LoadCondition (read-only - displayed only when checked).
        /// </summary>
        [PropGrid]
        [NotCombineable]
        [Category("Source")]
        public string LoadCondition
        {
            get
            {
                string wc = "";
                // Each part ends with a line break so the property grid shows one condition per
                // line; when no filter was set the result is an empty string.
                if (creationInfo.FilterWhereClause != null)
                    wc += ResLibViewerStrings.WhereClause + ": " + creationInfo.FilterWhereClause + " \r\n";
                if (creationInfo.FilterGeometry != null)
                {
                    // Envelope filters list their bounds; any other filter geometry shows only its
                    // geometry type.
                    if (creationInfo.FilterGeometry is DEnvelope env)
                    {
                        wc += ResLibViewerStrings.X_Min + ": " + env.Extent.Min.X + " \r\n";
                        wc += ResLibViewerStrings.X_Max + ": " + env.Extent.Max.X + " \r\n";
                        wc += ResLibViewerStrings.Y_Min + ": " + env.Extent.Min.Y + " \r\n";
                        wc += ResLibViewerStrings.Y_Max + ": " + env.Extent.Max.Y + " \r\n";
                    }
                    else
                        wc += ResLibGoStrings.Geometry + ": " + LocalizedEnums.Default.GetText(creationInfo.FilterGeometry.GeoType);
                }

                return wc;
            }
        }

        /// <summary>
        /// Gets whether has Z-values (read-only).
        /// </summary>
        [PropGrid]
        [NotCombineable]
        [Category("Source")]
        public bool ZAware => featureTable.ZAware;

        /// <summary>
        /// Gets whether is Measured (read-only).
        /// </summary>
        [PropGrid]
        [NotCombineable]
        [Category("Source")]
        public bool Measured => featureTable.Measured;

        /// <summary>
        /// Gets whether is On-The-Fly Reprojected (read-only).
        /// </summary>
        [PropGrid]
        [Category("Source")]
        public bool OnTheFlyProjection => featureTable.IsReprojected;

        /// <summary>
        /// Gets or sets the custom transformation.
        /// </summary>
        [PropGrid]
        [Browsable(false)]
        [Category("Source")]
        [Editor(typeof(CustomTransformationTypeEditor), typeof(UITypeEditor))]
        [NotImportable]
        public CustomTransformation CustomTransformation
        {
            get => customTransformation;

            set
            {
                // Compares references, so assigning the same instance again does nothing.
                if (!ReferenceEquals(value, customTransformation))
                {
                    customTransformation = value;
                    // The transformations are rebuilt before the open georeferencing form is
                    // updated, so the form reloads the new state. A closed or disposed form is
                    // skipped.
                    setTransformations();
                    if (form_GeoReferencing is not { IsDisposed: false })
                        return;
                    form_GeoReferencing.LoadCustomTransformation(value);
                }

            }
        }

        /// <summary>
        /// Gets whether this layer is Editable (read-only).
        /// </summary>
        [PropGrid]
        [NotCombineable]
        [Category("Source")]
        public bool Editable => IsEditSessionPossible;

        /// <summary>
        /// Gets or sets whether database is case-sensitive.
        /// </summary>
        [PropGrid]
        [Category("CaseSensitive")]
        public bool CaseSensitive
        {
            get => featureTable.CaseSensitive;

            set
            {
                featureTable.CaseSensitive = value;
                if (!UseDefinitionQuery)
                    return;
                // The flag is cleared before re-applying so SetDefinitionQuery treats the query as
                // newly switched on and rebuilds the filter under the new case sensitivity;
                // without this the unchanged query would keep its old matching.
                useDefinitionQuery = false;
                // Re-applies the current query with the new case-sensitivity setting; only done
                // when a definition query is in use.
                SetDefinitionQuery(definitionQuery, true, false, false);
            }
        }

        /// <summary>
        /// Resolves the search field names to table columns, caching the result until SearchFields
        /// changes.
        /// </summary>
        public DataColumn[] GetSearchColumns()
        {
            if (searchColumnsCache is not null)
                return searchColumnsCache.Value;

            List<DataColumn> columns = new List<DataColumn>();

            if (searchFields != null)
            {
                string[] fields = searchFields.Split(';');

                foreach (string fieldName in fields)
                {
                    string name = fieldName.Trim();
                    // Names that do not match a column of the feature table are dropped silently.
                    DataColumn column = featureTable.Columns[name];
                    if (column != null)
                        columns.Add(column);
                }
            }

            // An empty result is cached as null, so a layer with no valid search fields rebuilds
            // the list on every call and returns null rather than an empty array.
            searchColumnsCache = columns.Count > 0 ? columns.ToArray() : null;
            // Normalizes the stored text to the columns that actually exist, joined with "; ". For
            // example "Name;Missing; Id" becomes "Name; Id", and null becomes an empty string.
            searchFields = string.Join("; ", columns.Select(c => c.ColumnName));
            return searchColumnsCache.Value;
        }

        /// <summary>
        /// Gets or sets search field names, separated by ";".
        /// </summary>
        [PropGrid]
        [Category("Search")]
        public string SearchFields
        {
            get => searchFields;

            set
            {
                if (value == searchFields)
                    return;
                // The cache is cleared before the rebuild, because GetSearchColumns returns the
                // cached array whenever one is present.
                searchFields = value;
                searchColumnsCache = null;
                // Rebuilds at once, which also rewrites searchFields to its normalized form, so
                // reading SearchFields back can differ from the value just assigned.
                GetSearchColumns();
            }
        }

        /// <summary>
        /// Gets or sets sort columns and sort orders.
        /// Format: "col1|||ASC|||col2|||DESC".
        /// </summary>
        [PropGrid]
        [Category("Editing")]
        [Browsable(false)]
        [NotCombineable]
        public string SortColumnsString
        {
            get
            {
                string ret = "";
                // remove invalid columns
                foreach (string t in SortColumns.Keys.Where(t => !featureTable.Columns.Contains(t)).ToArray())
                    SortColumns.Remove(t);

                foreach (string t in SortColumns.Keys)
                {
                    bool isDesc = SortColumns[t];
                    // Each column yields a name and a direction token, each followed by the
                    // separator. For example Name descending and Id ascending give
                    // "Name|||DESC|||Id|||ASC|||".
                    ret += t + "|||";
                    if (isDesc)
                        ret += "DESC|||";
                    else
                        ret += "ASC|||";
                }

                return ret;
            }
            set
            {
                SortColumns.Clear();
                // Empty entries are removed, so the trailing separator written by the getter does
                // not produce an extra pair.
                string[] pairs = value.Split(new[] { "|||" }, StringSplitOptions.RemoveEmptyEntries);
                // Entries are read in name/direction pairs. Any direction other than "DESC" counts
                // as ascending, and a pair whose column is missing from the table is skipped.
                for (int i = 0; i < pairs.Length; i += 2)
                    if (featureTable.Columns.Contains(pairs[i]))
                        SortColumns.Add(pairs[i], pairs[i + 1] == "DESC");
            }
        }

        /// <summary>
        /// Gets or sets the DefinitionQuery.
        /// </summary>
        [PropGrid]
        [Category("DefinitionQuery")]
        [NotCombineable]
        [Editor(typeof(DefinitionQueryTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public DefinitionQuery DefinitionQuery
        {
            get => definitionQuery;

            set
            {
                // The current use flag is kept and the query is passed through; the flags given to
                // SetDefinitionQuery differ from those used when only the use flag changes.
                SetDefinitionQuery(value, useDefinitionQuery, false, true);
            }
        }

        /// <summary>
        /// Gets or sets whether to UseDefinitionQuery.
        /// </summary>
        [PropGrid]
        [Category("DefinitionQuery")]
        public bool UseDefinitionQuery
        {
            get => useDefinitionQuery;

            set
            {
                // Returns early when the value is unchanged, so the query is not rebuilt without
                // need.
                if (value == useDefinitionQuery)
                    return;
                SetDefinitionQuery(definitionQuery, value, false, false);
            }
        }

        /// <summary>
        /// Gets or sets whether this is a work layer (for the selected workspace).
        /// </summary>
        [PropGrid]
        [Category("Editing")]
        [Browsable(false)]
        [NotExportable]
        [NotCombineable]
        public bool IsWorkLayer
        {
            get => FeatureTable is not null && FeatureEditConstraint is WorkLayerEditConstraint;
            set
            {
                // Only 2D line layers can become work layers; for any other shape type or a
                // Z-aware layer the assignment is ignored.
                if (IsWorkLayer == value
                    || ShapeType != GeometryType.Line
                    || ZAware)
                    return;
                if (value)
                {
                    // Replaces any existing constraint, so a no-overlaps constraint on the same
                    // table is dropped.
                    FeatureEditConstraint =
                        new WorkLayerEditConstraint(Main, FeatureTable) { ConsistencyChecked = false };
                }
                else
                {
                    // Clears every constraint type, not only the work-layer one.
                    FeatureEditConstraint = null;
                }

                // The map commands depend on whether a work layer exists, so they are refreshed
                // after either change.
                Main.UpdateMapCommands();
            }
        }

        /// <summary>
        /// Gets or sets whether to show LooseEnds of WorkLayers.
        /// </summary>
        [PropGrid]
        [Category("Editing")]
        [Browsable(false)]
        [NotExportable]
        [NotCombineable]
        public bool ShowLooseEnds
        {
            get => FeatureEditConstraint is WorkLayerEditConstraint { ShowLooseEnds: true };
            set
            {
                // Ignored unless the current constraint is a work-layer constraint.
                if (FeatureEditConstraint is WorkLayerEditConstraint editConstraint)
                    editConstraint.ShowLooseEnds = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to check overlaps with other features of the same layer.
        /// </summary>
        [PropGrid]
        [Category("Editing")]
        [Browsable(false)]
        [NotExportable]
        public bool CheckOverlaps
        {
            // Either of the two overlap constraint types counts as checking overlaps.
            get => FeatureEditConstraint is NoOverlapsEditConstraint or NoOverlapsAndOnlyWithinOtherEditConstraint;
            set
            {
                // Only 2D polygon layers accept this setting; for other layers the assignment is
                // ignored.
                if (CheckOverlaps == value
                    || ShapeType != GeometryType.Polygon
                    || ZAware)
                    return;
                if (value)
                {
                    FeatureEditConstraint = new NoOverlapsEditConstraint(Main, FeatureTable)
                        { ConsistencyChecked = false };
                }
                else
                {
                    // Turning this off removes whatever constraint is set, including a
                    // NoOverlapsAndOnlyWithinOther constraint.
                    FeatureEditConstraint = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the Feature editing consistency contraints used to ensure valid data when a feature is created or modified, for example in the UI or via tools.
        /// </summary>
        [PropGrid]
        [Category("Editing")]
        [NotCombineable]
        [NotExportable]
        [Editor(typeof(FeatureEditConstraints.FeatureEditTypeEditor), typeof(UITypeEditor))]
        public BaseFeatureEditConstraint FeatureEditConstraint
        {
            get => FeatureTable.FeatureEditConstraint;
            set => FeatureTable.FeatureEditConstraint = value;
        }

        /// <summary>
        /// Gets or sets whether this layer is a status layer
        /// (is there StatusTable -> display stati in MapHeader and the time-combo)
        /// </summary>
        [PropGrid]
        [Category("Editing")]
        [Browsable(false)]
        [NotCombineable]
        public bool IsStatusLayer { get; set; }

        /// <summary>
        /// Gets or sets the AttributeOrder.
        /// </summary>
        [PropGrid]
        [Category("Editing")]
        [Browsable(false)]
        [NotCombineable]
        public int[] AttributeOrder { get; set; }

        /// <summary>
        /// Gets or sets the AttributeColumnWidths.
        /// </summary>
        [PropGrid]
        [Category("Editing")]
        [Browsable(false)]
        [NotCombineable]
        public int[] AttributeColumnWidths { get; set; }

        /// <summary>
        /// When true -> this layer's timestamps can show up in the time line
        /// </summary>
        [PropGrid]
        [Category("TimeLine")]
        public bool UseForTimeLine { get; set; }

        [PropGrid]
        [Category("TimeLine")]
        public TimeStampType TimeStampType { get; set; }

        [PropGrid]
        [Category("TimeLine")]
        [DateTimeFormat("yyyy-MM-dd HH:mm:ss.FFF", DateTimeKind.Utc)]
        [NotCombineable]
        public DateTime TimeStamp
        {
            get => timeStamp;
            // Values are stored converted to UTC, matching the UTC format declared for display.
            set => timeStamp = value.ConvertKind(DateTimeKind.Utc);
        }

        /// <summary>
        /// this layer's timestampfield
        /// </summary>
        [PropGrid]
        [Category("TimeLine")]
        [NotCombineable]
        public string TimeStampField { get; set; }

        private bool timelineStatusIsSet;

        /// <inheritdoc/>
        public override void ApplyTimeLineStatus(IMapControl mapControl, DateTime timeStamp, bool incremental)
        {
            if (UseForTimeLine)
            {
                // As for raster layers: the check state from before the playback is kept once for
                // ResetTimeLineStatus.
                if (!timelineStatusIsSet)
                {
                    wasCheckedBeforeTimetime = mapControl.IsChecked(this);
                    timelineStatusIsSet = true;
                }
                if (TimeStampType == TimeStampType.Layer)
                {
                    mapControl.SetChecked(this, incremental ? TimeStamp <= timeStamp : TimeStamp.Equals(timeStamp));
                }
                else if (!string.IsNullOrEmpty(TimeStampField))
                {
                    // Only the features whose time stamp matches (or, incremental, lies before) are
                    // drawn, through a temporary filter that replaces the one of the previous step.
                    if (timeLineFilterFunc != null)
                        temporaryFilterFuncs.Remove(timeLineFilterFunc);
                    string field = TimeStampField;
                    timeLineFilterFunc = row => row[field] is DateTime t && (incremental ? t <= timeStamp : t.Equals(timeStamp));
                    AddTemporaryFilterFunc(timeLineFilterFunc);
                }
            }
        }

        /// <inheritdoc/>
        public override void ResetTimeLineStatus(IMapControl mapControl)
        {
            if (timeLineFilterFunc != null)
            {
                RemoveTemporaryFilterFunc(timeLineFilterFunc);
                timeLineFilterFunc = null;
            }
            if (timelineStatusIsSet)
            {
                mapControl.SetChecked(this, wasCheckedBeforeTimetime);
                timelineStatusIsSet = false;
            }
        }

        /// <inheritdoc/>
        public override void CollectTimeLineTimes(QUARONEX.LibGo.Collections.UniqueList<DateTime> timeStamps)
        {
            if (UseForTimeLine)
            {
                if (TimeStampType == TimeStampType.Layer)
                    timeStamps.Add(TimeStamp);
                else if (!string.IsNullOrEmpty(TimeStampField) && FeatureTable.Columns.Contains(TimeStampField))
                    foreach (FeatureRow row in FeatureTable.ValidFeatures)
                        if (row[TimeStampField] is DateTime t)
                            timeStamps.Add(t);
            }
        }

        [PropGrid]
        [Browsable(false)]
        [NotCombineable]
        public string[] SelectWhereClausesArray
        {
            // Returns a copy, so changing the returned array does not affect the layer.
            get => SelectWhereClauses.ToArray();
            set
            {
                // Assigning null leaves the list empty instead of failing.
                SelectWhereClauses.Clear();
                if (value != null)
                    SelectWhereClauses.AddRange(value);
            }
        }

        /// <summary>
        /// Condition for switching to next shown feature with keyboard shortcut.
        /// </summary>
        [PropGrid]
        [Browsable(false)]
        [NotCombineable]
        public string SwitchFeatureCondition { get; set; }

        [PropGrid]
        [Browsable(false)]
        [NotExportable]
        [Obsolete]
        public string LabelFields
        {
            // Always reads as null; on assignment the old field list is turned into a
            // LabelExpression.
            get => null;
            set => LabelExpression = FeatureLabelFieldsConverter.GetExpression(this, value);
        }

        #endregion
        #region Methods

        /// <summary>
        /// Show the form for setting a definition query.
        /// </summary>
        public void ShowDefinitionQueryForm()
        {
            // A disposed form cannot be shown again, so a new one is created; an existing one only
            // reloads the current query.
            if (definitionQueryForm is not { IsDisposed: false })
            {
                definitionQueryForm = new DefinitionQueryForm(this);
                definitionQueryForm.LoadDefinitionQuery(definitionQuery);
                definitionQueryForm.ShowOnTopOf(Main.Form);
            }
            else
            {
                definitionQueryForm.LoadDefinitionQuery(definitionQuery);
            }
            if (!definitionQueryForm.Visible)
                definitionQueryForm.Show(Main.Form);
            definitionQueryForm.Focus();
            // Restores a minimized form so the user can see it after it gets focus.
            if (definitionQueryForm.WindowState == FormWindowState.Minimized)
                definitionQueryForm.WindowState = FormWindowState.Normal;
        }

        #endregion

        #region IList (LINQ)

        /// <summary>
        /// Accesses a feature by index. This yields feature rows in the view, which is ordered
        /// and considers possible filters.
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public FeatureRow this[int i] => (FeatureRow)FeatureView[i].Row;

        /// <summary>
        /// Enumerates all features.
        /// </summary>
        /// <returns></returns>
        public IEnumerator<FeatureRow> GetEnumerator()
        {
            // The view is read once into a local so the whole loop works on one instance even if
            // the property returns a new one meanwhile.
            var view = FeatureView; // synchronize accesses started from different threads
            foreach (DataRowView item in view)
                yield return (FeatureRow)item.Row;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            var view = FeatureView; // synchronize accesses started from different threads
            foreach (DataRowView item in view)
                yield return item.Row;
        }

        /// <summary>
        /// Enumerates all features to an array.
        /// </summary>
        /// <returns></returns>
        public FeatureRow[] ToArray()
        {
            var view = FeatureView; // synchronize accesses started from different threads
            // The array is sized from the same view instance it is filled from, so the count and
            // the items match.
            var ret = new FeatureRow[view.Count];
            for (int i = 0; i < ret.Length; i++)
                ret[i] = (FeatureRow)view[i].Row;
            return ret;
        }
        #endregion

        #region FeatureLayer Stuff

        #region Extent
        /// <summary>
        /// Returns the full extent, i.e. bounding coordinates of all features.
        /// </summary>
        /// <returns></returns>
        public override Extent? GetFullExtent()
        {
            return FullExtent;
        }

        /// <summary>
        /// Returns the full extent, i.e. bounding coordinates of all features.
        /// </summary>
        /// <returns></returns>
        public Extent FullExtent
        {
            get
            {
                // The extent is cached until InvalidateFullExtent resets it.
                if (fullExtent is null)
                {
                    var t = FeatureView; // synchronize accesses started from different threads
                    // A filtered view needs its extent computed from its own features, since the
                    // table's extent covers rows that are hidden.
                    if (ShapeType != GeometryType.Unknown && IsCurrentlyFiltered)// iterating features on the agents is much to slow
                    {
                        fullExtent = this.ComputeExtent();
                    }
                    else
                    {
                        fullExtent = featureTable.FullExtent;
                    }
                }

                return fullExtent.Value;
            }
        }

        /// <summary>
        /// Checks the minimum and maximum height attributes.
        /// </summary>
        private void checkMinMaxHeight()
        {
            // Minimum and maximum are always set together, so checking minHeight alone is enough
            // to know the cache is filled.
            if (minHeight != null)
                return;
            var t = FeatureView; // synchronize accesses started from different threads
            if (ShapeType != GeometryType.Unknown && IsCurrentlyFiltered) // iterating features on the agents is much to slow
            {
                this.ComputeZMinMax(ZAware, out double min, out double max);

                minHeight = min;
                maxHeight = max;
            }
            else
            {
                minHeight = featureTable.MinHeight;
                maxHeight = featureTable.MaxHeight;
            }
        }

        /// <summary>
        /// Gets the MinHeight attribute value of the Z-aware georelational data with z-values.
        /// </summary>
        public double MinHeight
        {
            get
            {
                checkMinMaxHeight();
                return minHeight.Value;
            }
        }

        /// <summary>
        /// Gets the MaxHeight attribute value of the Z-aware georelational data with z-values.
        /// </summary>
        public double MaxHeight
        {
            get
            {
                checkMinMaxHeight();
                return maxHeight.Value;
            }
        }

        /// <summary>
        /// Resets all possible cached values.
        /// </summary>
        protected void InvalidateFullExtent()
        {
            fullExtent = null;
            minHeight = null;
            maxHeight = null;
            // The 3D extent and the bounding box are derived from the same data, so they are reset
            // together with the heights.
            checkView3DExtent = true;
            invalidateBBox();
        }
        #endregion


        #region IFeatureRowList


        /// <summary>
        /// Deletes the dataColumns.
        /// </summary>
        /// <param name="dataColumns"></param>
        public void DeleteColumns(params DataColumn[] dataColumns)
        {
            // Sorting on a column that is about to be deleted is handled before the delete
            // happens.
            DataTableHelpers.CheckSortForColumnsToBeDeleted(_featureView, dataColumns);
            bool oldUseDefinitionQuery = UseDefinitionQuery;
            // The definition query is switched off during the delete because it may refer to the
            // removed columns. Afterwards it is switched on again, and a failure is only logged,
            // so the query stays off.
            if (oldUseDefinitionQuery)
                UseDefinitionQuery = false;
            FeatureTable.DeleteColumns(dataColumns);
            if (oldUseDefinitionQuery)
            {
                try
                {
                    UseDefinitionQuery = true;
                }
                catch (Exception ex)
                {
                    GlobalLog.LogError(ex, ResLibViewerStrings.CouldNotSetDefinitionQuery + " " + ex.Message);
                }
            }
        }
        #endregion
        #region ICollection
        int ICollection.Count => FeatureView.Count;

        /// <summary>
        /// Locking uses the layer itself, while IsSynchronized reports that the collection is not
        /// thread-safe.
        /// </summary>
        object ICollection.SyncRoot => this;

        bool ICollection.IsSynchronized => false;

        void ICollection.CopyTo(Array array, int index)
        {
            var view = FeatureView; // synchronize accesses started from different threads
            // Writes view.Count items starting at index; the target array must have room for all
            // of them.
            for (int j = 0; j < view.Count; j++)
                array.SetValue(view[j].Row, index + j);
        }

        #endregion

        #region IFeatureRowList
        /// <summary>
        /// Copies the elements of the FeatureLayer to an Array.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="index"></param>
        public void CopyTo(FeatureRow[] array, int index)
        {
            var view = FeatureView; // synchronize accesses started from different threads
            // Throws if the array is shorter than index plus the number of shown features.
            for (int j = 0; j < view.Count; j++)
                array[index + j] = (FeatureRow)view[j].Row;
        }

        /// <inheritdoc/>
        public override IEnumerable<DataColumn> Columns => FeatureTable.Columns.Cast<DataColumn>();

        /// <inheritdoc/>
        public override IEnumerable<FeatureRow> EnumerateFeatures() => this;

        /// <inheritdoc/>
        public override IEnumerable<FeatureRow> EnumerateSelectedFeatures() => SelectedFeatures;

        /// <inheritdoc/>
        public override IEnumerable<FeatureRow> EnumerateSelectedFeaturesOrdered()
        {
            // A single selection is returned directly without scanning the layer. Larger
            // selections follow the view order and leave out selected rows that the view does not
            // show.
            if (SelectedFeatures.Count > 0)
            {
                if (SelectedFeatures.Count == 1)
                {
                    yield return SelectedFeatures.GetFirst();
                }
                else
                {
                    foreach (FeatureRow row in this)
                        if (SelectedFeatures.Contains(row))
                            yield return row;
                }
            }
        }

        /// <inheritdoc/>
        public override DataColumn FindColumn(string columnName) => FeatureTable.FindColumn(columnName);

        /// <inheritdoc/>
        public override DataColumn FindNumericColumn(string columnName) => FeatureTable.FindNumericColumn(columnName);

        /// <inheritdoc/>
        public override string GetColumnName(DataColumn column) => column.ColumnName;

        /// <inheritdoc/>
        public override Type GetColumnType(DataColumn column) => column.DataType;

        /// <inheritdoc/>
        public override object GetFeatureValue(FeatureRow feature, DataColumn column) => feature[column];

        /// <inheritdoc/>
        public override bool TryGetFeatureValue(FeatureRow feature, DataColumn column, out object value)
        {
            // Null database values yield false with a null value, so callers can tell them apart
            // from stored values.
            if (feature.IsNull(column))
            {
                value = null;
                return false;
            }

            value = feature[column];
            return true;
        }

        /// <inheritdoc/>
        public override DGeometry GetFeatureGeometry(FeatureRow feature) => feature.Geometry;

        /// <inheritdoc/>
        public override FeatureRow GetFeatureKey(FeatureRow feature) => feature;

        /// <inheritdoc/>
        public override bool IsValidFeatureKey(FeatureRow key) => key.IsValid();

        #endregion

        #region 3D-Drawing-Properties

        /// <summary>
        /// Gets or sets a value for distance computing for 3D-labels from camera (can be used to mimic effekseer halo-effect like)
        /// </summary>
        [PropGrid]
        [Category("Labeling3D")]
        [Browsable(false)]
        public float LabelDistance3D
        {
            get => labelDistance3D;
            set
            {
                // Values below 10 are raised to 10, so the distance is never smaller than that.
                if (value < 10f)
                    value = 10f;
                labelDistance3D = value;
            }
        }

        /// <summary>
        /// Gets or sets the priority expression for 3D-labels.
        /// </summary>
        [PropGrid]
        [NotCombineable]
        [Category("Labeling3D")]
        [Editor(typeof(AttributeListAndExpressionTypeEditor), typeof(UITypeEditor))]
        [Browsable(false)]
        public string? Label3DPriorityExpression
        {
            get => label3DPriorityExpression.ExpressionString;
            set => label3DPriorityExpression.ExpressionString = value;
        }

        /// <summary>
        /// Gets or sets whether to hide the label, when the symbol (3d model or original line) is also rendered.
        /// </summary>
        [PropGrid]
        [Category("Labeling3D")]
        [Browsable(false)]
        public bool HideLabelWithSymbol { get; set; }

        /// <summary>
        /// Gets or sets the ZValueMode for 3D-drawing.
        /// </summary>
        [PropGrid]
        [Category("3D Height Mode")]
        public ZValueModeEnum ZValueMode { get; set; }

        /// <summary>
        /// Gets or sets the heightOffsetExpression for 3D-drawing.
        /// </summary>
        [PropGrid]
        [Category("3D Height Mode")]
        [Editor(typeof(AttributeListAndExpressionTypeEditor), typeof(UITypeEditor))]
        public string? HeightOffsetExpression
        {
            get => heightOffsetExpression.ExpressionString;
            set => heightOffsetExpression.ExpressionString = value;
        }

        /// <summary>
        /// Gets or sets the heightExpression for 3D-drawing.
        /// </summary>
        [PropGrid]
        [Category("3D Height Mode")]
        [Editor(typeof(AttributeListAndExpressionTypeEditor), typeof(UITypeEditor))]
        public string? HeightExpression
        {
            get => heightExpression.ExpressionString;
            set => heightExpression.ExpressionString = value;
        }

        /// <summary>
        /// Gets or sets the default height when to alternative is specified, or it was not possible to compute a reasonable value.
        /// </summary>
        [PropGrid]
        [Category("3D Height Mode")]
        public double DefaultHeight { get; set; }

        /// <summary>
        /// whether material for extruded polygons is placed with right side up always?
        /// </summary>
        [PropGrid]
        [Category("Symbology3D")]
        [Obsolete]
        [NotExportable]
        [Browsable(false)]
        public bool AlignTopMaterial
        {
            get
            {
                // Both always-aligned modes read as true. Setting true chooses the centered mode,
                // and setting false goes back to the original mode.
                AlignTopMaterialMode mode = AlignTopMaterialMode;
                return mode == AlignTopMaterialMode.AlwaysAlignedTopOrigin || mode == AlignTopMaterialMode.AlwaysAlignedTopCentered;
            }
            set => AlignTopMaterialMode = value ? AlignTopMaterialMode.AlwaysAlignedTopCentered : AlignTopMaterialMode.Original;
        }

        /// <summary>
        /// whether and how to align top material for extrusion?
        /// </summary>
        [PropGrid]
        [Category("Symbology3D")]
        public AlignTopMaterialMode AlignTopMaterialMode { get; set; }

        /// <summary>
        /// Gets or sets the rotationExpression for the top material of an extruded polygon.
        /// </summary>
        [PropGrid]
        [Category("Symbology3D")]
        [Editor(typeof(AttributeListAndExpressionTypeEditor), typeof(UITypeEditor))]
        public string TopMaterialRotationExpression
        {
            get => topMaterialRotationExpression.ExpressionString;
            set => topMaterialRotationExpression.ExpressionString = value;
        }

        /// <summary>
        /// Gets or sets the ZValueModeExtrusion for extruded polygons.
        /// </summary>
        [PropGrid]
        [Category("3D Height Mode")]
        public ExtrusionHeightMode ZValueModeExtrusion { get; set; }

        /// <summary>
        /// Gets or sets the height expression for extruded polygons.
        /// </summary>
        [PropGrid]
        [Category("3D Height Mode")]
        [Editor(typeof(AttributeListAndExpressionTypeEditor), typeof(UITypeEditor))]
        public string? ExtrusionHeightExpression
        {
            get => extrusionHeightExpression.ExpressionString;
            set => extrusionHeightExpression.ExpressionString = value;
        }

        /// <summary>
        /// Gets or sets the extrusion width mode for extruded polygons.
        /// </summary>
        [PropGrid]
        [Category("3D Height Mode")]
        public ExtrusionWidthMode ExtrusionWidthMode { get; set; }

        /// <summary>
        /// Gets or sets the width expression for extruded polygons.
        /// </summary>
        [PropGrid]
        [Category("3D Height Mode")]
        [Editor(typeof(AttributeListAndExpressionTypeEditor), typeof(UITypeEditor))]
        public string? ExtrusionWidthExpression
        {
            get => extrusionWidthExpression.ExpressionString;
            set => extrusionWidthExpression.ExpressionString = value;
        }

        #endregion

        #endregion
    }

}
