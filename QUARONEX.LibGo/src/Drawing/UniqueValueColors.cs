using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Xml;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Drawing;

/// <summary>
/// Represents a color value with an optional name.
/// Covers both explicit colors (as used in importing CLR files, with <c>Name == null</c>) and named colors.
/// </summary>
/// <param name="color">Color</param>
/// <param name="name">optional name</param>
public readonly struct ColorWithName(ARGB color, string? name = null)
{
    public readonly ARGB Color = color;
    public readonly string? Name = name;
}

/// <summary>
/// Represents a collection of unique value colors with optional sorting and export capabilities. <br/>
/// This class contains an <see cref="OrderedListDictionary{TKey,TValue}"/>, and adds save/load functionality. <br/>
/// Instances can be loaded e.g. with <see cref="LoadFromClrFile"/> or <see cref="ImportFromXml"/>.
/// </summary>
public class UniqueValueColors : IXmlExportable, IEnumerable<KeyValuePair<double, ColorWithName>>
{
    /// <summary>
    /// Use this to create a deep copy
    /// </summary>
    /// <param name="uniqueValueColors">instance to copy, can be null</param>
    /// <returns>a new instance which is a deep copy of <paramref name="uniqueValueColors"/>, or null if it was null</returns>
    [return: NotNullIfNotNull("uniqueValueColors")]
    public static UniqueValueColors? CreateCopy(UniqueValueColors? uniqueValueColors)
    {
        // Null in gives null out.
        if (uniqueValueColors == null)
            return null;
        OrderedListDictionary<double, ColorWithName> colorsCpy = new(uniqueValueColors.Colors.Count);
        // ColorWithName is a struct holding only an ARGB value and an immutable string, so copying
        // each value is enough for a deep copy.
        foreach (var kvp in uniqueValueColors.Colors.EnumeratePairs())
            colorsCpy.Add(kvp.Key, kvp.Value);
        return new(colorsCpy, uniqueValueColors.Sorted);
    }

    /// <summary>
    /// Each line holds value, R, G, B and an optional alpha. Fields are separated by spaces or
    /// tabs, or by commas if the first line contains one; that choice applies to the whole file.
    /// </summary>
    public static UniqueValueColors LoadFromClrFile(string clrFile)
    {
        OrderedListDictionary<double, ColorWithName> colors = new();
        using (var handler = FS.OpenFile(clrFile))
        using (StreamReader sr = new(handler.Stream))
        {
            string? line = sr.ReadLine();
            char splitChar = ' ';
            if (line != null && line.Contains(",")) splitChar = ',';
            while (line != null)
            {
                // Tabs become spaces before splitting. With a comma separator, leftover spaces
                // stay in the fields and are accepted by the numeric parsers.
                string[] parts = line.Replace("\t", " ").Split(new[] { splitChar }, StringSplitOptions.RemoveEmptyEntries);
                // A blank line leaves no parts and throws here; an empty file yields an empty
                // table.
                var value = double.Parse(parts[0], CultureInfo.InvariantCulture);
                byte alpha = 255;
                // Alpha defaults to 255 when there is no fifth field; fields after the fifth are
                // ignored.
                if (parts.Length > 4)
                    alpha = byte.Parse(parts[4], CultureInfo.InvariantCulture);
                // Components outside 0–255 make byte.Parse throw.
                ARGB color = new(alpha, byte.Parse(parts[1], CultureInfo.InvariantCulture), byte.Parse(parts[2], CultureInfo.InvariantCulture), byte.Parse(parts[3], CultureInfo.InvariantCulture));
                colors.Add(value, new(color, null));
                line = sr.ReadLine();
            }
        }
        // Marked as sorted without sorting, so file order is taken as the sorted order.
        return new(colors, true);
    }

    private readonly OrderedListDictionary<double, ColorWithName> Colors;

    public readonly bool Sorted;

    public int ColorCount => Colors.Count;

    public ICollection<double> Keys => Colors.Keys;

    /// <summary>
    /// Compares by name, or by the numeric value if no name is present.
    /// </summary>
    private static int CompareNameOrValues(Tuple<double, string?> a, Tuple<double, string?> b)
    {
        // Two unnamed entries compare numerically. An empty name counts as no name.
        if (string.IsNullOrEmpty(a.Item2) && string.IsNullOrEmpty(b.Item2))
            return a.Item1.CompareTo(b.Item1);

        // In a mixed comparison the value is formatted with the invariant culture and compared
        // logically against the name. For example, unnamed 10 becomes "10".
        var aText = string.IsNullOrEmpty(a.Item2) ? a.Item1.ToString(CultureInfo.InvariantCulture) : a.Item2;
        var bText = string.IsNullOrEmpty(b.Item2) ? b.Item1.ToString(CultureInfo.InvariantCulture) : b.Item2;
        return StringLogicalComparer.CompareCheckNumInvariant(aText, bText);
    }

