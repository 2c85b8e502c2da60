/*
 * Lets a property grid offer and show lookup values: the property's LookUpListAttribute, found
 * through the descriptor context, supplies the drop-down flags, the list of values and the
 * display-name pairs used to convert in both directions.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using QUARONEX.LibGo.PropertyBag.Attributes;

namespace QUARONEX.LibGo.PropertyBag.TypeConverter;

/// <summary>
/// Offers the values of the property's LookUpListAttribute as a drop-down and shows each value by
/// its entry's DisplayName; a typed display name is turned back into its value.
/// </summary>
public class LookupListConverter : System.ComponentModel.TypeConverter
{
    /// <summary>
    /// Yields null when there is no context, no property descriptor or no such attribute, which
    /// every caller treats as having no list.
    /// </summary>
    private static LookUpListAttribute? getListAttribute(ITypeDescriptorContext? context)
    {
        return context?.PropertyDescriptor?.Attributes[typeof(LookUpListAttribute)] as LookUpListAttribute;
    }

    public override bool GetStandardValuesSupported(ITypeDescriptorContext? context)
    {
        return getListAttribute(context)?.showComboBox ?? false;
    }

    public override bool GetStandardValuesExclusive(ITypeDescriptorContext? context)
    {
        return getListAttribute(context)?.exclusiveValues ?? false;
    }

    public override StandardValuesCollection? GetStandardValues(ITypeDescriptorContext? context)
    {
        return new StandardValuesCollection(getListAttribute(context)?.values ?? []);
    }

    public override bool CanConvertFrom(ITypeDescriptorContext? context, Type sourceType)
    {
        return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
    }

    public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type destinationType)
    {
        var attr = getListAttribute(context);
        if (destinationType == typeof(string) && attr != null)
        {
            foreach (var entry in attr.lookUpEntries)
            {
                // The first entry whose Value equals the value wins, compared with object.Equals,
                // so a boxed 1 matches an entry value of 1; an unmatched value falls through to
                // the base converter.
                if (Equals(entry.Value, value))
                    return entry.DisplayName;
            }
        }
        return base.ConvertTo(context, culture, value, destinationType);
    }

    public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object value)
    {
        var attr = getListAttribute(context);
        if (value is string text && attr != null)
        {
            foreach (var entry in attr.lookUpEntries)
            {
                // The match is exact and case-sensitive; for an entry (1, "Red"), "Red" gives 1,
                // and "Blue" gives null when values are exclusive, otherwise the text "Blue".
                if (entry.DisplayName == text)
                    return entry.Value;
            }
            return attr.exclusiveValues ? null : text;
        }
        return base.ConvertFrom(context, culture, value);
    }
}
