/*
 * Lets a property grid user choose a spatial reference and stores it as WKT text. When the
 * property has a MapViewerManagerAttribute, its manager is handed to the selection form; otherwise
 * the form gets null. Read-only properties get no editor button.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibGo.CoordinateSystems;

namespace QUARONEX.LibViewer.UITypeEditors
{
    public class SpatialReferenceSelectorTypeEditor : UITypeEditor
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
            MapViewerManager mvm = null;
            var mvma = context.PropertyDescriptor.Attributes[typeof(MapViewerManagerAttribute)] as MapViewerManagerAttribute;
            if (mvma != null)
            {
                mvm = mvma.MapViewerManager;
            }

            // A null result keeps the current value. Otherwise the reference's WKT replaces it,
            // whatever the previous value was.
            var spatRef = SelectSpatialReferenceForm.SelectSpatialReference(null, mvm);
            if (spatRef != null)
                return spatRef.GetSpatRefWkt();
            return value;
        }
    }
}
