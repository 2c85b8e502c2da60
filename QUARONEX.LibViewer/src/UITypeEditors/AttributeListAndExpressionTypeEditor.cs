/*
 * Opens an attribute list and expression form for a string property that belongs to a feature
 * layer. EditValue finds the layer and reads the numeric-only and raw-value options from an
 * optional ManagedExpressionAttribute. It then starts the form with the current string and hands
 * it this editor. The form can write results through SetValue, which relies on spec and instance
 * captured at the start of EditValue.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using static QUARONEX.LibGo.PropertyBag.PropBag;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Helpers.Expressions;

namespace QUARONEX.LibViewer.UITypeEditors
{
    // The attribute supplies the expression settings,
    // e.g. whether to allow only for expressions of numeric results
    [AttributeUsage(AttributeTargets.Property)]
    public class ManagedExpressionAttribute : Attribute
    {
        /// <summary>
        /// Assigned only in the constructor after the null check, so this readonly field is never
        /// null.
        /// </summary>
        public readonly ManagedExpression Expression;
        public ManagedExpressionAttribute(ManagedExpression expression)
        {
            if (expression is null)
            {
                throw new ArgumentNullException(nameof(expression));
            }
            Expression = expression;
        }
    }

    public class AttributeListAndExpressionTypeEditor : UITypeEditor
    {

        /// <summary>
        /// Captured on each EditValue call so that SetValue later writes to the same property of
        /// the same object.
        /// </summary>
        protected PropertyDescriptor spec;
        protected object instance;

        // Indicates the editor's style with a pop-up dialog window
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext? context)
        {
            if (context?.PropertyDescriptor?.IsReadOnly != true)
            {
                return UITypeEditorEditStyle.Modal;
            }
            else
            {
                return UITypeEditorEditStyle.None;
            }
        }

        // Displays the pop-up dialog window
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            spec = context.PropertyDescriptor;
            instance = context.Instance;
            if (context.PropertyDescriptor is PropSpecDescriptor descriptor)
            {
                // The property's own item is tried first; the FeatureLayerAttribute is only a
                // fallback when that item is not a BaseFeatureLayer.
                var layer = descriptor.PropItem as BaseFeatureLayer;
                if (layer is null)
                {
                    var attrLayer = context.PropertyDescriptor.Attributes[typeof(FeatureLayerAttribute)] as FeatureLayerAttribute;
                    if (attrLayer is not null)
                    {
                        layer = attrLayer.Layer;
                    }
                }
                if (layer is not null)
                {
                    // Defaults used without a ManagedExpressionAttribute: any result type, with
                    // raw values allowed.
                    bool numericOnly = false;
                    bool allowRawValues = true;
                    if (context.PropertyDescriptor.Attributes[typeof(ManagedExpressionAttribute)] is ManagedExpressionAttribute attrExpn)
                    {
                        var expn = attrExpn.Expression;
                        if (expn is not null)
                        {
                            allowRawValues = expn.UseRawValues;
                            numericOnly = expn.NumericOnly;
                        }
                    }
                    var exif = new AttributeListAndExpressionForm(layer, numericOnly, allowRawValues);
                    exif.startEditing(provider, this, value as string);
                    exif.Dispose();
                }
            }
            // The form receives this editor so it can call SetValue; the value returned here is
            // always the one passed in.
            return value;
        }

        public void SetValue(string expression)
        {
            spec.SetValue(instance, expression);
        }

    }
}
