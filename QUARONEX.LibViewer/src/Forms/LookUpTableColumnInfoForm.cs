/*
 * A dialog that shows and edits how a column's values are looked up in another feature layer's
 * table. The constructor takes the layer's existing LookUpTableColumnInfo. If the layer has none,
 * it asks the user to pick a lookup layer and field and builds a new one, or throws an exception.
 * Reload copies the info's LookUpDictionary into a read-only grid, and the Add button adds an
 * entry through the info and then calls Reload again. OK writes the checkbox states back and
 * stores the info on the layer. Cancel disposes the info only when this dialog created it.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature.ColumnInfos;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms {
  public class LookUpTableColumnInfoForm : Form, ColumnInfoForm.IUseDisplayNamesOptionForm {

    private readonly DataColumn column;

    private readonly FeatureLayer featureLayer;
    private readonly LookUpTableColumnInfo editedLookUpColumnInfo;
    /// <summary>
    /// True when the constructor built the info itself rather than taking it from the layer, so
    /// Cancel disposes only that new object.
    /// </summary>
    private readonly Boolean isNew;

    private IContainer components;
    private DoubleBufferedDataGridView dataGridView_Picklist;
    private Button button_OK;
    private Button btnShowHelp;
    private CheckBox checkBoxUseDisplayNames;
    private Button button_Add;
    private CheckBox checkBoxNotNull;
    private Button button_Cancel;

    public LookUpTableColumnInfoForm(DataColumn column, FeatureLayer featureLayer) {
      InitializeComponent();
      GuiHelpers.FixDpiScalingIssues(this);
      this.column = column;
      this.featureLayer = featureLayer;
      this.editedLookUpColumnInfo = featureLayer.GetColumnInfo(column) as LookUpTableColumnInfo;
      if (editedLookUpColumnInfo == null) {
        this.isNew = true;
        // The picker lists only feature layers whose table has exactly one primary-key column, so
        // PrimaryKey[0] below is the whole key.
        var selectFeatureLayerAndFieldForm = new SelectFeatureLayerAndFieldForm(this.featureLayer.Main, new PredicateLayerClassifier(l => l is FeatureLayer fl && fl.FeatureTable.PrimaryKey.Length == 1), typeof(String), false, this.Text, null);
        if (selectFeatureLayerAndFieldForm.ShowDialogEx() == DialogResult.OK) {
          // The edited column's values are matched against the lookup key, so a type mismatch (for
          // example an Int32 column against a String key) stops construction.
          if (column.DataType != selectFeatureLayerAndFieldForm.FeatureLayer.FeatureTable.PrimaryKey[0].DataType) {
            throw new Exception(
              string.Format(
                ResLibViewerStrings
                  .The_attribute___0___is_not_of_the_same_type_as_the_primary_key_of_the_look_up_table,
                column.ColumnName));
          }

          editedLookUpColumnInfo =
            new LookUpTableColumnInfo(column.ColumnName, true, false, false, false,
              selectFeatureLayerAndFieldForm.FeatureLayer.GetSharedUsageOffer(),
              selectFeatureLayerAndFieldForm.FeatureLayer.FeatureTable.PrimaryKey[0],
              selectFeatureLayerAndFieldForm.FeatureLayer.FeatureTable.Columns[
                selectFeatureLayerAndFieldForm.FieldName]);
        } else {
          // Cancelling the picker throws, so the constructor never finishes without an info
          // object; callers must expect this exception.
          throw new Exception(ResLibViewerStrings.You_need_to_specify_a_look_up_table);
        }
      }
      else {
        checkBoxNotNull.Checked = editedLookUpColumnInfo.NotNull;
        editedLookUpColumnInfo.Reload();
      }

      checkBoxUseDisplayNames.Checked = editedLookUpColumnInfo.UseDisplayNames;
      // Lookups that come from the source keep their NotNull setting fixed.
      checkBoxNotNull.Enabled = !editedLookUpColumnInfo.FromSource;
      Reload();
      HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
    }

    #region DB

    /// <summary>
    /// Rebuilds the grid's table from scratch on every call. Both columns are unique and non-null,
    /// so a repeated value or display name, or a null, makes Rows.Add throw a ConstraintException
    /// or NoNullAllowedException.
    /// </summary>
    private void Reload() {
      var dataTable = new DataTable();
      DataColumn valueDataColumn = dataTable.Columns.Add(editedLookUpColumnInfo.ValueColumnName, column.DataType);
      valueDataColumn.Unique = true;
      valueDataColumn.AllowDBNull = false;
      DataColumn nameDataColumn = dataTable.Columns.Add(editedLookUpColumnInfo.NameColumnName, typeof(String));
      nameDataColumn.Unique = true;
      nameDataColumn.AllowDBNull = false;
      foreach (var lookUpEntry in editedLookUpColumnInfo.LookUpDictionary.Values) {
        dataTable.Rows.Add(lookUpEntry.Value, lookUpEntry.DisplayName);
      }
      // The grid only displays entries; new ones arrive through the Add button and AddNewEntry.
      dataGridView_Picklist.ReadOnly = true;
      dataGridView_Picklist.AllowUserToAddRows = false;
      dataGridView_Picklist.DataSource = dataTable;

      button_Add.Visible = editedLookUpColumnInfo.AllowAddLUTEntries;
    }

    #endregion

    #region UI

    /// <summary>
    /// Copies the checkbox states into the info before handing it to the layer, so the layer
    /// receives the final settings.
    /// </summary>
    private void button_OK_Click(object sender, EventArgs e) {
      editedLookUpColumnInfo.UseDisplayNames = checkBoxUseDisplayNames.Checked;
      editedLookUpColumnInfo.NotNull = checkBoxNotNull.Checked;
      featureLayer.SetColumnInfo(editedLookUpColumnInfo);
      DialogResult = DialogResult.OK;
      Close();
    }

    /// <summary>
    /// Cancels the failed cell edit and shows the grid's error message instead of the grid's
    /// default error dialog.
    /// </summary>
    private void dataGridView_Picklist_DataError(object sender, DataGridViewDataErrorEventArgs e) {
      dataGridView_Picklist.CancelEdit();
      MessageBoxEx.Show(e.Exception.Message, ResLibViewerStrings.Error, MessageBoxExButtons.OK,
        MessageBoxExIcon.Error);
    }

    private void button_Add_Click(object sender, EventArgs e) {
      // The entry dialog gets the column's type, so a new value matches the column being looked
      // up.
      var addLutEntryForm = new AddLutEntryForm(column.DataType);
      if (addLutEntryForm.ShowDialogEx() == DialogResult.OK) {
        editedLookUpColumnInfo.AddNewEntry(addLutEntryForm.LookUpEntry.Value,
          addLutEntryForm.LookUpEntry.DisplayName);

        // Reload rebuilds the whole table, so the new entry appears in the grid.
        Reload();
      }
    }

    /// <summary>
    /// Lets code that knows this form only through the interface preset the display-names option.
    /// </summary>
    public void SetUseDisplayNames(Boolean useDisplayNames) {
      checkBoxUseDisplayNames.Checked = useDisplayNames;
    }

    private void button_Cancel_Click(object sender, EventArgs e) {
      // An info taken from the layer is left alone here, because the layer still uses it.
      if (isNew) {
        editedLookUpColumnInfo.Dispose();
      }
      DialogResult = DialogResult.Cancel;
      Close();
    }
    #endregion

    protected override void Dispose(bool disposing) {
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      var alternatingCellStyle = new DataGridViewCellStyle();
      var resources = new ComponentResourceManager(typeof(LookUpTableColumnInfoForm));
      this.dataGridView_Picklist = new DoubleBufferedDataGridView();
      this.button_OK = new Button();
      this.btnShowHelp = new Button();
      this.checkBoxUseDisplayNames = new CheckBox();
      this.button_Add = new Button();
      this.checkBoxNotNull = new CheckBox();
      this.button_Cancel = new Button();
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
      // checkBoxUseDisplayNames
      resources.ApplyResources(this.checkBoxUseDisplayNames, "checkBoxUseDisplayNames");
      this.checkBoxUseDisplayNames.Checked = true;
      this.checkBoxUseDisplayNames.CheckState = CheckState.Checked;
      this.checkBoxUseDisplayNames.Name = "checkBoxUseDisplayNames";
      this.checkBoxUseDisplayNames.UseVisualStyleBackColor = true;
      // button_Add
      resources.ApplyResources(this.button_Add, "button_Add");
      this.button_Add.Name = "button_Add";
      this.button_Add.UseVisualStyleBackColor = true;
      this.button_Add.Click += new EventHandler(this.button_Add_Click);
      // checkBoxNotNull
      resources.ApplyResources(this.checkBoxNotNull, "checkBoxNotNull");
      this.checkBoxNotNull.Name = "checkBoxNotNull";
      this.checkBoxNotNull.UseVisualStyleBackColor = true;
      // button_Cancel
      resources.ApplyResources(this.button_Cancel, "button_Cancel");
      this.button_Cancel.Name = "button_Cancel";
      this.button_Cancel.UseVisualStyleBackColor = true;
      this.button_Cancel.Click += new EventHandler(this.button_Cancel_Click);
      // LookUpTableColumnInfoForm
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.Controls.Add(this.button_Cancel);
      this.Controls.Add(this.checkBoxNotNull);
      this.Controls.Add(this.button_Add);
      this.Controls.Add(this.checkBoxUseDisplayNames);
      this.Controls.Add(this.btnShowHelp);
      this.Controls.Add(this.button_OK);
      this.Controls.Add(this.dataGridView_Picklist);
      this.Name = "LookUpTableColumnInfoForm";
      ((ISupportInitialize) this.dataGridView_Picklist).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
