/*
 * Property-grid editor for string properties that hold a separator-joined list of choices.
 * setMultiSelectEditor puts on a property spec both the choice list with its separator, as an
 * attribute, and this editor's registration. EditValue later reads that attribute back and splits
 * the current value. It then shows a tree-based multi-select dialog and returns a new joined
 * string only when the user confirms a changed selection.
 */
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;

using static QUARONEX.LibGo.PropertyBag.PropBag;
using QUARONEX.LibGo.WinForms.Forms;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.UITypeEditors;

[AttributeUsage(AttributeTargets.Property)]
sealed class MultiSelectListAttribute(List<string> _list, char _sep) : Attribute(), PropertyBag.Helpers.ICombineableAttribute
{
	public readonly List<string> list = _list;
	public readonly char sep = _sep;
}

public class MultiSelectTypeEditor : UITypeEditor
{
	public static void setMultiSelectEditor(APropSpec propSpec, List<string> list, char sep)
	{
		propSpec.SetAttribute
		(
			new MultiSelectListAttribute(list, sep),
			new EditorAttribute(typeof(MultiSelectTypeEditor), typeof(UITypeEditor))
		);
	}

	public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext? context)
	{
		//use a value editor
		if (context?.PropertyDescriptor?.IsReadOnly != true)
			return UITypeEditorEditStyle.Modal;
		return UITypeEditorEditStyle.None;
	}

	public override object? EditValue(ITypeDescriptorContext? context, IServiceProvider provider, object? value)
	{
		// Without the attribute the value passes through unchanged.
		if (context?.PropertyDescriptor != null && context.PropertyDescriptor.Attributes[typeof(MultiSelectListAttribute)] is MultiSelectListAttribute sae)
		{
			string title = String.Empty;
			if (context.PropertyDescriptor != null)
			{
				title = context.PropertyDescriptor.DisplayName;
				// The dialog title gains the item's name when the descriptor wraps a named
				// property item.
				if (context.PropertyDescriptor is PropSpecDescriptor psd && psd.PropItem is PropertyBag.Helpers.INamedProperties np)
					title += ": " + np.Name;
			}

			List<string> preSelected = StringMultiSelectForm.GetItems(value as string, sae.sep, true);
			MultiSelectFromTreeForm smsf = new(title, title, sae.list, preSelected);
			if (GuiHelpers.ShowDialogEx(smsf) == DialogResult.OK)
			{
				// The comparison ignores order: equal counts and no newly chosen item mean nothing
				// changed, so the old value is kept. The join adds a space after the separator, so
				// ',' with a and b gives "a, b".
				if (preSelected.Count != smsf.SelectedObjects.Count || smsf.SelectedObjects.Any((s) => !preSelected.Contains(s)))
					return String.Join(sae.sep + " ", smsf.SelectedObjects);
			}
		}
		return value;
	}
}
