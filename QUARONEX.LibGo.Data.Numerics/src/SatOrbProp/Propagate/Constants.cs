namespace QUARONEX.LibGo.Data.Numerics.SatOrbProp.Propagate;

/// <summary>
/// Unit conversion constants of the element set parsing.
/// </summary>
internal static class Constants
{
    public const double piDiv180deg = Math.PI / 180.0;

    public const double minPerDay = 1440.0;
}
