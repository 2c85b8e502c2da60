/*
 * Holds an editable list of value, name and color rows copied from a UniqueValueColors map, and
 * turns them back into such a map on demand. The constructor keeps the source map as a cache, and
 * Create returns that cache until SettingsChanged clears it. After a clear, Create builds a new
 * ordered map from the current rows, using the source's sorted flag. Code that edits rows must
 * call SettingsChanged before calling Create, as ApplyColorRamp does.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.WinForms.Helpers;

public class UniqueValueColorsSettings : List<UniqueValueColorSetting>
{
    private UniqueValueColors? valueColors;
    private readonly bool sorted;

    /// <summary>
    /// When both rows have no name, they are ordered by numeric value. Otherwise each side uses its
    /// name, or its value formatted with the invariant culture if the name is empty, and the two
    /// strings go to the logical string comparer. For example, value 5 with no name is compared as
    /// the string "5" against a named row.
    /// </summary>
    private static int CompareValues(UniqueValueColorSetting a, UniqueValueColorSetting b)
    {
        if (string.IsNullOrEmpty(a.Name) && string.IsNullOrEmpty(b.Name))
        {
            return a.Value.CompareTo(b.Value);
        }
        else
        {
            var astr = a.Name;
            if (string.IsNullOrEmpty(astr))
            {
                astr = a.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            var bstr = b.Name;
            if (string.IsNullOrEmpty(bstr))
            {
                bstr = b.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            return StringLogicalComparer.CompareCheckNumInvariant(astr, bstr);
        }
    }

    public UniqueValueColorsSettings(UniqueValueColors valueColors)
    {
        if (valueColors != null)
        {
            foreach (var kv in valueColors)
            {
                Add(new UniqueValueColorSetting(kv.Key, kv.Value.Name, kv.Value.Color));
            }
            this.valueColors = valueColors;
            // The sorted flag is copied from the source and passed on to the map that Create
            // rebuilds. Only sources that are not already sorted get re-sorted here.
            sorted = valueColors.Sorted;
            if (!sorted)
            {
                SortByValue();
            }
        }
    }

    public void SettingsChanged()
    {
        valueColors = null;
    }

    public void SortByValue()
    {
        Sort(CompareValues);
    }

    public UniqueValueColors Create()
    {
        if (valueColors == null)
        {
            var values = new OrderedListDictionary<double, ColorWithName>(Count);
            foreach (var n in this)
            {
                values.Add(n.Value, new ColorWithName(n.Color, n.Name));
            }
            valueColors = new UniqueValueColors(values, sorted);
        }
        return valueColors;
    }

    public void ApplyColorRamp(ColorRamp colorRamp)
    {
        for (var i = 0; i < Count; i++)
        {
            // Rows are spread evenly over the ramp from 0 to 1 by list position. With three rows
            // the positions are 0, 0.5 and 1.
            var color = colorRamp.getColor(i / ((double)(Count - 1)));
            this[i] = new UniqueValueColorSetting(this[i].Value, this[i].Name, color.ToARGB());
        }
        SettingsChanged();
    }

    public bool ContainsValue(double val)
    {
        for (var i = 0; i < Count; i++)
        {
            if (this[i].Value == val) { return true; }
        }
        return false;
    }
}
