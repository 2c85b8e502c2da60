using System.Collections.Generic;

namespace QUARONEX.LibGo.Drawing.Vector;

/// <summary>
/// A list of named symbols of one kind (the default and the user's own), as
/// <see cref="SymbolLists"/> loads and saves them and the symbol dialogs offer them.
/// </summary>
public class SymbolList<T> : List<T> where T : BaseSymbolWithNameAndCategory
{
    /// <summary>
    /// Adds <paramref name="symbol"/>, unless <paramref name="checkDuplicates"/> is set and an
    /// equal symbol is already in the list; true if it was added.
    /// </summary>
    public bool Add(T symbol, bool checkDuplicates)
    {
        if (checkDuplicates && ContainsSymbol(symbol))
            return false;
        Add(symbol);
        return true;
    }

    /// <summary>
    /// True if a symbol equal to <paramref name="symbol"/> is in the list.
    /// </summary>
    public bool ContainsSymbol(T symbol)
    {
        return TryGetSymbol(symbol, out _);
    }

    /// <summary>
    /// Finds the list's own instance of a symbol equal to <paramref name="symbol"/>.
    /// </summary>
    public bool TryGetSymbol(T symbol, out T item)
    {
        int index = symbol == null ? -1 : FindIndex(s => s.Equals(symbol));
        item = index >= 0 ? this[index] : null;
        return index >= 0;
    }
}
