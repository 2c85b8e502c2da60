/*
 * Holds a named set of preset column values, kept as strings keyed by column name. CreatePropBag
 * turns a table's editable columns into string properties showing these presets, and
 * CreateFromPropBag reads an edited bag back into a new instance. The XML methods write instances
 * out and read them back. Empty values, the bracketed placeholder tokens and SpatialJoin
 * expressions pass through as text. Other values are converted through the column's data type,
 * using the invariant culture for storage and the current culture for display, and fall back to
 * the raw text when conversion fails.
 */
using System.Data;
using System.Globalization;
using System.Xml;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature.ColumnHelpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.Feature;

public sealed class PredefinedFeatureAttributes : IXmlExportable
{
  /// <summary>
  /// Do not modify content
  /// </summary>
  public readonly Dictionary<string, string> AppliedValues;

  /// <summary>
  /// Only columns that allow manual editing and whose type implements IConvertible get a property.
  /// </summary>
  public static PropBag CreatePropBag(FeatureTable featureTable, PredefinedFeatureAttributes predefinedFeatureAttributes, bool editable)
  {
    var pb = new PropBag();
    foreach (DataColumn dc in featureTable.Columns)
      if (featureTable.AllowManualEditing(dc.Ordinal) && typeof(IConvertible).IsAssignableFrom(dc.DataType))
      {
        string appliedValue = null;

        var browsable = true;
        if (predefinedFeatureAttributes != null)
        {
          string appliedObjValue;

          // With a preset, a column is shown only if the preset has a value for it. Columns
          // without one stay hidden and get a null value.
          browsable = predefinedFeatureAttributes.AppliedValues.TryGetValue(dc.ColumnName, out appliedObjValue);
          if (browsable)
            try
            {
              // Empty values and these tokens are not column values, so they are shown unchanged.
              if (string.IsNullOrEmpty(appliedObjValue) ||
                  "[DateTime.Now]".Equals(appliedObjValue, StringComparison.InvariantCultureIgnoreCase) ||
                  "[Environment.UserName]".Equals(appliedObjValue, StringComparison.InvariantCultureIgnoreCase) ||
                  "[Layer.WorkingUnit]".Equals(appliedObjValue, StringComparison.InvariantCultureIgnoreCase))
              {
                appliedValue = appliedObjValue;
              }
              else if (appliedObjValue.StartsWith("[SpatialJoin(", StringComparison.InvariantCultureIgnoreCase))
              {
                // Thirteen characters is the length of "[SpatialJoin(", so this takes the text up
                // to the first ')' and splits it on ';', dropping empty parts. For example,
                // "[SpatialJoin(a;b;2.5)]" gives a, b and 2.5. Without a ')', the negative length
                // throws and the catch keeps the raw text.
                var data = appliedObjValue.Substring(13, appliedObjValue.IndexOf(')') - 13).Trim().Split(new [] {';'}, StringSplitOptions.RemoveEmptyEntries);
                if (data.Length > 2)
                {
                  var dist = double.Parse(data[2].Trim(), CultureInfo.InvariantCulture);
                  // The stored distance is parsed invariantly and shown in the current culture.
                  // Under a comma-decimal culture, 2.5 is displayed as "[SpatialJoin(a;b;2,5)]",
                  // and CreateFromPropBag parses it back the same way.
                  appliedValue = $"[SpatialJoin({data[0]};{data[1]};{Convert.ToString(dist)})]";
                }
                else
                  appliedValue = appliedObjValue;
              }
              else
              {
                // The stored text is parsed invariantly into the column type, then formatted for
                // display in the current culture. For example, stored "1.5" in a double column is
                // shown as "1,5" under a comma-decimal culture. Any parse failure drops to the
                // catch, which shows the raw text.
                appliedValue = Convert.ToString(Convert.ChangeType(appliedObjValue, dc.DataType, CultureInfo.InvariantCulture));
              }
            }
            catch
            {
              appliedValue = appliedObjValue;
            }
        }

        PropBag.PropSpecVal prop = pb.addProperty(null, dc.ColumnName, dc.ColumnName, null, typeof(string), appliedValue, !editable, false, null);
        ColumnHelper columnHelper = featureTable.GetColumnHelper(dc);
        if (columnHelper != null)
        {
          var dropDownHelper = columnHelper.EditHelper as DropDownHelper;
          if (dropDownHelper != null)
          {
            // When display names are used, the entries become value/display-name lookups;
            // otherwise they become a plain list of their keys as text. An empty entry set adds no
            // converter.
            var entries = dropDownHelper.GetEntries(null, null);
            if (entries.Count > 0)
              if (dropDownHelper.UseDisplayNames)
              {
                var converter = new List<LookUpEntry>(entries.Count);
                converter.AddRange(entries.Values.Select(p => new LookUpEntry(p.Value.ToString(), p.DisplayName)));
                prop.setLookupConverter(true, false, converter);
              }
              else
              {
                var list = new List<string>(entries.Count);
                list.AddRange(entries.Keys.Select(p => p.ToString()));
                prop.setListConverter(true, false, list);
              }
          }

          // Always-readonly or always-hidden columns are hidden only when there is no preset. With
          // a preset, visibility follows the preset alone.
          if ((predefinedFeatureAttributes == null) && (columnHelper.ReadonlyColumnHelper?.AlwaysReadonly == true ||
              columnHelper.HiddenColumnHelper?.AlwaysHidden == true))
            browsable = false;
        }

        prop.Browsable = browsable;
      }

    return pb;
  }

