/*
 * Property attribute holding look-up entries, combo-box and exclusivity flags, and a list of the
 * entries' values precomputed in entry order.
 */
using System.Collections.Generic;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Helpers;

namespace QUARONEX.LibGo.PropertyBag.Attributes;

using System;

[AttributeUsage(AttributeTargets.Property)]
public sealed class LookUpListAttribute : Attribute, ICombineableAttribute {
    public readonly bool showComboBox;
    public readonly bool exclusiveValues;
    public readonly ICollection<LookUpEntry> lookUpEntries;
    public readonly List<object> values;

    public LookUpListAttribute(bool _showComboBox, bool _exclusiveValues, ICollection<LookUpEntry> _lookUpEntries) {
        showComboBox = _showComboBox;
        exclusiveValues = _exclusiveValues;
        lookUpEntries = _lookUpEntries;
        // Count is read here, so a null entry collection throws; duplicate values are copied as
        // they come.
        values = new List<object>(lookUpEntries.Count);

        foreach (var entry in lookUpEntries)
            values.Add(entry.Value);
    }
}
