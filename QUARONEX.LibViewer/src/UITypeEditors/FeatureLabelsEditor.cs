/*
 * Edits a label format string through a modal FeatureLabelsForm. When the property carries a
 * FeatureLayerColumnsAttribute, the form is offered that layer's column names.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using static QUARONEX.LibGo.PropertyBag.PropBag;
using QUARONEX.LibGo.WinForms;
using 
System.Collections.Generic;
using QUARONEX.LibViewer.Forms;
namespace QUARONEX.LibViewer.UITypeEditors
{
	public class FeatureLabelsEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return context?.PropertyDescriptor?.IsReadOnly != true ? UITypeEditorEditStyle.Modal : UITypeEditorEditStyle.None;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// This stays null when the attribute is absent, and the form then gets no columns.
			IEnumerable<string> columns = null;

			if (context.PropertyDescriptor.Attributes[typeof(FeatureLayerColumnsAttribute)] is FeatureLayerColumnsAttribute a)
				columns = a.Layer.ColumnNames;

			var form = new FeatureLabelsForm(columns, value as string);

			// Cancel keeps the original value. OK replaces it with the form's label string.
			return GuiHelpers.ShowDialogEx(form) == DialogResult.OK ? form.LabelString : value;
		}
	}
}
