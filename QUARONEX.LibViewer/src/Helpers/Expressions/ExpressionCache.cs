/*
 * Supplies the cached lookups that compiled feature expressions call for one layer: per-field
 * statistics, attribute joins and spatial joins against other feature layers found by name. Each
 * join is wrapped in a nested class that indexes the source layer once and listens to its table
 * and removal events. When a change makes that index stale, the join disposes itself, and the
 * outer dictionaries rebuild any disposed entry on the next lookup. Changes to columns an
 * expression has actually read ask the map to refresh the target layer. ClearCache disposes and
 * drops every join and clears statistics for one column or for all.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibGo.Data.Misc;
using QUARONEX.LibGo.Vector.Helpers;
using System.Data.Common;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;

namespace QUARONEX.LibViewer.Helpers.Expressions
{
    public class ExpressionCache<T, TK, TC> where T : class where TC : class
    {
        /// <summary>
        /// Maps each join-field value of the source layer to its feature, so an expression on the
        /// target layer can read another column of the matching row. The dictionary is built once
        /// and never patched; events that could make it stale dispose the object instead.
        /// </summary>
        class AttributeJoinedLayer
        {
            public FeatureLayer SourceLayer { get; private set; }
            public readonly BaseLayer TargetLayer;
            /// <summary>
            /// Columns read through GetJoinedValue; only a change to one of these, or to the join
            /// field, triggers a map refresh.
            /// </summary>
            readonly UniqueList<DataColumn> usedValueFields = new UniqueList<DataColumn>();
            readonly Dictionary<string, FeatureRow> joinValues = new Dictionary<string, FeatureRow>();
            public DataColumn JoinField { get; private set; }
            public bool Disposed { get; private set; }

            public AttributeJoinedLayer(FeatureLayer sourceLayer, BaseLayer targetLayer, DataColumn joinField)
            {
                SourceLayer = sourceLayer;
                TargetLayer = targetLayer;
                // These subscriptions are undone in Dispose, so a disposed join no longer holds
                // handlers on the source table or layer.
                SourceLayer.FeatureTable.ColumnChanged += FeatureTable_ColumnChanged;
                SourceLayer.FeatureTable.RowDeleted += FeatureTable_OnRowDeleted;
                SourceLayer.LayerRemovingEvent += SourceLayer_LayerRemovingEvent;
                JoinField = joinField;
                Fill();
            }

            void SourceLayer_LayerRemovingEvent(object sender, EventArgs e)
            {
                Dispose();
            }

            void Fill()
            {
                joinValues.Clear();
                foreach (var f in SourceLayer.FeatureTable.ValidFeatures)
                {
                    // A null join value is stored under the same string as DBNull, matching how
                    // ExpressionCache.GetJoinedValue converts a null join value, so null matches
                    // null. TryAdd keeps the first feature when several share a key: with rows A
                    // and B both keyed "7", a lookup for "7" returns A.
                    string id = f[JoinField]?.ToString() ?? DBNull.Value.ToString();
                    joinValues.TryAdd(id, f);
                }
            }

            void FeatureTable_ColumnChanged(object sender, DataColumnChangeEventArgs e)
            {
                // Changing the join field invalidates the keys, so the join is disposed and the
                // cache rebuilds it on next use. A change to a column already read only needs a
                // redraw, since values are read from the live row.
                bool joinFieldChanged = e.Column == JoinField;
                bool usedFieldChanged = joinFieldChanged || usedValueFields.Contains(e.Column);
                if (joinFieldChanged)
                    Dispose();
                if (usedFieldChanged)
                    TargetLayer.Main.RefreshMapsIfNeededDelayedFromAnyThread(TargetLayer);
            }

            void FeatureTable_OnRowDeleted(object sender, DataRowChangeEventArgs e)
            {
                // A deleted row may still sit in joinValues, so the whole join is dropped and
                // rebuilt on the next lookup rather than edited.
                Dispose();
                TargetLayer.Main.RefreshMapsIfNeededDelayedFromAnyThread(TargetLayer);
            }

            public object GetJoinedValue(string val, string valueField, object unjoinedValue)
            {
                // The value column is resolved on every call because one join instance serves
                // every value field for the same layer and join field.
                var ajoinField = SourceLayer.FindColumn(valueField);
                if (ajoinField == null)
                    throw new Exception(SourceLayer.Name + " does not contain column " + valueField);
                usedValueFields.Add(ajoinField);
                // IsValid skips a row that was indexed but is no longer valid. A missing key or an
                // invalid row falls back to unjoinedValue, or to DBNull when that is null.
                if (joinValues.TryGetValue(val, out var aRow) && aRow.IsValid())
                    return aRow[ajoinField];
                return unjoinedValue ?? DBNull.Value;
            }

            public void Dispose()
            {
                // The Disposed flag lets the removal, column and row-delete handlers and
                // ClearCache all call this without unsubscribing twice. The outer cache checks
                // Disposed and replaces the instance instead of using it after SourceLayer is
                // cleared.
                if (!Disposed)
                {
                    Disposed = true;
                    joinValues.Clear();
                    if (SourceLayer != null)
                    {
                        SourceLayer.LayerRemovingEvent -= SourceLayer_LayerRemovingEvent;
                        if (SourceLayer.FeatureTable != null)
                        {
                            SourceLayer.FeatureTable.ColumnChanged -= FeatureTable_ColumnChanged;
                            SourceLayer.FeatureTable.RowDeleted -= FeatureTable_OnRowDeleted;
                        }
                    }

                    SourceLayer = null;
                    JoinField = null;
                    usedValueFields.Clear();
                }
            }
        }

        /// <summary>
        /// For a target geometry, finds the source feature it overlaps most and returns one of that
        /// feature's columns. Source geometries go into an extent index built once; geometry
        /// changes and row deletions dispose the join instead of updating the index.
        /// </summary>
        class SpatialJoinedLayer
        {
            public FeatureLayer SourceLayer { get; private set; }
            public readonly BaseLayer TargetLayer;
            readonly UniqueList<DataColumn> usedValueFields = new UniqueList<DataColumn>();
            ExtentSpatialIndex<FeatureRow> spatialIndex;
            /// <summary>
            /// Scratch list reused across calls to receive the index candidates for the queried
            /// extent.
            /// </summary>
            readonly UniqueList<FeatureRow> cellFeatures = new UniqueList<FeatureRow>();
            public bool Disposed { get; private set; }

            public SpatialJoinedLayer(FeatureLayer sourceLayer, BaseLayer targetLayer)
            {
                SourceLayer = sourceLayer;
                TargetLayer = targetLayer;
                SourceLayer.FeatureTable.GeometryChanged += FeatureTable_GeometryChanged;
                SourceLayer.FeatureTable.ColumnChanged += FeatureTable_ColumnChanged;
                SourceLayer.FeatureTable.RowDeleted += FeatureTable_OnRowDeleted;
                SourceLayer.LayerRemovingEvent += SourceLayer_LayerRemovingEvent;

                // The index is sized from the layer's full extent and feature count, using the
                // spatial reference's duplicate-point tolerance. Features without geometry are
                // never indexed and so can never match.
                spatialIndex = new ExtentSpatialIndex<FeatureRow>(sourceLayer.FullExtent, sourceLayer.FeatureCount, sourceLayer.FeatureTable.DestSpatRef.CoordinatePrecision.PointsDuplicateTol);
                foreach (var f in sourceLayer.EnumerateDataRows())
                    {
                    if (f.Geometry != null)
                    {
                        var extent = f.Geometry.Extent;
                        spatialIndex.AddEntry(f, ref extent);
                    }
                    }
            }

            void FeatureTable_OnRowDeleted(object sender, DataRowChangeEventArgs e)
            {
                Dispose();
                TargetLayer.Main.RefreshMapsIfNeededDelayedFromAnyThread(TargetLayer);
            }

            void SourceLayer_LayerRemovingEvent(object sender, EventArgs e)
            {
                Dispose();
            }

            void FeatureTable_GeometryChanged(FeatureTable featureTable, FeatureRow changedFeature, DGeometry oldGeometry, DGeometry newGeometry)
            {
                Dispose();
                TargetLayer.Main.RefreshMapsIfNeededDelayedFromAnyThread(TargetLayer);
            }

            void FeatureTable_ColumnChanged(object sender, DataColumnChangeEventArgs e)
            {
                // No column change alters the spatial index, so only columns already read cause a
                // refresh, and the join stays alive.
                if (usedValueFields.Contains(e.Column))
                    TargetLayer.Main.RefreshMapsIfNeededDelayedFromAnyThread(TargetLayer);
            }

            public object GetJoinedValue(DGeometry geometery, string valueField, object unjoinedValue)
            {
                var ajoinField = SourceLayer.FindColumn(valueField);
                if (ajoinField == null)
                    throw new Exception(SourceLayer.Name + " does not contain column " + valueField);
                // A null geometry returns unjoinedValue unchanged even when it is null, whereas a
                // geometry with no match falls back to DBNull.
                if (geometery == null)
                    return unjoinedValue;
                usedValueFields.Add(ajoinField);
                FeatureRow largestFeature = null;
                var maxArea = -1.0;
                // The extent query only narrows the candidates; the exact intersection below
                // decides which overlaps count.
                spatialIndex.GetIntersecting(geometery.Extent, cellFeatures);

                // All candidates share one running maximum. A polygon overlap scores its area
                // times a fixed factor, a line overlap scores its total length, and any other
                // non-null intersection scores 0, which wins only while the maximum is still -1.
                // Comparisons are strict, so on a tie the earlier candidate stays. Example:
                // overlaps of area 2 and 5 score 2e10 and 5e10, so the second feature is chosen.
                foreach (var asf in cellFeatures.Where(f => f.IsValid()))
                {
                    var intersection = GeometryOperator.ComputeIntersection(geometery, asf.Geometry);
                    var polygonIntersection = DGeometry.GetPolygonComponents(intersection);
                    var polylineIntersection = DGeometry.GetLineComponents(intersection);
                    if (polygonIntersection != null)
                    {
                        var area = polygonIntersection.Area * 10000000000;
                        if (area > maxArea)
                        {
                            maxArea = area;
                            largestFeature = asf;
                        }
                    }
                    else if (polylineIntersection != null)
                    {
                        var len = polylineIntersection.TotalLength;
                        if (len > maxArea)
                        {
                            maxArea = len;
                            largestFeature = asf;
                        }
                    }
                    else if (intersection != null && 0 > maxArea)
                    {
                        maxArea = 0;
                        largestFeature = asf;
                    }
                }
                // largestFeature stays null only when no valid candidate produced a non-null
                // intersection.
                if (largestFeature != null)
                    return largestFeature[ajoinField];
                return unjoinedValue ?? DBNull.Value;
            }

            /// <summary>
            /// Removes all four handlers once, guarded by Disposed, because several events can
            /// trigger it; the spatial index itself is not cleared here.
            /// </summary>
            public void Dispose()
            {
                if (!Disposed)
                {
                    Disposed = true;
                    if (SourceLayer != null)
                    {
                        SourceLayer.LayerRemovingEvent -= SourceLayer_LayerRemovingEvent;
                        if (SourceLayer.FeatureTable != null)
                        {
                            SourceLayer.FeatureTable.ColumnChanged -= FeatureTable_ColumnChanged;
                            SourceLayer.FeatureTable.GeometryChanged -= FeatureTable_GeometryChanged;
                            SourceLayer.FeatureTable.RowDeleted -= FeatureTable_OnRowDeleted;
                        }
                    }

                    SourceLayer = null;
                    usedValueFields.Clear();
                }
            }


        }


        private readonly BaseFeatureLayer<T, TK, TC> layer;
        /// <summary>
        /// Keyed by the field name given to GetStatistics; ClearStatisticsCache removes an entry
        /// using the column's name as reported by the layer.
        /// </summary>
        Dictionary<string, StatisticCalculator> fieldStatistics = new Dictionary<string, StatisticCalculator>();
        /// <summary>
        /// Keyed by join layer name and join field together. The value field is not part of the
        /// key, so one instance serves every value column.
        /// </summary>
        readonly Dictionary<string, AttributeJoinedLayer> attributeJoinedFeatureLayers = new Dictionary<string, AttributeJoinedLayer>();
        /// <summary>
        /// Keyed by join layer name only, since the spatial index does not depend on any field.
        /// </summary>
        readonly Dictionary<string, SpatialJoinedLayer> spatialJoinedFeatureLayers = new Dictionary<string, SpatialJoinedLayer>();

        public ExpressionCache(BaseFeatureLayer<T, TK, TC> layer)
        {
            this.layer = layer;
        }


        public StatisticCalculator GetStatistics(string field)
        {
            if (fieldStatistics.TryGetValue(field, out var stat))
                return stat;
            var col = layer.FindColumn(field);
            stat = new StatisticCalculator(true);
            layer.EnumerateFeatures().ForEach(f => stat.AddValue(Convert.ToDouble(layer.GetFeatureValue(f, col))));

            fieldStatistics.Add(field, stat);
            return stat;
        }

        public object GetJoinedValue(object joinValue, string joinLayer, string joinField, string valueField, object unJoinedValue)
        {
            // Field names may arrive in bracket form, such as [Code], and are stripped to Code
            // before lookup.
            joinField = joinField.TrimStart('[').TrimEnd(']');
            valueField = valueField.TrimStart('[').TrimEnd(']');
            // Produces the same key form used by AttributeJoinedLayer.Fill, so a null join value
            // matches rows whose join field is null.
            var val = (joinValue != null ? joinValue.ToString() : null) ?? DBNull.Value.ToString();
            var key = joinLayer + "|||" + joinField;
            // A missing or disposed entry is rebuilt. The join layer must match the name
            // case-insensitively and contain both columns, or an exception propagates to the
            // calling expression.
            if (!attributeJoinedFeatureLayers.TryGetValue(key, out var ajf) || ajf.Disposed)
            {
                var jl = layer.Main.GetFirstLayer<FeatureLayer>(p => string.Equals(p.Name, joinLayer, StringComparison.InvariantCultureIgnoreCase) && p.FindColumn(joinField) != null && p.FindColumn(valueField) != null);
                if (jl != null)
                    ajf = new AttributeJoinedLayer(jl, layer, jl.FindColumn(joinField));
                else
                    throw new Exception("No matching join layer found.");
                attributeJoinedFeatureLayers[key] = ajf;
            }
            return ajf.GetJoinedValue(val, valueField, unJoinedValue);
        }

        public object GetSpatialJoinedValue(DGeometry geometry, string joinLayer, string valueField, object unJoinedValue)
        {
            if (geometry == null)
                return unJoinedValue;
            valueField = valueField.TrimStart('[').TrimEnd(']');
            // Same rebuild rule as the attribute join; the join layer only needs to match the name
            // and contain the value column.
            if (!spatialJoinedFeatureLayers.TryGetValue(joinLayer, out var ajf) || ajf.Disposed)
            {
                var jl = layer.Main.GetFirstLayer<FeatureLayer>(p => string.Equals(p.Name, joinLayer, StringComparison.InvariantCultureIgnoreCase) && p.FindColumn(valueField) != null);
                if (jl != null)
                    ajf = new SpatialJoinedLayer(jl, layer);
                else
                    throw new Exception("No matching spatial join layer found.");
                spatialJoinedFeatureLayers[joinLayer] = ajf;
            }
            return ajf.GetJoinedValue(geometry, valueField, unJoinedValue);
        }

        public void ClearStatisticsCache(TC colum)
        {
            if (colum != null)
                fieldStatistics.Remove(layer.GetColumnName(colum));
            else
                fieldStatistics.Clear();
        }

        /// <summary>
        /// Statistics are cleared for the given column only, but every attribute and spatial join
        /// is disposed and dropped whatever colum is. The joins are then rebuilt on next use.
        /// </summary>
        public void ClearCache(TC colum)
        {
            ClearStatisticsCache(colum);
            attributeJoinedFeatureLayers.Values.ForEach(p => p.Dispose());
            attributeJoinedFeatureLayers.Clear();
            spatialJoinedFeatureLayers.Values.ForEach(p => p.Dispose());
            spatialJoinedFeatureLayers.Clear();
        }
    }
}
