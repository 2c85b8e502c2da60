using System.ComponentModel;
using System.Drawing;

namespace QUARONEX.LibGo.Drawing.Vector.UITypeEditors;

/// <summary>
///   This interface has to be implemented by all classes for using it as items witch should be previewable in
///   propertyEditor.
/// </summary>
public interface IPreviewableEditableObject
{
    /// <summary>
    ///   This method is called to open the UI for editing the object in the property grid.
    /// </summary>
    /// <param name="context">A <see cref="ITypeDescriptorContext" />.</param>
    /// <returns>
    ///   Returns the changed object if the user accepts the changes otherwise it returns the object without
    ///   modification.
    /// </returns>
    object? OpenEditUI(ITypeDescriptorContext? context);


    /// <summary>
    ///   Draws the preview as thumbnail in the property grid.
    /// </summary>
    /// <param name="cacheInstance">The used cache instance.</param>
    /// <param name="graphics">Graphics object to draw into.</param>
    /// <param name="bounds">Rectangle to draw the preview into.</param>
    void DrawPreview(SymbolCacheInstance cacheInstance, Graphics graphics, Rectangle bounds);
}
