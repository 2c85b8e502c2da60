/*
 * Internal property attribute that attaches a ready-made localized value list to a property.
 */
using System;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;

namespace QUARONEX.LibGo.PropertyBag.Attributes;

[AttributeUsage(AttributeTargets.Property)]
internal sealed class LocalizedListAttribute(ILocalizedList list) : Attribute, ICombineableAttribute {
    public readonly ILocalizedList List = list;
}
