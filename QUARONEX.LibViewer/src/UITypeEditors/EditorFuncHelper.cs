/*
 * Builds delegates that take a property's current value, prompt for text under the given title,
 * and return the value to store. Strings are kept as typed, and numeric types, including nullable
 * numerics, are converted to the item type. Any other type is rejected when the delegate is
 * created rather than when it runs.
 */
using System;
using QUARONEX.LibGo.Helpers;
using static QUARONEX.LibGo.PropertyBag.PropBag;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;

namespace QUARONEX.LibViewer.UITypeEditors
{
	public static class EditorFuncHelper
	{
		/// <summary>
		/// The type is checked once here, so a delegate for an unsupported type is never returned.
		/// A nullable such as int? passes on its underlying type.
		/// </summary>
		public static Func<object,object> CreateEditorFunc(string title, Type itemType)
		{
			if (itemType == typeof(string))
			{
				return createStringEditorFunc(title);
			}
			else if (itemType.IsNumber() || itemType.IsNullable() && Nullable.GetUnderlyingType(itemType).IsNumber())
			{
				return obj => {
					// obj?.ToString() gives a null default text when there is no current value.
					string value = GuiHelpers.GetUserString(title, obj?.ToString());

					// A cancelled prompt keeps the old object.
					return value == null ? obj : value.ChangeTypeEx(itemType);
				};
			}
			else
				throw new NotSupportedException($"Generic EditorFunc not supported for Type: {itemType}");
		}


		private static Func<object, object> createStringEditorFunc(string title)
		{
			// A cancelled prompt keeps the old object, as in the numeric editor.
			return obj => GuiHelpers.GetUserString(title, obj as string) ?? obj;
		}
	}
}
