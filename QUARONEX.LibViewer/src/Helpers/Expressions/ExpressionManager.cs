/*
 * Owns one ExpressionCache for a layer and keeps every ManagedExpression it creates, so cache
 * invalidation and compilation reach all of them. Clearing resets the shared cache first. It then
 * clears per-expression statistics on the expressions that reference the given column, or on all
 * of them when the column is null. CheckExpressions compiles whatever is still uncompiled and can
 * report failures in a message box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Helpers.Expressions
{
    public class ExpressionManager<T, TK, TC> where T : class where TC : class
    {
        public readonly BaseFeatureLayer<T, TK, TC> Layer;
        public readonly ExpressionCache<T, TK, TC> ExpressionCache;
        /// <summary>
        /// Expressions are added in CreateExpression and never removed here, so every created
        /// expression keeps receiving cache clears.
        /// </summary>
        List<ManagedExpression<T, TK, TC>> expressions = new List<ManagedExpression<T, TK, TC>>();
        public ExpressionManager(BaseFeatureLayer<T, TK, TC> layer)
        {
            Layer = layer;
            this.ExpressionCache = new ExpressionCache<T, TK, TC>(Layer);
        }

        public string CurrentWorkingUnit
        {
            get
            {
                // A FeatureLayer's own working unit wins. Otherwise the first non-empty unit among
                // the main view's feature layers is returned, or null when none is set.
                if (Layer is FeatureLayer fl && !string.IsNullOrEmpty(fl.CurrentWorkingUnit))
                    return fl.CurrentWorkingUnit;
                // Retrourner n'importe quelle unité couranteet non pas obligatoirement la couche actuelle
                return Layer.Main.FeatureLayers.Select(l => l.CurrentWorkingUnit).FirstOrDefault(wu => !string.IsNullOrEmpty(wu));
            }
        }


        /// <summary>
        /// Pour obtenir une expression compilé fonctionnelle
        /// </summary>
        public ManagedExpression<T, TK, TC> CreateExpression(bool useRawValues, bool numericOnly)
        {
            var ce = new ManagedExpression<T, TK, TC>(this, useRawValues, numericOnly);
            expressions.Add(ce);
            return ce;
        }

        /// <summary>
        /// Effacez cache pour une colum particulière ou pour tous.
        /// </summary>
        public void ClearCache(TC colum = null)
        {
            ExpressionCache.ClearCache(colum);
            // With a null colum every expression's statistics are cleared.
            // ExpressionCache.ClearCache has already disposed all joins whatever the column.
            expressions.Where(p => colum == null || p.ReferencesColumn(colum)).ForEach(e => e.ClearStatisticsCache());
        }

        /// <summary>
        /// Effacez cache de statistics pour une colum particulière ou pour tous.
        /// </summary>
        public void ClearStatisticsCache(TC colum)
        {
            ExpressionCache.ClearStatisticsCache(colum);
            expressions.Where(p => colum == null || p.ReferencesColumn(colum)).ForEach(e => e.ClearStatisticsCache());
        }

        public void ClearCompiledExpressions()
        {
            // Drops all cached statistics and joins before discarding each compiled expression, so
            // recompilation starts from fresh lookups.
            ExpressionCache.ClearCache(null);
            expressions.ForEach(e => e.ClearExpression());
        }

        public void CheckExpressions(bool showMessage = true)
        {
            bool joinLayersChanged = false;
            foreach (var exp in expressions)
            {
                // Only expressions still Uncompiled are compiled. An expression already Invalid is
                // skipped, so its error is shown once per compilation attempt.
                if (exp.ExpressionState == ExpressionState.Uncompiled)
                {
                    exp.GetExpression(ref joinLayersChanged);
                    if (showMessage && exp.ExpressionState == ExpressionState.Invalid)
                        MessageBoxEx.Show(exp.ExpressionString + Environment.NewLine + Environment.NewLine + exp.CompilerError, ResLibViewerStrings.Could_not_compile_expression);
                }
            }
        }
    }
}
