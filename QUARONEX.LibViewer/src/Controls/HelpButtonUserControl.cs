/*
 * Hosts a single help button that the active help provider sets up, either with no topic or with
 * the topic passed to the constructor.
 */
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibViewer.Controls
{
    public partial class HelpButtonUserControl : UserControl
    {
        public HelpButtonUserControl()
        {
            InitializeComponent();

            HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, (string)null);
        }

        public HelpButtonUserControl(string helpTopic)
        {
            InitializeComponent();

            HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, helpTopic);
        }
    }
}
