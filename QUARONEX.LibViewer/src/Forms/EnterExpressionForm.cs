/*
 * Lets the user compose an expression as text. Variable names, code fragments from the operator
 * list and, when getUniqueValuesFunc is supplied, values of the selected variable can be inserted
 * at the caret through AddCodeFragment, which also adjusts spacing and line breaks. OK runs the
 * optional test callback and stores Expression and closes only if the callback does not throw;
 * otherwise the error is logged and the dialog stays open. Open and Save replace or write the
 * whole text through file dialogs described by fileBrowseObject.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using static QUARONEX.LibViewer.Helpers.LocalizedExpressions;

namespace QUARONEX.LibViewer.Forms
{
    public partial class EnterExpressionForm : Form
    {

        /// <summary>
        /// Static, so every instance of this form shares one remembered location and size.
        /// </summary>
        private static readonly FormLocationAndSize formLocationAndSize = new();

        public EnterExpressionForm(string initialExpression, UniqueList<string>? inputs, FileBrowseObject fileBrowseObject, CodeFragments codeFragments,
            Func<string, bool, List<string>?>? getUniqueValuesFunc = null,
            Action<string?>? testExpressionFunc = null,
            string? helpTopic = null)
        {
            InitializeComponent();
            this.FixDpiScalingIssues();
            this.fileBrowseObject = fileBrowseObject;

            // Tile width is the list width minus 23 scaled pixels, with a minimum of 5; for
            // example, width 300 at scaling 1.5 gives 300 - 34.5 = 265.5, truncated to 265. Height
            // is scaled only here, because the Resize handler keeps the current height.
            listView_Operators.TileSize = new Size(Math.Max(5, (int)(listView_Operators.Width - 23 * GuiHelpers.DpiScaling)), (int)(GuiHelpers.DpiScaling * listView_Operators.TileSize.Height));

            if (inputs is not null)
                foreach (var name in inputs)
                    listBox_variables.Items.Add(name);
            textBox_expression.Text = initialExpression;
            foreach (var fragment in codeFragments)
            {
                createCodeFragmentListViewItem(fragment);
            }

            textBox_expression.SetTabStopWidth(4);

            this.getUniqueValuesFunc = getUniqueValuesFunc;

            // Without a values callback, the panel holding both value buttons and the value list
            // is hidden, so their handlers, which call the callback with the null-forgiving
            // operator, are reached only when it exists.
            if (this.getUniqueValuesFunc == null)
                splitContainer3.Panel2Collapsed = true;

            this.testExpressionFunc = testExpressionFunc;

            //  this has to be last
            new GuiHelpers.SaveFormLocationAndSizeHelper(this, formLocationAndSize);
            
            QUARONEX.LibGo.WinForms.Helpers.HelpTopicProvider.ActiveHelp
		        .InitHelpButton(this.btnShowHelp, helpTopic);

        }

        private readonly FileBrowseObject fileBrowseObject;
        private readonly Func<string, bool, List<string>?>? getUniqueValuesFunc;
        private readonly Action<string?>? testExpressionFunc;

        public string? Expression { get; private set; }

        /// <summary>
        /// Keyed case-insensitively, so categories "Math" and "math" share one group, whose header
        /// uses the localized name of the first spelling seen.
        /// </summary>
        private readonly Dictionary<string, ListViewGroup> groups =
            new(StringComparer.InvariantCultureIgnoreCase);
        /// <summary>
        /// Reuses or creates the fragment's category group and stores the fragment in the item's
        /// Tag, which the double-click handler reads back.
        /// </summary>
        private ListViewItem createCodeFragmentListViewItem(CodeFragment fragment)
        {
            if (!groups.TryGetValue(fragment.Category, out var group))
            {
                group = new ListViewGroup(Localized.GetCategory(fragment.Category), HorizontalAlignment.Center);
                groups.Add(fragment.Category, group);
                listView_Operators.Groups.Add(group);
            }
            var result = new ListViewItem(group)
            {
                Text = fragment.Name,
                ToolTipText = Localized.GetDescription(fragment.LocalizationKey),
                Tag = fragment,
            };
            listView_Operators.Items.Add(result);
            return result;
        }

        /// <summary>
        /// The test callback rejects text by throwing. With no callback, any text is accepted.
        /// </summary>
        private void button_OK_Click(object sender, EventArgs e)
        {
            try
            {
                testExpressionFunc?.Invoke(textBox_expression.Text);
                Expression = textBox_expression.Text;
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        private void listBox_variables_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            var code = this.listBox_variables.SelectedItem as string;
            if (!string.IsNullOrEmpty(code))
                AddCodeFragment(code, code.Length);
        }

        /// <summary>
        /// Replaces the selection with code and puts the caret cursorIndex characters into the
        /// inserted code. For example, with text "x", the caret at the end and code "sin()" with
        /// cursorIndex 4, a space is added to give " sin()" with index 5, and the caret lands at 1
        /// + 5 = 6, between the parentheses.
        /// </summary>
        private void AddCodeFragment(string code, int cursorIndex)
        {
            if (string.IsNullOrEmpty(code))
                return;

            var textBox = this.textBox_expression;
            var text = textBox.Text;
            var start = text.Substring(0, textBox.SelectionStart);
            var end = text.Substring(textBox.SelectionStart + textBox.SelectionLength);

            // A leading newline is dropped when the caret is at the start of the text or only
            // spaces and tabs follow the last line break. The 2 assumes a two-character newline
            // such as "\r\n".
            if (code.StartsWith(Environment.NewLine))
            {
                if (start.Length == 0 || start.TrimEnd(' ', '\t').EndsWith(Environment.NewLine))
                {
                    code = code.Substring(2);
                    cursorIndex -= 2;
                }
            }
            // A trailing newline is dropped when nothing follows the caret or a line break already
            // follows it.
            if (code.EndsWith(Environment.NewLine))
            {
                if (end.Length == 0 || end.StartsWith(Environment.NewLine))
                {
                    code = code.Substring(0, code.Length - 2);
                }
            }
            // Keeps two words from merging, for example "abc" followed by "def" becomes "abc def".
            // The caret index moves by one to account for the added space.
            if (start.Length > 0 && NeedsWhiteSpace(start[start.Length - 1], code[0]))
            {
                code = " " + code;
                cursorIndex++;
            }
            if (end.Length > 0 && NeedsWhiteSpace(end[0], code[code.Length - 1]))
            {
                code += " ";
            }

            textBox.Text = start + code + end;
            textBox.SelectionLength = 0;
            textBox.SelectionStart = start.Length + cursorIndex;
            textBox.Focus();
        }

        /// <summary>
        /// A space is needed only when both neighbouring characters are letters, digits or dots.
        /// </summary>
        private static bool NeedsWhiteSpace(char a, char b) => NeedsWhiteSpace(a) && NeedsWhiteSpace(b);

        private static bool NeedsWhiteSpace(char a) => char.IsLetterOrDigit(a) || a == '.';

        private void listView_Operators_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            var item = listView_Operators.GetItemAt(e.X, e.Y);
            if (item != null)
                if (item.Tag is CodeFragment codeFragment)
                    AddCodeFragment(codeFragment.Code, codeFragment.CursorIndex);
        }

        private void listView_Operators_Resize(object sender, EventArgs e)
        {
            // Only the width is recomputed, so the height scaled in the constructor is kept.
            listView_Operators.TileSize = new Size(Math.Max(5, (int)(listView_Operators.Width - 23 * GuiHelpers.DpiScaling)), listView_Operators.TileSize.Height);
        }

        private void button_Save_Click(object sender, EventArgs e)
        {
            try
            {
                // A null or empty path means no file was chosen. Otherwise the file is
                // overwritten, because append is false.
                var path = GuiHelpers.BrowseSaveFile(fileBrowseObject);

                if (!string.IsNullOrEmpty(path))
                {
                    StreamWriter file = new StreamWriter(path!, false);
                    file.Write(textBox_expression.Text);
                    file.Close();
                    file.Dispose();
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        private void button_Open_Click(object sender, EventArgs e)
        {
            try
            {
                // The whole file content replaces the current expression text.
                var path = GuiHelpers.BrowseFile(fileBrowseObject);

                if (!string.IsNullOrEmpty(path))
                {
                    StreamReader file = new StreamReader(path!);
                    textBox_expression.Text = file.ReadToEnd();
                    file.Close();
                    file.Dispose();
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        private void buttonGetUnqiueValues_Click(object sender, EventArgs e)
        {
            listBoxUniqueValues.Items.Clear();
            try
            {
                // The bool argument is the only difference from the formatted-values button.
                // SelectedItem is null when no variable is selected, and any exception leaves the
                // list empty.
                var permissableValues = getUniqueValuesFunc!.Invoke(this.listBox_variables.SelectedItem as string, true);
                if (permissableValues is not null)
                {
                    foreach (var value in permissableValues)
                        listBoxUniqueValues.Items.Add(value);
                }
            }
            catch
            {
            }
        }

        private void listBoxUniqueValues_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Inserts the value with the caret placed after it, the same as for variables.
            var code = this.listBoxUniqueValues.SelectedItem as string;
            if (!string.IsNullOrEmpty(code))
                AddCodeFragment(code, code.Length);
        }

        private void buttonGetFormattedValues_Click(object sender, EventArgs e)
        {
            listBoxUniqueValues.Items.Clear();
            try
            {
                var permissableValues = getUniqueValuesFunc!.Invoke(this.listBox_variables.SelectedItem as string, false);
                if (permissableValues is not null)
                {
                    foreach (var value in permissableValues)
                        listBoxUniqueValues.Items.Add(value);
                }
            }
            catch
            {
            }
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            // Expression stays null unless OK succeeded earlier.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

    }
}
