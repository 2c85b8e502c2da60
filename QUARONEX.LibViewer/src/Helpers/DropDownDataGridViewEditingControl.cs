/*
 * A combo box used as the editor of a DropDownDataGridViewCell. Every text or selection change
 * marks the current cell dirty. When the style is DropDownList and the request is not for
 * formatting, the formatted value it reports is the selected LookUpEntry's raw Value; otherwise it
 * is the text. The cell sets the style, items and starting text, so the formatted-value setter and
 * PrepareEditingControlForEdit do nothing.
 */
using System.ComponentModel;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;
namespace QUARONEX.LibViewer.Helpers
{
	public class DropDownDataGridViewEditingControl : ComboBox, IDataGridViewEditingControl
	{
		#region Properties
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DataGridView EditingControlDataGridView { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int EditingControlRowIndex { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool EditingControlValueChanged { get; set; }

		/// <summary>
		/// The editor keeps its place when the value changes.
		/// </summary>
		public bool RepositionEditingControlOnValueChange { get { return false; } }

		
		public Cursor EditingPanelCursor
		{
			get { return Cursor; }
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Called by the cell to choose Simple, DropDown or DropDownList for the current row.
		/// </summary>
		public void SetComboBoxStyle(ComboBoxStyle comboBoxStyle)
		{
			this.DropDownStyle = comboBoxStyle;
		}
		#endregion

		#region Override Methods

		protected override void OnSelectedIndexChanged(System.EventArgs e)
		{
			// Notify the DataGridView that the contents of the cell have changed.
			EditingControlValueChanged = true;
			EditingControlDataGridView?.NotifyCurrentCellDirty(true);
			base.OnSelectedIndexChanged(e);
		}

		protected override void OnTextChanged(System.EventArgs e)
		{
			// Notify the DataGridView that the contents of the cell have changed.
			EditingControlValueChanged = true;
			EditingControlDataGridView?.NotifyCurrentCellDirty(true);
			base.OnTextChanged(e);
		}


		/// <summary>
		/// Widens the list to fit its items before it opens.
		/// </summary>
		protected override void OnDropDown(System.EventArgs e)
		{
			GuiHelpers.AdjustComboBoxDropDownWidth(this);
		}
		#endregion


		#region Explicit IDataGridViewEditingControl interface implementation

		#region Properties
		/// <summary>
		/// The setter is empty; the cell loads the value itself in InitializeEditingControl.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object EditingControlFormattedValue
		{
			get { return this.GetEditingControlFormattedValue(DataGridViewDataErrorContexts.Formatting); }
			set { }
		}
		#endregion

		#region Methods
		public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
		{
			// In DropDownList mode outside formatting, the value is the entry's raw Value, which
			// ParseFormattedValue passes through unchanged. It is null when nothing is selected.
			if (this.DropDownStyle == ComboBoxStyle.DropDownList && (context & DataGridViewDataErrorContexts.Formatting) == 0)
			{
				return (this.SelectedItem as QUARONEX.LibGo.Helpers.LookUpEntry)?.Value;
			}
			return this.Text;
		}

		/// <summary>
		/// Uses the grid's default cell style rather than the style passed in.
		/// </summary>
		public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
		{
			if (EditingControlDataGridView != null)
			{
				this.Font = EditingControlDataGridView.DefaultCellStyle.Font;
				this.BackColor = EditingControlDataGridView.DefaultCellStyle.BackColor;
				this.ForeColor = EditingControlDataGridView.DefaultCellStyle.ForeColor;
			}
		}

		public void PrepareEditingControlForEdit(bool selectAll) { }

		/// <summary>
		/// The combo box keeps arrow, Home, End and page keys for its list. It takes any other key
		/// only when the grid does not want that key.
		/// </summary>
		public bool EditingControlWantsInputKey(
			Keys key, bool dataGridViewWantsInputKey)
		{
			switch (key & Keys.KeyCode)
			{
				case Keys.Left:
				case Keys.Up:
				case Keys.Down:
				case Keys.Right:
				case Keys.Home:
				case Keys.End:
				case Keys.PageDown:
				case Keys.PageUp:
					return true;
			}
			return !dataGridViewWantsInputKey;
		}
		#endregion
		#endregion		
	}
}
