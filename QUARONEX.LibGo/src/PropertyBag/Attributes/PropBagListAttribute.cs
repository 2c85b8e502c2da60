/*
 * Internal property attribute holding a plain collection of allowed values plus combo-box and
 * exclusivity flags; LocalizedEnums uses that collection to narrow enum choices.
 */
using System;
using System.Collections;
using QUARONEX.LibGo.PropertyBag.Helpers;

namespace QUARONEX.LibGo.PropertyBag.Attributes;

[AttributeUsage(AttributeTargets.Property)]
internal sealed class PropBagListAttribute(bool showComboBox, bool exclusiveValues, ICollection list) : Attribute, ICombineableAttribute {
    public readonly bool showComboBox = showComboBox;
    public readonly bool exclusiveValues = exclusiveValues;
    public readonly ICollection list = list;
}
