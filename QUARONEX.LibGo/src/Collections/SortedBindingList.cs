using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace QUARONEX.LibGo.Collections;

/// <summary>
/// A binding list that a grid can sort by clicking a column header: the items are sorted by the
/// values of the column's property, items whose values are not comparable keep their order.
/// </summary>
public class SortedBindingList<T> : BindingList<T>
{
	private bool isSorted;
	private PropertyDescriptor? sortProperty;
	private ListSortDirection sortDirection;

	public SortedBindingList()
	{
	}

	public SortedBindingList(IList<T> list)
		: base(list)
	{
	}

	protected override bool SupportsSortingCore => true;

	protected override bool IsSortedCore => isSorted;

	protected override PropertyDescriptor? SortPropertyCore => sortProperty;

	protected override ListSortDirection SortDirectionCore => sortDirection;

	protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
	{
		// List.Sort is not stable, so equal values keep their order through the original index.
		var keyed = new List<(T Item, int Index)>(Items.Count);
		for (var i = 0; i < Items.Count; i++)
			keyed.Add((Items[i], i));

		var sign = direction == ListSortDirection.Ascending ? 1 : -1;
		keyed.Sort((a, b) =>
		{
			var c = compare(a.Item == null ? null : prop.GetValue(a.Item), b.Item == null ? null : prop.GetValue(b.Item));
			return c != 0 ? sign * c : a.Index.CompareTo(b.Index);
		});

		// Writing the underlying list raises no events; one Reset is raised below.
		for (var i = 0; i < keyed.Count; i++)
			Items[i] = keyed[i].Item;

		sortProperty = prop;
		sortDirection = direction;
		isSorted = true;
		OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
	}

	protected override void RemoveSortCore()
	{
		isSorted = false;
		sortProperty = null;
	}

	/// <summary>
	/// Nulls first; values of the same comparable type by their own comparison, others by their
	/// text.
	/// </summary>
	private static int compare(object? a, object? b)
	{
		if (a == null || b == null)
			return a == null ? (b == null ? 0 : -1) : 1;
		if (a is IComparable ca && a.GetType() == b.GetType())
			return ca.CompareTo(b);
		return string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCulture);
	}
}
