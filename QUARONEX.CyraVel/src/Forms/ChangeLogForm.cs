/*
 * Shows an info line above a read-only rich text box holding the changelog, with Yes and No
 * buttons. The caller reads the answer as the dialog result.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;

namespace QUARONEX.CyraVel.Forms
{
    /// <summary>
    /// Asks whether to install a new version and shows its changelog (plain text or RTF): Yes or No.
    /// </summary>
    public class ChangeLogForm : Form
    {
        public ChangeLogForm(string infoText, RichTextBoxStreamType changeLogFormat, Stream changeLog)
        {
            Text = Application.ProductName;
            Size = new Size(640, 480);
            StartPosition = FormStartPosition.CenterScreen;

            var changeLogBox = new RichTextBox { Dock = DockStyle.Fill, ReadOnly = true };
            // The stream is read once, here in the constructor, in the format the caller names.
            // The form never closes or disposes it.
            changeLogBox.LoadFile(changeLog, changeLogFormat);
            var infoLabel = new Label { Dock = DockStyle.Top, AutoSize = false, Height = 40, Text = infoText, TextAlign = ContentAlignment.MiddleLeft };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            var buttonNo = new Button { Text = ResMessageBoxEx.No, DialogResult = DialogResult.No };
            var buttonYes = new Button { Text = ResMessageBoxEx.Yes, DialogResult = DialogResult.Yes };
            // With RightToLeft flow the first button added sits rightmost, so No is on the right
            // and Yes is to its left.
            buttons.Controls.Add(buttonNo);
            buttons.Controls.Add(buttonYes);
            // Added before the docked label and panel so the Fill box is docked last and keeps
            // only the remaining space.
            Controls.Add(changeLogBox);
            Controls.Add(infoLabel);
            Controls.Add(buttons);
            // Enter answers Yes and Escape answers No.
            AcceptButton = buttonYes;
            CancelButton = buttonNo;
            GuiHelpers.FixDpiScalingIssues(this);
        }
    }
}
