/*
 * Lets a property grid user pick a feature layer, then build an expression over it, and stores the
 * expression string. The layer tree starts at the manager's LayerGroup and is filtered by a
 * FeatureLayerClassifier. After a layer is chosen, GenericFieldCalculatorExpressionHelper is
 * called with the current string and that layer. Read-only properties get no editor button.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.Expressions;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;

namespace QUARONEX.LibViewer.UITypeEditors
{
    public class SelectFeatureLayerandLabelsEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context?.PropertyDescriptor?.IsReadOnly != true)
                return UITypeEditorEditStyle.Modal;
            else
                return UITypeEditorEditStyle.None;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // The attribute supplies the MapViewerManager whose layers are shown. Without it, the
            // property is set to null.
            var mla = context.PropertyDescriptor.Attributes[typeof(MapViewerManagerAttribute)] as MapViewerManagerAttribute;
            if (mla != null)
            {
                var root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(mla.MapViewerManager.LayerGroup,
                    new FeatureLayerClassifier(), null);

                // No layer is preselected, because the stored value is an expression, not a layer.
                var form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, SelectFromTreeMode.SingleSelect, 0, 1, Array.Empty<object>());
                if (GuiHelpers.ShowDialogEx(form) == System.Windows.Forms.DialogResult.OK)
                {
                    var layer = form.SelectedObject as FeatureLayer;
                    // The helper's result is returned directly. A selection that is not a
                    // FeatureLayer, or Cancel, keeps the current value.
                    if (layer != null)
                        return GenericFieldCalculatorExpressionHelper.GetUserExpression(value as string, layer, false);
                }
                return value;
            }
            return null;
        }
    }
}
