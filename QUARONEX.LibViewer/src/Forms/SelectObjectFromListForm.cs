using System.Collections;
using System.Windows.Forms;

using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibViewer.Forms
{
	/// <summary>
	/// Offers objects in a list; OK (or a double-click) returns the chosen one in
	/// <see cref="SelectedObject"/>. displayMember names the property shown for each object
	/// (null shows its ToString()).
	/// </summary>
	public partial class SelectObjectFromListForm : Form
	{
		public SelectObjectFromListForm(string title, string label, IEnumerable objects, string displayMember = null, string helpTopic = null)
		{
			InitializeComponent();
			GuiHelpers.FixDpiScalingIssues(this);
			Text = title;
			// A null label shows "title:".
			label1.Text = label ?? title + ":";
			if (!string.IsNullOrEmpty(displayMember))
				listBox1.DisplayMember = displayMember;
			foreach (object o in objects)
				listBox1.Items.Add(o);
			HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, helpTopic);
		}

		public object SelectedObject => listBox1.SelectedItem;

		private void button_ok_Click(object sender, EventArgs e)
		{
			// OK needs a chosen entry.
			if (listBox1.SelectedItem == null)
			{
				listBox1.Focus();
				return;
			}
			DialogResult = DialogResult.OK;
			Close();
		}

		private void button_cancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void listBox1_DoubleClick(object sender, EventArgs e)
		{
			if (listBox1.SelectedItem != null)
				button_ok_Click(sender, e);
		}
	}
}
