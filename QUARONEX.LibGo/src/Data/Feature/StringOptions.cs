/*
 * Case-insensitive key/value options extended by copying, so AddIfNew never changes an existing
 * instance; ToStringArray renders them as "key=value" strings.
 */
using System.Collections.Generic;

namespace QUARONEX.LibGo.Data.Feature;

public class StringOptions
{
    private readonly Dictionary<string, string> dict = new(System.StringComparer.OrdinalIgnoreCase);
    public static StringOptions? AddIfNew(StringOptions? options, string key, string value)
    {
        // An existing key in any casing keeps its old value and the same instance is returned.
        // Otherwise a copy with the new pair is made; for example, null plus ("A","1") gives a set
        // holding only A=1.
        if (options != null && options.TryGetValue(key, out string? oldValue))
        {
            return options;
        }

        var ret = new StringOptions();
        if (options != null)
        {
            foreach (var i in options.dict)
            {
                ret.dict.Add(i.Key, i.Value);
            }
        }
        ret.dict.Add(key, value);

        return ret;
    }

    public bool TryGetValue(string key, out string? value)
    {
        return dict.TryGetValue(key, out value);
    }

    public string[]? ToStringArray()
    {
        // An empty set gives null rather than an empty array.
        if (dict.Count == 0) return null;

        string[] ret = new string[dict.Count];
        int idx = 0;
        foreach (var i in dict)
        {
            ret[idx++] = i.Key + "=" + i.Value;
        }

        return ret;
    }
}
