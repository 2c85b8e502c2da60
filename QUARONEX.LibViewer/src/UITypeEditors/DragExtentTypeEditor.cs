/*
 * Edits a string property that holds an encoded extent by opening the map viewer's drag form.
 * EditValue decodes the current string into a start extent and returns the value unchanged.
 * Form_Closed then encodes the form's extent back to a string, or stores null when the form has
 * none, and raises the bag's change notification.
 */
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
	public class DragExtentTypeEditor : UITypeEditor
	{
		private ITypeDescriptorContext context;

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return (context?.PropertyDescriptor?.IsReadOnly != true) ? UITypeEditorEditStyle.Modal : UITypeEditorEditStyle.None;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			this.context = context;
			if (context.PropertyDescriptor is PropSpecDescriptor td)
			{
				if (td.Attributes[typeof(MapViewerManagerAttribute)] is MapViewerManagerAttribute mapViewerManagerAttribute && mapViewerManagerAttribute.MapViewerManager != null)
				{
					Extent? startExtent = null;
					// A blank, non-string or undecodable value leaves the start extent null,
					// because the catch swallows any decoding error.
					if (value is string s && !string.IsNullOrWhiteSpace(s))
					{
						try
						{
							startExtent = Extent.DecodeFromString(s);
						}
						catch
						{
						}
					}
					DragExtentForm form = new DragExtentForm(mapViewerManagerAttribute.MapViewerManager, null, startExtent);
					form.FormClosed += Form_Closed;
					GuiHelpers.ShowOnTopOf(form, mapViewerManagerAttribute.MapViewerManager.Form);
				}
			}
			return value;
		}

		private void Form_Closed(object sender, FormClosedEventArgs e)
		{
			if (!(sender is DragExtentForm form))
			{
				return;
			}
			if (context.PropertyDescriptor is PropSpecDescriptor td)
			{
				Extent? extent = form.Extent;
				// Stays null when the form ends without an extent, which clears the property.
				string value = null;
				if (extent.HasValue)
				{
					value = extent.GetValueOrDefault().EncodeToString();
				}
				td.SetValue(context.Instance, value);
				td.PropSpec.PropBag.OnPropBagChanged();
			}
		}
	}
}
