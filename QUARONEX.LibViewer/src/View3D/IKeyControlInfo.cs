namespace QUARONEX.LibViewer.View3D;

/// <summary>
/// A row of the 3D viewer's controls help table: its action text and up to two key texts (both null
/// for a header row).
/// </summary>
public interface IKeyControlInfo {
    string Text { get; }

    string? getKeyString(int i);
}
