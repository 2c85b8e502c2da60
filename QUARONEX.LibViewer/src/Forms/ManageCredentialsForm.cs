using System.Windows.Forms;

using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibViewer.Forms
{
	/// <summary>
	/// Lists the stored credentials in the shared credential control, where they can be edited and
	/// removed.
	/// </summary>
	public partial class ManageCredentialsForm : Form
	{
		public ManageCredentialsForm()
		{
			InitializeComponent();
			GuiHelpers.FixDpiScalingIssues(this);
			manageCredentialsControl.CredentialStore = CredentialStore.Instance;
			HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
		}
	}
}
