using System;
using System.IO;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibViewer.Forms
{
	/// <summary>
	/// Asks for a file to save to, with one option checkbox below it. The file starts as the
	/// initial name (with the default extension) in the initial folder; "..." opens the save file
	/// dialog. OK needs a file.
	/// </summary>
	public partial class BrowseSaveFileWithOptionForm : Form
	{
		private readonly string filter;
		private readonly string defaultExt;
		private readonly string restoreKey;

		public BrowseSaveFileWithOptionForm(string title, string filter, string defaultExt, string initialDirectory, string restoreKey,
			string initialFileName, string optionText, string helpTopic)
		{
			InitializeComponent();
			GuiHelpers.FixDpiScalingIssues(this);
			this.filter = filter;
			this.defaultExt = defaultExt;
			this.restoreKey = restoreKey;
			Text = title;
			checkBox_option.Text = optionText;
			if (!string.IsNullOrEmpty(initialFileName))
				textBox_file.Text = Path.Combine(initialDirectory ?? string.Empty, Path.ChangeExtension(initialFileName, defaultExt));
			HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, helpTopic);
		}

		public string FilePath => textBox_file.Text;

		public bool Option => checkBox_option.Checked;

		private void button_browse_Click(object sender, EventArgs e)
		{
			string file = GuiHelpers.BrowseSaveFile(filter, defaultExt, Path.GetDirectoryName(FilePath), restoreKey, Path.GetFileName(FilePath));
			if (file != null)
				textBox_file.Text = file;
		}

		private void button_ok_Click(object sender, EventArgs e)
		{
			if (string.IsNullOrWhiteSpace(FilePath))
				DialogResult = DialogResult.None;
		}
	}
}
