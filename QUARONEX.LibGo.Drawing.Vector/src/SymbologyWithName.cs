namespace QUARONEX.LibGo.Drawing.Vector;

/// <summary>
/// The symbology of one unique value, the name the legend shows for it (empty: the value itself),
/// and whether features of that value are drawn.
/// </summary>
public class SymbologyWithName
{
	public readonly Symbology Symbology;
	public readonly string Name;
	public readonly bool Enabled;

	public SymbologyWithName(Symbology symbology, string name, bool enabled)
	{
		Symbology = symbology;
		Name = name;
		Enabled = enabled;
	}
}