    /// <summary>
    /// Enumerates SORTED keys
    /// </summary>
    public IEnumerable<double> EnumerateSortedKeys()
    {
        // When Sorted is set, the stored order is returned as is; otherwise a snapshot is sorted
        // by name or value.
        if (Sorted)
            return Colors.Keys;
        var keysValues = Colors.EnumeratePairs().Select(p => Tuple.Create(p.Key, p.Value.Name)).ToArray();
        Array.Sort(keysValues, CompareNameOrValues);
        return keysValues.Select(p => p.Item1);
    }

    /// <summary>
    /// Enumerates sorted pairs
    /// </summary>
    public IEnumerable<KeyValuePair<double, ColorWithName>> EnumerateSorted()
    {
        foreach (var value in EnumerateSortedKeys())
            yield return new(value, Colors[value]);
    }

    /// <summary>
    /// Creates a new sorted instance with the same data with the order of <paramref name="sortedValues"/>, extend with own data if items are missing
    /// </summary>
    public UniqueValueColors CreateSorted(IEnumerable<double> sortedValues)
    {
        // Values not present here are skipped.
        OrderedListDictionary<double, ColorWithName> colorsSorted = new(Colors.Count);
        foreach (double v in sortedValues)
        {
            if (Colors.TryGetValue(v, out ColorWithName value))
                colorsSorted.Add(v, value);
        }
        // Entries not mentioned in sortedValues are appended in their stored order.
        foreach (KeyValuePair<double, ColorWithName> kv in Colors.EnumeratePairs())
        {
            if (!colorsSorted.ContainsKey(kv.Key)) // don't throw away missing values
                colorsSorted.Add(kv.Key, kv.Value);
        }

        return new(colorsSorted, true);
    }

    public ColorWithName this[double key] => Colors[key];

    public UniqueValueColors()
    {
        Colors = new();
    }

    public UniqueValueColors(OrderedListDictionary<double, ColorWithName> colors, bool sorted)
    {
        // The passed dictionary is used directly, not copied, so later changes by the caller show
        // up in this instance.
        Colors = colors;
        Sorted = sorted;
    }

    public void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
    {
        XmlDocument doc = xmlNode.OwnerDocument;
        // Sorted goes on the parent node, followed by one Class element per entry in stored order.
        XmlHelper.exportAttribute(exportSettings, doc, xmlNode, nameof(Sorted), Sorted);
        foreach (var pair in Colors.EnumeratePairs())
        {
            XmlNode classNode = doc.CreateElement("Class");
            XmlHelper.exportAttribute(exportSettings, doc, classNode, "Value", pair.Key);
            // Name is written only when non-null, so an empty name survives a round trip but null
            // stays absent.
            if (pair.Value.Name != null)
                XmlHelper.exportAttribute(exportSettings, doc, classNode, "Name", pair.Value.Name);

            XmlHelper.exportToNode(exportSettings, classNode, pair.Value.Color.ToColor());
            xmlNode.AppendChild(classNode);
        }
    }

    public static UniqueValueColors? ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
    {
        // A node with no children, or whose first child is text, yields null instead of an empty
        // table.
        bool xmlNodeOk = xmlNode.HasChildNodes && xmlNode.FirstChild.NodeType != XmlNodeType.Text;

        if (xmlNodeOk)
        {
            OrderedListDictionary<double, ColorWithName> colors = new(xmlNode.ChildNodes.Count);
            foreach (XmlNode n in xmlNode.ChildNodes)
            {
                double value = 0;
                XmlHelper.importAttribute(importSettings, n, "Value", ref value, errorLogger);
                // Black is the fallback passed in before reading the color.
                Color color = Color.Black;
                XmlHelper.TryGetValueFromXml(importSettings, n, ref color, errorLogger);
                string? name = null;
                XmlHelper.importOptionalAttribute(importSettings, n, "Name", ref name, errorLogger);
                colors.Add(value, new(new(color), name));
            }

            bool sorted = false;
            // Sorted is read from the parent node and stays false when absent.
            XmlHelper.importOptionalAttribute(importSettings, xmlNode, "Sorted", ref sorted, errorLogger);
            return new(colors, sorted);
        }

        return null;
    }

    public override string ToString() => "(" + Colors.Count + " " + ResLibGoStrings.Unique_Values + ")";

    public bool ContainsKey(double key) => Colors.ContainsKey(key);

    public bool TryGetValue(double key, out ColorWithName color) => Colors.TryGetValue(key, out color);

    public bool TryGetColor(double key, out ARGB color)
    {
        var found = Colors.TryGetValue(key, out ColorWithName color1);
        // On a miss, color is the default ARGB value.
        color = color1.Color;
        return found;
    }

    public IEnumerator<KeyValuePair<double, ColorWithName>> GetEnumerator() => Colors.EnumeratePairs().GetEnumerator();

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public void Add(double key, ColorWithName colorWithName)
    {
        Colors.Add(key, colorWithName);
    }

    public void Clear()
    {
        Colors.Clear();
    }

    public bool Remove(double key)
    {
        return Colors.Remove(key);
    }

    public void SetValue(double key, ColorWithName value)
    {
        Colors[key] = value;
    }
}
