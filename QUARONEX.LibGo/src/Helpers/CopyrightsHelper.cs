namespace QUARONEX.LibGo.Helpers;

public class CopyrightsHelper
{
    public static string[] SplitCopyrights(string copyright)
    {
        return string.IsNullOrEmpty(copyright)
            ? null
            : copyright.Split(copyrightSplitChars, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
    }

    /// <summary>
    /// Both separators are treated alike, so "A; B, C" yields three entries.
    /// </summary>
    internal static char[] copyrightSplitChars = [ ',', ';' ];

    public class CopyrightCounter
    {
        public int Count = 1;
    }
    /// <summary>
    /// Keys compare case-insensitively, so "ACME" and "Acme" share one counter. The spelling that
    /// is added first is kept as the key.
    /// </summary>
    private readonly Dictionary<string, CopyrightCounter> copyrightsDict = new(StringComparer.OrdinalIgnoreCase);

    public void Clear()
    {
        copyrightsDict.Clear();
    }

    public void SplitAndAddCopyrights(string copyright)
    {
        var arr = SplitCopyrights(copyright);
        if (arr != null)
        {
            AddCopyrights(arr);
        }
    }

    public void AddCopyright(string copyright)
    {
        if (copyrightsDict.TryGetValue(copyright, out var counter))
        {
            ++counter.Count;
        }
        else
        {
            // A new counter starts at 1, which counts this first occurrence.
            copyrightsDict.Add(copyright, new CopyrightsHelper.CopyrightCounter());
        }
    }

    public void AddCopyrights(string[] copyrights)
    {
        foreach (var c in copyrights)
        {
            AddCopyright(c);
        }
    }

    public ICollection<string> GetCopyrights()
    {
        return copyrightsDict.Keys;
    }

    public string GetSortedCombinedCopyrights()
    {
        if (copyrightsDict.Count > 0)
        {
            // Entries are ordered by count descending, then by key. For example, adding "B, a; A"
            // gives "a" a count of 2 and "B" a count of 1, so the result is "a, B".
            return string.Join(", ", copyrightsDict.OrderByDescending(p => p.Value.Count).ThenBy(p => p.Key).Select(p => p.Key));
        }
        return null;
    }
}
