/*
 * Property-grid editor for LineSymbol3D values. It opens the change-symbol form only when the 3D
 * previewer is available; otherwise the value is returned unchanged. Changes made in the form are
 * written to the property at once through symbolChanged. The form's current symbol is returned on
 * close, and PaintValue draws a preview while ignoring exceptions.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using QUARONEX.LibGo.Drawing.Vector.UI;
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibGo.Drawing.Vector.UITypeEditors
{
	public class LineSymbol3DEditor : UITypeEditor
	{
		/// <summary>
		/// Set only after the previewer check passes; symbolChanged writes through it.
		/// </summary>
		private ITypeDescriptorContext context;

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if (context?.PropertyDescriptor?.IsReadOnly != true)
				return UITypeEditorEditStyle.Modal;

			return UITypeEditorEditStyle.None;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// Without a 3D previewer, no form opens and the context is not stored.
			if (!MultiPointSymbol3DPreviewerProvider.Check3DPreviewerAvailable())
				return value;

			this.context = context;
			SymbolLists symbologyLists = null;
			if (context.PropertyDescriptor.Attributes[typeof(SymbologyListsAttribute)] is SymbologyListsAttribute attr)
				symbologyLists = attr.SymbolLists;

			using (var form = EditSymbologyHelper.CreateChangeSymbolForm(value as LineSymbol3D, symbologyLists)) {
				form.RegisterHandler(symbolChanged);

				form.ShowDialogEx();
				return form.CurrentSymbol;
			}
		}

		void symbolChanged(SymbologyPart part, LineSymbol3D newSymbol)
		{
			context.PropertyDescriptor.SetValue(context.Instance, newSymbol);
		}

		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override void PaintValue(global::System.Drawing.Design.PaintValueEventArgs e)
		{
			try {
				if (e.Value is LineSymbol3D s3d)
					s3d.DrawPreview(SymbolCacheInstance.DefaultSymbolCacheInstance, e.Graphics, e.Bounds, Symbology.DisplayDpi);
			}
			catch {
				//ignore
			}
		}
	}
}
