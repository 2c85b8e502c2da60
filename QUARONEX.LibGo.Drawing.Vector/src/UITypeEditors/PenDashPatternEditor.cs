/*
 * Lets a property grid edit a pen dash pattern as a float[] in a modal PenDashPatternForm, while
 * read-only properties get no edit button.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using QUARONEX.LibGo.Drawing.Vector.UI;
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibGo.Drawing.Vector.UITypeEditors;

/// <summary>
///   Type editor used for editing a <see cref="System.Single[]" /> dash pattern.
/// </summary>
public class PenDashPatternEditor : UITypeEditor
{
    #region Methods

    #region public
    /// <inherits />
    public override object? EditValue(ITypeDescriptorContext? context, IServiceProvider? provider, object? value)
    {
        _ = context;
        _ = provider;
        // A value that is not a float[] reaches the form as null.
        var form = new PenDashPatternForm(value as float[]);
        if (form.ShowDialogEx() == DialogResult.OK)
        {
            return form.GetDashPattern();
        }

        // The array from GetDashPattern replaces the value only when the dialog closes with OK;
        // otherwise the original array comes back.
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
