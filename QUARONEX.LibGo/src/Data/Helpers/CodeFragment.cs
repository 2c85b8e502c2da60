namespace QUARONEX.LibGo.Data.Helpers;

/// <summary>
/// A piece of code the expression dialogs insert: Name is shown in the list under Category,
/// Code is inserted with the caret put at CursorIndex, and LocalizationKey names its description
/// (LocalizationKey + "_Description") in the expression resources.
/// </summary>
public sealed record CodeFragment(string Category, string Name, string Code, string LocalizationKey, int CursorIndex);
