/*
 * Lets the user build a DE-9IM pattern through a 3x3 grid of drop-down lists, one per matrix cell.
 * The constructor normalises and validates the incoming pattern, falling back to all asterisks,
 * then pushes it into the grid. OK reads the grid back into Pattern. InitializeComponent must run
 * before InitializeCustomComponents, which indexes the combo boxes it creates, and both must run
 * before SetPatternInGui.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibViewer.Forms
{
    /// <summary>
    /// Dialog for editing a DE-9IM intersection pattern matrix using comboboxes.
    /// </summary>
    public class De9imEditorDialog : Form
    {
        private IContainer components;

        /// <summary>
        /// The default of nine asterisks leaves every cell unchecked. A null argument stays null
        /// through the conditional calls and reaches the validator as is.
        /// </summary>
        public De9imEditorDialog(string initialPattern = "*********")
        {
            // Uppercasing and dropping spaces lets spaced or lowercase input through: "ff* ff*
            // ***" becomes "FF*FF****", and the spaced form GetPatternFromGui returns is accepted
            // too.
            initialPattern=initialPattern?.ToUpper()?.Replace(" ", string.Empty);

            InitializeComponent();
            InitializeCustomComponents();
            string validationError;
            // An invalid pattern brings a warning and a reset to all asterisks, so until OK is
            // pressed Pattern holds either a validated pattern or the default.
            if (!GeometryHelpers.IsValidDe9ImPattern(initialPattern,out validationError))
            {
                MessageBoxEx.Show(validationError, Text, MessageBoxExButtons.OK,MessageBoxExIcon.Warning);
                initialPattern = "*********";
            }

            Pattern = initialPattern;
            SetPatternInGui(initialPattern);
        }

        /// <summary>
        /// The resulting DE-9IM intersection pattern after user interaction.
        /// </summary>
        public string Pattern { get; private set; }

        /// <summary>
        /// Row is A's interior, boundary or exterior and column is B's, following
        /// InitializeComponent, which places combo_r_c in layout column c+1, row r+1 beside the A
        /// and B labels.
        /// </summary>
        private readonly ComboBox[,] _comboBoxes = new ComboBox[3, 3];
        private TableLayoutPanel mainLayout;
        private Button cancelButton;
        private Button okButton;
        private Label labelInteriorA;
        private Label labelInteriorB;
        private Label labelBoundaryB;
        private Label labelExteriorB;
        private Label labelBoundaryA;
        private Label labelExteriorA;
        private ComboBox combo_0_0;
        private ComboBox combo_2_2;
        private ComboBox combo_2_1;
        private ComboBox combo_2_0;
        private ComboBox combo_1_2;
        private ComboBox combo_1_1;
        private ComboBox combo_1_0;
        private ComboBox combo_0_2;
        private ComboBox combo_0_1;

        private void InitializeCustomComponents()
        {
            _comboBoxes[0, 0] = combo_0_0;
            _comboBoxes[0, 1] = combo_0_1;
            _comboBoxes[0, 2] = combo_0_2;

            _comboBoxes[1, 0] = combo_1_0;
            _comboBoxes[1, 1] = combo_1_1;
            _comboBoxes[1, 2] = combo_1_2;

            _comboBoxes[2, 0] = combo_2_0;
            _comboBoxes[2, 1] = combo_2_1;
            _comboBoxes[2, 2] = combo_2_2;

            // Each Value is a one-character string, so it matches the string SetPatternInGui
            // assigns to SelectedValue.
            var values = new[]
            {
                new PatternValue("*", ResLibViewerStrings.Pattern_NotChecked),
                new PatternValue("F", ResLibViewerStrings.Pattern_NoIntersection),
                new PatternValue("T", ResLibViewerStrings.Pattern_HasIntersection),
                new PatternValue("0", ResLibViewerStrings.Pattern_PointIntersection),
                new PatternValue("1", ResLibViewerStrings.Pattern_LineIntersection),
                new PatternValue("2", ResLibViewerStrings.Pattern_AreaIntersection),
            };

            foreach (var comboBox in _comboBoxes)
            {
                comboBox.ValueMember = nameof(PatternValue.Value);
                comboBox.DisplayMember = nameof(PatternValue.Description);
                // Each combo box gets its own array copy, because binding one list to several
                // combo boxes on the same form shares a CurrencyManager and makes every cell
                // follow one selection.
                comboBox.DataSource = values.ToArray();
            }
        }

        private void SetPatternInGui(string pattern)
        {
            // Cells are filled row by row from a compact pattern of at least nine characters: i =
            // 5 gives row 1, column 2.
            for (int i = 0; i < 9; i++)
            {
                int row = i / 3;
                int col = i % 3;
                char c = pattern[i];
                _comboBoxes[row, col].SelectedValue = c.ToString();
            }
        }

        private string GetPatternFromGui()
        {
            var pattern = new StringBuilder(9);
            for (int row = 0; row < 3; row++)
            {
                for (int col = 0; col < 3; col++)
                {
                    pattern.Append(_comboBoxes[row, col].SelectedValue);
                }

                // A space separates the rows, giving 11 characters such as "T*F **F FF*". The
                // constructor strips these spaces, so the result can be passed back in.
                if (row < 2)
                {
                    pattern.Append(' ');
                }
            }

            return pattern.ToString();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Pattern changes only here, and Cancel keeps the constructor's value.
            Pattern = GetPatternFromGui();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(De9imEditorDialog));
            mainLayout = new TableLayoutPanel();
            combo_2_2 = new ComboBox();
            combo_2_1 = new ComboBox();
            combo_2_0 = new ComboBox();
            combo_1_2 = new ComboBox();
            combo_1_1 = new ComboBox();
            combo_1_0 = new ComboBox();
            combo_0_2 = new ComboBox();
            combo_0_1 = new ComboBox();
            labelExteriorA = new Label();
            labelBoundaryA = new Label();
            labelExteriorB = new Label();
            labelBoundaryB = new Label();
            labelInteriorB = new Label();
            labelInteriorA = new Label();
            combo_0_0 = new ComboBox();
            cancelButton = new Button();
            okButton = new Button();
            mainLayout.SuspendLayout();
            SuspendLayout();
            // 
            // mainLayout
            // 
            resources.ApplyResources(mainLayout, "mainLayout");
            mainLayout.Controls.Add(combo_2_2, 3, 3);
            mainLayout.Controls.Add(combo_2_1, 2, 3);
            mainLayout.Controls.Add(combo_2_0, 1, 3);
            mainLayout.Controls.Add(combo_1_2, 3, 2);
            mainLayout.Controls.Add(combo_1_1, 2, 2);
            mainLayout.Controls.Add(combo_1_0, 1, 2);
            mainLayout.Controls.Add(combo_0_2, 3, 1);
            mainLayout.Controls.Add(combo_0_1, 2, 1);
            mainLayout.Controls.Add(labelExteriorA, 0, 3);
            mainLayout.Controls.Add(labelBoundaryA, 0, 2);
            mainLayout.Controls.Add(labelExteriorB, 3, 0);
            mainLayout.Controls.Add(labelBoundaryB, 2, 0);
            mainLayout.Controls.Add(labelInteriorB, 1, 0);
            mainLayout.Controls.Add(labelInteriorA, 0, 1);
            mainLayout.Controls.Add(combo_0_0, 1, 1);
            mainLayout.Name = "mainLayout";
            // 
            // combo_2_2
            // 
            resources.ApplyResources(combo_2_2, "combo_2_2");
            combo_2_2.DropDownStyle = ComboBoxStyle.DropDownList;
            combo_2_2.FormattingEnabled = true;
            combo_2_2.Name = "combo_2_2";
            // 
            // combo_2_1
            // 
            resources.ApplyResources(combo_2_1, "combo_2_1");
            combo_2_1.DropDownStyle = ComboBoxStyle.DropDownList;
            combo_2_1.FormattingEnabled = true;
            combo_2_1.Name = "combo_2_1";
            // 
            // combo_2_0
            // 
            resources.ApplyResources(combo_2_0, "combo_2_0");
            combo_2_0.DropDownStyle = ComboBoxStyle.DropDownList;
            combo_2_0.FormattingEnabled = true;
            combo_2_0.Name = "combo_2_0";
            // 
            // combo_1_2
            // 
            resources.ApplyResources(combo_1_2, "combo_1_2");
            combo_1_2.DropDownStyle = ComboBoxStyle.DropDownList;
            combo_1_2.FormattingEnabled = true;
            combo_1_2.Name = "combo_1_2";
            // 
            // combo_1_1
            // 
            resources.ApplyResources(combo_1_1, "combo_1_1");
            combo_1_1.DropDownStyle = ComboBoxStyle.DropDownList;
            combo_1_1.FormattingEnabled = true;
            combo_1_1.Name = "combo_1_1";
            // 
            // combo_1_0
            // 
            resources.ApplyResources(combo_1_0, "combo_1_0");
            combo_1_0.DropDownStyle = ComboBoxStyle.DropDownList;
            combo_1_0.FormattingEnabled = true;
            combo_1_0.Name = "combo_1_0";
            // 
            // combo_0_2
            // 
            resources.ApplyResources(combo_0_2, "combo_0_2");
            combo_0_2.DropDownStyle = ComboBoxStyle.DropDownList;
            combo_0_2.FormattingEnabled = true;
            combo_0_2.Name = "combo_0_2";
            // 
            // combo_0_1
            // 
            resources.ApplyResources(combo_0_1, "combo_0_1");
            combo_0_1.DropDownStyle = ComboBoxStyle.DropDownList;
            combo_0_1.FormattingEnabled = true;
            combo_0_1.Name = "combo_0_1";
            // 
            // labelExteriorA
            // 
            resources.ApplyResources(labelExteriorA, "labelExteriorA");
            labelExteriorA.Name = "labelExteriorA";
            // 
            // labelBoundaryA
            // 
            resources.ApplyResources(labelBoundaryA, "labelBoundaryA");
            labelBoundaryA.Name = "labelBoundaryA";
            // 
            // labelExteriorB
            // 
            resources.ApplyResources(labelExteriorB, "labelExteriorB");
            labelExteriorB.Name = "labelExteriorB";
            // 
            // labelBoundaryB
            // 
            resources.ApplyResources(labelBoundaryB, "labelBoundaryB");
            labelBoundaryB.Name = "labelBoundaryB";
            // 
            // labelInteriorB
            // 
            resources.ApplyResources(labelInteriorB, "labelInteriorB");
            labelInteriorB.Name = "labelInteriorB";
            // 
            // labelInteriorA
            // 
            resources.ApplyResources(labelInteriorA, "labelInteriorA");
            labelInteriorA.Name = "labelInteriorA";
            // 
            // combo_0_0
            // 
            resources.ApplyResources(combo_0_0, "combo_0_0");
            combo_0_0.DropDownStyle = ComboBoxStyle.DropDownList;
            combo_0_0.FormattingEnabled = true;
            combo_0_0.Name = "combo_0_0";
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Click += cancelButton_Click;
            // 
            // okButton
            // 
            resources.ApplyResources(okButton, "okButton");
            okButton.Name = "okButton";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += okButton_Click;
            // 
            // De9imEditorDialog
            // 
            AcceptButton = okButton;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = cancelButton;
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            Controls.Add(mainLayout);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "De9imEditorDialog";
            ShowInTaskbar = false;
            mainLayout.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// Value-description pair for combobox options.
        /// </summary>
        public class PatternValue
        {
            /// <summary>
            /// Character value representing spatial intersection in DE-9IM.
            /// </summary>
            public string Value { get; }

            /// <summary>
            /// Description of what the value represents.
            /// </summary>
            public string Description { get; }

            /// <summary>
            /// Initializes a new instance of the PatternValue class.
            /// </summary>
            /// <param name="value">The DE-9IM character value.</param>
            /// <param name="description">The human-readable description.</param>
            public PatternValue(string value, string description)
            {
                Value = value;
                Description = description;
            }

            /// <summary>
            /// Returns a string representation combining value and description.
            /// </summary>
            /// <returns>Formatted string showing value and description.</returns>
            public override string ToString()
            {
                // This gives e.g. "F - " followed by the localized description text. The combo
                // boxes show only Description through DisplayMember.
                return $"{Value} - {Description}";
            }
        }
    }
}
