using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.WinForms.UITypeEditors;

namespace QUARONEX.LibGo.Drawing.Vector.UITypeEditors;

/// <summary>
///   File Type Editor for selecting texture files (*.jpg, *.png, *.bmp).
/// </summary>
public class TextureFileSelectorTypeEditor : FileSelectorTypeEditor
{
    /// <inheritdoc/>
    protected override string getFileFilter()
    {
        // The filter has the form "description|patterns", with patterns separated by semicolons,
        // so all three extensions appear under one entry.
        return $"{ResLibGoDataStrings.Texture_File}|*.jpg;*.png;*.bmp";
    }
}
