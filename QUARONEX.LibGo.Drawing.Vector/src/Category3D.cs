namespace QUARONEX.LibGo.Drawing.Vector;

/// <summary>
/// The property grid categories of the 3D symbol settings; their names are the category keys
/// (as <see cref="Symbology.CategoryKeySymbology"/> and <see cref="Symbology.CategoryKeyLabeling3D"/>).
/// </summary>
public enum Category3D
{
    Symbology,
    Labeling3D
}
