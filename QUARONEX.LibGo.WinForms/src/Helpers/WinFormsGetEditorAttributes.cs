/*
 * Supplies the WinForms date-time editor and type converter attributes through
 * IGetEditorAttributes, so property grids get a date-time picker and date-with-time conversion.
 */
using System.ComponentModel;
using System.Drawing.Design;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.TypeConverter;
using QUARONEX.LibGo.WinForms.UITypeEditors;

namespace QUARONEX.LibGo.WinForms.Helpers;

public class WinFormsGetEditorAttributes : IGetEditorAttributes
{
	public EditorAttribute GetDateTimeEditorAttribute()
	{
		return new EditorAttribute(typeof(DateTimePickerEditor), typeof(UITypeEditor));
	}

	public TypeConverterAttribute GetDateTimeTypeConverterAttribute()
	{
		return new TypeConverterAttribute(typeof(DateWithTimeConverter));
	}
}
