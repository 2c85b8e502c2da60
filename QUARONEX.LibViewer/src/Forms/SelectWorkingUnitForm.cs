using System.Collections.Generic;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibViewer.Forms
{
	/// <summary>
	/// Asks which working unit (a value of the working-unit column) a project is opened with. OK
	/// takes the chosen id, Ignore opens the project without a working unit and Cancel aborts.
	/// </summary>
	public partial class SelectWorkingUnitForm : Form
	{
		public SelectWorkingUnitForm(string columnName, string? selectedWorkingUnit, List<string> workingUnits)
		{
			InitializeComponent();
			GuiHelpers.FixDpiScalingIssues(this);

			label_column.Text = string.Format(label_column.Text, columnName);
			comboBox_workingUnit.Items.AddRange(workingUnits.ToArray());
			comboBox_workingUnit.Text = selectedWorkingUnit ?? string.Empty;
		}

		/// <summary>
		/// The chosen or typed id; null when the box is empty.
		/// </summary>
		public string? SelectedWorkingUnit => string.IsNullOrEmpty(comboBox_workingUnit.Text) ? null : comboBox_workingUnit.Text;
	}
}
