/*
 * Opens a modal editor form for an EventualXml<T> and returns whatever the form holds as its
 * edited item. It exposes this as an object-to-object delegate for callers that know the item type
 * only at run time. The non-generic GetEditorFunc passes the runtime Type to the generic overload
 * through Generics.Call.
 */
using System;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.UITypeEditors
{
	public class EventualXmlEditorHelper<T> where T : class, new()
	{
		public EventualXmlEditorHelper(string description)
		{
			Description = description;
		}





		public string Description { get; }



		public EventualXml<T> EditValue(EventualXml<T> value)
		{
			EventualXml<T> obj = value;

			var form = new EventualXmlEditorForm<T>(Description, obj);

			// The dialog result is ignored, so how a cancel affects EditedItem is left to the
			// form.
			GuiHelpers.ShowDialogEx(form);

			return form.EditedItem;
		}
	}

	public static class EventualXmlEditorHelper
	{
		public static Func<object, object> GetEditorFunc(Type type, string displayName)
		{
			return (Func<object, object>)Generics.Call<string, Func<object, object>>(GetEditorFunc<object>, displayName, new[] { type });
		}



		public static Func<object, object> GetEditorFunc<T>(string displayName) where T : class, new()
		{
			var helper = new EventualXmlEditorHelper<T>(displayName);

			// A value that is not an EventualXml<T> reaches the form as null.
			return obj => helper.EditValue(obj as EventualXml<T>);
		}
	}
}
