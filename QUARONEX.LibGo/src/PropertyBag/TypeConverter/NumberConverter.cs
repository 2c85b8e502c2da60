/*
 * Formats float and double values with the format from a NumberFormatAttribute. Any other value,
 * or a missing or blank format, is returned unchanged rather than as a string.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using QUARONEX.LibGo.PropertyBag.Attributes;

namespace QUARONEX.LibGo.PropertyBag.TypeConverter;

public class NumberConverter : System.ComponentModel.TypeConverter
{
    public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, System.Type destinationType)
    {
      // Determine format attribute
      string? displayFormat = null;

      if (context?.PropertyDescriptor?.Attributes[typeof(NumberFormatAttribute)] is NumberFormatAttribute attr)
      {
        displayFormat = attr.Format;
      }

      // Convert
      if (string.IsNullOrWhiteSpace(displayFormat))
      {
        return value;
      }

      if (value is float f)
      {
        // Formatting uses the current culture, so 3.14159 with format F2 shows as 3.14, or as 3,14
        // under a culture with a comma decimal.
        return f.ToString(displayFormat);
      }
      if (value is double d)
      {
        return d.ToString(displayFormat);
      }

      return value;
    }
}
