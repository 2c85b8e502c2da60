/*
 * Converts in both directions through Convert.ToString and Convert.ChangeType, and both of these
 * use the current culture.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace QUARONEX.LibGo.PropertyBag.TypeConverter;

/// <summary>
/// Shows a List&lt;T&gt; (or any sequence of T) as semicolon-separated text and reads such text back into a new list.
/// </summary>
public class NumberListConverter<T> : System.ComponentModel.TypeConverter
{
    public override bool CanConvertTo(ITypeDescriptorContext? context, System.Type destinationType)
    {
        return destinationType == typeof(List<T>) || destinationType == typeof(string);
    }
    public override object ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, System.Type destinationType)
    {
        if(value is IEnumerable<T> list)
        {
            // Anything that is not an IEnumerable of T, null included, becomes an empty string.
            return string.Join(';', list.Select(a => Convert.ToString(a)));
        }
        return string.Empty;
    }

    public override bool CanConvertFrom(ITypeDescriptorContext? context, System.Type sourceType)
    {
        return sourceType == typeof(List<T>) || sourceType == typeof(string);
    }
    public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object value)
    {
        // An existing List<T> is returned as the same instance.
        if(value is List<T> list)
        {
            return list;
        }
        if(value is string str)
        {
            // Empty entries are dropped, so 1;;2 gives two elements and empty text gives an empty
            // list. An entry that ChangeType cannot convert throws, and no partial list is
            // returned.
            string[] strings = str.Split(';', StringSplitOptions.RemoveEmptyEntries);
            list = new List<T>(strings.Length);
            foreach (var item in strings)
            {
                list.Add((T)Convert.ChangeType(item, typeof(T)));
            }
            return list;
        }
        return null;
    }
}
