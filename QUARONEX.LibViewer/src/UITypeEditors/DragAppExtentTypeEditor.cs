/*
 * Lets the user drag an extent on the map viewer to edit an AppExtent property. EditValue stores
 * the context, opens a drag form seeded with the current extent, and returns the value unchanged.
 * The form's ExtentChanged and FormClosed handlers write the result back through the property
 * descriptor. Each write wraps the form's extent and spatial reference in a new AppExtent, or
 * stores null when there is no extent, then raises the bag's change notification.
 */
using QUARONEX.LibGo.Helpers;
using static QUARONEX.LibGo.PropertyBag.PropBag;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.UITypeEditors
{
	public class DragAppExtentTypeEditor : UITypeEditor
	{
		/// <summary>
		/// Holds the context from the last EditValue call so that the form's event handlers can
		/// reach the property and its instance.
		/// </summary>
		private ITypeDescriptorContext context;

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// A null context or descriptor gives null, which is not true, so the editor stays
			// Modal; only a read-only property hides the button.
			return (context?.PropertyDescriptor?.IsReadOnly != true) ? UITypeEditorEditStyle.Modal : UITypeEditorEditStyle.None;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			this.context = context;
			if (context.PropertyDescriptor is PropSpecDescriptor td)
			{
				if (td.Attributes[typeof(MapViewerManagerAttribute)] is MapViewerManagerAttribute mapViewerManagerAttribute && mapViewerManagerAttribute.MapViewerManager != null)
				{
					AppExtent extentParam = value as AppExtent;
					MapViewerManager mapViewerManager = mapViewerManagerAttribute.MapViewerManager;
					Extent? startExtent = (extentParam == null) ? null : new Extent?(extentParam.Extent);
					DragExtentForm form = new DragExtentForm(mapViewerManager, null, startExtent);
					form.ExtentChanged += Form_ExtentChanged;
					form.FormClosed += Form_Closed;
					GuiHelpers.ShowOnTopOf(form, mapViewerManagerAttribute.MapViewerManager.Form);
				}
			}
			return value;
		}

		private void Form_ExtentChanged(object sender, Extent? extent)
		{
			if (sender is DragExtentForm form)
			{
				if (context.PropertyDescriptor is PropSpecDescriptor propSpecDescriptor)
				{
					// Each drag updates the property at once, and a null extent clears it.
					propSpecDescriptor.SetValue(context.Instance, extent.HasValue ? new AppExtent(extent.Value, form.SpatialReference) : null);
					propSpecDescriptor.PropSpec.PropBag.OnPropBagChanged();
				}
			}
		}

		private void Form_Closed(object sender, FormClosedEventArgs e)
		{
			if (!(sender is DragExtentForm form))
			{
				return;
			}
			if (context.PropertyDescriptor is PropSpecDescriptor td)
			{
				// Closing writes the form's final extent again, so the property ends on the form's
				// last state even if no change event fired.
				td.SetValue(context.Instance, form.Extent.HasValue ? new AppExtent(form.Extent.Value, form.SpatialReference) : null);
				td.PropSpec.PropBag.OnPropBagChanged();
			}
		}
	}
}
