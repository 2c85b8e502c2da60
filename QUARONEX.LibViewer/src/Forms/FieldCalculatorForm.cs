/*
 * Lets the user pick an editable column of a feature layer, choose an operation for it, give an
 * operand, and apply it to every feature or only the selected ones. Choosing a field rebuilds the
 * operation list by the column's type, and choosing an operation (through setOperation) decides
 * whether the operand comes from the value text box or the other-field combo, and fills that
 * combo. On OK the inputs are checked, an edit session is started if needed,
 * FieldCalculator.CreateFieldCalculatorAction turns them into a per-row function, and that
 * function runs over a snapshot of the rows between BeginUpdate and EndUpdate while errors are
 * collected. Expression and joined-value operands can be built in helper dialogs opened from the
 * help label or by double-clicking the text box.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.Expressions;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms
{
    public partial class FieldCalculatorForm : Form
    {
        /// <summary>
        /// Layer whose FeatureTable columns fill both field combos and whose rows the calculation
        /// changes.
        /// </summary>
        readonly FeatureLayer featureLayer;
        public FieldCalculatorForm(FeatureLayer featureLayer)
        {
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            this.featureLayer = featureLayer;
            // The combos hold DataColumn objects, so DisplayMember shows the column name while
            // SelectedItem still returns the column, which button_ok_Click casts back.
            comboBox_field.DisplayMember = "ColumnName";
            comboBox_OtherField.DisplayMember = "ColumnName";
            foreach (DataColumn dc in this.featureLayer.FeatureTable.Columns)
            {
                // Only columns the layer allows to be edited by hand can be targets; the
                // other-field combo is filled later from all columns, or from the numeric ones,
                // with no such check.
                if (this.featureLayer.AllowManualEditing(dc.Ordinal))
                {
                    comboBox_field.Items.Add(dc);
                }
            }

            // Defaults to selected features only when there is a selection, otherwise to the whole
            // layer.
            checkBox_selected.Checked = this.featureLayer.SelectedFeatures.Count > 0;
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, this.GetType());
        }

        private void comboBox_Operation_SelectedIndexChanged(object sender, EventArgs e)
        {
            setOperation();
        }

        /// <summary>
        /// Resets the other-field combo and help text and hides both operand inputs, then shows
        /// only the one the current operation text needs. Matching is on the localized resource
        /// strings that were added as items. When the text matches nothing, for example after the
        /// operation selection was cleared, both inputs stay hidden.
        /// </summary>
        void setOperation()
        {
            comboBox_OtherField.SelectedIndex = -1;
            comboBox_OtherField.SelectedItem = null;
            comboBox_OtherField.Text = string.Empty;
            // Items are cleared before refilling so that repeated operation changes do not add the
            // columns again.
            comboBox_OtherField.Items.Clear();
            label_Help.Text = string.Empty;
            textBox_value.Visible = false;
            comboBox_OtherField.Visible = false;
            if (comboBox_Operation.Text == ResLibViewerStrings.Square_root ||
                    comboBox_Operation.Text == ResLibViewerStrings.Cube_root ||
                    comboBox_Operation.Text == ResLibViewerStrings.Inverse ||
                    comboBox_Operation.Text == ResLibViewerStrings.Absolute_Value)
            {
                // These four operations take no operand.
                textBox_value.Visible = false;
                comboBox_OtherField.Visible = false;
            }
            else if (comboBox_Operation.Text == ResLibViewerStrings.Add ||
                    comboBox_Operation.Text == ResLibViewerStrings.Subtract ||
                    comboBox_Operation.Text == ResLibViewerStrings.Multiply ||
                    comboBox_Operation.Text == ResLibViewerStrings.Divide)
            {
                // Arithmetic can use another numeric column, or a typed constant because the style
                // is DropDown; the typed text reaches button_ok_Click through
                // comboBox_OtherField.Text.
                label_Help.Text = ResLibViewerStrings.Other_Field_or_a_Specific_Value;
                textBox_value.Visible = false;
                comboBox_OtherField.Visible = true;
                foreach (DataColumn dc in featureLayer.FeatureTable.Columns)
                {
                    if (DataTableHelpers.IsNumericType(dc.DataType))
                    {
                        comboBox_OtherField.Items.Add(dc);
                    }
                }
                comboBox_OtherField.DropDownStyle = ComboBoxStyle.DropDown;
            }
            else if (comboBox_Operation.Text == ResLibViewerStrings.Set_To)
            {
                label_Help.Text = ResLibViewerStrings.A_Specific_Value;
                textBox_value.Visible = true;
                comboBox_OtherField.Visible = false;
            }
            else if (comboBox_Operation.Text == ResLibViewerStrings.Replace)
            {
                label_Help.Text = ResLibViewerStrings._old___new_;
                textBox_value.Visible = true;
                comboBox_OtherField.Visible = false;
            }
            else if (comboBox_Operation.Text == ResLibViewerStrings.Sub_String)
            {
                label_Help.Text = ResLibViewerStrings.StartIndex_Length__e_g__0_2_for_the_first_two_characters_;
                textBox_value.Visible = true;
                comboBox_OtherField.Visible = false;
            }
            else if (comboBox_Operation.Text == ResLibViewerStrings.Round)
            {
                label_Help.Text = ResLibViewerStrings.The_Number_of_Decimals;
                textBox_value.Visible = true;
                comboBox_OtherField.Visible = false;
            }
            else if (comboBox_Operation.Text == ResLibViewerStrings.Power_Of)
            {
                label_Help.Text = ResLibViewerStrings.The_Exponent;
                textBox_value.Visible = true;
                comboBox_OtherField.Visible = false;
            }
            else if (comboBox_Operation.Text == ResLibViewerStrings.Modulo)
            {
                label_Help.Text = ResLibViewerStrings.The_divisor;
                textBox_value.Visible = true;
                comboBox_OtherField.Visible = false;
            }
            else if (comboBox_Operation.Text == ResLibViewerStrings.Copy_From)
            {
                label_Help.Text = ResLibViewerStrings.Other_Field;
                textBox_value.Visible = false;
                comboBox_OtherField.Visible = true;
                foreach (DataColumn dc in featureLayer.FeatureTable.Columns)
                {
                    comboBox_OtherField.Items.Add(dc);
                }
                // DropDownList allows only an existing column to be chosen, since Copy_From takes
                // no typed value.
                comboBox_OtherField.DropDownStyle = ComboBoxStyle.DropDownList;
            }
            else if (comboBox_Operation.Text == ResLibViewerStrings.Add_String)
            {
                label_Help.Text = ResLibViewerStrings.Other_Field_or_a_Specific_String;
                textBox_value.Visible = false;
                comboBox_OtherField.Visible = true;
                foreach (DataColumn dc in featureLayer.FeatureTable.Columns)
                {
                    comboBox_OtherField.Items.Add(dc);
                }
                // Any column may be chosen, or a literal string typed in.
                comboBox_OtherField.DropDownStyle = ComboBoxStyle.DropDown;
            }
            else if (comboBox_Operation.Text == ResLibViewerStrings.Random_Number)
            {
                label_Help.Text = ResLibViewerStrings.Max;
                textBox_value.Visible = true;
                comboBox_OtherField.Visible = false;
            }
            else if (comboBox_Operation.Text == ResLibViewerStrings.Joined_Value)
            {
                // The operand is four values separated by semicolons, in the order showSubForm
                // builds them.
                label_Help.Text = ResLibViewerStrings.JoinField__OtherLayer__OtherJoinField__ValueField + "\r\n" + ResLibViewerStrings._click_here_;
                textBox_value.Visible = true;
                comboBox_OtherField.Visible = false;
            }
            else if (comboBox_Operation.Text == ResLibViewerStrings.Expression)
            {
                label_Help.Text = ResLibViewerStrings.Expression + "\r\n" + ResLibViewerStrings._click_here_;
                textBox_value.Visible = true;
                comboBox_OtherField.Visible = false;
            }
        }

        /// <summary>
        /// The first try block only checks the inputs and builds the action. Any exception there,
        /// including the one thrown when no field or operation is selected, shows the
        /// check-your-input warning with its message and returns before any row is touched.
        /// </summary>
        private void button_ok_Click(object sender, EventArgs e)
        {
            DataColumn inputFieldColumn;
            Func<FeatureRow, bool> ac;
            try
            {
                if (comboBox_Operation.SelectedIndex == -1 || comboBox_field.SelectedIndex == -1)
                {
                    throw new Exception();
                }

                // The edit session is started before the action is created, and this layer becomes
                // the edited layer only if no other layer already holds that role.
                if (!featureLayer.Editing)
                {
                    WinFormsMessageBox messageBox1 = WinFormsMessageBoxManager.CreateMessageBox(this.Text + " " + ResLibViewerStrings.Starting_Edit_Session_);
                    messageBox1.AllowSaveResponse = true;
                    messageBox1.UseSavedResponse = true;
                    messageBox1.Text = ResLibViewerStrings.Starting_Edit_Session_;
                    messageBox1.Icon = LibGo.Helpers.MessageBoxExIcon.Information;
                    messageBox1.Caption = this.Text;
                    // The message box offers a do-not-show-again choice, and its saved answer is
                    // used on later runs.
                    messageBox1.SaveResponseText = ResLibViewerStrings.Do_not_show_again_;
                    messageBox1.ShowDialog();
                    featureLayer.StartEditing(true);
                    if (featureLayer.Main.EditedFeatureLayer == null)
                    {
                        featureLayer.Main.SetEditedFeatureLayer(featureLayer);
                    }
                }

                inputFieldColumn = (DataColumn)comboBox_field.SelectedItem;
                string operation = comboBox_Operation.Text;
                var otherFieldColumn = comboBox_OtherField.SelectedItem as DataColumn;
                string replaceValueOrOtherFieldText;
                // The operand text comes from whichever input setOperation made visible.
                // otherFieldColumn is null when a value was typed rather than a column chosen, so
                // the action receives both forms to decide from.
                if (comboBox_OtherField.Visible)
                {
                    replaceValueOrOtherFieldText = comboBox_OtherField.Text;
                }
                else
                {
                    replaceValueOrOtherFieldText = textBox_value.Text;
                }
                ac = FieldCalculator.CreateFieldCalculatorAction(operation, inputFieldColumn, otherFieldColumn, replaceValueOrOtherFieldText, featureLayer, featureLayer.Main);
            }
            catch (Exception ex)
            {
                string msg = ResLibViewerStrings.Check_your_input_;
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    msg += "\n\n" + ex.Message;
                }
                LibGo.Helpers.MessageBoxEx.Show(msg,
                    this.Text, LibGo.Helpers.MessageBoxExButtons.Ok,
                    LibGo.Helpers.MessageBoxExIcon.Warning);
                return;
            }


            // EndUpdate sits in the finally block, so it pairs with this call even when the inner
            // catch returns early.
            featureLayer.Main.BeginUpdate();
            try
            {
                int countChanged = 0;

                // Row errors are collected instead of stopping the loop, so one bad row does not
                // stop the rest.
                UniqueList<string> errors = new UniqueList<string>();
                IEnumerable<FeatureRow> features;
                if (checkBox_selected.Checked)
                {
                    // The rows are copied into an array first, so the loop runs over a fixed list
                    // while the action changes the rows.
                    features = featureLayer.SelectedFeatures.ToArray();
                }
                else
                {
                    features = featureLayer.ToArray();
                }
                try
                {
                    foreach (FeatureRow fi in features)
                    {
                        try
                        {
                            // The action returns true only for rows it changed. For example, with
                            // 10 rows where 3 return false and 1 throws FormatException, 6 updated
                            // features are reported.
                            if (ac(fi))
                            {
                                countChanged++;
                            }
                        }
                        catch (FormatException ex)
                        {
                            errors.Add(ex.Message);
                        }
                        catch (InvalidCastException ex)
                        {
                            errors.Add(ex.Message);
                        }
                        catch (OverflowException ex)
                        {
                            // On overflow the target cell is set to DBNull instead of keeping its
                            // old value.
                            fi[inputFieldColumn] = DBNull.Value;
                            errors.Add(ex.Message);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any other exception stops the remaining rows, is logged, and skips both
                    // result messages; rows already processed keep their new values.
                    GlobalLog.LogError(ex);
                    return;
                }
                if (errors.Count > 0)
                {
                    string allErrors = "";
                    foreach (string s in errors)
                    {
                        allErrors += s + "\r\n";
                    }
                    LibGo.Helpers.MessageBoxEx.Show(allErrors,
                        this.Text, LibGo.Helpers.MessageBoxExButtons.Ok,
                        LibGo.Helpers.MessageBoxExIcon.Warning);
                }
                // The count is shown even after the error list.
                LibGo.Helpers.MessageBoxEx.Show(string.Format(ResLibViewerStrings.Updated__0__Features_, countChanged),
                    this.Text, LibGo.Helpers.MessageBoxExButtons.Ok,
                    LibGo.Helpers.MessageBoxExIcon.Information);
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
            finally
            {
                featureLayer.Main.EndUpdate();
            }
        }

        /// <summary>
        /// Rebuilds the operation list for the chosen column. Copy_From, Set_To and Joined_Value
        /// are always offered, the arithmetic operations only for numeric columns, the string
        /// operations only for string columns, and Expression only when that extension is enabled.
        /// For example, switching from a numeric column set to Round to a string column drops
        /// Round, clears the value text and leaves no operation selected.
        /// </summary>
        private void comboBox_field_SelectedIndexChanged(object sender, EventArgs e)
        {
            string previousOperation = comboBox_Operation.Text;
            comboBox_Operation.SelectedIndex = -1;
            comboBox_Operation.Items.Clear();
            comboBox_Operation.Items.Add(ResLibViewerStrings.Copy_From);
            comboBox_Operation.Items.Add(ResLibViewerStrings.Set_To);
            DataColumn dc = comboBox_field.SelectedItem as DataColumn;
            if (dc != null && DataTableHelpers.IsNumericType(dc.DataType))
            {
                comboBox_Operation.Items.Add(ResLibViewerStrings.Add);
                comboBox_Operation.Items.Add(ResLibViewerStrings.Subtract);
                comboBox_Operation.Items.Add(ResLibViewerStrings.Multiply);
                comboBox_Operation.Items.Add(ResLibViewerStrings.Divide);
                comboBox_Operation.Items.Add(ResLibViewerStrings.Square_root);
                comboBox_Operation.Items.Add(ResLibViewerStrings.Cube_root);
                comboBox_Operation.Items.Add(ResLibViewerStrings.Inverse);
                comboBox_Operation.Items.Add(ResLibViewerStrings.Round);
                comboBox_Operation.Items.Add(ResLibViewerStrings.Absolute_Value);
                comboBox_Operation.Items.Add(ResLibViewerStrings.Power_Of);
                comboBox_Operation.Items.Add(ResLibViewerStrings.Modulo);
                comboBox_Operation.Items.Add(ResLibViewerStrings.Random_Number);
            }
            if (dc != null && dc.DataType == typeof(string))
            {
                comboBox_Operation.Items.Add(ResLibViewerStrings.Add_String);
                comboBox_Operation.Items.Add(ResLibViewerStrings.Sub_String);
                comboBox_Operation.Items.Add(ResLibViewerStrings.Replace);
            }
            comboBox_Operation.Items.Add(ResLibViewerStrings.Joined_Value);
            if (featureLayer.Main.AppConfig.IsExtensionEnabled("FieldCalculatorExpression"))
            {
                comboBox_Operation.Items.Add(ResLibViewerStrings.Expression);
            }

            if (comboBox_Operation.Items.Contains(previousOperation))
            {
                // Selecting the item raises SelectedIndexChanged, which already runs setOperation.
                // The explicit call below covers the case where nothing is selected again.
                comboBox_Operation.SelectedItem = previousOperation;
            }
            else
            {
                textBox_value.Text = string.Empty;
            }
            setOperation();
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
        /// <summary>
        /// Last expression used for each layer. It is static, so all instances of the form share
        /// it, it lasts after the form closes, and it keeps the layers as keys.
        /// </summary>
        static readonly Dictionary<FeatureLayer, string> previousExpressions = new Dictionary<FeatureLayer, string>();

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            // Clears the layer's expression cache when the dialog closes, passing null.
            featureLayer.ExpressionManager.ClearCache(null);
        }

        private void label_Help_Click(object sender, EventArgs e)
        {
            showSubForm();
        }

        /// <summary>
        /// Acts only for the Expression and Joined_Value operations; for all others clicking the
        /// label or double-clicking the text box does nothing.
        /// </summary>
        void showSubForm()
        {

            if (comboBox_Operation.Text == ResLibViewerStrings.Expression)
            {
                string result = textBox_value.Text;

                // An empty text box falls back to the last expression used on this layer.
                if (string.IsNullOrEmpty(result))
                {
                    if (previousExpressions.TryGetValue(featureLayer, out string previousResult))
                    {
                        result = previousResult;
                    }
                }
                string userResult = GenericFieldCalculatorExpressionHelper.GetUserExpression(result, featureLayer, true);
                if (!string.IsNullOrWhiteSpace(userResult))
                {
                    // TryAdd followed by the indexer inserts or overwrites the entry. Only a
                    // non-blank result is stored and written back, so a blank result leaves the
                    // text box unchanged.
                    if (!previousExpressions.TryAdd(featureLayer, userResult))
                    {
                        previousExpressions[featureLayer] = userResult;
                    }
                    textBox_value.Text = userResult;
                }
            }
            else if (comboBox_Operation.Text == ResLibViewerStrings.Joined_Value)
            {
                // Three prompts follow: the join field of this layer, then the other layer and its
                // join field, then the value field of that layer. If any step is left empty or
                // cancelled, the text box stays unchanged; otherwise it gets text such as
                // "ID;Parcels;ParcelID;Area".
                string field=GuiHelpers.GetUserStringFromComboBox(ResLibViewerStrings.Join_Field, featureLayer.FeatureTable.Columns.Cast<DataColumn>().Select(p => p.ColumnName).ToList(), -1, true);
                if (!string.IsNullOrEmpty(field))
                {

                    SelectFeatureLayerAndFieldForm f2 = new SelectFeatureLayerAndFieldForm(featureLayer.Main, new FeatureLayerClassifier(), null, false, ResLibViewerStrings.Join_Layer, "FieldCalculatorJoinedValues", false);
                    if (GuiHelpers.ShowDialogEx(f2, this) == DialogResult.OK)
                    {
                        string field2 = GuiHelpers.GetUserStringFromComboBox(ResLibViewerStrings.Value_Field, f2.FeatureLayer.FeatureTable.Columns.Cast<DataColumn>().Select(p => p.ColumnName).ToList(), -1, true);
                        if (!string.IsNullOrEmpty(field2))
                        {
                            textBox_value.Text = field + ";" + f2.FeatureLayer.Name + ";" + f2.FieldName + ";" + field2;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each drop-down handler widens the list so long entries fit.
        /// </summary>
        private void comboBox_Operation_DropDown(object sender, EventArgs e)
        {
            GuiHelpers.AdjustComboBoxDropDownWidth(sender);
        }

        private void comboBox_field_DropDown(object sender, EventArgs e)
        {
            GuiHelpers.AdjustComboBoxDropDownWidth(sender);
        }

        private void comboBox_OtherField_DropDown(object sender, EventArgs e)
        {
            GuiHelpers.AdjustComboBoxDropDownWidth(sender);
        }

        private void textBox_value_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            showSubForm();
        }
    }
}
