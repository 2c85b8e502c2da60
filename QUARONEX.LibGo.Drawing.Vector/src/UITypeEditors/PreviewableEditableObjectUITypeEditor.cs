using System.ComponentModel;
using System.Drawing.Design;

namespace QUARONEX.LibGo.Drawing.Vector.UITypeEditors;

/// <summary>
///   This UITypeEditor is useable to select objects that implement the <see cref="IPreviewableEditableObject" /> interface.
/// </summary>
public class PreviewableEditableObjectUITypeEditor : UITypeEditor
{
    #region Methods

    #region public
    /// <inherits />
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext? context)
    {
        // A read-only property shows no button; a null context falls through to Modal.
        if (context?.PropertyDescriptor?.IsReadOnly ?? false)
        {
            return UITypeEditorEditStyle.None;
        }

        return UITypeEditorEditStyle.Modal;
    }


    /// <inherits />
    public override object? EditValue(ITypeDescriptorContext? context, IServiceProvider? provider, object? value)
    {
        // The object contained in the property 
        // is passed as a parameter to the OpenEditUI  method. When the user accept change, 
        // EditValue method must return the property new value. The changes in this object must be applied and 
        // and for proper visibility in the propertyGrid -> object must be return.
        if (value is IPreviewableEditableObject editableObject)
        {
            // The object opens its own editor. Its return value becomes the property value, so it
            // must hand back the accepted object, or the unchanged one on cancel, for the grid to
            // refresh.
            return editableObject.OpenEditUI(context);
        }

        // Values that do not implement the interface are left untouched.
        return value;
    }


    /// <inherits />
    public override bool GetPaintValueSupported(ITypeDescriptorContext? context)
    {
        // Enables the preview swatch beside the value in the grid.
        return true;
    }


    /// <inherits />
    public override void PaintValue(PaintValueEventArgs e)
    {
        try
        {
            if (e.Value is IPreviewableEditableObject editableObj)
            {
                // The preview takes no DPI or transparency, unlike IPreviewable.DrawPreview.
                editableObj.DrawPreview(SymbolCacheInstance.DefaultSymbolCacheInstance, e.Graphics, e.Bounds);
            }
        }
        catch
        {
            // e.g. textures not found etc...
        }
    }
    #endregion
    #endregion
}
