/*
 * Formats TimeSpan values with the static Format, or with a TimeSpanFormatAttribute's format when
 * the property has one. Parsing is left to the inherited TimeSpanConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using QUARONEX.LibGo.PropertyBag.Attributes;

namespace QUARONEX.LibGo.PropertyBag.TypeConverter;

public class FormattedTimeSpanConverter : TimeSpanConverter
{
    public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, System.Type destinationType)
    {
        // Any value that is not a TimeSpan, null included, gives an empty string.
        if (value is not TimeSpan time)
        {
            return string.Empty;
        }

        // Determine display format
        string displayFormat = Format;
        TimeSpanFormatAttribute? attr = context?.PropertyDescriptor?.Attributes[typeof(TimeSpanFormatAttribute)] as TimeSpanFormatAttribute;
        if (attr != null)
        {
            displayFormat = attr.Format;
        }

        // Convert
        string output = time.ToString(displayFormat);
        // A zero F-style fraction prints nothing and leaves the escaped dot bare. So 2h 3m 4s
        // first comes out as 02:03:04. and is then trimmed to 02:03:04.
        if (displayFormat.EndsWith('F'))
        {
            output = output.TrimEnd('.');
        }
        // The default format has no day field, so whole days are prefixed to keep the value round-trippable.
        if (attr == null && time.Days != 0 && !displayFormat.Contains('d'))
        {
            output = time.Days.ToString(CultureInfo.InvariantCulture) + "." + output;
        }
        return output;
    }

    public static string Format = "hh\\:mm\\:ss\\.FFF";
}
