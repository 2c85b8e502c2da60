using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Drawing.Vector;

/// <summary>
/// The symbology of each unique value of a feature layer's renderer fields, in the order the user
/// gave them. A value is found by its exact spelling, else by a spelling that differs only in case.
/// Until an order is given (<see cref="CreateSorted" />), <see cref="EnumerateSortedKeys" /> lists
/// the values alphabetically.
/// </summary>
public class UniqueValueSymbols : IXmlExportable
{
    public readonly SymbologyPropertyType SymbologyType;

    private readonly OrderedListDictionary<string, SymbologyWithName> symbols;

    /// <summary>
    /// Whether the stored order is an order the user gave.
    /// </summary>
    private readonly bool sorted;

    public UniqueValueSymbols(SymbologyPropertyType symbologyType, OrderedListDictionary<string, SymbologyWithName> symbols, bool sorted)
    {
        SymbologyType = symbologyType;
        this.symbols = symbols;
        this.sorted = sorted;
    }

    /// <summary>
    /// Returns null for a null source. The copy has its own table, so adding to or removing from it
    /// leaves the source as it is; the entries themselves are shared.
    /// </summary>
    public static UniqueValueSymbols CreateCopy(UniqueValueSymbols uniqueValueSymbols)
    {
        if (uniqueValueSymbols == null) return null;
        var copy = new OrderedListDictionary<string, SymbologyWithName>(uniqueValueSymbols.symbols.Count);
        foreach (var kvp in uniqueValueSymbols.symbols.EnumeratePairs())
            copy.Add(kvp.Key, kvp.Value);
        return new UniqueValueSymbols(uniqueValueSymbols.SymbologyType, copy, uniqueValueSymbols.sorted);
    }

    public IEnumerable<KeyValuePair<string, SymbologyWithName>> Symbols => symbols.EnumeratePairs();

    public int SymbolCount => symbols.Count;

    public SymbologyWithName this[string key]
    {
        get
        {
            TryGetValue(key, out var value);
            return value;
        }
    }

    private string findKey(string key)
    {
        if (key == null) return null;
        if (symbols.ContainsKey(key)) return key;
        return symbols.Keys.FirstOrDefault(k => string.Equals(k, key, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// True if the value is stored; <paramref name="existingKey" /> returns the stored spelling.
    /// </summary>
    public bool ContainsKey(string key, out string existingKey)
    {
        existingKey = findKey(key);
        return existingKey != null;
    }

    public bool TryGetValue(string key, out SymbologyWithName value)
    {
        var existingKey = findKey(key);
        if (existingKey == null)
        {
            value = null;
            return false;
        }
        return symbols.TryGetValue(existingKey, out value);
    }

    /// <summary>
    /// Replaces the entry of the value (under its stored spelling) or adds it at the end.
    /// </summary>
    public void AddOrUpdate(string key, SymbologyWithName value)
    {
        var existingKey = findKey(key);
        if (existingKey != null) symbols[existingKey] = value;
        else symbols.Add(key, value);
    }

    public bool Remove(string key)
    {
        var existingKey = findKey(key);
        return existingKey != null && symbols.Remove(existingKey);
    }

    public bool HasDisabled()
    {
        return symbols.Values.Any(s => !s.Enabled);
    }

    public IEnumerable<string> EnumerateSortedKeys()
    {
        if (sorted) return symbols.Keys;
        return symbols.Keys.OrderBy(k => k, StringComparer.CurrentCulture);
    }

    /// <summary>
    /// A copy in the given order of values; stored values the order does not name follow in their
    /// present order.
    /// </summary>
    public UniqueValueSymbols CreateSorted(IEnumerable<string> keyOrder)
    {
        var result = new OrderedListDictionary<string, SymbologyWithName>(symbols.Count);
        foreach (var key in keyOrder)
        {
            var existingKey = findKey(key);
            if (existingKey != null && !result.ContainsKey(existingKey))
                result.Add(existingKey, symbols[existingKey]);
        }
        foreach (var kvp in symbols.EnumeratePairs())
        {
            if (!result.ContainsKey(kvp.Key))
                result.Add(kvp.Key, kvp.Value);
        }
        return new UniqueValueSymbols(SymbologyType, result, true);
    }

    public override string ToString()
    {
        return '(' + SymbolCount.ToString() + " " + ResLibGoStrings.Unique_Values + ')';
    }

    /// <summary>
    /// Writes one Value child per entry, in the stored order.
    /// </summary>
    public void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
    {
        XmlDocument xmlDoc = xmlNode.OwnerDocument;
        XmlHelper.exportAttribute(exportSettings, xmlDoc, xmlNode, "SymbologyType", SymbologyType.ToString());
        XmlHelper.exportAttribute(exportSettings, xmlDoc, xmlNode, "Sorted", sorted);
        foreach (var kvp in symbols.EnumeratePairs())
        {
            XmlNode valueNode = xmlDoc.CreateElement("Value");
            XmlHelper.exportAttribute(exportSettings, xmlDoc, valueNode, "Key", kvp.Key);
            if (!string.IsNullOrEmpty(kvp.Value.Name))
                XmlHelper.exportAttribute(exportSettings, xmlDoc, valueNode, "Name", kvp.Value.Name);
            XmlHelper.exportAttribute(exportSettings, xmlDoc, valueNode, "Enabled", kvp.Value.Enabled);
            XmlHelper.exportValue(exportSettings, xmlDoc, valueNode, "Symbology", kvp.Value.Symbology);
            xmlNode.AppendChild(valueNode);
        }
    }

    /// <summary>
    /// Returns null when the symbology type is missing or unknown.
    /// </summary>
    public static UniqueValueSymbols ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
    {
        string typeName = null;
        if (xmlNode == null || !XmlHelper.importOptionalAttribute(importSettings, xmlNode, "SymbologyType", ref typeName, errorLogger)
            || !Enum.TryParse(typeName, out SymbologyPropertyType symbologyType))
            return null;
        bool sorted = false;
        XmlHelper.importOptionalAttribute(importSettings, xmlNode, "Sorted", ref sorted, errorLogger);

        var symbols = new OrderedListDictionary<string, SymbologyWithName>();
        foreach (XmlNode valueNode in xmlNode.SelectNodes("Value"))
        {
            string key = null;
            if (!XmlHelper.importAttribute(importSettings, valueNode, "Key", ref key, errorLogger) || key == null || symbols.ContainsKey(key))
                continue;
            string name = null;
            XmlHelper.importOptionalAttribute(importSettings, valueNode, "Name", ref name, errorLogger);
            bool enabled = true;
            XmlHelper.importOptionalAttribute(importSettings, valueNode, "Enabled", ref enabled, errorLogger);
            Symbology symbology = null;
            XmlHelper.importValue(importSettings, valueNode, "Symbology", ref symbology, errorLogger);
            symbols.Add(key, new SymbologyWithName(symbology ?? new Symbology(), name, enabled));
        }
        return new UniqueValueSymbols(symbologyType, symbols, sorted);
    }
}
