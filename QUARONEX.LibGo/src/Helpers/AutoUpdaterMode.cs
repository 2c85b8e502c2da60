namespace QUARONEX.LibGo.Helpers;
/// <summary>
/// How updates are applied.
/// </summary>
public enum AutoUpdaterMode
{
    Disabled, Ask, Force,
    /// <summary>Asks as Ask does and shows the new version's changelog with the question.</summary>
    Full
}
