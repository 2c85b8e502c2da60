/*
 * Lets a property grid pick a spatial reference in a modal dialog and store the choice as an
 * AppSpatRef. EditValue reads an optional MapViewerManagerAttribute from the property to hand a
 * viewer to the selection form; without it, the form gets null. When nothing is chosen, the old
 * value is kept.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibViewer.UITypeEditors
{
    public class AppSpatialReferenceSelectorTypeEditor : UITypeEditor
    {
        // Indicates the editor's style with a pop-up dialog window
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext? context)
        {
            // A null context or descriptor also counts as writable, because the test is != true
            // rather than == false.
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
            MapViewerManager? main = null;
            if (context.PropertyDescriptor.Attributes[typeof(MapViewerManagerAttribute)] is MapViewerManagerAttribute attr)
            {
                main = attr.MapViewerManager;
            }
            ISpatRef? sr = SelectSpatialReferenceForm.SelectSpatialReference(null, main);
            if (sr is not null)
            {
                return new AppSpatRef(sr);
            }
            return value;
        }
    }
}
