/*
 * Collects a column name, a type and, for strings, a length, then appends a new column to the
 * layer's feature table. The type list is bound to localized enum entries, so SelectedValue holds
 * a FeatureFieldType that both handlers cast directly. The OK handler runs its checks as an
 * else-if chain and shows only the first failure, keeping the dialog open. On success it adds the
 * column, sets DialogResult to OK and closes. Changing the type toggles the length controls, and
 * cancel closes with Cancel without touching the table.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms;

/// <summary>
/// Dialog that adds one column to m_layer's feature table; it closes only after the column is
/// added.
/// </summary>
public class AddFieldForm : Form
{
    /// <summary>
    /// The layer whose FeatureTable is searched for duplicate names and receives the new column.
    /// </summary>
    private readonly FeatureLayer m_layer;
    private IContainer components;
    private Button button_ok;
    private Label label1;
    private Label label2;
    private Label label_Length;
    private TextBox textBox_length;
    private TextBox textBox_name;
    private ComboBox comboBox_type;
    private Button btnShowHelp;
    private Button button_cancel;
    
    public AddFieldForm(FeatureLayer layer)
    {
        InitializeComponent();
        m_layer = layer;
        comboBox_type.DisplayMember = nameof(LocVal<FeatureFieldType>.Name);
        // ValueMember makes SelectedValue the enum value itself, which the casts in both handlers
        // depend on.
        comboBox_type.ValueMember = nameof(LocVal<FeatureFieldType>.Value);
        // Only these eight types are offered; any other FeatureFieldType cannot be chosen here.
        comboBox_type.DataSource = LocalizedEnums.Default.GetEnumLocalization<FeatureFieldType>().GetSomeLocVals(
            FeatureFieldType.Boolean, FeatureFieldType.DateTime, FeatureFieldType.Double, FeatureFieldType.Float,
            FeatureFieldType.Integer, FeatureFieldType.ShortInteger, FeatureFieldType.LongInteger, FeatureFieldType.String);
        // Binds the help button to a topic keyed by this form's runtime type.
        QUARONEX.LibGo.WinForms.Helpers.HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
    }

    private void button_ok_Click(object sender, EventArgs e)
    {
        try
        {
            // Null means every check passed; the first failing branch sets it and the rest of the
            // chain is skipped.
            string errorText = null;
            // Falls back to String so the cast below never sees a null SelectedValue; the missing
            // type is still reported by the checks.
            FeatureFieldType fft = FeatureFieldType.String;
            if (comboBox_type.SelectedValue != null)
            {
                fft = (FeatureFieldType)comboBox_type.SelectedValue;
            }

            // Stays -1 for every type except Memo, because only Memo reads the length box.
            int length = -1;
            // The checks run in order and only the first failure is shown, so the name is checked
            // before the type.
            if (textBox_name.TextLength == 0)
                errorText = ResLibViewerStrings.You_have_to_enter_a_fieldname;
            else if (DataTableHelpers.ContainsInvalidFieldNameChars(textBox_name.Text))
            {
                errorText = ResLibViewerStrings.Invalid_field_name;
            }
            else if (m_layer.FeatureTable.FindColumn(textBox_name.Text) != null)
            {
                errorText = string.Format(ResLibViewerStrings.Fieldname_0_already_exists, textBox_name.Text);
            }
            else if (comboBox_type.SelectedValue == null)
                errorText = ResLibViewerStrings.You_have_to_select_a_fieldtype;
            else if (fft == FeatureFieldType.String)
            {
                // For example, "12" gives 12 and "-1" gives -1, and both pass; "abc" or an empty
                // box fails to parse and is reported.
                bool ok = int.TryParse(textBox_length.Text, out length);
                // Values below -1 are rejected; -1, 0 and larger pass.
                if (!ok || length < -1)
                    errorText = ResLibViewerStrings.You_have_to_specify_a_valid_field_length;
            }

            if (errorText != null)
            {
                // The message box takes the form's Text as its caption; nothing is added, so the
                // user can correct the input and press OK again.
                MessageBoxEx.Show(errorText, Text, icon: MessageBoxExIcon.Exclamation);
            }
            else
            {
                // For non-String types the length passed here is -1; for String it is the parsed
                // value.
                DataColumn column = DataTableHelpers.CreateColumn(textBox_name.Text, fft.GetDataType(), null, true, length);
                // The column is added before DialogResult is set, so if AddColumns throws, the
                // catch logs the error and the dialog stays open without returning OK.
                m_layer.FeatureTable.AddColumns(column);
                DialogResult = DialogResult.OK;
                Close();
            }
        }
        catch (Exception ex)
        {
            // On an exception the error is only logged and the dialog stays open.
            GlobalLog.LogError(ex);
        }
    }

    private void comboBox_type_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The same fallback as in the OK handler: with no selection the length controls stay
        // visible.
        FeatureFieldType fft = FeatureFieldType.String;
        if (comboBox_type.SelectedValue != null)
        {
            fft = (FeatureFieldType) comboBox_type.SelectedValue;
        }

        // The length controls are shown only for Memo, matching the only case in which the length
        // is read.
        label_Length.Visible = fft == FeatureFieldType.String;
        textBox_length.Visible = fft == FeatureFieldType.String;
    }
    
    private void button_cancel_Click(object sender, EventArgs e)
    {
        // Closes without validating or changing the table.
        DialogResult = DialogResult.Cancel;
        Close();
    }

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        // The designer components container is disposed only on an explicit Dispose, not during
        // finalization.
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(AddFieldForm));
        button_ok = new Button();
        label1 = new Label();
        label2 = new Label();
        label_Length = new Label();
        textBox_length = new TextBox();
        textBox_name = new TextBox();
        comboBox_type = new ComboBox();
        btnShowHelp = new Button();
        button_cancel = new Button();
        SuspendLayout();
        // 
        // button_ok
        // 
        resources.ApplyResources(button_ok, "button_ok");
        button_ok.Name = "button_ok";
        button_ok.UseVisualStyleBackColor = true;
        button_ok.Click += button_ok_Click;
        // 
        // label1
        // 
        resources.ApplyResources(label1, "label1");
        label1.Name = "label1";
        // 
        // label2
        // 
        resources.ApplyResources(label2, "label2");
        label2.Name = "label2";
        // 
        // label_Length
        // 
        resources.ApplyResources(label_Length, "label_Length");
        label_Length.Name = "label_Length";
        // 
        // textBox_length
        // 
        resources.ApplyResources(textBox_length, "textBox_length");
        textBox_length.Name = "textBox_length";
        // 
        // textBox_name
        // 
        resources.ApplyResources(textBox_name, "textBox_name");
        textBox_name.Name = "textBox_name";
        // 
        // comboBox_type
        // 
        comboBox_type.DropDownStyle = ComboBoxStyle.DropDownList;
        comboBox_type.FormattingEnabled = true;
        resources.ApplyResources(comboBox_type, "comboBox_type");
        comboBox_type.Name = "comboBox_type";
        comboBox_type.SelectedIndexChanged += comboBox_type_SelectedIndexChanged;
        // 
        // btnShowHelp
        // 
        resources.ApplyResources(btnShowHelp, "btnShowHelp");
        btnShowHelp.Cursor = Cursors.Hand;
        btnShowHelp.FlatAppearance.BorderSize = 0;
        btnShowHelp.FlatAppearance.MouseDownBackColor = Color.Transparent;
        btnShowHelp.FlatAppearance.MouseOverBackColor = Color.Transparent;
        btnShowHelp.Image = ResLibViewerImages.help_unselected;
        btnShowHelp.Name = "btnShowHelp";
        btnShowHelp.TabStop = false;
        btnShowHelp.UseVisualStyleBackColor = false;
        // 
        // button_cancel
        // 
        resources.ApplyResources(button_cancel, "button_cancel");
        button_cancel.Name = "button_cancel";
        button_cancel.UseVisualStyleBackColor = true;
        button_cancel.Click += button_cancel_Click;
        // 
        // AddFieldForm
        // 
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(button_cancel);
        Controls.Add(btnShowHelp);
        Controls.Add(comboBox_type);
        Controls.Add(textBox_name);
        Controls.Add(textBox_length);
        Controls.Add(label_Length);
        Controls.Add(label2);
        Controls.Add(label1);
        Controls.Add(button_ok);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "AddFieldForm";
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion
}
