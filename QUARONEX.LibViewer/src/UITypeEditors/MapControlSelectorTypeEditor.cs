/*
 * Lets a property grid user choose a map control by the name of its map viewer, while the property
 * stores only the control's integer index. EditValue finds the MapViewerManagerAttribute on a
 * PropSpecDescriptor, lists each MapControl as a (viewer name, index) pair, and shows the pairs in
 * a selection dialog. Read-only properties get no editor button.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;
using static QUARONEX.LibGo.PropertyBag.PropBag;

namespace QUARONEX.LibViewer.UITypeEditors
{
    public class MapControlSelectorTypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return context?.PropertyDescriptor?.IsReadOnly == true ? 
                UITypeEditorEditStyle.None : 
                UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Descriptors that are not a PropSpecDescriptor fall through, and the value is
            // returned unchanged.
            var propSpec = context.PropertyDescriptor as PropSpecDescriptor;
            if (propSpec != null)
            {
                var mapViewerManagerAttribute = propSpec.Attributes[typeof(MapViewerManagerAttribute)] as MapViewerManagerAttribute;
                if (mapViewerManagerAttribute.MapViewerManager != null)
                {
                    // Only entries that are MapControl instances are listed. Each becomes a tuple
                    // whose Item1 is the viewer name and whose Item2 is the stored index.
                    var list = mapViewerManagerAttribute.MapViewerManager.MapControls.OfType<MapControl>().Select(p => new Tuple<string, int>(p.MapViewerName, p.MapControlIndex)).ToList();
                    // The current int value picks the preselected tuple. An index with no matching
                    // control gives null, so nothing is preselected. "Item1" names the tuple
                    // member the dialog displays.
                    var panel = new SelectObjectForm(ResLibViewerStrings.MapViewer, ResLibViewerStrings.MapViewer, list, value != null ? list.FirstOrDefault(p => p.Item2 == (int)value) : null, "Item1");
                    if (GuiHelpers.ShowDialogEx(panel) == DialogResult.OK)
                    {
                        var item = panel.SelectedObject as Tuple<string, int>;
                        // Cancel or a non-tuple selection leaves value as it was.
                        if (item != null)
                            value = item.Item2;
                    }
                }
            }
            return value;
        }
    }
}
