using System;
using System.ComponentModel;
using System.Globalization;

namespace QUARONEX.LibGo.PropertyBag.TypeConverter;

/// <summary>
/// Display only: any value is shown through Convert.ToString, so null shows as empty text.
/// </summary>
public class StringObjectConverter : System.ComponentModel.TypeConverter
{
    public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, System.Type destinationType)
    {
        return Convert.ToString(value);
    }
}
