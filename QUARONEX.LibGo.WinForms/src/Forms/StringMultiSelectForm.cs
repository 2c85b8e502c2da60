namespace QUARONEX.LibGo.WinForms.Forms;

/// <summary>
/// Multiple strings kept in one text, joined by a separator (e.g. "a; b; c"). Only the parsing
/// of such a text is used (MultiSelectTypeEditor reads the items to preselect from it).
/// </summary>
public static class StringMultiSelectForm
{
    /// <summary>
    /// Splits <paramref name="value"/> at <paramref name="separator"/>; with trim, the spaces
    /// around each item are dropped. Empty items are left out, and null gives an empty list.
    /// </summary>
    public static List<string> GetItems(string? value, char separator, bool trim)
    {
        var items = new List<string>();
        if (value == null)
        {
            return items;
        }

        foreach (var part in value.Split(separator))
        {
            var item = trim ? part.Trim() : part;
            if (item.Length > 0)
            {
                items.Add(item);
            }
        }

        return items;
    }
}
