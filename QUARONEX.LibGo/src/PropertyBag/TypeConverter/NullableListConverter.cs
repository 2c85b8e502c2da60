/*
 * Provides property-grid converters for nullable Int32, Int16, Double, Single, Byte and DateTime
 * that add a drop-down from the property's PropBagListAttribute. Parsing and formatting stay with
 * NullableConverter over the given nullable type, which turns an empty string into null and sends
 * other text through the underlying type's converter; only the three standard-values members are
 * overridden. The six classes repeat the same code and differ only in the type passed to the base
 * constructor.
 */
using System;
using System.ComponentModel;
using QUARONEX.LibGo.PropertyBag.Attributes;

namespace QUARONEX.LibGo.PropertyBag.TypeConverter;

/// <summary>
/// Same drop-down behaviour as StringListConverter, for nullable Int32 values.
/// </summary>
public class NullableInt32ListConverter : NullableConverter
{
    /// <summary>
    /// The nullable type given here decides which underlying converter parses typed text.
    /// </summary>
    public NullableInt32ListConverter() : base(typeof(int?))
    {
    }

    /// <summary>
    /// Looks the attribute up on each call, without caching; when the property carries none, a
    /// fresh attribute built with an empty object array is returned, so callers always get a
    /// non-null result.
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
        // Read from whichever attribute getListAttribute returned, including the fallback.
        return getListAttribute(context).showComboBox;
    }

    public override bool GetStandardValuesExclusive(ITypeDescriptorContext? context)
    {
        return getListAttribute(context).exclusiveValues;
    }

    public override StandardValuesCollection? GetStandardValues(ITypeDescriptorContext? context)
    {
        // With no attribute on the property, the list comes from the fallback attribute built
        // above.
        return new StandardValuesCollection(getListAttribute(context).list);
    }
}

/// <summary>
/// Same drop-down behaviour as StringListConverter, for nullable Int16 values.
/// </summary>
public class NullableInt16ListConverter : NullableConverter
{
    /// <summary>
    /// Typed text is parsed as a short, so values outside the Int16 range are rejected by the
    /// underlying converter rather than here.
    /// </summary>
    public NullableInt16ListConverter() : base(typeof(short?))
    {
    }

    /// <summary>
    /// Same lookup and fallback as the Int32 converter; a change to one copy has to be repeated in
    /// the other five.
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
/// Same drop-down behaviour as StringListConverter, for nullable Double values.
/// </summary>
public class NullableDoubleListConverter : NullableConverter
{
    /// <summary>
    /// Underlying parsing goes through the Double converter, using the culture the grid passes in.
    /// </summary>
    public NullableDoubleListConverter() : base(typeof(double?))
    {
    }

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

    /// <summary>
    /// Entries come from the attribute's list as stored; they are not converted to double here.
    /// </summary>
    public override StandardValuesCollection? GetStandardValues(ITypeDescriptorContext? context)
    {
        return new StandardValuesCollection(getListAttribute(context).list);
    }
}

/// <summary>
/// Same drop-down behaviour as StringListConverter, for nullable Float values.
/// </summary>
public class NullableFloatListConverter : NullableConverter
{
    /// <summary>
    /// float? is Single, so typed text goes through the Single converter.
    /// </summary>
    public NullableFloatListConverter() : base(typeof(float?))
    {
    }

    /// <summary>
    /// An attribute missing from the property yields the fallback built with an empty array rather
    /// than null.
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
/// Same drop-down behaviour as StringListConverter, for nullable Byte values.
/// </summary>
public class NullableByteListConverter : NullableConverter
{
    /// <summary>
    /// Typed text is parsed as a byte, so only 0 to 255, or an empty entry for null, is accepted.
    /// </summary>
    public NullableByteListConverter() : base(typeof(byte?))
    {
    }

    private PropBagListAttribute getListAttribute(ITypeDescriptorContext? context)
    {
        PropBagListAttribute? attr = context.PropertyDescriptor.Attributes[typeof(PropBagListAttribute)] as PropBagListAttribute;
        if(attr == null)
            attr = new PropBagListAttribute(false, true, Array.Empty<object>());
        return attr;
    }

    /// <summary>
    /// Whether a drop-down appears depends only on the attribute's showComboBox flag.
    /// </summary>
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
/// Same drop-down behaviour as StringListConverter, for nullable DateTime values.
/// </summary>
public class NullableDateTimeListConverter : NullableConverter
{
    /// <summary>
    /// Typed dates go through the DateTime converter, so their format follows the culture given by
    /// the grid.
    /// </summary>
    public NullableDateTimeListConverter() : base(typeof(DateTime?))
    {
    }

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
        // When this is true, the grid restricts input to the listed values; otherwise free text is
        // also allowed.
        return getListAttribute(context).exclusiveValues;
    }

    public override StandardValuesCollection? GetStandardValues(ITypeDescriptorContext? context)
    {
        return new StandardValuesCollection(getListAttribute(context).list);
    }
}
