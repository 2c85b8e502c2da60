namespace QUARONEX.LibGo.Helpers;
/// <summary>
/// How updates are applied.
/// </summary>
public enum AutoUpdaterMode
{
    Disabled, Ask, Force
}
