namespace QUARONEX.LibGo.WinForms;

/// <summary>
/// Which remembered directory the file dialogs of <see cref="GuiHelpers"/> start in: one per
/// restore key, one shared by all, the project directory, or the default data directory.
/// </summary>
public enum RestoreKeyOption
{
    Separate,
    Same,
    Project,
    DefaultDataDirectory,
}
