/*
 * Property-grid editor for LabelPlacement3D values. It takes the symbol lists from a
 * SymbologyListsAttribute, and the point symbol and labeling from a SymbologyAttribute, and hands
 * all three to the change-symbol form. Each change in the form is written to the property at once.
 * The form's current symbol is returned when it closes, and no value swatch is painted.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using QUARONEX.LibGo.Drawing.Vector.UI;
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibGo.Drawing.Vector.UITypeEditors
{
	public class LabelPlacement3DEditor : UITypeEditor
	{
		/// <summary>
		/// Kept from EditValue so labelPlacementChanged can set the property on the edited
		/// instance.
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
			this.context = context;
			SymbolLists symbologyLists = null;
			if (context.PropertyDescriptor.Attributes[typeof(SymbologyListsAttribute)] is SymbologyListsAttribute attr)
				symbologyLists = attr.SymbolLists;

			MultiPointSymbol mpSymbol = null;
			Labeling labeling = null;
			// Without a SymbologyAttribute, both values stay null when passed to the form.
			if (context.PropertyDescriptor.Attributes[typeof(SymbologyAttribute)] is SymbologyAttribute symbology) {
				mpSymbol = symbology.Symbology.PointSymbol;
				labeling = symbology.Symbology.Labeling;
			}

			using (var form = EditSymbologyHelper.CreateChangeSymbolForm(value as LabelPlacement3D, symbologyLists, mpSymbol, labeling)) {
				form.RegisterHandler(labelPlacementChanged);

				form.ShowDialogEx();
				return form.CurrentSymbol;
			}
		}

		void labelPlacementChanged(SymbologyPart part, LabelPlacement3D newSymbol)
		{
			context.PropertyDescriptor.SetValue(context.Instance, newSymbol);
		}

		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return false;
		}
	}
}
