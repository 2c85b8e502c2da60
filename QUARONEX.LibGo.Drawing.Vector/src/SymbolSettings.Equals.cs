namespace QUARONEX.LibGo.Drawing.Vector;

public readonly partial struct SymbolSettings
{
    /// <summary>
    /// Same test as the == operator: the cache by reference, then DPI and flags.
    /// </summary>
    public bool Equals(SymbolSettings other) => this == other;

    public override bool Equals(object obj) => obj is SymbolSettings other && this == other;
}
