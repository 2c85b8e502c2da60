using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibGo.Drawing.Vector.UI
{
    /// <summary>
    /// Lays out the small editor dialogs: the content filling the form above a row of OK and
    /// Cancel buttons (Enter and Escape press them).
    /// </summary>
    internal static class DialogLayout
    {
        public static void Init(Form form, string text, Control content, Size clientSize)
        {
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            content.Dock = DockStyle.Fill;
            form.Text = text;
            form.ClientSize = clientSize;
            form.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            form.StartPosition = FormStartPosition.CenterParent;
            form.AcceptButton = ok;
            form.CancelButton = cancel;
            form.Controls.Add(content);
            form.Controls.Add(buttons);
            GuiHelpers.FixDpiScalingIssues(form);
        }
    }
}
