/*
 * Picking a file or changing the separator rereads the header line and refills the X, Y and Z
 * column lists. Open then checks the input, builds a CSV loader from the chosen columns, the
 * separator and the decimal text, and adds the resulting layer to the map. The column lists are
 * the only state passed from one step to the next, so the header is reread whenever the file or
 * the separator changes. Errors from reading or loading are logged and leave the form open.
 */
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms
{
    /// <summary>
    /// Opens a delimited text file of points as a feature layer through the CSV loader: the X, Y
    /// and optional Z columns are chosen from the file's header. The coordinates are taken to be
    /// in the map's spatial reference.
    /// </summary>
    public partial class OpenCsvForm : Form
    {
        /// <summary>
        /// Map manager that supplies the spatial reference for the coordinates and receives the new
        /// layer.
        /// </summary>
        private readonly MapViewerManager main;

        public OpenCsvForm(MapViewerManager main)
        {
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);

            this.main = main;
            // The separator list holds the enum's values, and readColumns and button_open_Click
            // accept only a selection of that enum type.
            comboBox_separator.DataSource = Enum.GetValues(typeof(ColumnSeparatorString));
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, this.GetType());
        }

        /// <summary>
        /// Fills the column choices from the file's first line, named as the loader names them.
        /// </summary>
        private void readColumns()
        {
            comboBox_X.Items.Clear();
            comboBox_Y.Items.Clear();
            comboBox_Z.Items.Clear();
            // Without an existing file or a separator the lists stay empty, so Open reports
            // missing input.
            if (!File.Exists(textBox_file.Text) || comboBox_separator.SelectedItem is not ColumnSeparatorString separator)
                return;

            string firstLine;
            try
            {
                // Only the header line is read. FirstOrDefault gives null for an empty file, which
                // leaves the lists empty.
                firstLine = File.ReadLines(textBox_file.Text).FirstOrDefault();
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
                return;
            }
            if (firstLine == null)
                return;

            // The separator is escaped so that a character such as a pipe or a dot is matched
            // literally.
            string separatorString = Regex.Escape(CsvFeatureTableLoader.GetColumnSeparatorString(separator).ToString());
            // The lookahead accepts a separator only when an even number of quote marks follows it
            // on the line, that is, when it lies outside quotes. Example with a comma: in
            // a,"b,c",d the comma inside the quotes is followed by one quote mark, so it is not a
            // split point.
            var names = CsvFeatureTableLoader.GetUniqueGetColumnNames(firstLine, new Regex(separatorString + "(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))"));
            // The empty first entry lets Z stay unset, and button_open_Click turns it into null.
            comboBox_Z.Items.Add("");
            foreach (string name in names)
            {
                comboBox_X.Items.Add(name);
                comboBox_Y.Items.Add(name);
                comboBox_Z.Items.Add(name);
            }
            // Columns named X, Y and Z are preselected.
            comboBox_X.SelectedItem = names.FirstOrDefault(n => n == "X");
            comboBox_Y.SelectedItem = names.FirstOrDefault(n => n == "Y");
            // The match is case-sensitive, so a column named x is not preselected. Without a Z
            // column the empty entry is selected.
            comboBox_Z.SelectedItem = names.FirstOrDefault(n => n == "Z") ?? "";
        }

        private void button_browse_Click(object sender, EventArgs e)
        {
            using (var dlg = new OpenFileDialog { Filter = "CSV (*.csv;*.txt)|*.csv;*.txt|*.*|*.*" })
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    textBox_file.Text = dlg.FileName;
                    readColumns();
                }
            }
        }

        private void comboBox_separator_SelectedIndexChanged(object sender, EventArgs e)
        {
            readColumns();
        }

        private void button_open_Click(object sender, EventArgs e)
        {
            string xColumn = comboBox_X.SelectedItem as string;
            string yColumn = comboBox_Y.SelectedItem as string;
            string zColumn = comboBox_Z.SelectedItem as string;
            // Z is optional. The file, X, Y, the decimal text and the separator are required.
            if (!File.Exists(textBox_file.Text) || string.IsNullOrEmpty(xColumn) || string.IsNullOrEmpty(yColumn)
                || string.IsNullOrEmpty(textBox_decimal.Text) || comboBox_separator.SelectedItem is not ColumnSeparatorString separator)
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.WARNING);
                return;
            }

            Cursor = Cursors.WaitCursor;
            try
            {
                using (ProcessInfo.Create(out ProcessInfo status, this.Text, true, null, null, LogLevel.Trace, null))
                {
                    var loader = new CsvFeatureTableLoader(textBox_file.Text, separator, textBox_decimal.Text, xColumn, yColumn,
                        string.IsNullOrEmpty(zColumn) ? null : zColumn, null, main.SpatialReference);
                    // The layer is named after the file, so wells.csv becomes wells.
                    FeatureLayer layer = FeatureLayer.CreateFromLoader(status, loader, main, Path.GetFileNameWithoutExtension(textBox_file.Text));
                    main.AddLayers(layer);
                }
                // The form closes only when loading succeeded. An exception skips this step and
                // the form stays open.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
            finally
            {
                // The finally block restores the cursor after both success and failure.
                Cursor = Cursors.Default;
            }
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
