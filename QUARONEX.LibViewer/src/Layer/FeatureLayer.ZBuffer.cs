using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibViewer.Helpers.Expressions;
using QUARONEX.LibViewer.UITypeEditors;

namespace QUARONEX.LibViewer.Layer
{
    public partial class FeatureLayer
    {
        private ManagedExpression<FeatureRow, FeatureRow, DataColumn>? zBufferExpression;

        /// <summary>
        /// Gets or sets the expression whose value each feature's points take in the 3D viewer's
        /// depth buffer, instead of their distance; empty for none.
        /// </summary>
        [PropGrid]
        [Category("3D Height Mode")]
        [Editor(typeof(AttributeListAndExpressionTypeEditor), typeof(UITypeEditor))]
        public string? ZBufferExpression
        {
            get => zBufferExpression?.ExpressionString;
            set => (zBufferExpression ??= ExpressionManager.CreateExpression(true, true)).ExpressionString = value;
        }

        public bool UseZBufferExpression => !string.IsNullOrEmpty(ZBufferExpression);

        /// <summary>
        /// False (value 0) when there is no expression or it does not compile.
        /// </summary>
        public bool GetZBufferValue(FeatureRow feature, out double value)
        {
            bool hasError = false;
            var expression = zBufferExpression?.GetExpression(ref hasError);
            if (expression == null || hasError)
            {
                value = 0;
                return false;
            }
            value = expression.GetValueAsDouble(feature);
            return true;
        }
    }
}