  /// <summary>
  /// Only browsable properties are stored. Each value is normalized the reverse way of
  /// CreatePropBag: it is read in the current culture and stored invariantly.
  /// </summary>
  public static PredefinedFeatureAttributes CreateFromPropBag(FeatureTable featureTable, string name, bool isReadonly, PropBag propBag)
  {
    var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    foreach (PropBag.APropSpec ps in propBag.PropSpecs.Values)
      if (ps.Browsable)
      {
        var displayedText = ps.Value?.ToString();

        string val;
        try
        {
          if (string.IsNullOrEmpty(displayedText) ||
              "[DateTime.Now]".Equals(displayedText, StringComparison.InvariantCultureIgnoreCase) ||
              "[Environment.UserName]".Equals(displayedText, StringComparison.InvariantCultureIgnoreCase) ||
              "[Layer.WorkingUnit]".Equals(displayedText, StringComparison.InvariantCultureIgnoreCase))
          {
            val = displayedText;
          }
          else if (displayedText.StartsWith("[SpatialJoin(", StringComparison.InvariantCultureIgnoreCase))
          {
            var data = displayedText.Substring(13, displayedText.IndexOf(')') - 13).Trim().Split(new [] {';'}, StringSplitOptions.RemoveEmptyEntries);
            if (data.Length > 2)
            {
              // The distance is parsed in the current culture, matching how CreatePropBag
              // displayed it, and is written back invariantly.
              var dist = double.Parse(data[2].Trim());
              val = $"[SpatialJoin({data[0]};{data[1]};{Convert.ToString(dist, CultureInfo.InvariantCulture)})]";
            }
            else
              val = displayedText;
          }
          else
          {
            // A property that matches no column of the table is stored as its displayed text.
            DataColumn dc = featureTable.Columns[ps.Name];
            if (dc != null)
              val = Convert.ToString(Convert.ChangeType(displayedText, dc.DataType), CultureInfo.InvariantCulture);
            else
              val = displayedText;
          }
        }
        catch
        {
          // Text that does not convert, such as "abc" in an integer column, is stored as typed.
          val = displayedText;
        }

        values.Add(ps.Name, val);
      }

    return new PredefinedFeatureAttributes(name, isReadonly, values);
  }

  public static void ExportListToXmlNode(IEnumerable<PredefinedFeatureAttributes> predefinedAttributes, XmlNode predefinedAttributesListNode, ExportImportSettings exportSettings)
  {
    foreach (PredefinedFeatureAttributes pfa in predefinedAttributes)
    {
      // Each instance is written as a "PredefinedAttributes" child of the list node.
      exportSettings.exportValue(predefinedAttributesListNode.OwnerDocument, predefinedAttributesListNode, "PredefinedAttributes", pfa);
    }
  }

  public static void ImportListFromXmlNode(OrderedListDictionary<string, PredefinedFeatureAttributes> predefinedAttributes, XmlNode predefinedAttributesListNode,
    ExportImportSettings importSettings, ImportErrorLogger errorLogger)
  {
    foreach (XmlNode predefinedAttributesNode in predefinedAttributesListNode.SelectNodes("PredefinedAttributes"))
    {
      var pfa = ImportFromXml(importSettings, predefinedAttributesNode, errorLogger);
      if (pfa != null)
        if (!predefinedAttributes.ContainsKey(pfa.Name))
          predefinedAttributes.Add(pfa.Name, pfa);
    }
  }

  public string Name { get; }

  public readonly bool IsReadonly = true;

  public PredefinedFeatureAttributes(string name, bool isReadonly, Dictionary<string, string> appliedValues)
  {
    Name = name;
    IsReadonly = isReadonly;
    AppliedValues = appliedValues;
  }

  public void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
  {
    exportSettings.exportAttribute(xmlNode.OwnerDocument, xmlNode, "Name", Name);

    // The IsReadonly attribute is written only when it is true.
    if (IsReadonly)
      exportSettings.exportAttribute(xmlNode.OwnerDocument, xmlNode, "IsReadonly", true);

    foreach (KeyValuePair<string, string> applied in AppliedValues)
    {
      // Each applied value becomes a "PredefinedAttribute" node, with the column name stored in
      // its Name attribute.
      XmlNode appliedNode = exportSettings.exportValue(xmlNode.OwnerDocument, xmlNode, "PredefinedAttribute", applied.Value);
      exportSettings.exportAttribute(xmlNode.OwnerDocument, appliedNode, "Name", applied.Key);
    }
  }

  public static PredefinedFeatureAttributes ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
  {
    string name = null;
    importSettings.importAttribute(xmlNode, "Name", ref name, errorLogger);

    var isReadonly = false;

    // Keys ignore case, so "Owner" and "OWNER" are treated as one column.
    var appliedValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    foreach (XmlNode predefinedAttributeNode in xmlNode.SelectNodes("PredefinedAttribute"))
    {
      string keyName = null;
      importSettings.importAttribute(predefinedAttributeNode, "Name", ref keyName, errorLogger);

      // For a column name that repeats, the first node's text is kept.
      if (!appliedValues.ContainsKey(keyName))
      {
        string value = predefinedAttributeNode.InnerText;
        appliedValues.Add(keyName, value);
      }
    }

    return new PredefinedFeatureAttributes(name, isReadonly, appliedValues);
  }
}
