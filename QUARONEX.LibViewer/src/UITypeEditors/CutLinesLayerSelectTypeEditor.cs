/*
 * Selects one feature layer for a LayerGuid property from a tree of the viewer's layers. The tree
 * and the viewer come from a LayerSelectAttribute; without it, the current value is returned. A
 * chosen layer must have a RelPath column. Any geometry with more than 1000 points shows an error
 * message.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using System.Linq;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.Helpers;

namespace QUARONEX.LibViewer.UITypeEditors
{
    public class CutLinesLayerSelectTypeEditor : UITypeEditor
    {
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
        public override object? EditValue(ITypeDescriptorContext? context, IServiceProvider? provider, object? value)
        {
            var src = value as LayerGuid;
            if (context.PropertyDescriptor.Attributes[typeof(LayerSelectAttribute)] is LayerSelectAttribute attr)
            {
                var root = BaseNodeWrapper<Layer.BaseLayer>.getWrappedLayersRoot(attr.Main.LayerGroup, attr.NodeClassifier, null);
                // The layer behind the current LayerGuid, if any, is passed as the initial
                // selection.
                var eForm = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, SelectFromTreeMode.Single, 0, 1, src?.GetLayer(attr.Main));
                if (eForm.ShowDialogEx() == DialogResult.OK)
                {
                    if (eForm.SelectedObject is Layer.FeatureLayer layer)
                    {
                        if (!layer.FeatureTable.Columns.Contains("RelPath"))
                        {
                            MessageBoxEx.Show(string.Format(ResLibViewerStrings._0__doesn_t_have_the_attribute__1__, layer.Name, "RelPath"), context.PropertyDescriptor.DisplayName, MessageBoxExButtons.Ok, MessageBoxExIcon.Error);
                            // A layer without the column yields LayerGuid.Empty, clearing the
                            // property rather than keeping the old layer.
                            return LayerGuid.Empty;
                        }
                        // Scans every feature, and null geometries compare false. The message is
                        // shown, but the layer is still accepted on the next line.
                        if ((from f in layer where f.Geometry?.PointCount > 1000 select f).Any())
                        {
                            MessageBoxEx.Show(ResLibViewerStrings.Geometry_has_too_many_vertices_, context.PropertyDescriptor.DisplayName, MessageBoxExButtons.Ok, MessageBoxExIcon.Error);
                        }
                        return new LayerGuid(layer);
                    }
                    // Confirming with a selection that is not a FeatureLayer also clears the
                    // value.
                    return LayerGuid.Empty;
                }
            }
            return src;
        }
    }
}
