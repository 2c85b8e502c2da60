/*
 * Dialog for editing the pick list of a lookup column on a feature layer. The grid is bound to a
 * local DataTable of value/name pairs. The table is filled from the layer's existing
 * LookUpColumnInfo if there is one, and otherwise from the distinct non-null values in the layer's
 * features. On OK the rows become a new LookUpColumnInfo set on the layer, except for columns from
 * source, where only the display-name option is saved.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.ColumnInfos;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.ColumnInfos;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.Forms;

namespace QUARONEX.LibViewer.Forms
{
	public class LookUpColumnInfoForm : System.Windows.Forms.Form, ColumnInfoForm.IUseDisplayNamesOptionForm
	{
		private readonly DataColumn column;
		private readonly FeatureLayer featureLayer;
		private readonly LookUpColumnInfo editedLookUpColumnInfo;

		private System.ComponentModel.IContainer components = null;
		private DoubleBufferedDataGridView dataGridView_Picklist;
		private System.Windows.Forms.Button button_Cancel;
		private System.Windows.Forms.Button button_OK;
		private System.Windows.Forms.Button btnShowHelp;
		private System.Windows.Forms.CheckBox checkBoxUseDisplayNames;
		private System.Windows.Forms.CheckBox checkBoxNotNull;

		public LookUpColumnInfoForm(DataColumn column, FeatureLayer featureLayer)
		{
			this.InitializeComponent();
			QUARONEX.LibGo.WinForms.GuiHelpers.FixDpiScalingIssues(this);

			this.column = column;
			this.featureLayer = featureLayer;
			// Null when the column has no lookup info or has another kind. A
			// ConditionalLookUpColumnInfo also passes this cast, being a LookUpColumnInfo.
			this.editedLookUpColumnInfo = featureLayer.GetColumnInfo(column) as LookUpColumnInfo;

			DataTable dataTable = new DataTable();
			// Both columns are unique and non-null, so the table rejects duplicate values or names
			// and empty cells.
			DataColumn c1 = dataTable.Columns.Add(ResLibGoStrings.Value, column.DataType);
			c1.Unique = true;
			c1.AllowDBNull = false;
			DataColumn c2 = dataTable.Columns.Add(ResLibViewerStrings.Name, typeof(string));
			c2.Unique = true;
			c2.AllowDBNull = false;

			if (this.editedLookUpColumnInfo != null)
			{
				this.checkBoxUseDisplayNames.Checked = this.editedLookUpColumnInfo.UseDisplayNames;
				this.checkBoxNotNull.Checked = this.editedLookUpColumnInfo.NotNull;
				// From-source lookups are shown read-only: the grid cannot edit or add rows, and
				// the not-null box is disabled.
				this.checkBoxNotNull.Enabled = !this.editedLookUpColumnInfo.FromSource;
				foreach (LookUpEntry lue in this.editedLookUpColumnInfo.LookUpDictionary.Values)
				{
					dataTable.Rows.Add(lue.Value, lue.DisplayName);
				}
				this.dataGridView_Picklist.ReadOnly = this.editedLookUpColumnInfo.FromSource;
				this.dataGridView_Picklist.AllowUserToAddRows = !this.editedLookUpColumnInfo.FromSource;
			}
			else
			{
				// Without existing lookup info, the table is seeded with each distinct non-null
				// value of the column.
				UniqueList<object> uniqueValues = new UniqueList<object>();
				foreach (FeatureRow feature in featureLayer)
				{
					if (!feature.IsNull(column))
					{
						uniqueValues.Add(feature[column]);
					}
				}
				foreach (object v in uniqueValues)
				{
					// The name column gets an invariant-culture string. DateTime values use a
					// fixed month/day/year pattern that keeps fractional seconds down to DateTime
					// ticks.
					dataTable.Rows.Add(v,
						v is DateTime
							? ((DateTime)v).ToString("MM/dd/yyyy HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture)
							: Convert.ToString(v, CultureInfo.InvariantCulture));
				}
			}
			this.dataGridView_Picklist.DataSource = dataTable.DefaultView;

			HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());
		}

		private void button_OK_Click(object sender, EventArgs e)
		{
			// For a from-source lookup the grid was read-only, so only UseDisplayNames is written
			// back onto the existing object before it is set again.
			if ((this.editedLookUpColumnInfo != null) && this.editedLookUpColumnInfo.FromSource)
			{
				this.editedLookUpColumnInfo.UseDisplayNames = this.checkBoxUseDisplayNames.Checked;
				this.featureLayer.SetColumnInfo(this.editedLookUpColumnInfo);
				this.DialogResult = DialogResult.OK;
				this.Close();
				return;
			}

			// If the current cell cannot be committed, the dialog stays open. EndCurrentEdit then
			// pushes the pending row into the DataTable before the rows are read.
			if (this.dataGridView_Picklist.EndEdit())
			{
				this.BindingContext[this.dataGridView_Picklist.DataSource].EndCurrentEdit();

				Dictionary<object, LookUpEntry> lut = new Dictionary<object, LookUpEntry>();
				foreach (DataRowView drv in (DataView)this.dataGridView_Picklist.DataSource)
				{
					// Value and name come from columns 0 and 1, and entries are saved without
					// conditions.
					lut.Add(drv[0], new LookUpEntry(drv[0], drv[1].ToString(), null));
				}

				bool useDisplayNames = this.checkBoxUseDisplayNames.Checked;
				// A new LookUpColumnInfo with FromSource false replaces whatever column info the
				// layer held.
				ColumnInfo ci = new LookUpColumnInfo(this.column.ColumnName, lut, useDisplayNames, this.checkBoxNotNull.Checked, false);
				this.featureLayer.SetColumnInfo(ci);

				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}

		private void button_Cancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		/// <summary>
		/// Raised when the grid cannot commit a cell value. The edit is reverted and the exception
		/// message is shown.
		/// </summary>
		private void dataGridView_Picklist_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			this.dataGridView_Picklist.CancelEdit();
			MessageBoxEx.Show(e.Exception.Message, ResLibViewerStrings.Error, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
		}

		#region IUseDisplayNamesOptionForm Members

		/// <summary>
		/// Lets the owning column-info dialog push its display-name choice into this form's
		/// checkbox.
		/// </summary>
		public void SetUseDisplayNames(bool useDisplayNames)
		{
			this.checkBoxUseDisplayNames.Checked = useDisplayNames;
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LookUpColumnInfoForm));
			System.Windows.Forms.DataGridViewCellStyle alternatingCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
			this.button_Cancel = new System.Windows.Forms.Button();
			this.button_OK = new System.Windows.Forms.Button();
			this.btnShowHelp = new System.Windows.Forms.Button();
			this.checkBoxUseDisplayNames = new System.Windows.Forms.CheckBox();
			this.dataGridView_Picklist = new DoubleBufferedDataGridView();
			this.checkBoxNotNull = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView_Picklist)).BeginInit();
			this.SuspendLayout();
			// 
			// button_Cancel
			// 
			resources.ApplyResources(this.button_Cancel, "button_Cancel");
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.UseVisualStyleBackColor = true;
			this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
			// 
			// button_OK
			// 
			resources.ApplyResources(this.button_OK, "button_OK");
			this.button_OK.Name = "button_OK";
			this.button_OK.UseVisualStyleBackColor = true;
			this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
			// 
			// btnShowHelp
			// 
			resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
			this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnShowHelp.FlatAppearance.BorderSize = 0;
			this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
			this.btnShowHelp.Name = "btnShowHelp";
			this.btnShowHelp.TabStop = false;
			this.btnShowHelp.UseVisualStyleBackColor = false;
			// 
			// checkBoxUseDisplayNames
			// 
			resources.ApplyResources(this.checkBoxUseDisplayNames, "checkBoxUseDisplayNames");
			this.checkBoxUseDisplayNames.Checked = true;
			this.checkBoxUseDisplayNames.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxUseDisplayNames.Name = "checkBoxUseDisplayNames";
			this.checkBoxUseDisplayNames.UseVisualStyleBackColor = true;
			// 
			// dataGridView_Picklist
			// 
			this.dataGridView_Picklist.AllowUserToResizeRows = false;
			alternatingCellStyle.BackColor = System.Drawing.Color.WhiteSmoke;
			this.dataGridView_Picklist.AlternatingRowsDefaultCellStyle = alternatingCellStyle;
			resources.ApplyResources(this.dataGridView_Picklist, "dataGridView_Picklist");
			this.dataGridView_Picklist.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this.dataGridView_Picklist.BackgroundColor = System.Drawing.SystemColors.ControlLight;
			this.dataGridView_Picklist.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.dataGridView_Picklist.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView_Picklist.Name = "dataGridView_Picklist";
			this.dataGridView_Picklist.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridView_Picklist_DataError);
			// 
			// checkBoxNotNull
			// 
			resources.ApplyResources(this.checkBoxNotNull, "checkBoxNotNull");
			this.checkBoxNotNull.Name = "checkBoxNotNull";
			this.checkBoxNotNull.UseVisualStyleBackColor = true;
			// 
			// LookUpColumnInfoForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.checkBoxNotNull);
			this.Controls.Add(this.checkBoxUseDisplayNames);
			this.Controls.Add(this.btnShowHelp);
			this.Controls.Add(this.button_Cancel);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.dataGridView_Picklist);
			this.Name = "LookUpColumnInfoForm";
			((System.ComponentModel.ISupportInitialize)(this.dataGridView_Picklist)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
