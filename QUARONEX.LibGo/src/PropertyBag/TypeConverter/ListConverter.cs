/*
 * Supplies drop-down choice lists for string, DateTime, Int32, Int16, Double, Single and Byte
 * properties, plus a display-only converter that joins list elements. Each typed list converter
 * keeps its base framework converter's parsing and formatting and only adds standard values, read
 * from a PropBagListAttribute on the property being edited. The three standard-value methods each
 * look the attribute up again through the context, so no state is kept between calls.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using QUARONEX.LibGo.PropertyBag.Attributes;

namespace QUARONEX.LibGo.PropertyBag.TypeConverter;

/// <summary>
/// Standard values for string properties. The other list converters below repeat this same pattern
/// on their own base converter.
/// </summary>
public class StringListConverter : StringConverter
{
    /// <summary>
    /// Requires a context that has a PropertyDescriptor, because both are dereferenced without a
    /// null check. A property without the attribute gets a fallback built from fixed arguments and
    /// an empty list. Its two flags then follow that attribute's constructor, and GetStandardValues
    /// returns an empty collection.
    /// </summary>
    private PropBagListAttribute getListAttribute(ITypeDescriptorContext? context)
    {
        PropBagListAttribute? attr = context.PropertyDescriptor.Attributes[typeof(PropBagListAttribute)] as PropBagListAttribute;
        if(attr == null)
            attr = new PropBagListAttribute(false, true, Array.Empty<object>());
        return attr;
    }

    public override bool GetStandardValuesSupported(ITypeDescriptorContext? context)
    {
        // Tells the caller whether to offer the list at all, using the attribute's showComboBox
        // flag.
        return getListAttribute(context).showComboBox;
    }

    public override bool GetStandardValuesExclusive(ITypeDescriptorContext? context)
    {
        // When this is false, text typed outside the list is still handled by the base
        // StringConverter.
        return getListAttribute(context).exclusiveValues;
    }

    public override StandardValuesCollection? GetStandardValues(ITypeDescriptorContext? context)
    {
        // The attribute's list is wrapped without conversion or filtering.
        return new StandardValuesCollection(getListAttribute(context).list);
    }
}

/// <summary>
/// Uses the same pattern as StringListConverter. Typed text is parsed by the base
/// DateTimeConverter, not with the DateWithTimeConverter formats.
/// </summary>
public class DateTimeListConverter : DateTimeConverter
{
    private PropBagListAttribute getListAttribute(ITypeDescriptorContext? context)
    {
        PropBagListAttribute? attr = context.PropertyDescriptor.Attributes[typeof(PropBagListAttribute)] as PropBagListAttribute;
        if(attr == null)
            attr = new PropBagListAttribute(false, true, Array.Empty<object>());
        return attr;
    }

    public override bool GetStandardValuesSupported(ITypeDescriptorContext? context)
    {
        return getListAttribute(context).showComboBox;
    }

    public override bool GetStandardValuesExclusive(ITypeDescriptorContext? context)
    {
        return getListAttribute(context).exclusiveValues;
    }

    public override StandardValuesCollection? GetStandardValues(ITypeDescriptorContext? context)
    {
        return new StandardValuesCollection(getListAttribute(context).list);
    }
}

/// <summary>
/// Uses the same pattern, and typed text is parsed by the base Int32Converter.
/// </summary>
public class Int32ListConverter : Int32Converter
{
    private PropBagListAttribute getListAttribute(ITypeDescriptorContext? context)
    {
        PropBagListAttribute? attr = context.PropertyDescriptor.Attributes[typeof(PropBagListAttribute)] as PropBagListAttribute;
        if(attr == null)
            attr = new PropBagListAttribute(false, true, Array.Empty<object>());
        return attr;
    }

    public override bool GetStandardValuesSupported(ITypeDescriptorContext? context)
    {
        return getListAttribute(context).showComboBox;
    }

    public override bool GetStandardValuesExclusive(ITypeDescriptorContext? context)
    {
        return getListAttribute(context).exclusiveValues;
    }

    public override StandardValuesCollection? GetStandardValues(ITypeDescriptorContext? context)
    {
        return new StandardValuesCollection(getListAttribute(context).list);
    }
}

/// <summary>
/// Uses the same pattern, and typed text is parsed by the base Int16Converter.
/// </summary>
public class Int16ListConverter : Int16Converter
{
    private PropBagListAttribute getListAttribute(ITypeDescriptorContext? context)
    {
        PropBagListAttribute? attr = context.PropertyDescriptor.Attributes[typeof(PropBagListAttribute)] as PropBagListAttribute;
        if(attr == null)
            attr = new PropBagListAttribute(false, true, Array.Empty<object>());
        return attr;
    }

    public override bool GetStandardValuesSupported(ITypeDescriptorContext? context)
    {
        return getListAttribute(context).showComboBox;
    }

    public override bool GetStandardValuesExclusive(ITypeDescriptorContext? context)
    {
        return getListAttribute(context).exclusiveValues;
    }

    public override StandardValuesCollection? GetStandardValues(ITypeDescriptorContext? context)
    {
        return new StandardValuesCollection(getListAttribute(context).list);
    }
}

/// <summary>
/// Uses the same pattern, and typed text is parsed by the base DoubleConverter.
/// </summary>
public class DoubleListConverter : DoubleConverter
{
    private PropBagListAttribute getListAttribute(ITypeDescriptorContext? context)
    {
        PropBagListAttribute? attr = context.PropertyDescriptor.Attributes[typeof(PropBagListAttribute)] as PropBagListAttribute;
        if(attr == null)
            attr = new PropBagListAttribute(false, true, Array.Empty<object>());
        return attr;
    }

    public override bool GetStandardValuesSupported(ITypeDescriptorContext? context)
    {
        return getListAttribute(context).showComboBox;
    }

    public override bool GetStandardValuesExclusive(ITypeDescriptorContext? context)
    {
        return getListAttribute(context).exclusiveValues;
    }

    public override StandardValuesCollection? GetStandardValues(ITypeDescriptorContext? context)
    {
        return new StandardValuesCollection(getListAttribute(context).list);
    }
}

/// <summary>
/// Uses the same pattern, and typed text is parsed by the base SingleConverter.
/// </summary>
public class FloatListConverter : SingleConverter
{
    private PropBagListAttribute getListAttribute(ITypeDescriptorContext? context)
    {
        PropBagListAttribute? attr = context.PropertyDescriptor.Attributes[typeof(PropBagListAttribute)] as PropBagListAttribute;
        if(attr == null)
            attr = new PropBagListAttribute(false, true, Array.Empty<object>());
        return attr;
    }

    public override bool GetStandardValuesSupported(ITypeDescriptorContext? context)
    {
        return getListAttribute(context).showComboBox;
    }

    public override bool GetStandardValuesExclusive(ITypeDescriptorContext? context)
    {
        return getListAttribute(context).exclusiveValues;
    }

    public override StandardValuesCollection? GetStandardValues(ITypeDescriptorContext? context)
    {
        return new StandardValuesCollection(getListAttribute(context).list);
    }
}

/// <summary>
/// Uses the same pattern, and typed text is parsed by the base ByteConverter.
/// </summary>
public class ByteListConverter : ByteConverter
{
    private PropBagListAttribute getListAttribute(ITypeDescriptorContext? context)
    {
        PropBagListAttribute? attr = context.PropertyDescriptor.Attributes[typeof(PropBagListAttribute)] as PropBagListAttribute;
        if(attr == null)
            attr = new PropBagListAttribute(false, true, Array.Empty<object>());
        return attr;
    }

    public override bool GetStandardValuesSupported(ITypeDescriptorContext? context)
    {
        return getListAttribute(context).showComboBox;
    }

    public override bool GetStandardValuesExclusive(ITypeDescriptorContext? context)
    {
        return getListAttribute(context).exclusiveValues;
    }

    public override StandardValuesCollection? GetStandardValues(ITypeDescriptorContext? context)
    {
        return new StandardValuesCollection(getListAttribute(context).list);
    }
}

/// <summary>
/// Conversion runs in the display direction only. ConvertFrom is not overridden, and
/// destinationType is ignored, so the result is always text.
/// </summary>
public class ListItemStringConverter : System.ComponentModel.TypeConverter
{
    public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, System.Type destinationType)
    {
        // Elements are joined using their own ToString, and a null element becomes empty text. A
        // list of 1, 2 and 3 shows as 1;2;3, and a null value yields an empty string.
        if(value is System.Collections.IList list)
        {
            return string.Join(";", list.Cast<object>());
        }
        return System.Convert.ToString(value);
    }
}
