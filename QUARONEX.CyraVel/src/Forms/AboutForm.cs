/*
 * Builds a fixed-size about dialog: the logo is docked on the left, a label fills the rest with
 * the full app name, the informational version, an optional licence key hint and the about text,
 * and one OK button sits at the bottom. The order in which the docked controls are added decides
 * the layout.
 */
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;

namespace QUARONEX.CyraVel.Forms
{
    /// <summary>
    /// The program's name and version, the licence key hint when a key was entered, and its about
    /// text beside its logo.
    /// </summary>
    public class AboutForm : Form
    {
        public AboutForm(AppConfig appConfig, string aboutText, Image logo)
        {
            // The window title comes from a localized format string filled with the full app name.
            Text = string.Format(ResCyraVelStrings.About_0_, appConfig.FullAppName);
            Size = new Size(560, 320);
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;

            var logoBox = new PictureBox { Dock = DockStyle.Left, Width = 160, Image = logo, SizeMode = PictureBoxSizeMode.Zoom };
            string header = appConfig.FullAppName + " " + appConfig.InformationalVersion;
            // A null or empty hint leaves the header as name and version only; otherwise the hint
            // goes on its own line under them.
            if (!string.IsNullOrEmpty(appConfig.LicenseKeyHint))
            {
                header += "\n" + appConfig.LicenseKeyHint;
            }
            var textLabel = new Label { Dock = DockStyle.Fill, Padding = new Padding(10), Text = header + "\n\n" + aboutText };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            var buttonOk = new Button { Text = ResMessageBoxEx.OK, DialogResult = DialogResult.OK };
            buttons.Controls.Add(buttonOk);
            // WinForms docks controls in reverse of the order they were added. Adding the Fill
            // label first means it is docked last and takes only the space left by the button
            // panel and the logo.
            Controls.Add(textLabel);
            Controls.Add(logoBox);
            Controls.Add(buttons);
            // Enter and Escape both press OK, so either key closes the dialog with
            // DialogResult.OK.
            AcceptButton = CancelButton = buttonOk;
            GuiHelpers.FixDpiScalingIssues(this);
        }
    }
}
