using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Xml;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;

namespace QUARONEX.LibGo.Data.Feature;

/// <summary>
/// Maps a <see cref="DataColumn"/> to a property of an XML element.
/// </summary>
/// <remarks>
/// The <see cref="Property"/> array names the XML elements, from the document's root element, including locAtt elements.
/// </remarks>
public class EOLiColumnMapping
{
    /// <summary>
    /// Prefixes are tried in this order and each match is stripped in turn, so a name keeps only
    /// the part below these wrapper groups; both plain and "ns2:" forms are listed because either
    /// namespace prefix can occur.
    /// </summary>
    private static readonly string[] RemoveFromColumnNames =
    [
        "addInfo.locAtt.",
        "dataIdInfo.",
        "contInfo.",
        "dqInfo.",
        "ns2:addInfo.ns2:locAtt.",
        "ns2:dataIdInfo.",
        "ns2:contInfo.",
        "ns2:dqInfo."
    ];

    /// <summary>
    /// Gets the column mappings for an XML element.
    /// </summary>
    public static EOLiColumnMapping[] GetColumnMappings(XmlNode rootElement)
    {
        // Returns null for a missing or childless root and when no column is found, so callers
        // must check for null as well as an empty array.
        if (rootElement != null && rootElement.ChildNodes.Count > 0)
        {
            Dictionary<string, EOLiColumnMapping> mappings = new(StringComparer.InvariantCultureIgnoreCase);
            List<string> propertyPath = [];
            // Mappings are built from the first child only, which acts as the template row;
            // elements found only in later siblings get no column.
            AddColumnMappings(mappings, propertyPath, rootElement.FirstChild); // Add: skip document node

            if (mappings.Count > 0) return mappings.Values.ToArray();
        }

        return null;
    }

    private static void AddColumnMappings(Dictionary<string, EOLiColumnMapping> mappings, List<string> propertyPath, XmlNode xmlElement)
    {
        // Only element children are visited; text or comment nodes mixed in among elements
        // are skipped.
        foreach (XmlElement el in xmlElement.ChildNodes.OfType<XmlElement>())
        {
            // Add: propertyPath is the whole path to the element, including the element name itself
            propertyPath.Add(el.Name);
            try
            {
                if (el.ChildNodes.Count > 0)
                {
                    // A locAtt pair becomes one column named by its locName, so its path ends in
                    // the locName text and not in the locValue element.
                    if (el.Name == "locAtt" || el.Name == "ns2:locAtt")
                    {
                        XmlNode child = el.GetFirstChildNode("locName");
                        if (child == null) child = el.GetFirstChildNode("ns2:locName");

                        if (child != null)
                        {
                            string locName = child.InnerText;

                            child = el.GetFirstChildNode("locValue");
                            if (child == null) child = el.GetFirstChildNode("ns2:locValue");

                            if (child != null)
                            {
                                try
                                {
                                    // Add: the locName is the actual column name
                                    propertyPath.Add(locName);
                                    AddColumnMapping(mappings, propertyPath);
                                    // The continue still runs both finally blocks, so the locName
                                    // and the element name are each popped exactly once.
                                    continue;
                                }
                                finally
                                {
                                    propertyPath.RemoveAt(propertyPath.Count - 1);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Special case: no column for single text child
                        if (el.ChildNodes.Count == 1 && el.FirstChild is XmlText)
                        {
                            AddColumnMapping(mappings, propertyPath);
                            continue;
                        }

                        // Nested elements recurse with the current path, so deeper levels give
                        // dotted names such as "a.b.c".
                        AddColumnMappings(mappings, propertyPath, el);
                    }
                }

                // Remove: the name of the element (for non locAtt with children)
            }
            finally
            {
                // Every push of an element name is matched by this pop, including on continue, so
                // the shared path list is left as it was found.
                propertyPath.RemoveAt(propertyPath.Count - 1);
            }
        }
    }

    /// <summary>
    /// Columns are always typed as string; values are copied in as raw inner text.
    /// </summary>
    private static void AddColumnMapping(Dictionary<string, EOLiColumnMapping> mappings, List<string> propertyPath)
    {
        // Create column name
        string[] properties = [.. propertyPath];
        string columnName = properties[0];
        for (int i = 1; i < properties.Length; i++) columnName += "." + properties[i];

        // Strip path from name
        Type columnType = typeof(string);

        foreach (string removeFromColumnName in RemoveFromColumnNames)
        {
            if (columnName.StartsWith(removeFromColumnName, StringComparison.InvariantCultureIgnoreCase))
            {
                columnName = columnName[removeFromColumnName.Length..];
            }
        }

        // Names are compared case-insensitively, so a second "Name" after "name" is renamed rather
        // than overwriting the first mapping.
        while (mappings.ContainsKey(columnName))
        {
            MiscHelpers.nextName(ref columnName, 2);
        }

        mappings.Add(columnName, new EOLiColumnMapping(new DataColumn(columnName, columnType), properties));
    }

    public EOLiColumnMapping(DataColumn column, string[] property)
    {
        Column = column;
        Property = property;
    }

    public readonly DataColumn Column;
    public readonly string[] Property;

    /// <summary>
    /// Gets the value for the Column via the Property path of a base XmlNode.
    /// </summary>
    /// <remarks>
    /// Returns null if node at Property path does not exist.
    /// </remarks>
    public object GetValue(XmlNode node)
    {
        TryGetValue(node, 0, out object value);
        return value;
    }

    /// <summary>
    /// Walks Property one segment at a time and, at each level, tries every child with a matching
    /// name until one resolves, so repeated elements fall through to a later sibling.
    /// </summary>
    private bool TryGetValue(XmlNode parent, int idx, out object value)
    {
        if (idx < Property.Length)
        {
            string path = Property[idx];

            foreach (XmlNode el in parent.ChildNodes)
            {
                if (el.Name == path)
                {
                    if (path == "locAtt" || path == "ns2:locAtt")
                    {
                        // A locAtt only matches when its locName equals the next path segment;
                        // otherwise the search goes on to the following locAtt siblings.
                        if (idx + 1 < Property.Length)
                        {
                            XmlNode child = el.GetFirstChildNode("locName");
                            if (child == null) child = el.GetFirstChildNode("ns2:locName");

                            if (child != null && child.InnerText == Property[idx + 1])
                            {
                                child = el.GetFirstChildNode("locValue");
                                if (child == null) child = el.GetFirstChildNode("ns2:locValue");

                                if (child != null)
                                {
                                    value = child.InnerText;
                                    return true;
                                }
                            }
                        }
                    }

                    if (TryGetValue(el, idx + 1, out value))
                    {
                        return true;
                    }
                }
            }

            value = null;
            return false;
        }

        // The path is used up, so this node holds the value; an element that exists but is empty
        // gives "" and not null.
        value = parent.InnerText;
        return true;
    }
}
