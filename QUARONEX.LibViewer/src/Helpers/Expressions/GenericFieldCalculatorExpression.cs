using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Misc;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Layer;
using System;
using System.Linq;


namespace QUARONEX.LibViewer.Helpers.Expressions
{
    public class GenericFieldCalculatorExpression<T, TK, TC> : FeatureExpression<T> where T : class where TC : class
    {
        protected BaseFeatureLayer<T, TK, TC> layer;


        public static GenericFieldCalculatorExpression<T, TK, TC> CreateExpression(string expression, BaseFeatureLayer<T, TK, TC> layer, bool useRawValues = true)
        {
            // Blank or whitespace text yields null rather than a compiled expression.
            if (!String.IsNullOrWhiteSpace(expression))
                return GenericFieldCalculatorExpressionHelper.CompileFeatureRowExpression<GenericFieldCalculatorExpression<T, TK, TC>, T, TK, TC>(expression, layer, useRawValues);
            return null;
        }

        /// <summary>
        /// Whether the expression, as a condition, is true for the feature; a value that is not a
        /// bool or an evaluation error counts as false. The compiled expression reads the feature,
        /// so row (the feature's own row for a feature layer) adds nothing.
        /// </summary>
        public bool EvaluateExpressionFromFeatureAndRow(T feature, TK row)
        {
            try
            {
                return GetValue(feature) is bool value && value;
            }
            catch
            {
                return false;
            }
        }

        public void Initialize(BaseFeatureLayer<T, TK, TC> layer, UniqueList<TC> referencedColumns, UniqueList<TC> referencedValues)
        {
            this.layer = layer;
            this.referencedColumns = referencedColumns;
            this.referencedValues = referencedValues;
        }

        /// <summary>
        /// True for a missing field value: null, DBNull or an empty string. The generated expression
        /// code tests a field's value with it before converting it (IsNullOrEmpty([Name]) in an
        /// expression reads the unconverted value).
        /// </summary>
        public static bool IsNullOrEmpty(object value)
            => value == null || value is DBNull || value is string { Length: 0 };

        public StatisticCalculator GetStatistics(string field)
        {
            // Goes through the layer's shared manager, so all expressions on a layer share one
            // cache.
            return layer.ExpressionManager.ExpressionCache.GetStatistics(field);
        }

        public object GetJoinedValue(object joinValue, string joinLayer, string joinField, string valueField, object unJoinedValue = null)
        {
            return layer.ExpressionManager.ExpressionCache.GetJoinedValue(joinValue, joinLayer, joinField, valueField, unJoinedValue);
        }

        /// <summary>
        /// Return the largest intersecting geometry. Returns a polygon feature that has the largest interecting area
        /// or a polyline feature that has the largest indersecting length or a point feature that intersects the supplied geometry
        /// </summary>
        /// <param name="geometry">The source geometry (assumed to be in the same coordinate system as the target join layer)</param>
        public object GetSpatialJoinedValue(DGeometry geometry, string joinLayer, string valueField, object unJoinedValue = null)
        {
            return layer.ExpressionManager.ExpressionCache.GetSpatialJoinedValue(geometry, joinLayer, valueField, unJoinedValue);
        }

        public string CurrentWorkingUnit
        {
            get
            {
                return layer.ExpressionManager.CurrentWorkingUnit;
            }
        }


        public object GetWorkingUnitFeatureValue(string field)
        {
            // Returns null unless the layer is a feature layer with working-unit settings holding
            // features for its filter column.
            if (layer is FeatureLayer fl && fl.Main.WorkingUnitSettings != null && fl.Main.WorkingUnitSettings.TryGetSetting(fl.FeatureTable.CreationInfo.WorkingUnitFilter.WorkingUnitColumnName, out var setting) && setting.WorkingUnitFeatures != null)
            {
                // Uses the first feature of the current working unit; further features are
                // ignored.
                var wuFeature = setting.WorkingUnitFeatures[fl.FeatureTable.CreationInfo.WorkingUnitFilter.WorkingUnit].FirstOrDefault();
                if (wuFeature != null)
                    return wuFeature[field];
            }
            return null;
        }




        /// <summary>
        /// Columns read by name in the expression, used to decide which expressions a column clear
        /// affects.
        /// </summary>
        protected UniqueList<TC> referencedColumns = new UniqueList<TC>();
        /// <summary>
        /// Columns whose values the expression reads, tracked separately from referenced columns.
        /// </summary>
        protected UniqueList<TC> referencedValues = new UniqueList<TC>();

        /// <summary>
        /// Liste les columns Utilise par l'Expression
        /// </summary>
        /// <param name="columns">Retourner vrai si l'une des colums est utilisée</param>
        public bool ReferencesColumn(UniqueList<TC> columns)
        {
            // Returns true at the first shared column; an empty list gives false.
            foreach (var c in columns)
            {
                if (referencedColumns.Contains(c))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Liste les columns Utilise par l'Expression
        /// </summary>
        /// <param name="column">Retourner vrai si la colum est utilisée</param>
        public bool ReferencesColumn(TC column)
        {
            return referencedColumns.Contains(column);
        }

        /// <summary>
        /// Liste les valeurs de columns Utilise par l'Expression
        /// </summary>
        /// <param name="columns">Retourner vrai si l'une des colums est utilisée</param>
        public bool ReferencesValue(UniqueList<TC> columns)
        {
            foreach (var c in columns)
            {
                if (referencedValues.Contains(c))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Liste les valeurs de columns Utilise par l'Expression
        /// </summary>
        /// <param name="column">Retourner vrai si la colum est utilisée</param>
        public bool ReferencesValue(TC column)
        {
            return referencedValues.Contains(column);
        }

    }
}
