/*
 * Property attribute that only carries a number format string.
 */
using System;
using QUARONEX.LibGo.PropertyBag.Helpers;

namespace QUARONEX.LibGo.PropertyBag.Attributes;

[AttributeUsage(AttributeTargets.Property)]
public sealed class NumberFormatAttribute(string format) : Attribute, ICombineableAttribute {
    public readonly string Format = format;
}
