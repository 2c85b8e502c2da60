/*
 * Lets a property grid edit a MultiPointSymbol3D value through the change-symbol form and paints a
 * preview of the value in the grid cell. EditValue stores the grid context in a field before it
 * registers pointSymbolChanged. That handler has no context of its own and writes each new symbol
 * back through the property descriptor onto context.Instance.
 */
using System.ComponentModel;
using System.Drawing.Design;
using QUARONEX.LibGo.Drawing.Vector.UI;
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibGo.Drawing.Vector.UITypeEditors;

/// <summary>
///   Type editor used for editing a <see cref="MultiPointSymbol3D" />.
/// </summary>
public class MultiPointSymbol3DEditor : UITypeEditor
{
    #region Methods

    #region public
    /// <inherits />
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext? context)
    {
        if (context?.PropertyDescriptor?.IsReadOnly ?? false)
        {
            return UITypeEditorEditStyle.None;
        }

        return UITypeEditorEditStyle.Modal;
    }


    /// <inherits />
    public override object? EditValue(ITypeDescriptorContext? context, IServiceProvider? provider, object? value)
    {
        // do not show the editor if 3D pointSymbol previewer is not available
        if (!MultiPointSymbol3DPreviewerProvider.Check3DPreviewerAvailable())
        {
            // Without an available 3D previewer, the value is returned unchanged and no form
            // opens, and the context field keeps whatever it held before.
            return value;
        }

        _ = provider;
        this.context = context;

        SymbolLists? symbolLists = null;
        // Symbol lists come from a SymbologyListsAttribute on the edited property if it carries
        // one; otherwise null is passed to the form.
        if (context.PropertyDescriptor.Attributes[typeof(SymbologyListsAttribute)] is SymbologyListsAttribute attrib)
        {
            symbolLists = attrib.SymbolLists;
        }

        using var form = EditSymbologyHelper.CreateChangeSymbolForm(value as MultiPointSymbol3D, symbolLists);
        form.RegisterHandler(pointSymbolChanged);
        form.ShowDialogEx();
        // This is returned however the dialog closed, and the using declaration disposes the form
        // after this read.
        return form.CurrentSymbol;
    }


    /// <summary>
    ///   Called when current <see cref="MultiPointSymbol3D" /> changes.
    /// </summary>
    /// <param name="part">The <see cref="SymbologyPart" />.</param>
    /// <param name="newSymbol">The new <see cref="MultiPointSymbol3D" />.</param>
    private void pointSymbolChanged(SymbologyPart part, MultiPointSymbol3D newSymbol)
    {
        context.PropertyDescriptor.SetValue(context.Instance, newSymbol);
    }


    /// <inherits />
    public override bool GetPaintValueSupported(ITypeDescriptorContext? context)
    {
        return true;
    }


    /// <inherits />
    public override void PaintValue(PaintValueEventArgs e)
    {
        try
        {
            if (e.Value is MultiPointSymbol3D multiPointSymbol)
            {
                multiPointSymbol.DrawPreview(SymbolCacheInstance.DefaultSymbolCacheInstance, e.Graphics, e.Bounds, Symbology.DisplayDpi, 0f);
            }
        }
        catch
        {
        }
    }
    #endregion
    #endregion

    #region fields
    private ITypeDescriptorContext? context;
    #endregion
}
