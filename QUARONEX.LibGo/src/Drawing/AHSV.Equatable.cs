namespace QUARONEX.LibGo.Drawing;

public partial struct AHSV {
    /// <summary>
    /// Exact comparison like the == operator.
    /// </summary>
    [Pure]
    public readonly bool Equals(AHSV other) => this == other;

    [Pure]
    public override readonly bool Equals(object obj) => obj is AHSV other && this == other;
}
