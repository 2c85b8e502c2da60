/*
 * A dialog that edits the pick list of allowed values for one column of a feature layer. The
 * constructor fills a one-column DataTable. It uses the values of an existing PickListColumnInfo,
 * or, if there is none, the non-null values found in the layer's rows. OK commits the grid edits,
 * collects the non-null values and stores a new PickListColumnInfo on the layer. A pick list that
 * comes from the source is never rewritten. Ctrl+V pastes clipboard lines as rows, and the NotNull
 * box can be used only while Exclusive is checked and the list is not from the source.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.Data.Feature.ColumnInfos;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms {
  public class PickListColumnInfoForm : Form {
    private readonly DataColumn column;
    private readonly FeatureLayer featureLayer;
    private readonly PickListColumnInfo editedPickListColumnInfo;

    private IContainer components;
    private DoubleBufferedDataGridView dataGridView_Picklist;
    private Button button_Cancel;
    private Button button_OK;
    private Button btnShowHelp;
    private CheckBox checkBox_exclusive;
    private CheckBox checkBoxNotNull;

    public PickListColumnInfoForm(DataColumn column, FeatureLayer featureLayer) {
      InitializeComponent();
      GuiHelpers.FixDpiScalingIssues(this);
      this.column = column;
      this.featureLayer = featureLayer;
      this.editedPickListColumnInfo = featureLayer.GetColumnInfo(column) as PickListColumnInfo;
      var dataTable = new DataTable();
      // The grid column copies the column's type and MaxLength, so values the column could not
      // hold are rejected through DataError.
      dataTable.Columns.Add(ResLibViewerStrings.Values, column.DataType).MaxLength = column.MaxLength;
      if (editedPickListColumnInfo != null) {
        checkBox_exclusive.Checked = editedPickListColumnInfo.Exclusive;
        checkBoxNotNull.Checked = editedPickListColumnInfo.NotNull;
        foreach (object value in editedPickListColumnInfo.PickList) {
          dataTable.Rows.Add(value);
        }

        // Lists that come from the source are shown read-only, with no new-row line and a fixed
        // Exclusive setting.
        dataGridView_Picklist.ReadOnly = editedPickListColumnInfo.FromSource;
        dataGridView_Picklist.AllowUserToAddRows = !editedPickListColumnInfo.FromSource;
        checkBox_exclusive.Enabled = !editedPickListColumnInfo.FromSource;
      } else {
        // Without an existing list, the rows' non-null values are gathered into a UniqueList to
        // seed the grid.
        var uniqueList = new UniqueList<object>();
        foreach (FeatureRow featureRow in featureLayer) {
          if (!featureRow.IsNull(column)) {
            uniqueList.Add(featureRow[column]);
          }
        }
        foreach (var data in uniqueList) {
          dataTable.Rows.Add(data);
        }
      }
      dataGridView_Picklist.DataSource = dataTable;
      HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
    }

    private void button_OK_Click(object sender, EventArgs e) {
      // A list from the source cannot change, so OK just closes without saving.
      if (editedPickListColumnInfo != null && editedPickListColumnInfo.FromSource) {
        DialogResult = DialogResult.OK;
        Close();
        return;
      }

      // If EndEdit fails, the dialog stays open. EndCurrentEdit commits the pending row, so the
      // value typed last is also collected.
      if (dataGridView_Picklist.EndEdit()) {
        BindingContext[dataGridView_Picklist.DataSource].EndCurrentEdit();
        var uniqueList = new UniqueList<object>();
        foreach (DataRow row in ((DataTable) dataGridView_Picklist.DataSource).Rows) {
          // Blank rows, such as an emptied cell, are left out of the saved list.
          if (row[0] != DBNull.Value) {
            uniqueList.Add(row[0]);
          }
        }
        // NotNull is saved only when its box is enabled, which needs Exclusive checked. An
        // unchecked Exclusive therefore always saves NotNull as false.
        var pickListColumnInfo = new PickListColumnInfo(column.ColumnName, uniqueList, checkBox_exclusive.Checked, checkBoxNotNull.Enabled && checkBoxNotNull.Checked, false);
        featureLayer.SetColumnInfo(pickListColumnInfo);
        DialogResult = DialogResult.OK;
        Close();
      }
    }

    private void button_Cancel_Click(object sender, EventArgs e) {
      DialogResult = DialogResult.Cancel;
      Close();
    }

    private void dataGridView_Picklist_DataError(object sender, DataGridViewDataErrorEventArgs e) {
      dataGridView_Picklist.CancelEdit();
      MessageBoxEx.Show(e.Exception.Message, ResLibViewerStrings.Error, MessageBoxExButtons.OK,
        MessageBoxExIcon.Error);
    }

    /// <summary>
    /// Char 22 is the control character that Ctrl+V produces. Each clipboard line without a tab
    /// becomes a trimmed row, which also drops the trailing '\r'. For "A\r\nB\tC\r\n", only "A" is
    /// added: "B\tC" has two cells and the final empty line is skipped. Failures such as a type
    /// conversion error are only logged.
    /// </summary>
    private void dataGridView_Picklist_KeyPress(object sender, KeyPressEventArgs e) {
      try {
        if (CurrentKeyState.IsControlPressed() && e.KeyChar == 22) {
          var dataTable = (DataTable) dataGridView_Picklist.DataSource;
          foreach (var row in Clipboard.GetText().Split('\n')) {
            var data = row.Split('\t');
            if (data.Length == 1 && !string.IsNullOrEmpty(data[0])) {
              dataTable.Rows.Add(data[0].Trim());
            }
          }
          dataGridView_Picklist.DataSource = dataTable;
        }
      } catch (Exception exception) {
        GlobalLog.LogError(exception, null);
      }
    }

    /// <summary>
    /// Re-evaluated only when Exclusive changes, so NotNull stays usable only for exclusive lists
    /// that do not come from the source.
    /// </summary>
    private void checkBox_exclusive_CheckedChanged(object sender, EventArgs e) {
      checkBoxNotNull.Enabled = (editedPickListColumnInfo == null || !editedPickListColumnInfo.FromSource) && checkBox_exclusive.Checked;
    }

    protected override void Dispose(bool disposing) {
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      var alternatingCellStyle = new DataGridViewCellStyle();
      var resources = new ComponentResourceManager(typeof(PickListColumnInfoForm));
      this.dataGridView_Picklist = new DoubleBufferedDataGridView();
      this.button_Cancel = new Button();
      this.button_OK = new Button();
      this.btnShowHelp = new Button();
      this.checkBox_exclusive = new CheckBox();
      this.checkBoxNotNull = new CheckBox();
      ((ISupportInitialize) this.dataGridView_Picklist).BeginInit();
      this.SuspendLayout();
      // dataGridView_Picklist
      this.dataGridView_Picklist.AllowUserToResizeRows = false;
      alternatingCellStyle.BackColor = Color.WhiteSmoke;
      this.dataGridView_Picklist.AlternatingRowsDefaultCellStyle = alternatingCellStyle;
      resources.ApplyResources(this.dataGridView_Picklist, "dataGridView_Picklist");
      this.dataGridView_Picklist.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
      this.dataGridView_Picklist.BackgroundColor = SystemColors.ControlLight;
      this.dataGridView_Picklist.BorderStyle = BorderStyle.Fixed3D;
      this.dataGridView_Picklist.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataGridView_Picklist.Name = "dataGridView_Picklist";
      this.dataGridView_Picklist.DataError += new DataGridViewDataErrorEventHandler(this.dataGridView_Picklist_DataError);
      this.dataGridView_Picklist.KeyPress += new KeyPressEventHandler(this.dataGridView_Picklist_KeyPress);
      // button_Cancel
      resources.ApplyResources(this.button_Cancel, "button_Cancel");
      this.button_Cancel.Name = "button_Cancel";
      this.button_Cancel.UseVisualStyleBackColor = true;
      this.button_Cancel.Click += new EventHandler(this.button_Cancel_Click);
      // button_OK
      resources.ApplyResources(this.button_OK, "button_OK");
      this.button_OK.Name = "button_OK";
      this.button_OK.UseVisualStyleBackColor = true;
      this.button_OK.Click += new EventHandler(this.button_OK_Click);
      // btnShowHelp
      resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
      this.btnShowHelp.Cursor = Cursors.Hand;
      this.btnShowHelp.FlatAppearance.BorderSize = 0;
      this.btnShowHelp.FlatAppearance.MouseDownBackColor = Color.Transparent;
      this.btnShowHelp.FlatAppearance.MouseOverBackColor = Color.Transparent;
      this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
      this.btnShowHelp.Name = "btnShowHelp";
      this.btnShowHelp.TabStop = false;
      this.btnShowHelp.UseVisualStyleBackColor = false;
      // checkBox_exclusive
      resources.ApplyResources(this.checkBox_exclusive, "checkBox_exclusive");
      this.checkBox_exclusive.Name = "checkBox_exclusive";
      this.checkBox_exclusive.UseVisualStyleBackColor = true;
      this.checkBox_exclusive.CheckedChanged += new EventHandler(this.checkBox_exclusive_CheckedChanged);
      // checkBoxNotNull
      resources.ApplyResources(this.checkBoxNotNull, "checkBoxNotNull");
      this.checkBoxNotNull.Name = "checkBoxNotNull";
      this.checkBoxNotNull.UseVisualStyleBackColor = true;
      // PickListColumnInfoForm
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.Controls.Add(this.checkBoxNotNull);
      this.Controls.Add(this.checkBox_exclusive);
      this.Controls.Add(this.btnShowHelp);
      this.Controls.Add(this.button_Cancel);
      this.Controls.Add(this.button_OK);
      this.Controls.Add(this.dataGridView_Picklist);
      this.Name = "PickListColumnInfoForm";
      ((ISupportInitialize) this.dataGridView_Picklist).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
