namespace QUARONEX.LibGo.WinForms.Forms;

using QUARONEX.LibGo.Vector;

/// <summary>A <see cref="GetDVector2Form"/> that shows an info text above the coordinates.</summary>
public class GetDVector2WithInfoForm : GetDVector2Form
{
    public GetDVector2WithInfoForm(string title, string? info, DVector2 def)
        : base(title, def)
    {
        ShowInfo(info);
    }
}
