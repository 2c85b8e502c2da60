/*
 * Implements a dialog where the user picks a paper size, orientation and rasterization options,
 * and shows a preview of the chosen page shape. The constructor binds a combo box to the default
 * sizes plus one Custom entry, then sets the initial selection and options. Setting these raises
 * the control events, which fill the custom width and height boxes and call SetImage. SetImage
 * reads SelectedPaperSize and Landscape to rebuild the preview bitmap and its dimension labels.
 * After the dialog closes, callers read SelectedPaperSize, Landscape, RasterizeAll and
 * RasterizeMaps, which are computed from the current control state.
 */
using QUARONEX.LibGo.Data.GDI;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms
{
    public class SelectPaperSizeForm : Form
    {
        private IContainer components;
        private ComboBox comboBox_Size;
        private RadioButton radioButton_portrait;
        private RadioButton radioButton_landscape;
        private PictureBox pictureBox1;
        private Label label1;
        private Button button_OK;
        /// <summary>
        /// Holds the width and height boxes and the unit buttons; it is enabled only while the
        /// Custom entry is selected, and panel_regular is enabled otherwise.
        /// </summary>
        private Panel panel_custom;
        private NumericUpDown numericUpDown_height;
        private NumericUpDown numericUpDown_width;
        private RadioButton radioButton_inch;
        private RadioButton radioButton_cm;
        private Label label_height;
        private Label label_width;
        private Button button_cancel;
        private Label label2;
        private Panel panel_regular;
        private Label label3;
        /// <summary>
        /// Holds the preview picture and the four dimension labels that SetImage rewrites.
        /// </summary>
        private Panel panel_paperSize;
        private Label label_widthInch;
        private Label label_heightInch;
        private Label label_heightCm;
        private Label label_widthCm;
        private Panel panel1;
        private CheckBox checkBox_rasterizeMaps;
        private CheckBox checkBox_rasterizeAll;
        private Label label_rasterization;
        private Button btnShowHelp;

        /// <summary>
        /// For Custom, builds a new size from the two boxes in inches: 25.5 cm becomes 25.5 / 2.54
        /// ≈ 10.04. Any other entry is returned as listed.
        /// </summary>
        public NamedPaperSize SelectedPaperSize
        {
            get
            {
                // Custom is recognised by comparing its Name with the resource string, not by
                // object identity.
                NamedPaperSize item = (NamedPaperSize)this.comboBox_Size.SelectedItem;
                if (item.Name == ResLibViewerStrings.Custom)
                {
                    double width = (double)this.numericUpDown_width.Value;
                    double height = (double)this.numericUpDown_height.Value;
                    if (this.radioButton_cm.Checked)
                    {
                        width /= 2.54;
                        height /= 2.54;
                    }
                    // A new instance is built on every read, so two reads never return the same
                    // Custom object.
                    item = new NamedPaperSize(ResLibViewerStrings.Custom, width, height);
                }
                return item;
            }
        }

        /// <summary>
        /// Always false for Custom, whose width and height already give its orientation; the
        /// landscape button only applies to standard sizes.
        /// </summary>
        public bool Landscape =>
            ((this.radioButton_landscape.Checked && 
            this.SelectedPaperSize.Name != ResLibViewerStrings.Custom) ? true : false);

        /// <summary>
        /// Read after the dialog closes; while RasterizeAll is true, RasterizeMaps is true as well
        /// because the RasterizeAll handler forces that box on.
        /// </summary>
        public bool RasterizeAll =>
            this.checkBox_rasterizeAll.Checked;

        public bool RasterizeMaps =>
            this.checkBox_rasterizeMaps.Checked;

        public SelectPaperSizeForm(NamedPaperSize initialPaperSize, bool lanscape, bool rasterizeAll, bool rasterizeMaps)
        {
            // Must run first, because every later step reads or sets controls it creates.
            this.InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            // Copies the default list, so adding a Custom entry leaves
            // NamedPaperSize.DefaultPaperSizes unchanged.
            List<NamedPaperSize> dataSource =
              new List<NamedPaperSize>(NamedPaperSize.DefaultPaperSizes);
            if (initialPaperSize != null)
            {
                // The size given in inches maps to a standard entry or to a Custom one. Either way
                // the list ends with exactly one Custom entry, here or at 103.
                NamedPaperSize namedPaperSize =
                  NamedPaperSize.GetPaperSize(initialPaperSize.Width, initialPaperSize.Height);
                if (namedPaperSize.Name == ResLibViewerStrings.Custom)
                {
                    dataSource.Add(namedPaperSize);
                }
                else
                {
                    // Custom placeholder of 10 x 10 inches, which shows as 25.4 cm in the boxes.
                    dataSource.Add(new NamedPaperSize(
                      ResLibViewerStrings.Custom, 10, 10));
                }
                // Setting the data source and the selection raises SelectedIndexChanged, which
                // fills the boxes and draws the preview.
                this.comboBox_Size.DataSource = dataSource;
                this.comboBox_Size.SelectedItem = namedPaperSize;
            }
            else
            {
                // With no initial size, the 10 x 10 inch Custom placeholder is still added and the
                // first standard entry is selected.
                dataSource.Add(new NamedPaperSize(
                  ResLibViewerStrings.Custom, 10, 10));
                this.comboBox_Size.DataSource = dataSource;
                this.comboBox_Size.SelectedIndex = 0;
            }
            // Applied after the list is bound so its CheckedChanged redraws the preview for the
            // selected size.
            this.radioButton_landscape.Checked = lanscape;
            // Maps is set before All on purpose. When rasterizeAll is true, its handler then
            // checks Maps and locks it. In the reverse order, a false rasterizeMaps would leave
            // Maps cleared but disabled.
            this.checkBox_rasterizeMaps.Checked = rasterizeMaps;
            this.checkBox_rasterizeAll.Checked = rasterizeAll;
            // Connects the help button to the help topic for this form type.
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, this.GetType());
        }

        /// <summary>
        /// Sizes are held in inches and shown in cm when that unit is checked. Each Value
        /// assignment raises ValueChanged and redraws, and a value outside Minimum/Maximum throws.
        /// </summary>
        private void comboBox_Size_SelectedIndexChanged(object sender, EventArgs e)
        {
            NamedPaperSize item = (NamedPaperSize)this.comboBox_Size.SelectedItem;
            // Exactly one of the two option panels is enabled, and this flag chooses which.
            bool isCustom = item.Name == ResLibViewerStrings.Custom;
            if (isCustom)
            {
                double width = item.Width;
                double height = item.Height;
                if (this.radioButton_cm.Checked)
                {
                    width *= 2.54;
                    height *= 2.54;
                }
                // Setting width raises ValueChanged before height is set, so SetImage briefly runs
                // with the new width and the old height. The second assignment then redraws it
                // correctly.
                this.numericUpDown_width.Value = (decimal)width;
                this.numericUpDown_height.Value = (decimal)height;
            }
            this.panel_custom.Enabled = isCustom;
            this.panel_regular.Enabled = !isCustom;
            this.SetImage();
        }

        /// <summary>
        /// The longer side keeps the source image's size. For 8.27 x 11.69 with a 100 x 100 image,
        /// width = round(100 * 8.27 / 11.69) = 71 and height stays 100. Landscape swaps the preview
        /// sides and the labels.
        /// </summary>
        private void SetImage()
        {
            // For Custom this comes from the boxes in inches, so the preview follows each edit.
            NamedPaperSize selectedPaperSize = this.SelectedPaperSize;
            int width = ResLibViewerImages.smallmapimage.Width;
            int height = ResLibViewerImages.smallmapimage.Height;
            // The ratio comes from the unrotated size. Orientation is applied afterward by
            // swapping the sides.
            if (selectedPaperSize.Width > selectedPaperSize.Height)
            {
                height = Round.Int(height * selectedPaperSize.Height / selectedPaperSize.Width);
            }
            else
            {
                width = Round.Int(height * selectedPaperSize.Width / selectedPaperSize.Height);
            }
            // Always false for Custom, so a custom page is drawn exactly as its width and height
            // are entered.
            if (this.Landscape)
            {
                int swap = width;
                width = height;
                height = swap;
                // Cm labels show one decimal and inch labels two. For 8.27 x 11.69 inches, 8.27 *
                // 2.54 = 21.0058 shows as "21", and 11.69 * 2.54 = 29.6926 shows as "29.7". The
                // unit text is taken from the cm radio button.
                this.label_widthCm.Text = (selectedPaperSize.Height * 2.54).ToString("0.#") + " " + this.radioButton_cm.Text;
                this.label_heightCm.Text = (selectedPaperSize.Width * 2.54).ToString("0.#") + " " + this.radioButton_cm.Text;
                this.label_widthInch.Text = selectedPaperSize.Height.ToString("0.##") + " \"";
                this.label_heightInch.Text = selectedPaperSize.Width.ToString("0.##") + " \"";
            }
            else
            {
                this.label_widthCm.Text = (selectedPaperSize.Width * 2.54).ToString("0.#") + " " + this.radioButton_cm.Text;
                this.label_heightCm.Text = (selectedPaperSize.Height * 2.54).ToString("0.#") + " " + this.radioButton_cm.Text;
                this.label_widthInch.Text = selectedPaperSize.Width.ToString("0.##") + " \"";
                this.label_heightInch.Text = selectedPaperSize.Height.ToString("0.##") + " \"";
            }
            // The source image is drawn unscaled from the top-left corner, so a smaller bitmap
            // crops it instead of shrinking it.
            Bitmap bitmap = new Bitmap(width, height);
            // The Graphics object is disposed before the bitmap is handed to the picture box.
            Graphics graphics = Graphics.FromImage(bitmap);
            BitmapHelpers.DrawImageUnscaledPixels(graphics,
                 ResLibViewerImages.smallmapimage, 0, 0);
            graphics.Dispose();
            // The previous preview is disposed before replacing it, so each redraw does not keep
            // another bitmap alive.
            if (this.pictureBox1.Image != null)
            {
                this.pictureBox1.Image.Dispose();
                this.pictureBox1.Image = null;
            }
            this.pictureBox1.Image = bitmap;
        }

        /// <summary>
        /// CheckedChanged fires on both check and uncheck, so this one handler converts the values
        /// in both directions.
        /// </summary>
        private void radioButton_inch_CheckedChanged(object sender, EventArgs e)
        {
            // Inch being checked means the boxes still hold cm values, so they are divided by
            // 2.54; otherwise they hold inches and are multiplied. Each assignment raises
            // ValueChanged and redraws the preview.
            if (this.radioButton_inch.Checked)
            {
                this.numericUpDown_height.Value = ClampToBox(this.numericUpDown_height, this.numericUpDown_height.Value / 2.54M);
                this.numericUpDown_width.Value = ClampToBox(this.numericUpDown_width, this.numericUpDown_width.Value / 2.54M);
            }
            else
            {
                // A converted value outside the box's range is pinned by ClampToBox, so switching
                // units and back may not restore the original number.
                this.numericUpDown_height.Value = ClampToBox(this.numericUpDown_height, this.numericUpDown_height.Value * 2.54M);
                this.numericUpDown_width.Value = ClampToBox(this.numericUpDown_width, this.numericUpDown_width.Value * 2.54M);
            }
        }

        /// <summary>
        /// Returns value limited to the range Minimum..Maximum, so the Value setter never receives
        /// an out-of-range number.
        /// </summary>
        private static decimal ClampToBox(NumericUpDown box, decimal value)
        {
            return Math.Min(box.Maximum, Math.Max(box.Minimum, value));
        }

        private void numericUpDown_height_ValueChanged(object sender, EventArgs e)
        {
            this.SetImage();
        }

        private void numericUpDown_width_ValueChanged(object sender, EventArgs e)
        {
            this.SetImage();
        }

        private void radioButton_landscape_CheckedChanged(object sender, EventArgs e)
        {
            this.SetImage();
        }

        private void panel_paperSize_Paint(object sender, PaintEventArgs e)
        {
        }

        /// <summary>
        /// Rasterizing everything includes the maps, so that box is forced on and locked until this
        /// one is cleared.
        /// </summary>
        private void checkBox_rasterizeAll_CheckedChanged(object sender, EventArgs e)
        {
            // Unchecking All re-enables Maps but leaves it checked, so the user must clear it
            // separately.
            if (this.checkBox_rasterizeAll.Checked)
            {
                this.checkBox_rasterizeMaps.Checked = true;
                this.checkBox_rasterizeMaps.Enabled = false;
            }
            else
            {
                this.checkBox_rasterizeMaps.Enabled = true;
            }
        }

        private void button_OK_Click(object sender, EventArgs e)
        {
            // Callers read the result properties only after ShowDialog returns with OK. Cancel
            // sets DialogResult the same way, and those properties still reflect the controls.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls, applies sizes, positions and texts from the form's resources, and
        /// wires the event handlers. Each BeginInit or SuspendLayout at the start is matched by an
        /// EndInit or ResumeLayout at the end, so layout runs once after all properties are set.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = 
                new ComponentResourceManager(typeof(SelectPaperSizeForm));
            this.comboBox_Size = new ComboBox();
            this.radioButton_portrait = new RadioButton();
            this.radioButton_landscape = new RadioButton();
            this.pictureBox1 = new PictureBox();
            this.label1 = new Label();
            this.button_OK = new Button();
            this.panel_custom = new Panel();
            this.label2 = new Label();
            this.numericUpDown_height = new NumericUpDown();
            this.numericUpDown_width = new NumericUpDown();
            this.radioButton_inch = new RadioButton();
            this.radioButton_cm = new RadioButton();
            this.label_height = new Label();
            this.label_width = new Label();
            this.button_cancel = new Button();
            this.panel_regular = new Panel();
            this.label3 = new Label();
            this.panel_paperSize = new Panel();
            this.label_widthInch = new Label();
            this.label_heightInch = new Label();
            this.label_heightCm = new Label();
            this.label_widthCm = new Label();
            this.panel1 = new Panel();
            this.checkBox_rasterizeMaps = new CheckBox();
            this.checkBox_rasterizeAll = new CheckBox();
            this.label_rasterization = new Label();
            this.btnShowHelp = new System.Windows.Forms.Button();
            ((ISupportInitialize)this.pictureBox1).BeginInit();
            this.panel_custom.SuspendLayout();
            ((ISupportInitialize)this.numericUpDown_height).BeginInit();
            ((ISupportInitialize)this.numericUpDown_width).BeginInit();
            this.panel_regular.SuspendLayout();
            this.panel_paperSize.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            this.comboBox_Size.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox_Size.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox_Size, "comboBox_Size");
            this.comboBox_Size.Name = "comboBox_Size";
            this.comboBox_Size.SelectedIndexChanged += new EventHandler(this.comboBox_Size_SelectedIndexChanged);
            this.radioButton_portrait.Checked = true;
            resources.ApplyResources(this.radioButton_portrait, "radioButton_portrait");
            this.radioButton_portrait.Name = "radioButton_portrait";
            this.radioButton_portrait.TabStop = true;
            this.radioButton_portrait.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.radioButton_landscape, "radioButton_landscape");
            this.radioButton_landscape.Name = "radioButton_landscape";
            this.radioButton_landscape.UseVisualStyleBackColor = false;
            this.radioButton_landscape.CheckedChanged += new EventHandler(this.radioButton_landscape_CheckedChanged);
            this.pictureBox1.BackColor = System.Drawing.SystemColors.Window;
            this.pictureBox1.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            resources.ApplyResources(this.button_OK, "button_OK");
            this.button_OK.Name = "button_OK";
            this.button_OK.UseVisualStyleBackColor = true;
            this.button_OK.Click += new EventHandler(this.button_OK_Click);
            this.panel_custom.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panel_custom.Controls.Add(this.numericUpDown_height);
            this.panel_custom.Controls.Add(this.numericUpDown_width);
            this.panel_custom.Controls.Add(this.radioButton_inch);
            this.panel_custom.Controls.Add(this.radioButton_cm);
            this.panel_custom.Controls.Add(this.label_height);
            this.panel_custom.Controls.Add(this.label2);
            this.panel_custom.Controls.Add(this.label_width);
            resources.ApplyResources(this.panel_custom, "panel_custom");
            this.panel_custom.Name = "panel_custom";
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            this.numericUpDown_height.DecimalPlaces = 2;
            this.numericUpDown_height.Increment = new decimal(new int[]
            {
            1,
            0,
            0,
            65536
            });
            resources.ApplyResources(this.numericUpDown_height, "numericUpDown_height");
            this.numericUpDown_height.Maximum = new decimal(new int[]
            {
            1000,
            0,
            0,
            0
            });
            this.numericUpDown_height.Minimum = new decimal(new int[]
            {
            5,
            0,
            0,
            65536
            });
            this.numericUpDown_height.Name = "numericUpDown_height";
            this.numericUpDown_height.Value = new decimal(new int[]
            {
            255,
            0,
            0,
            65536
            });
            this.numericUpDown_height.ValueChanged += new EventHandler(this.numericUpDown_height_ValueChanged);
            this.numericUpDown_width.DecimalPlaces = 2;
            this.numericUpDown_width.Increment = new decimal(new int[]
            {
            1,
            0,
            0,
            65536
            });
            resources.ApplyResources(this.numericUpDown_width, "numericUpDown_width");
            this.numericUpDown_width.Maximum = new decimal(new int[]
            {
            1000,
            0,
            0,
            0
            });
            this.numericUpDown_width.Minimum = new decimal(new int[]
            {
            5,
            0,
            0,
            65536
            });
            this.numericUpDown_width.Name = "numericUpDown_width";
            this.numericUpDown_width.Value = new decimal(new int[]
            {
            255,
            0,
            0,
            65536
            });
            this.numericUpDown_width.ValueChanged += new EventHandler(this.numericUpDown_width_ValueChanged);
            resources.ApplyResources(this.radioButton_inch, "radioButton_inch");
            this.radioButton_inch.Name = "radioButton_inch";
            this.radioButton_inch.UseVisualStyleBackColor = true;
            this.radioButton_inch.CheckedChanged += new EventHandler(this.radioButton_inch_CheckedChanged);
            this.radioButton_cm.Checked = true;
            resources.ApplyResources(this.radioButton_cm, "radioButton_cm");
            this.radioButton_cm.Name = "radioButton_cm";
            this.radioButton_cm.TabStop = true;
            this.radioButton_cm.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.label_height, "label_height");
            this.label_height.Name = "label_height";
            resources.ApplyResources(this.label_width, "label_width");
            this.label_width.Name = "label_width";
            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new EventHandler(this.button_cancel_Click);
            this.panel_regular.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panel_regular.Controls.Add(this.radioButton_portrait);
            this.panel_regular.Controls.Add(this.radioButton_landscape);
            this.panel_regular.Controls.Add(this.label3);
            resources.ApplyResources(this.panel_regular, "panel_regular");
            this.panel_regular.Name = "panel_regular";
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            resources.ApplyResources(this.panel_paperSize, "panel_paperSize");
            this.panel_paperSize.BackColor = System.Drawing.Color.White;
            this.panel_paperSize.Controls.Add(this.label_heightInch);
            this.panel_paperSize.Controls.Add(this.label_heightCm);
            this.panel_paperSize.Controls.Add(this.pictureBox1);
            this.panel_paperSize.Controls.Add(this.label_widthInch);
            this.panel_paperSize.Controls.Add(this.label_widthCm);
            this.panel_paperSize.Name = "panel_paperSize";
            this.panel_paperSize.Paint += new PaintEventHandler(this.panel_paperSize_Paint);
            this.label_widthInch.ForeColor = System.Drawing.Color.DarkGray;
            resources.ApplyResources(this.label_widthInch, "label_widthInch");
            this.label_widthInch.Name = "label_widthInch";
            this.label_heightInch.ForeColor = System.Drawing.Color.DarkGray;
            resources.ApplyResources(this.label_heightInch, "label_heightInch");
            this.label_heightInch.Name = "label_heightInch";
            this.label_heightCm.ForeColor = System.Drawing.Color.DarkGray;
            resources.ApplyResources(this.label_heightCm, "label_heightCm");
            this.label_heightCm.Name = "label_heightCm";
            this.label_widthCm.ForeColor = System.Drawing.Color.DarkGray;
            resources.ApplyResources(this.label_widthCm, "label_widthCm");
            this.label_widthCm.Name = "label_widthCm";
            this.panel1.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panel1.Controls.Add(this.checkBox_rasterizeMaps);
            this.panel1.Controls.Add(this.checkBox_rasterizeAll);
            this.panel1.Controls.Add(this.label_rasterization);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            resources.ApplyResources(this.checkBox_rasterizeMaps, "checkBox_rasterizeMaps");
            this.checkBox_rasterizeMaps.Name = "checkBox_rasterizeMaps";
            this.checkBox_rasterizeMaps.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.checkBox_rasterizeAll, "checkBox_rasterizeAll");
            this.checkBox_rasterizeAll.Name = "checkBox_rasterizeAll";
            this.checkBox_rasterizeAll.UseVisualStyleBackColor = true;
            this.checkBox_rasterizeAll.CheckedChanged += new EventHandler(this.checkBox_rasterizeAll_CheckedChanged);
            resources.ApplyResources(this.label_rasterization, "label_rasterization");
            this.label_rasterization.Name = "label_rasterization";
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnShowHelp.FlatAppearance.BorderSize = 0;
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.Image = global::QUARONEX.LibViewer.ResLibViewerImages.help_unselected;
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel_regular);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.panel_custom);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.comboBox_Size);
            this.Controls.Add(this.panel_paperSize);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectPaperSizeForm";
            ((ISupportInitialize)this.pictureBox1).EndInit();
            this.panel_custom.ResumeLayout(false);
            ((ISupportInitialize)this.numericUpDown_height).EndInit();
            ((ISupportInitialize)this.numericUpDown_width).EndInit();
            this.panel_regular.ResumeLayout(false);
            this.panel_paperSize.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
