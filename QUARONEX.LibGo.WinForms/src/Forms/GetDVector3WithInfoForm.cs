namespace QUARONEX.LibGo.WinForms.Forms;

using QUARONEX.LibGo.Vector;

/// <summary>A <see cref="GetDVector3Form"/> that shows an info text above the coordinates.</summary>
public class GetDVector3WithInfoForm : GetDVector3Form
{
    public GetDVector3WithInfoForm(string title, string? info, DVector3 def)
        : base(title, def)
    {
        ShowInfo(info);
    }
}
