/*
 * Lets a property be edited through a fixed set of choices from an ILocalizedList named by a
 * LocalizedListAttribute. It converts between stored values and their display texts. The list is
 * looked up once and cached in the instance. Conversions fall back to the base TypeConverter when
 * no list is found.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using QUARONEX.LibGo.PropertyBag.Attributes;
using QUARONEX.LibGo.PropertyBag.Localization;

namespace QUARONEX.LibGo.PropertyBag.TypeConverter;

public class LocalizedListConverter : System.ComponentModel.TypeConverter
{
    private ILocalizedList? _list;

    private ILocalizedList? getList(ITypeDescriptorContext? context)
    {
        // The first call whose context carries the attribute fills the cache. Later calls return
        // the cached list without consulting their own context, so one instance serves a single
        // list. A context without a PropertyDescriptor throws here.
        if(_list == null && context != null)
        {
            LocalizedListAttribute? attr = context.PropertyDescriptor.Attributes[typeof(LocalizedListAttribute)] as LocalizedListAttribute;
            if (attr != null)
                _list = attr.List;
        }
        return _list;
    }

    public override bool GetStandardValuesSupported(ITypeDescriptorContext? context)
    {
        return true;
    }

    /// <summary>
    /// Always exclusive, so only the listed values are offered and free text is not.
    /// </summary>
    public override bool GetStandardValuesExclusive(ITypeDescriptorContext? context)
    {
        return true;
    }

    public override StandardValuesCollection? GetStandardValues(ITypeDescriptorContext? context)
    {
        ILocalizedList? list = getList(context);
        if (list != null)
        {
            var values = list.GetValues();
            return new StandardValuesCollection(values);
        }
        return null;
    }

    public override bool CanConvertFrom(ITypeDescriptorContext? context, System.Type sourceType)
    {
        return sourceType == typeof(string);
    }

    public override bool CanConvertTo(ITypeDescriptorContext? context, System.Type destinationType)
    {
        return destinationType == typeof(string);
    }

    public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object value)
    {
        if (value is string text)
        {
            ILocalizedList? list = getList(context);
            if (list != null)
            {
                return list.GetValue(text);
            }
        }
        // Non-string input, or a property with no list, goes to the base TypeConverter, which
        // cannot convert a plain string.
        return base.ConvertFrom(context, culture, value);
    }

    public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, System.Type destinationType)
    {
        if (value != null && destinationType == typeof(string))
        {
            ILocalizedList? list = getList(context);
            if (list != null)
            {
                return list.GetText(value);
            }
        }
        return base.ConvertTo(context, culture, value, destinationType);
    }
}
