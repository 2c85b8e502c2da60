namespace QUARONEX.LibGo.WinForms.Helpers;

using System.Collections;
using System.ComponentModel;

/// <summary>
/// Orders items by the value one property descriptor reads from them. sortOrder 1 sorts
/// ascending, -1 descending. Nulls come first (ascending); values of the same comparable type
/// compare by their own comparison, others by their text.
/// </summary>
public class PropertyDescriptorComparer<T> : IComparer<T>
{
    private readonly PropertyDescriptor property;
    private readonly int sortOrder;

    public PropertyDescriptorComparer(PropertyDescriptor property, int sortOrder)
    {
        this.property = property;
        this.sortOrder = sortOrder;
    }

    public int Compare(T? x, T? y)
    {
        var a = x == null ? null : property.GetValue(x);
        var b = y == null ? null : property.GetValue(y);
        return sortOrder * compare(a, b);
    }

    private static int compare(object? a, object? b)
    {
        if (a == null || b == null)
        {
            return a == null ? (b == null ? 0 : -1) : 1;
        }

        if (a is IComparable ca && a.GetType() == b.GetType())
        {
            return ca.CompareTo(b);
        }

        return string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCulture);
    }
}
