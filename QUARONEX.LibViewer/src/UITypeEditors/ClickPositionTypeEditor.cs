/*
 * Lets the user pick a map coordinate for a DPoint property through a ClickPositionForm shown over
 * the viewer's form. EditValue itself always returns the value it received. New points reach the
 * property through the form's CoordinateChanged and FormClosed events, and each write is followed
 * by OnPropBagChanged. Both handlers use the context saved in a field, so a later EditValue call
 * replaces it.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using QUARONEX.LibGo.Vector;
using static QUARONEX.LibGo.PropertyBag.PropBag;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.UITypeEditors
{
    public class ClickPositionTypeEditor : UITypeEditor
    {
        /// <summary>
        /// Kept from EditValue because the event handlers have no other way to reach the property
        /// and its owning object.
        /// </summary>
        private ITypeDescriptorContext? context;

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
            this.context = context;
            if (context.PropertyDescriptor is PropSpecDescriptor spec)
            {
                if (spec.Attributes[typeof(MapViewerManagerAttribute)] is MapViewerManagerAttribute attrViewer)
                {
                    if (attrViewer.MapViewerManager is not null)
                    {
                        var dPoint = value as DPoint;
                        // The current point's Vec3 seeds the form; a null or non-DPoint value
                        // passes null instead.
                        var frm = new ClickPositionForm(attrViewer.MapViewerManager, null, dPoint?.Vec3);
                        frm.CoordinateChanged += Form_OnCoordinateChanged;
                        frm.FormClosed += Form_Closed;
                        frm.ShowOnTopOf(attrViewer.MapViewerManager.Form);
                    }
                }
            }
            return value;
        }

        private void Form_OnCoordinateChanged(object sender, DVector3? coordinate)
        {
            if (sender is ClickPositionForm frm)
            {
                if (context.PropertyDescriptor is PropSpecDescriptor spec)
                {
                    // A null coordinate clears the property; otherwise the point is paired with
                    // the form's current spatial reference.
                    spec.SetValue(context.Instance, coordinate.HasValue ? new DPoint(coordinate.Value, frm.SpatialReference) : null);
                    spec.PropSpec.PropBag.OnPropBagChanged();
                }
            }
        }

        private void Form_Closed(object? sender, FormClosedEventArgs e)
        {
            if (sender is ClickPositionForm frm)
            {
                if (context.PropertyDescriptor is PropSpecDescriptor spec)
                {
                    // On close, the form's final coordinate is written again, so the property ends
                    // up matching what the form holds.
                    spec.SetValue(context.Instance, frm.Coordinate.HasValue ? new DPoint(frm.Coordinate.Value, frm.SpatialReference) : null);
                    spec.PropSpec.PropBag.OnPropBagChanged();
                }
            }
        }
    }
}
