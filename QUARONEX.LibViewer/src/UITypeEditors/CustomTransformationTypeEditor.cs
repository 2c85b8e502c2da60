/*
 * Turns a property-grid button into a launcher for a raster layer's georeferencing UI. EditValue
 * never changes the value itself: it returns what it received, after calling ShowGeoReferencing
 * when the property's PropSpecDescriptor item is a RasterLayer.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using static QUARONEX.LibGo.PropertyBag.PropBag;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.UITypeEditors
{
    public class CustomTransformationTypeEditor : UITypeEditor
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
        public override object EditValue(ITypeDescriptorContext? context, IServiceProvider? provider, object? value)
        {
            if (context.PropertyDescriptor is PropSpecDescriptor spec)
            {
                // Properties of any other item, or without a PropSpecDescriptor, open nothing.
                if (spec.PropItem is RasterLayer layer)
                {
                    layer.ShowGeoReferencing();
                }
            }
            return value;
        }
    }
}
