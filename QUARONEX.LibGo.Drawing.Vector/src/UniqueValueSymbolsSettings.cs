using System.Collections.Generic;
using QUARONEX.LibGo.Drawing.Vector.UI;
using QUARONEX.LibGo.Collections;

namespace QUARONEX.LibGo.Drawing.Vector;

/// <summary>
/// Editable form of <see cref="UniqueValueSymbols" />, one row per value, with copies of the
/// symbologies. It keeps the built instance cached until SettingsChanged clears it.
/// </summary>
public class UniqueValueSymbolsSettings : List<UniqueValueSymbolSettings>
{
    public readonly SymbologyPropertyType SymbologyType;

    private UniqueValueSymbols uniqueValueSymbols;

    public UniqueValueSymbolsSettings(UniqueValueSymbols uniqueValueSymbols)
    {
        SymbologyType = uniqueValueSymbols.SymbologyType;
        foreach (var kvp in uniqueValueSymbols.Symbols)
            Add(new UniqueValueSymbolSettings(kvp.Key, kvp.Value.Name, kvp.Value.Symbology.CreateCopy(), kvp.Value.Enabled));
    }

    /// <summary>
    /// Colours every row from the ramp, the first row at its start and the last at its end.
    /// </summary>
    public void ApplyColorRamp(ColorRamp colorRamp, SymbologyPart symbologyParts)
    {
        for (int i = 0; i < Count; i++)
        {
            ColorValue color = colorRamp.getColor(Count > 1 ? (double)i / (Count - 1) : 0d);
            this[i].Symbology.SetSymbolColor(color.ToColor(), "UniqueValueSymbol", symbologyParts, false);
        }
        SettingsChanged();
    }

    /// <summary>
    /// call this when these unique value symbols are updated
    /// </summary>
    public void SettingsChanged()
    {
        uniqueValueSymbols = null;
    }

    /// <summary>
    /// Rows keep their order, which becomes the order of the values; of rows with the same value
    /// the first is kept.
    /// </summary>
    public UniqueValueSymbols Create()
    {
        if (uniqueValueSymbols == null)
        {
            var symbols = new OrderedListDictionary<string, SymbologyWithName>(Count);
            foreach (var row in this)
            {
                if (row.Value != null && !symbols.ContainsKey(row.Value))
                    symbols.Add(row.Value, new SymbologyWithName(row.Symbology, row.Name, row.Enabled));
            }
            uniqueValueSymbols = new UniqueValueSymbols(SymbologyType, symbols, true);
        }
        return uniqueValueSymbols;
    }
}
