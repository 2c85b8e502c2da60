using System;
using System.Linq;
using System.Xml;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Drawing.Vector;

/// <summary>
/// Ordered value classes of a feature layer's class-break renderer, each with an upper break and a
/// symbology. Breaks are expected in ascending order, since GetSymbology searches them by bisection.
/// </summary>
public class ClassBreakSymbols : IXmlExportable
{
    /// <summary>
    /// Returns null for a null source. The copy has its own array, so replacing an entry of it
    /// leaves the source as it is.
    /// </summary>
    public static ClassBreakSymbols CreateCopy(ClassBreakSymbols classBreakSymbols, bool markMinMaxAsUpToDate)
    {
        if (classBreakSymbols == null) return null;
        return new ClassBreakSymbols(classBreakSymbols.Min, classBreakSymbols.Max, classBreakSymbols.SymbologyType,
                                     classBreakSymbols.ColorRamp, (ClassBreakSymbol[])classBreakSymbols.symbols.Clone(),
                                     markMinMaxAsUpToDate);
    }

    public void InvalidateMinMax()
    {
        MinMaxUpToDate = false;
    }

    public bool MinMaxUpToDate { get; private set; }

    public void UpdateMinMax(double min, double max)
    {
        Min = min;
        Max = max;
        MinMaxUpToDate = true;
    }

    public double Min { get; private set; }
    public double Max { get; private set; }
    public readonly SymbologyPropertyType SymbologyType;
    public readonly string ColorRamp;

    public readonly ClassBreakSymbol[] symbols;

    /// <summary>
    /// The array is stored as given, not copied.
    /// </summary>
    public ClassBreakSymbols(double min, double max, SymbologyPropertyType symbologyType, string colorRamp,
                             ClassBreakSymbol[] symbols, bool minMaxUpToDate)
    {
        Min = min;
        Max = max;
        SymbologyType = symbologyType;
        ColorRamp = colorRamp;
        this.symbols = symbols;
        MinMaxUpToDate = minMaxUpToDate;
    }

    /// <summary>
    /// The class's name, else the interval it covers (see <see cref="ClassBreakSymbol.GetClassLabel" />).
    /// </summary>
    public string GetClassLabel(int index)
    {
        return symbols[index].Name ?? ClassBreakSymbol.GetClassLabel(symbols, index);
    }

    public bool HasDisabled()
    {
        return symbols.Any(s => !s.Enabled);
    }

    /// <summary>
    /// The symbology of the first class whose break is at least val. Values above the last break
    /// fall into the last class, and values below the first fall into class 0; null without classes.
    /// </summary>
    public Symbology GetSymbology(double val)
    {
        if (symbols.Length == 0) return null;
        int min = 0, max = symbols.Length - 1;
        int index = (min + max) / 2;
        while (min < max)
        {
            if (val <= symbols[index].ClassBreak)
                max = index;
            else
                min = index + 1;
            index = (min + max) / 2;
        }
        return symbols[index].Symbology;
    }

    public override string ToString()
    {
        return '(' + symbols.Length.ToString() + " " + ResLibGoStrings.Class_Breaks + ')';
    }

    /// <summary>
    /// Writes one Class child per break, in order.
    /// </summary>
    public void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
    {
        XmlDocument xmlDoc = xmlNode.OwnerDocument;
        XmlHelper.exportAttribute(exportSettings, xmlDoc, xmlNode, "Min", Min);
        XmlHelper.exportAttribute(exportSettings, xmlDoc, xmlNode, "Max", Max);
        XmlHelper.exportAttribute(exportSettings, xmlDoc, xmlNode, "SymbologyType", SymbologyType.ToString());
        if (ColorRamp != null)
            XmlHelper.exportAttribute(exportSettings, xmlDoc, xmlNode, "ColorRamp", ColorRamp);
        foreach (var symbol in symbols)
        {
            XmlNode classNode = xmlDoc.CreateElement("Class");
            XmlHelper.exportAttribute(exportSettings, xmlDoc, classNode, "Value", symbol.ClassBreak);
            if (symbol.Name != null)
                XmlHelper.exportAttribute(exportSettings, xmlDoc, classNode, "Name", symbol.Name);
            XmlHelper.exportAttribute(exportSettings, xmlDoc, classNode, "Enabled", symbol.Enabled);
            XmlHelper.exportValue(exportSettings, xmlDoc, classNode, "Symbology", symbol.Symbology);
            xmlNode.AppendChild(classNode);
        }
    }

    /// <summary>
    /// Returns null when Min or the symbology type is missing. The range is marked out of date, so
    /// the layer showing these classes recomputes it.
    /// </summary>
    public static ClassBreakSymbols ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
    {
        double min = -1.0d;
        double max = 1.0d;
        string typeName = null;
        string colorRamp = null;
        if (xmlNode == null || !XmlHelper.importOptionalAttribute(importSettings, xmlNode, "Min", ref min, errorLogger)
            || !XmlHelper.importAttribute(importSettings, xmlNode, "SymbologyType", ref typeName, errorLogger)
            || !Enum.TryParse(typeName, out SymbologyPropertyType symbologyType))
            return null;
        XmlHelper.importAttribute(importSettings, xmlNode, "Max", ref max, errorLogger);
        XmlHelper.importOptionalAttribute(importSettings, xmlNode, "ColorRamp", ref colorRamp, errorLogger);

        var classNodes = xmlNode.SelectNodes("Class");
        var symbols = new ClassBreakSymbol[classNodes.Count];
        for (int i = 0; i < symbols.Length; i++)
        {
            XmlNode classNode = classNodes[i];
            double classBreak = 0.0d;
            XmlHelper.importAttribute(importSettings, classNode, "Value", ref classBreak, errorLogger);
            string name = null;
            XmlHelper.importOptionalAttribute(importSettings, classNode, "Name", ref name, errorLogger);
            bool enabled = true;
            XmlHelper.importOptionalAttribute(importSettings, classNode, "Enabled", ref enabled, errorLogger);
            Symbology symbology = null;
            XmlHelper.importValue(importSettings, classNode, "Symbology", ref symbology, errorLogger);
            symbols[i] = new ClassBreakSymbol(classBreak, symbology ?? new Symbology(), name, enabled);
        }
        return new ClassBreakSymbols(min, max, symbologyType, colorRamp, symbols, false);
    }
}
