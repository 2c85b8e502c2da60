/*
 * Hands editing to a function carried by an EditorFuncAttribute on the property, and always offers
 * the modal button.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace QUARONEX.LibViewer.UITypeEditors
{
	public class EditorFuncTypeEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (context.PropertyDescriptor.Attributes[typeof(EditorFuncAttribute)] is EditorFuncAttribute editorFuncAttribute)
			{
				// The function's result replaces the value as it is, including null; without the
				// attribute the value is kept.
				return editorFuncAttribute.EditorFunc(value);
			}
			return value;
		}
	}
}
