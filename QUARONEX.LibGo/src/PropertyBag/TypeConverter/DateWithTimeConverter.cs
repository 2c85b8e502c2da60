/*
 * Formats DateTime values as text and parses text back. The format and DateTimeKind come from a
 * DateTimeFormatAttribute on the property, or from the shared static defaults when the property
 * has none. ConvertTo may shift the value between UTC and local time before formatting.
 * ConvertFrom tries an exact parse first and then falls back to a culture-based parse.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using QUARONEX.LibGo.PropertyBag.Attributes;

namespace QUARONEX.LibGo.PropertyBag.TypeConverter;

public class DateWithTimeConverter : System.ComponentModel.DateTimeConverter
{
    /// <summary>
    /// Any value that is not a DateTime, null included, yields an empty string. The culture
    /// argument is not used, because the final ToString formats with the current culture.
    /// </summary>
    public override object ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, System.Type destinationType)
    {
        DateTime convertDTime;

        if (value is DateTime time)
        {
            convertDTime = time;
        }
        else
        {
            return string.Empty;
        }

        // Default format process
        string displayFormat = DefaultFormat;
        DateTimeKind displayKind = DefaultDateTimeKind;

        // Determine format attribute
        DateTimeFormatAttribute? attr = context?.PropertyDescriptor?.Attributes[typeof(DateTimeFormatAttribute)] as DateTimeFormatAttribute;
        if (attr != null)
        {
            displayFormat = attr.Format;
            displayKind = attr.DateTimeKind;
        }

        // Convert
        if (convertDTime.Kind != displayKind && convertDTime.Kind != DateTimeKind.Unspecified && displayKind != DateTimeKind.Unspecified)
        {
            if (displayKind == DateTimeKind.Utc)
            {
                convertDTime = convertDTime.ToUniversalTime();
            }
            else if (displayKind == DateTimeKind.Local)
            {
                convertDTime = convertDTime.ToLocalTime();
            }
        }

        return convertDTime.ToString(displayFormat);
    }

    public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object value)
    {
        // Determine format attribute
        string inputFormat = DefaultFormat;
        DateTimeKind inputKind = DefaultDateTimeKind;

        DateTimeFormatAttribute? attr = context?.PropertyDescriptor?.Attributes[typeof(DateTimeFormatAttribute)] as DateTimeFormatAttribute;
        if (attr != null)
        {
            inputFormat = attr.Format;
            inputKind = attr.DateTimeKind;
        }

        // Convert
        if (value is string input && !string.IsNullOrWhiteSpace(input))
        {
            input = input.Trim();

            // A Utc input kind makes text without a zone read as UTC, and the result carries Kind
            // Utc. Every other kind, Unspecified included, reads such text as local time.
            DateTimeStyles style = DateTimeStyles.AllowWhiteSpaces;
            if (inputKind == DateTimeKind.Utc)
            {
                style = style | DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal;
            }
            else
            {
                style = style | DateTimeStyles.AssumeLocal;
            }

            // On failure, Parse uses the caller's culture, or the current culture when none is
            // given, and throws FormatException on text it cannot read.
            if (!DateTime.TryParseExact(input, inputFormat, CultureInfo.InvariantCulture, style, out DateTime d))
            {
                DateTimeFormatInfo? dtInfo = null;
                if (culture != null)
                {
                    dtInfo = culture.GetFormat(typeof(DateTimeFormatInfo)) as DateTimeFormatInfo;
                }

                if (dtInfo != null)
                {
                    d = DateTime.Parse(input, dtInfo, style);
                }
                else
                {
                    d = DateTime.Parse(input, culture);
                }
            }

            return d;
        }

        // If type is DateTime then do not return null
        if (context?.PropertyDescriptor?.PropertyType != typeof(DateTime))
        {
            return null;
        }

        // When date input value is null or empty
        return DateTime.MinValue;
    }

    /// <summary>
    /// These are mutable statics shared by every instance, so changing them alters conversions for
    /// all properties without the attribute.
    /// </summary>
    public static string      DefaultFormat       = "yyyy-MM-dd HH:mm:ss.FFF";
    public static DateTimeKind DefaultDateTimeKind = DateTimeKind.Unspecified;
}
