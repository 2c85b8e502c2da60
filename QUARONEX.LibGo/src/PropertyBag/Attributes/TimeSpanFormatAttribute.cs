/*
 * Property attribute carrying a TimeSpan custom format string.
 */
using System;
using QUARONEX.LibGo.PropertyBag.Helpers;

namespace QUARONEX.LibGo.PropertyBag.Attributes;

[AttributeUsage(AttributeTargets.Property)]
public sealed class TimeSpanFormatAttribute(string format) : Attribute, ICombineableAttribute {
    /// <summary>
    /// Colons and the dot are backslash-escaped because TimeSpan custom formats need literal
    /// characters escaped.
    /// </summary>
    public const string TimeSpanFFormat = @"hh\:mm\:ss\.FFF";
    public const string TimeSpanSFormat = @"hh\:mm\:ss";
    public const string TimeSpanMFormat = @"hh\:mm";

    public readonly string Format = format;
}
