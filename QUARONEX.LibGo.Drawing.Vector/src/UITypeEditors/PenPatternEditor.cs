/*
 * Lets a property grid edit a two-dimensional bool pen pattern in a modal PenPatternForm,
 * returning the new grid only when the dialog closes with OK.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using QUARONEX.LibGo.Drawing.Vector.UI;
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibGo.Drawing.Vector.UITypeEditors;

/// <summary>
///   Type editor used for editing a <see cref="System.Boolean[,]" /> pattern.
/// </summary>
public class PenPatternEditor : UITypeEditor
{
    #region Methods

    #region public
    /// <inherits />
    public override object? EditValue(ITypeDescriptorContext? context, IServiceProvider? provider, object? value)
    {
        _ = context;
        _ = provider;
        // A value that is not a bool[,] reaches the form as null.
        var form = new PenPatternForm(value as bool[,]);
        if (form.ShowDialogEx() == DialogResult.OK)
        {
            return form.GetPattern();
        }

        // Cancel or any other dialog result returns the original pattern object, so the grid sees
        // no change.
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
