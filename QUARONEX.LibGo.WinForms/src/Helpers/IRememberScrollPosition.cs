namespace QUARONEX.LibGo.WinForms.Helpers;

/// <summary>
/// An object whose property grid remembers its vertical scroll position; -1 means none yet.
/// </summary>
public interface IRememberScrollPosition
{
    int ScrollPosition { get; set; }
}
