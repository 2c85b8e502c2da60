namespace QUARONEX.LibGo.Drawing.Vector;

/// <summary>
/// One editable row of <see cref="UniqueValueSymbolsSettings" />: a value, the name the legend shows
/// for it and its symbology.
/// </summary>
public class UniqueValueSymbolSettings
{
    public UniqueValueSymbolSettings(string value, string name, Symbology symbology, bool enabled = true)
    {
        Value = value;
        Name = name;
        Symbology = symbology;
        Enabled = enabled;
    }

    public string Value { get; set; }

    public string Name { get; set; }

    public Symbology Symbology { get; set; }

    public bool Enabled { get; set; }
}
