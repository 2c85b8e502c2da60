/*
 * Lets a property grid edit a MultiPointSymbol value in the change-symbol form and paints a
 * thumbnail of it in the grid cell. The grid context is kept in a field so that the registered
 * pointSymbolChanged handler can write each new symbol back through the property descriptor onto
 * the edited instance.
 */
using System.ComponentModel;
using System.Drawing.Design;
using QUARONEX.LibGo.Drawing.Vector.UI;
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibGo.Drawing.Vector.UITypeEditors;

/// <summary>
///   Type editor used for editing a <see cref="MultiPointSymbol" />.
/// </summary>
public class MultiPointSymbolEditor : UITypeEditor
{
    #region Methods

    #region public
    /// <inherits />
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext? context)
    {
        // Read-only properties get no edit button, while a null context or descriptor yields false
        // through ?? and so gets Modal.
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
        // This must be set before RegisterHandler and ShowDialogEx, since pointSymbolChanged reads
        // this field.
        this.context = context;

        SymbolLists? symbolLists = null;
        if (context.PropertyDescriptor.Attributes[typeof(SymbologyListsAttribute)] is SymbologyListsAttribute attrib)
        {
            symbolLists = attrib.SymbolLists;
        }

        using var form = EditSymbologyHelper.CreateChangeSymbolForm(value as MultiPointSymbol, symbolLists);
        form.RegisterHandler(pointSymbolChanged);
        form.ShowDialogEx();
        return form.CurrentSymbol;
    }


    /// <summary>
    ///   Called when current <see cref="MultiPointSymbol" /> changes.
    /// </summary>
    /// <param name="part">The <see cref="SymbologyPart" />.</param>
    /// <param name="newSymbol">The new <see cref="MultiPointSymbol" />.</param>
    private void pointSymbolChanged(SymbologyPart part, MultiPointSymbol newSymbol)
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
            if (e.Value is MultiPointSymbol multipoint)
            {
                // The preview is drawn at the display DPI with transparency 0 and the default
                // symbol cache, and any exception from drawing is caught below so the grid cell
                // paint does not throw.
                multipoint.DrawPreview(SymbolCacheInstance.DefaultSymbolCacheInstance, e.Graphics, e.Bounds, Symbology.DisplayDpi, 0f, true);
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
