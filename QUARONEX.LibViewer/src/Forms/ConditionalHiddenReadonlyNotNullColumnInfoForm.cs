/*
 * Edits three condition expressions (hidden, read-only and not-null) for one column of a feature
 * layer. The constructor loads any existing ConditionalHiddenReadonlyNotNullColumnInfo for the
 * column into the text boxes. Each Set button passes its box's text through
 * GenericFieldCalculatorExpressionHelper.GetUserExpression and writes the result back. OK builds a
 * new column info from the three texts, tests it against the layer, and only then stores it on the
 * layer.
 */
using System;
using System.Data;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.ColumnInfos;
using QUARONEX.LibViewer.Helpers.Expressions;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms
{
    public partial class ConditionalHiddenReadonlyNotNullColumnInfoForm : Form
    {
        private readonly DataColumn column;
        private readonly FeatureLayer featureLayer;
        /// <summary>
        /// Null when the layer has no column info for this column, or when its info is of another
        /// type; in that case the text boxes start empty.
        /// </summary>
        private readonly ConditionalHiddenReadonlyNotNullColumnInfo editedColumnInfo;

        public ConditionalHiddenReadonlyNotNullColumnInfoForm(DataColumn column, FeatureLayer featureLayer)
        {
            InitializeComponent();
            this.FixDpiScalingIssues();
            this.column = column;
            this.featureLayer = featureLayer;
            editedColumnInfo =
                featureLayer.GetColumnInfo(column) as ConditionalHiddenReadonlyNotNullColumnInfo;

            if (this.editedColumnInfo != null)
            {
                this.textBoxHiddenCondition.Text = this.editedColumnInfo.HiddenCondition;
                this.textBoxNoNullCondition.Text = this.editedColumnInfo.NotNullCondition;
                this.textBoxReadOnlyCondition.Text = this.editedColumnInfo.ReadOnlyCondition;
            }

            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, this.GetType());
        }

        private void button_OK_Click(object sender, EventArgs e)
        {
            // The feature layer has its column info from source, just advance to close
            if (this.editedColumnInfo != null && this.editedColumnInfo.FromSource)
            {
                // Text typed into the boxes is not applied here, so the layer keeps its existing
                // info unchanged.
                this.DialogResult = DialogResult.OK;
                this.Close();
                return;
            }

            try
            {
                // Built from the column name and the current box texts; an empty box is passed as
                // an empty string.
                ConditionalHiddenReadonlyNotNullColumnInfo hidReOrNoNuCol =
                    new ConditionalHiddenReadonlyNotNullColumnInfo(column.ColumnName,
                                                                   this.textBoxHiddenCondition.Text,
                                                                   this.textBoxReadOnlyCondition.Text,
                                                                   this.textBoxNoNullCondition.Text,
                                                                   false);

                // The test runs before SetColumnInfo, so if it throws, the layer's column info is
                // left untouched.
                hidReOrNoNuCol.TestExpression(featureLayer);

                featureLayer.SetColumnInfo(hidReOrNoNuCol);

                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                // The error is only logged and DialogResult is not set, so the dialog stays open
                // and the user can correct a condition and press OK again.
                GlobalLog.LogError(ex);
            }
        }

        private void button_Cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void buttonSetHiddenCondition_Click(object sender, EventArgs e)
        {
            // The box's current text is handed to the expression helper and replaced by whatever
            // string it returns.
            this.textBoxHiddenCondition.Text =
                GenericFieldCalculatorExpressionHelper.GetUserExpression(this.textBoxHiddenCondition.Text,
                                                                         this.featureLayer,
                                                                         true);
        }

        private void buttonSetNotNullCondition_Click(object sender, EventArgs e)
        {
            this.textBoxNoNullCondition.Text =
                GenericFieldCalculatorExpressionHelper.GetUserExpression(this.textBoxNoNullCondition.Text,
                                                                         this.featureLayer,
                                                                         true);
        }

        private void buttonSetReadOnlyCondition_Click(object sender, EventArgs e)
        {
            this.textBoxReadOnlyCondition.Text =
                GenericFieldCalculatorExpressionHelper.GetUserExpression(this.textBoxReadOnlyCondition.Text,
                                                                         this.featureLayer,
                                                                         true);
        }
    }
}
