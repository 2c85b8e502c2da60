/*
 * Lets a property grid edit a MultiPen value through the change-symbol form and draws a thumbnail
 * of the current value in the grid cell. EditValue stores the grid context in a field and takes
 * symbol lists from a SymbologyListsAttribute on the property. It then registers multiPenChanged,
 * which uses that stored context to write each new pen back onto the edited object.
 */
using System.ComponentModel;
using System.Drawing.Design;
using QUARONEX.LibGo.Drawing.Vector.UI;
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibGo.Drawing.Vector.UITypeEditors;

/// <summary>
///   Type editor used for editing a <see cref="MultiPen" />.
/// </summary>
public class MultiPenEditor : UITypeEditor
{
    #region Methods

    #region public
    /// <inherits />
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext? context)
    {
        // A null context or descriptor falls through to Modal, because the null-conditional chain
        // yields null and ?? turns it into false.
        if (context?.PropertyDescriptor?.IsReadOnly ?? false)
        {
            return UITypeEditorEditStyle.None;
        }

        return UITypeEditorEditStyle.Modal;
    }

    /// <inherits />
    public override object? EditValue(ITypeDescriptorContext? context, IServiceProvider? provider, object? value)
    {
        _ = provider;
        this.context = context;
        SymbolLists? symbolLists = null;
        if (context.PropertyDescriptor.Attributes[typeof(SymbologyListsAttribute)] is SymbologyListsAttribute attrib)
        {
            symbolLists = attrib.SymbolLists;
        }

        using var form = EditSymbologyHelper.CreateChangeSymbolForm(value as MultiPen, symbolLists);
        form.RegisterHandler(multiPenChanged);
        form.ShowDialogEx();
        // The form's current symbol is returned however the dialog was closed, and the using
        // declaration disposes the form only after this read.
        return form.CurrentSymbol;
    }


    /// <summary>
    ///   Called when current <see cref="MultiPen" /> changes.
    /// </summary>
    /// <param name="part">The <see cref="SymbologyPart" />.</param>
    /// <param name="newSymbol">The new <see cref="MultiPen" />.</param>
    private void multiPenChanged(SymbologyPart part, MultiPen newSymbol)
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
        // Any exception thrown while drawing is discarded, so painting a grid cell never throws.
        try
        {
            if (e.Value is MultiPen multiPen)
            {
                multiPen.DrawPreview(SymbolCacheInstance.DefaultSymbolCacheInstance, e.Graphics, e.Bounds, Symbology.DisplayDpi, 0f);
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
