/*
 * A borderless, non-top-level form that a property-grid type editor shows as a dropdown, listing a
 * feature layer's columns as bracketed names followed by one expression entry. startEditing stores
 * the parent editor and current value, preselects the matching entry, then hosts the form through
 * the editor service. Picking a column hands its text to the parent; picking the expression entry
 * opens the expression helper and hands back its result only if it differs. Either pick closes the
 * form, and closing also closes the dropdown.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Helpers.Expressions;
using QUARONEX.LibViewer.Layer;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace QUARONEX.LibViewer.UITypeEditors
{
    public class AttributeListAndExpressionForm : Form
    {
        private IWindowsFormsEditorService wfes;
        private BaseFeatureLayer featureLayer;
        private readonly string expressionString;
        private readonly bool useRawValues;

        private AttributeListAndExpressionTypeEditor parent;
        private string currentValue;
        /// <summary>
        /// Set while startEditing preselects an entry, so the selection handler does not treat that
        /// programmatic change as a user pick and write back or close.
        /// </summary>
        private bool changing;

        private IContainer components;
        private ListBox listBox1;

        public AttributeListAndExpressionForm(BaseFeatureLayer featureLayer, bool numericOnly, bool useRawValues = true)
        {
            InitializeComponent();
            this.FixDpiScalingIssues();

            // A form must not be top-level to be hosted as a control inside the editor service's
            // dropdown.
            TopLevel = false;

            expressionString = "<" + ResLibViewerStrings.Expression + ">";

            this.featureLayer = featureLayer;
            this.useRawValues = useRawValues;

            // The Geometry column is hidden unless the layer's shape type is Unknown; a Point
            // layer with columns Geometry and Name lists only "[Name]".
            if (numericOnly)
            {
                listBox1.Items.AddRange(this.featureLayer.BaseColumns.Where(t => t.Type.IsNumber() && (featureLayer.ShapeType == GeometryType.Unknown || !"Geometry".Equals(t.Name, StringComparison.InvariantCultureIgnoreCase))).Select(c => "[" + c.Name + "]").ToArray());
            }
            else
            {
                listBox1.Items.AddRange(this.featureLayer.BaseColumns.Where(t => featureLayer.ShapeType == GeometryType.Unknown || !"Geometry".Equals(t.Name, StringComparison.InvariantCultureIgnoreCase)).Select(c => "[" + c.Name + "]").ToArray());
            }

            // Added after the columns, so the expression entry is always the last item.
            listBox1.Items.Add(expressionString);

            // Only shrinks the form to fit the list; it never grows past the designer height of
            // 200.
            Height = Math.Min(Height, listBox1.PreferredHeight);
        }

        void Form_Closed(object sender, FormClosedEventArgs e)
        {
            wfes.CloseDropDown();
        }

        public void startEditing(IServiceProvider provider, AttributeListAndExpressionTypeEditor parent, string value)
        {
            this.parent = parent;
            this.currentValue = value;

            if (value != null)
            {
                changing = true;
                try
                {
                    // A value equal to a listed column name selects that column; any other
                    // non-null value, such as "[A]+1", selects the expression entry.
                    if (listBox1.Items.Contains(value))
                    {
                        listBox1.Text = value;
                    }
                    else
                    {
                        listBox1.Text = expressionString;
                    }
                }
                finally
                {
                    changing = false;
                }
            }

            // Without an editor service the form is never shown.
            wfes = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (wfes != null)
            {
                wfes.DropDownControl(this);
            }
        }

        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (!changing)
                {
                    if (listBox1.Text == expressionString)
                    {
                        var newValue = GenericFieldCalculatorExpressionHelper.GetUserExpression(currentValue, featureLayer, useRawValues);

                        // An unchanged expression string is not written back, but the form still
                        // closes.
                        if (newValue != currentValue)
                        {
                            parent.SetValue(newValue);
                        }

                        Close();
                    }
                    else
                    {
                        parent.SetValue(listBox1.Text);
                        Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the inner exception when one exists, otherwise the caught exception.
                GlobalLog.LogError(ex.InnerException ?? ex);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Designer generated code

        private void InitializeComponent()
        {
            this.listBox1 = new ListBox();
            SuspendLayout();

            listBox1.BorderStyle = BorderStyle.None;
            listBox1.Dock = DockStyle.Fill;
            listBox1.FormattingEnabled = true;
            listBox1.Location = new Point(0, 0);
            listBox1.Name = "listBox1";
            listBox1.Size = new Size(142, 200);
            listBox1.TabIndex = 0;
            listBox1.SelectedIndexChanged += listBox1_SelectedIndexChanged;

            AutoScaleBaseSize = new Size(5, 13);
            BackColor = SystemColors.Window;
            ClientSize = new Size(142, 200);
            ControlBox = false;
            Controls.Add(listBox1);
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AttributeListAndExpressionForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            FormClosed += Form_Closed;
            ResumeLayout(false);
        }

        #endregion
    }
}
