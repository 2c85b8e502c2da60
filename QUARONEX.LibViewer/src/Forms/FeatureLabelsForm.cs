/*
 * Dialog for editing a label template: a click on a listed column name inserts "[column]" at the
 * caret of the text box, and LabelString takes the text box value only when OK is pressed.
 */
using System.Collections.Generic;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibViewer.Forms;
// ReSharper disable once InconsistentNaming
public partial class FeatureLabelsForm : Form
{
    /// <summary>
    /// Holds the initial template until OK copies the edited text into it; it is unchanged after
    /// Cancel.
    /// </summary>
    public string LabelString;

    public FeatureLabelsForm(IEnumerable<string> columns, string labelString)
    {
        LabelString = labelString;
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);
        if (columns is not null)
        {
            foreach (string col in columns)
            {
                listBox1.Items.Add(col);
            }
        }
        listBox1.SelectionMode = SelectionMode.One;
        // Keeps the caret and selection visible while the list box has focus, since clicks there
        // use that position.
        textBox_string.HideSelection = false;
        textBox_string.Text = labelString;
        HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
    }

    private void button_ok_Click(object sender, EventArgs e)
    {
        LabelString = textBox_string.Text;
        DialogResult = DialogResult.OK;
        Close();
    }




    /// <summary>
    /// Any selected text is removed first, then the token is inserted with spaces added next to
    /// neighbouring non-whitespace. For example, "AB" with the caret at 1 becomes "A [col] B".
    /// Whitespace-only text is replaced by the token, and a click off any item only removes the
    /// selection.
    /// </summary>
    private void listBox1_MouseClick(object sender, MouseEventArgs e)
    {
        int selIdx = listBox1.IndexFromPoint(e.Location);
        int insertPos = textBox_string.SelectionStart;
        int selLength = textBox_string.SelectionLength;
        string text = textBox_string.Text;
        if (selLength > 0)
        {
            text = text.Remove(insertPos, selLength);
        }
        if (selIdx != -1)
        {
            string tmp = "[" + listBox1.Items[selIdx] + "]";
            if (string.IsNullOrWhiteSpace(text))
            {
                text = tmp;
                insertPos = tmp.Length;
            }
            else
            {
                if (insertPos > 0 && !string.IsNullOrWhiteSpace(text.Substring(insertPos - 1, 1)))
                {
                    tmp = " " + tmp;
                }
                if (insertPos < text.Length && !string.IsNullOrWhiteSpace(text.Substring(insertPos, 1)))
                {
                    tmp += " ";
                }
                text = text.Insert(insertPos, tmp);
                insertPos += tmp.Length;
            }
        }
        textBox_string.Text = text;
        textBox_string.SelectionLength = 0;
        // The caret moves to just after the inserted token, so repeated clicks append in order.
        textBox_string.SelectionStart = insertPos;
    }

    private void button_cancel_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
        Close();
    }
}
