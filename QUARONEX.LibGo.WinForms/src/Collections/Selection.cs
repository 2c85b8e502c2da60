using System.Collections;

namespace QUARONEX.LibGo.Collections;

/// <summary>
/// A set of selected items that keeps the order of selecting. Every method that changes it
/// returns how many items were added or removed and raises <see cref="SelectionChanged"/> when
/// that count is above zero.
/// </summary>
public class Selection<T> : IReadOnlyCollection<T>
{
    public readonly OrderedUniqueLinkedList<T> InternalList = new OrderedUniqueLinkedList<T>();

    public event EventHandler SelectionChanged;

    public int Count => InternalList.Count;

    public bool Contains(T item) => InternalList.Contains(item);

    public T GetFirst() => InternalList.GetFirst();

    public int ClearSelection()
    {
        int count = InternalList.Count;
        InternalList.Clear();
        return changed(count);
    }

    /// <summary>
    /// Without add, items not given are deselected first. A given item already selected is
    /// deselected when removeIfSelected is set (toggling), else it stays.
    /// </summary>
    public int SetSelection(bool add, bool removeIfSelected, IEnumerable<T> items)
    {
        var list = items?.ToList() ?? new List<T>();
        int count = 0;
        if (!add)
            count += removeAllBut(list);

        foreach (var item in list)
        {
            if (InternalList.Contains(item))
            {
                if (removeIfSelected && InternalList.Remove(item))
                    count++;
            }
            else if (InternalList.Add(item))
                count++;
        }
        return changed(count);
    }

    /// <summary>
    /// Makes the selection hold exactly the given items.
    /// </summary>
    public int UpdateSelection(IEnumerable<T> items)
    {
        var list = items?.ToList() ?? new List<T>();
        int count = removeAllBut(list);
        foreach (var item in list)
        {
            if (InternalList.Add(item))
                count++;
        }
        return changed(count);
    }

    public int RemoveFromSelection(IEnumerable<T> items)
    {
        int count = 0;
        foreach (var item in items)
        {
            if (InternalList.Remove(item))
                count++;
        }
        return changed(count);
    }

    private int removeAllBut(List<T> keep)
    {
        var keepSet = new HashSet<T>(keep);
        var remove = InternalList.Where(i => !keepSet.Contains(i)).ToList();
        foreach (var item in remove)
            InternalList.Remove(item);
        return remove.Count;
    }

    private int changed(int count)
    {
        if (count > 0)
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        return count;
    }

    public IEnumerator<T> GetEnumerator() => InternalList.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
