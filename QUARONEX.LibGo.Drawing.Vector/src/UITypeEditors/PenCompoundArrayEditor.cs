/*
 * Lets a property grid edit a pen compound array as a float[] in a modal PenCompoundArrayForm, for
 * properties that are not read-only.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using QUARONEX.LibGo.Drawing.Vector.UI;
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibGo.Drawing.Vector.UITypeEditors;

/// <summary>
///   Type editor used for editing a <see cref="System.Single[]" /> compound array.
/// </summary>
public class PenCompoundArrayEditor : UITypeEditor
{
    #region Methods

    #region public
    /// <inherits />
    public override object? EditValue(ITypeDescriptorContext? context, IServiceProvider? provider, object? value)
    {
        _ = context;
        _ = provider;
        // A value that is not a float[] reaches the form as null.
        var form = new PenCompoundArrayForm(value as float[]);
        if (form.ShowDialogEx() == DialogResult.OK)
        {
            return form.GetCompoundArray();
        }

        // Any dialog result other than OK keeps the original array, and with no
        // GetPaintValueSupported override no thumbnail is painted.
        return value;
    }


    /// <inherits />
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext? context)
    {
        if (context?.PropertyDescriptor?.IsReadOnly ?? false)
        {
            return UITypeEditorEditStyle.None;
        }

        return UITypeEditorEditStyle.Modal;
    }
    #endregion
    #endregion
}
