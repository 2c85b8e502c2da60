/*
 * Shows any array as its elements joined with ';' and any other value through Convert.ToString.
 * Text is not converted back.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace QUARONEX.LibGo.PropertyBag.TypeConverter;

public class StringArrayConverter : System.ComponentModel.TypeConverter
{
    public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, System.Type destinationType)
    {
        if(value is Array array)
        {
            return string.Join(";", array.Cast<object>());
        }
        return Convert.ToString(value);
    }
}
