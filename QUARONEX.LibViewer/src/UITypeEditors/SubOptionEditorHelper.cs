/*
 * Lets the user choose the concrete type of a sub-option object and then edit its properties in a
 * modal property grid. Each entry in types pairs a display name with a type. With one entry no
 * choice is offered; otherwise a selection form opens with the current type preselected. A new
 * instance is created only when there is no value yet or the type changes, so re-editing keeps
 * existing settings.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using static QUARONEX.LibGo.PropertyBag.PropBag;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;

namespace QUARONEX.LibViewer.UITypeEditors
{
	public class SubOptionEditorHelper<T> where T : class
	{
		private readonly MapViewerManager main;
		private readonly Tuple<string, Type>[] types;
		private readonly Disposables disposables;

		public SubOptionEditorHelper(MapViewerManager main, Tuple<string, Type>[] types, string description, Disposables disposables)
		{
			this.main = main;
			this.types = types;
			Description = description;
			this.disposables = disposables;
		}

		public string Description { get; }

		public T EditValue(T value)
		{
			Type chosenType = null;

			// With one type, an existing value is kept and only a null value is created anew.
			if (types.Length == 1)
			{
				if (value == null)
					chosenType = types[0].Item2;
			}
			else
			{
				object currentType = null;
				Type oldType = null;

				if (value != null)
				{
					oldType = value.GetType();

					// This holds the matching tuple, not the Type, or null when the value's type
					// is not listed.
					currentType = types.FirstOrDefault(t => t.Item2 == oldType);
				}

				var form = new SelectObjectForm(Description, Description, types, currentType, "Item1");

				if (GuiHelpers.ShowDialogEx(form) == DialogResult.OK)
				{
					chosenType = ((Tuple<string, Type>)form.SelectedObject).Item2;

					// Picking the same type again keeps the existing object and its settings.
					if (value != null && oldType == chosenType)
						chosenType = null;
				}
				else
					return value;
			}

			if (chosenType != null)
			{
				// This needs a public parameterless constructor on the chosen type.
				value = (T)Activator.CreateInstance(chosenType);
			}

			// The value is non-null on every path that reaches here, since a missing value always
			// leads to a new instance.
			var subDisp = disposables.GetOrCreateSubDisposables(value);

			GuiHelpers.ShowDialogEx(new PropertyGridForm(Description, true, SubOptionEditorHelper.CreatePropBag(main, value, subDisp, '\t' + Description)));

			// The same object the grid edited is returned, even if it is unchanged.
			return value;
		}




	}
}
