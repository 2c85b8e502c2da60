/*
 * A dialog that collects the output path, frame size, frame rate, performance rating and
 * per-format encoder settings, then passes them all to session.Viewer.CreateVideo in one call. The
 * constructor loads the last confirmed values from static fields into the controls, and the OK
 * handler writes them back, so settings carry over between dialogs within one process. The file
 * extension drives everything format-specific: getVideoFormat maps it to a
 * VideoRecording.VideoFormat, the text-changed handler shows the matching settings panel, and the
 * OK handler refuses to record without a match. The VBR check boxes switch which MP4 or WMV
 * numeric fields can be edited.
 */
using System.Diagnostics;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.View3D.Animation;

namespace QUARONEX.LibViewer.View3D.Forms;

/// <summary>
/// Makes a movie...
/// </summary>
public class CreateVideoForm : Form
{
    public CreateVideoForm(View3DSession session, IAnimator animation)
    {
        this.session = session;
        this.animation = animation;

        // InitializeComponent must run first because it creates every control that the following
        // lines write to.
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);

        // The designer caps width and height at 4096. These lines raise the cap to 8192 before the
        // remembered sizes are assigned below, because NumericUpDown throws if Value is set
        // outside Minimum..Maximum.
        maxSize = 8192;

        numWidth.Maximum = maxSize;
        numHeight.Maximum = maxSize;

        // The minimum of 32 matches the designer value, so sizes from 1 to 31 can neither be
        // entered nor restored.
        numWidth.Minimum = 32;
        numHeight.Minimum = 32;

        // The static fields only ever get values read back from these same controls in
        // btnOk_Click, so they lie within each control's range when restored here.
        numWidth.Value = width;
        numHeight.Value = height;

        numFrameRate.Value = frameRate;

        // Example: on first open performanceRating is -1, so the control shows the config rating.
        // After a confirmed recording with rating 60 while the config says 40, later dialogs open
        // at 60.
        if (performanceRating > 0)
        {
            numPerformanceRating.Value = performanceRating;
        }
        else
        {
            numPerformanceRating.Value = session.Config.PerformanceRating;
        }


        this.chkMp4Vbr.Checked = mp4Vbr;
        this.numMp4Quality.Value = mp4Quality;
        this.numMp4Bitrate.Value = mp4Bitrate;

        this.chkWmvVbr.Checked = wmvVbr;
        this.numWmvQuality.Value = wmvQuality;
        this.numWmvMaxBitrate.Value = wmvMaxBitrate;

        this.chkAviCompress.Checked = aviCompress;

        HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());
    }

    /// <summary>
    /// These statics hold the last confirmed choices for every instance for the life of the
    /// process. They start at the designer defaults, so the first dialog looks the same as a fresh
    /// one.
    /// </summary>
    private static int width = 640;
    private static int height = 480;
    private static int frameRate = 30;
    /// <summary>
    /// A value of -1 means no rating of its own, so the dialog follows
    /// session.Config.PerformanceRating.
    /// </summary>
    private static int performanceRating = -1;
    private static bool mp4Vbr = true;
    private static int mp4Quality = 85;
    private static int mp4Bitrate = 6000;
    private static bool wmvVbr = true;
    private static int wmvQuality = 85;
    private static int wmvMaxBitrate = 6000;
    private static bool aviCompress = true;

    private void btnBrowse_Click(object sender, EventArgs e)
    {
        string path = GuiHelpers.BrowseSaveFile("MP4 file (*.mp4)|*.mp4|Avi file (*.avi)|*.avi|WMV file (*.wmv)|*.wmv",
            "mp4", null, "View3D_Movie", "video", true, true, null);

        // A null result leaves the text box unchanged. A chosen path sets Text, which raises
        // TextChanged and switches the visible settings panel.
        if (path != null)
            this.txtBoxFile.Text = path;
    }

    private void btnOk_Click(object sender, EventArgs e)
    {
        // The format is read once and reused for the recording call, so the extension test and the
        // recorded format always agree.
        VideoRecording.VideoFormat? fmt = getVideoFormat();

        // A path is accepted only if it is rooted and ends in .mp4, .avi or .wmv. Otherwise
        // nothing is saved or recorded.
        if (this.txtBoxFile.TextLength > 0 && Path.IsPathRooted(this.txtBoxFile.Text) && fmt != null)
        {
            try
            {
                Stopwatch sw = Stopwatch.StartNew();

                // The choices are saved before CreateVideo runs, so a cancelled or failed
                // recording still reopens with these values.
                width = (int)this.numWidth.Value;
                height = (int)this.numHeight.Value;

                frameRate = (int)this.numFrameRate.Value;

                // The local rate, not the static, is passed to CreateVideo, so the recording
                // always uses what the control shows, even when that value is not remembered.
                int rate = (int)this.numPerformanceRating.Value;

                // A rating is only remembered when it differs from the config value. A rating
                // equal to the config leaves the remembered value untouched.
                if (rate != session.Config.PerformanceRating)
                    performanceRating = rate;

                mp4Quality = (int)this.numMp4Quality.Value;
                mp4Bitrate = (int)this.numMp4Bitrate.Value;
                mp4Vbr = this.chkMp4Vbr.Checked;

                wmvQuality = (int)this.numWmvQuality.Value;
                wmvMaxBitrate = (int)this.numWmvMaxBitrate.Value;
                wmvVbr = this.chkWmvVbr.Checked;

                aviCompress = this.chkAviCompress.Checked;

                // The bitrate fields are in kbit/s, and the recorder gets bit/s. For example, 6000
                // becomes 6,000,000. The MP4 field's maximum of 999999 gives 999,999,000, which
                // still fits in an int.
                session.Viewer.CreateVideo(this.txtBoxFile.Text, width, height, frameRate, fmt.Value, mp4Vbr, mp4Quality, mp4Bitrate * 1000, wmvVbr, wmvQuality, wmvMaxBitrate * 1000, aviCompress, animation, rate);

                // The dialog closes before the timing message, so the message appears without the
                // form behind it. The elapsed time covers the whole CreateVideo call.
                DialogResult = DialogResult.OK;
                // Close is reached only after CreateVideo returns without throwing. On any
                // exception the rest of this block is skipped and the form stays open.
                this.Close();

                // The division is done in double so fractions are kept. For example, 12345 ms
                // gives "Created video in 12.345 s", using the current culture's decimal
                // separator.
                MessageBoxEx.Show("Created video in " + ((double)sw.ElapsedMilliseconds / 1000) + " s"); 
            }
            catch (OperationCanceledException)
            {
                // A cancelled recording is not logged. The dialog stays open and keeps the
                // settings saved above, so the user can adjust them and press OK again.
                this.Focus();
            }
            catch (Exception ex)
            {
                // Any other failure is logged and the dialog stays open.
                GlobalLog.LogError(ex, ResLibViewerStrings.Error_Video_Creation);
                // Focus returns to the dialog so the user can correct the settings and retry.
                this.Focus();
            }
        }
        else
        {
            // Shown alike for an empty path, a relative path or an unsupported extension. No
            // settings are saved in this branch.
            MessageBoxEx.Show(ResView3DStrings.You_need_to_specify_a_valid_file_path, Text,
                            MessageBoxExButtons.OK, MessageBoxExIcon.Hand);
        }
    }

    /// <summary>
    /// Preset handlers are wired by the designer as btn640→btn1x, btn800→btn2x, btn1280→btn4x,
    /// btn1920→btnMax. Each value is clamped to maxSize.
    /// </summary>
    private void btn1x_Click(object sender, EventArgs e)
    {
        // maxSize is 8192 and every preset is below it, so Math.Min returns the preset in each
        // handler. The clamp only changes a value if maxSize drops below a preset.
        this.numWidth.Value = Math.Min(maxSize, 640);
        this.numHeight.Value = Math.Min(maxSize, 480);
    }
    private void btn2x_Click(object sender, EventArgs e)
    {
        this.numWidth.Value = Math.Min(maxSize, 800);
        this.numHeight.Value = Math.Min(maxSize, 600);
    }
    private void btn4x_Click(object sender, EventArgs e)
    {
        this.numWidth.Value = Math.Min(maxSize, 1280);
        this.numHeight.Value = Math.Min(maxSize, 720);
    }
    private void btnMax_Click(object sender, EventArgs e)
    {
        this.numWidth.Value = Math.Min(maxSize, 1920);
        this.numHeight.Value = Math.Min(maxSize,1080); 
    }
    /// <summary>
    /// Unlike the four renamed handlers, btn2560 and btn3840 are wired to handlers named after
    /// their own sizes.
    /// </summary>
    private void btn2560_Click(object sender, EventArgs e)
    {
        this.numWidth.Value = Math.Min(maxSize, 2560);
        this.numHeight.Value = Math.Min(maxSize,1440);  
    }
    private void btn3840_Click(object sender, EventArgs e)
    {
        this.numWidth.Value = Math.Min(maxSize, 3840);
        this.numHeight.Value = Math.Min(maxSize,2160);  
    }
    /// <summary>
    /// The format is picked by file extension, ignoring case. .wmv maps to WMF. Any other extension
    /// returns null.
    /// </summary>
    private VideoRecording.VideoFormat? getVideoFormat()
    {
        // The tests are ordinal and ignore case. "C:\out\Clip.MP4" matches the first test and
        // gives MP4, while "clip.mp4.bak" matches none and gives null. The three suffixes cannot
        // overlap, so the order of the tests does not change the result.
        if (this.txtBoxFile.Text.EndsWith(".mp4", StringComparison.OrdinalIgnoreCase))
            return VideoRecording.VideoFormat.MP4;
        else if (this.txtBoxFile.Text.EndsWith(".avi", StringComparison.OrdinalIgnoreCase))
            return VideoRecording.VideoFormat.AVI;
        else if (this.txtBoxFile.Text.EndsWith(".wmv", StringComparison.OrdinalIgnoreCase))
            return VideoRecording.VideoFormat.WMF;

        // Both callers handle null: TextChanged hides every panel and btnOk_Click shows the
        // invalid-path message.
        return null;
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
        // Cancel leaves the static fields untouched, so edits made in this dialog are dropped and
        // the next dialog opens with the last confirmed values.
        DialogResult = DialogResult.Cancel;
        Close();
    }

    /// <summary>
    /// The WMV maximum bitrate can be edited only when VBR is off.
    /// </summary>
    private void checkBox_vbr_CheckedChanged(object sender, EventArgs e)
    {
        // Example: with VBR checked the field is disabled, yet btnOk_Click still passes its value,
        // times 1000, to CreateVideo.
        this.numWmvMaxBitrate.Enabled = !this.chkWmvVbr.Checked;
    }

    /// <summary>
    /// With MP4 VBR on, quality applies and bitrate is locked. With VBR off, it is the other way
    /// round.
    /// </summary>
    private void checkBox_mp4_vbr_CheckedChanged(object sender, EventArgs e)
    {
        // btnOk_Click passes both MP4 values to CreateVideo whatever the check box state.
        // Disabling a field only stops it being edited.
        this.numMp4Quality.Enabled = this.chkMp4Vbr.Checked;
        this.numMp4Bitrate.Enabled = !this.chkMp4Vbr.Checked;
    }
    /// <summary>
    /// The panel for the matching format is the only one shown. An unknown extension hides all
    /// three.
    /// </summary>
    private void txtBoxFile_TextChanged(object sender, EventArgs e)
    {
        VideoRecording.VideoFormat? fmt = getVideoFormat();
        // This runs on every text change, so typing ".mp" hides all panels until the final "4"
        // makes the MP4 panel appear.
        this.panel_MP4.Visible = (fmt == VideoRecording.VideoFormat.MP4) ? true : false;
        this.panel_avi.Visible = (fmt == VideoRecording.VideoFormat.AVI) ? true : false;
        this.panel_wmv.Visible = (fmt == VideoRecording.VideoFormat.WMF) ? true : false;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        // Controls added to this form are disposed by base.Dispose as children. The null check
        // covers the case where no component container exists.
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
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateVideoForm));
        this.btnOk = new System.Windows.Forms.Button();
        this.btnCancel = new System.Windows.Forms.Button();
        this.numHeight = new System.Windows.Forms.NumericUpDown();
        this.numWidth = new System.Windows.Forms.NumericUpDown();
        this.label1 = new System.Windows.Forms.Label();
        this.label2 = new System.Windows.Forms.Label();
        this.txtBoxFile = new System.Windows.Forms.TextBox();
        this.btnBrowse = new System.Windows.Forms.Button();
        this.btn640 = new System.Windows.Forms.Button();
        this.btn1280 = new System.Windows.Forms.Button();
        this.btn800 = new System.Windows.Forms.Button();
        this.btn1920 = new System.Windows.Forms.Button();
        this.btnShowHelp = new System.Windows.Forms.Button();
        this.chkAviCompress = new System.Windows.Forms.CheckBox();
        this.numFrameRate = new System.Windows.Forms.NumericUpDown();
        this.label3 = new System.Windows.Forms.Label();
        this.lblWmvQuality = new System.Windows.Forms.Label();
        this.numWmvQuality = new System.Windows.Forms.NumericUpDown();
        this.lblWmvMaxBitrate = new System.Windows.Forms.Label();
        this.numWmvMaxBitrate = new System.Windows.Forms.NumericUpDown();
        this.lblAviCompressionDetails = new System.Windows.Forms.Label();
        this.panel_avi = new System.Windows.Forms.Panel();
        this.label7 = new System.Windows.Forms.Label();
        this.panel_wmv = new System.Windows.Forms.Panel();
        this.chkWmvVbr = new System.Windows.Forms.CheckBox();
        this.label9 = new System.Windows.Forms.Label();
        this.label8 = new System.Windows.Forms.Label();
        this.label6 = new System.Windows.Forms.Label();
        this.label4 = new System.Windows.Forms.Label();
        this.label5 = new System.Windows.Forms.Label();
        this.panel_manualSize = new System.Windows.Forms.Panel();
        this.label10 = new System.Windows.Forms.Label();
        this.numPerformanceRating = new System.Windows.Forms.NumericUpDown();
        this.panel_MP4 = new System.Windows.Forms.Panel();
        this.chkMp4Vbr = new System.Windows.Forms.CheckBox();
        this.label11 = new System.Windows.Forms.Label();
        this.label12 = new System.Windows.Forms.Label();
        this.label13 = new System.Windows.Forms.Label();
        this.numMp4Quality = new System.Windows.Forms.NumericUpDown();
        this.lblMp4Quality = new System.Windows.Forms.Label();
        this.lblMp4Bitrate = new System.Windows.Forms.Label();
        this.numMp4Bitrate = new System.Windows.Forms.NumericUpDown();
        this.btn3840 = new System.Windows.Forms.Button();
        this.btn2560 = new System.Windows.Forms.Button();
        ((System.ComponentModel.ISupportInitialize)(this.numHeight)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numWidth)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numFrameRate)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numWmvQuality)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numWmvMaxBitrate)).BeginInit();
        this.panel_avi.SuspendLayout();
        this.panel_wmv.SuspendLayout();
        this.panel_manualSize.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.numPerformanceRating)).BeginInit();
        this.panel_MP4.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.numMp4Quality)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numMp4Bitrate)).BeginInit();
        this.SuspendLayout();
        //
        // btnOk
        //
        resources.ApplyResources(this.btnOk, "btnOk");
        this.btnOk.Name = "btnOk";
        this.btnOk.UseVisualStyleBackColor = true;
        this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
        //
        // btnCancel
        //
        resources.ApplyResources(this.btnCancel, "btnCancel");
        this.btnCancel.Name = "btnCancel";
        this.btnCancel.UseVisualStyleBackColor = true;
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        //
        // numHeight
        //
        resources.ApplyResources(this.numHeight, "numHeight");
        this.numHeight.Maximum = new decimal(new int[] {
            4096,
            0,
            0,
            0});
        this.numHeight.Minimum = new decimal(new int[] {
            32,
            0,
            0,
            0});
        this.numHeight.Name = "numHeight";
        this.numHeight.Value = new decimal(new int[] {
            480,
            0,
            0,
            0});
        //
        // numWidth
        //
        resources.ApplyResources(this.numWidth, "numWidth");
        this.numWidth.Maximum = new decimal(new int[] {
            4096,
            0,
            0,
            0});
        this.numWidth.Minimum = new decimal(new int[] {
            32,
            0,
            0,
            0});
        this.numWidth.Name = "numWidth";
        this.numWidth.Value = new decimal(new int[] {
            640,
            0,
            0,
            0});
        //
        // label1
        //
        resources.ApplyResources(this.label1, "label1");
        this.label1.Name = "label1";
        //
        // label2
        //
        resources.ApplyResources(this.label2, "label2");
        this.label2.Name = "label2";
        //
        // txtBoxFile
        //
        resources.ApplyResources(this.txtBoxFile, "txtBoxFile");
        this.txtBoxFile.Name = "txtBoxFile";
        this.txtBoxFile.TextChanged += new System.EventHandler(this.txtBoxFile_TextChanged);
        //
        // btnBrowse
        //
        resources.ApplyResources(this.btnBrowse, "btnBrowse");
        this.btnBrowse.Name = "btnBrowse";
        this.btnBrowse.UseVisualStyleBackColor = true;
        this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
        //
        // btn640
        //
        resources.ApplyResources(this.btn640, "btn640");
        this.btn640.Name = "btn640";
        this.btn640.UseVisualStyleBackColor = true;
        this.btn640.Click += new System.EventHandler(this.btn1x_Click);
        //
        // btn1280
        //
        resources.ApplyResources(this.btn1280, "btn1280");
        this.btn1280.Name = "btn1280";
        this.btn1280.UseVisualStyleBackColor = true;
        this.btn1280.Click += new System.EventHandler(this.btn4x_Click);
        //
        // btn800
        //
        resources.ApplyResources(this.btn800, "btn800");
        this.btn800.Name = "btn800";
        this.btn800.UseVisualStyleBackColor = true;
        this.btn800.Click += new System.EventHandler(this.btn2x_Click);
        //
        // btn1920
        //
        resources.ApplyResources(this.btn1920, "btn1920");
        this.btn1920.Name = "btn1920";
        this.btn1920.UseVisualStyleBackColor = true;
        this.btn1920.Click += new System.EventHandler(this.btnMax_Click);
        //
        // btnShowHelp
        //
        resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
        this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
        this.btnShowHelp.FlatAppearance.BorderSize = 0;
        this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
        this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
        this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
        this.btnShowHelp.Name = "btnShowHelp";
        this.btnShowHelp.TabStop = false;
        this.btnShowHelp.UseVisualStyleBackColor = false;
        //
        // chkAviCompress
        //
        resources.ApplyResources(this.chkAviCompress, "chkAviCompress");
        this.chkAviCompress.Checked = true;
        this.chkAviCompress.CheckState = System.Windows.Forms.CheckState.Checked;
        this.chkAviCompress.Name = "chkAviCompress";
        this.chkAviCompress.UseVisualStyleBackColor = true;
        //
        // numFrameRate
        //
        resources.ApplyResources(this.numFrameRate, "numFrameRate");
        this.numFrameRate.Maximum = new decimal(new int[] {
            120,
            0,
            0,
            0});
        this.numFrameRate.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
        this.numFrameRate.Name = "numFrameRate";
        this.numFrameRate.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
        //
        // label3
        //
        resources.ApplyResources(this.label3, "label3");
        this.label3.Name = "label3";
        //
        // lblWmvQuality
        //
        resources.ApplyResources(this.lblWmvQuality, "lblWmvQuality");
        this.lblWmvQuality.Name = "lblWmvQuality";
        //
        // numWmvQuality
        //
        resources.ApplyResources(this.numWmvQuality, "numWmvQuality");
        this.numWmvQuality.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
        this.numWmvQuality.Name = "numWmvQuality";
        this.numWmvQuality.Value = new decimal(new int[] {
            85,
            0,
            0,
            0});
        //
        // lblWmvMaxBitrate
        //
        resources.ApplyResources(this.lblWmvMaxBitrate, "lblWmvMaxBitrate");
        this.lblWmvMaxBitrate.Name = "lblWmvMaxBitrate";
        //
        // numWmvMaxBitrate
        //
        resources.ApplyResources(this.numWmvMaxBitrate, "numWmvMaxBitrate");
        this.numWmvMaxBitrate.Maximum = new decimal(new int[] {
            99999,
            0,
            0,
            0});
        this.numWmvMaxBitrate.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            0});
        this.numWmvMaxBitrate.Name = "numWmvMaxBitrate";
        this.numWmvMaxBitrate.Value = new decimal(new int[] {
            6000,
            0,
            0,
            0});
        //
        // lblAviCompressionDetails
        //
        resources.ApplyResources(this.lblAviCompressionDetails, "lblAviCompressionDetails");
        this.lblAviCompressionDetails.Name = "lblAviCompressionDetails";
        //
        // panel_avi
        //
        this.panel_avi.BackColor = System.Drawing.SystemColors.ControlLight;
        this.panel_avi.Controls.Add(this.label7);
        this.panel_avi.Controls.Add(this.chkAviCompress);
        this.panel_avi.Controls.Add(this.lblAviCompressionDetails);
        resources.ApplyResources(this.panel_avi, "panel_avi");
        this.panel_avi.Name = "panel_avi";
        //
        // label7
        //
        resources.ApplyResources(this.label7, "label7");
        this.label7.Name = "label7";
        //
        // panel_wmv
        //
        this.panel_wmv.BackColor = System.Drawing.SystemColors.ControlLight;
        this.panel_wmv.Controls.Add(this.chkWmvVbr);
        this.panel_wmv.Controls.Add(this.label9);
        this.panel_wmv.Controls.Add(this.label8);
        this.panel_wmv.Controls.Add(this.label6);
        this.panel_wmv.Controls.Add(this.numWmvQuality);
        this.panel_wmv.Controls.Add(this.lblWmvQuality);
        this.panel_wmv.Controls.Add(this.lblWmvMaxBitrate);
        this.panel_wmv.Controls.Add(this.numWmvMaxBitrate);
        resources.ApplyResources(this.panel_wmv, "panel_wmv");
        this.panel_wmv.Name = "panel_wmv";
        //
        // chkWmvVbr
        //
        resources.ApplyResources(this.chkWmvVbr, "chkWmvVbr");
        this.chkWmvVbr.Checked = true;
        this.chkWmvVbr.CheckState = System.Windows.Forms.CheckState.Checked;
        this.chkWmvVbr.Name = "chkWmvVbr";
        this.chkWmvVbr.UseVisualStyleBackColor = true;
        this.chkWmvVbr.CheckedChanged += new System.EventHandler(this.checkBox_vbr_CheckedChanged);
        //
        // label9
        //
        resources.ApplyResources(this.label9, "label9");
        this.label9.Name = "label9";
        //
        // label8
        //
        resources.ApplyResources(this.label8, "label8");
        this.label8.Name = "label8";
        //
        // label6
        //
        resources.ApplyResources(this.label6, "label6");
        this.label6.Name = "label6";
        //
        // label4
        //
        resources.ApplyResources(this.label4, "label4");
        this.label4.Name = "label4";
        //
        // label5
        //
        resources.ApplyResources(this.label5, "label5");
        this.label5.Name = "label5";
        //
        // panel_manualSize
        //
        this.panel_manualSize.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.panel_manualSize.Controls.Add(this.label1);
        this.panel_manualSize.Controls.Add(this.numHeight);
        this.panel_manualSize.Controls.Add(this.numWidth);
        this.panel_manualSize.Controls.Add(this.label2);
        resources.ApplyResources(this.panel_manualSize, "panel_manualSize");
        this.panel_manualSize.Name = "panel_manualSize";
        //
        // label10
        //
        resources.ApplyResources(this.label10, "label10");
        this.label10.Name = "label10";
        //
        // numPerformanceRating
        //
        resources.ApplyResources(this.numPerformanceRating, "numPerformanceRating");
        this.numPerformanceRating.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
        this.numPerformanceRating.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
        this.numPerformanceRating.Name = "numPerformanceRating";
        this.numPerformanceRating.Value = new decimal(new int[] {
            40,
            0,
            0,
            0});
        //
        // panel_MP4
        //
        this.panel_MP4.BackColor = System.Drawing.SystemColors.ControlLight;
        this.panel_MP4.Controls.Add(this.chkMp4Vbr);
        this.panel_MP4.Controls.Add(this.label11);
        this.panel_MP4.Controls.Add(this.label12);
        this.panel_MP4.Controls.Add(this.label13);
        this.panel_MP4.Controls.Add(this.numMp4Quality);
        this.panel_MP4.Controls.Add(this.lblMp4Quality);
        this.panel_MP4.Controls.Add(this.lblMp4Bitrate);
        this.panel_MP4.Controls.Add(this.numMp4Bitrate);
        resources.ApplyResources(this.panel_MP4, "panel_MP4");
        this.panel_MP4.Name = "panel_MP4";
        //
        // chkMp4Vbr
        //
        resources.ApplyResources(this.chkMp4Vbr, "chkMp4Vbr");
        this.chkMp4Vbr.Checked = true;
        this.chkMp4Vbr.CheckState = System.Windows.Forms.CheckState.Checked;
        this.chkMp4Vbr.Name = "chkMp4Vbr";
        this.chkMp4Vbr.UseVisualStyleBackColor = true;
        this.chkMp4Vbr.CheckedChanged += new System.EventHandler(this.checkBox_mp4_vbr_CheckedChanged);
        //
        // label11
        //
        resources.ApplyResources(this.label11, "label11");
        this.label11.Name = "label11";
        //
        // label12
        //
        resources.ApplyResources(this.label12, "label12");
        this.label12.Name = "label12";
        //
        // label13
        //
        resources.ApplyResources(this.label13, "label13");
        this.label13.Name = "label13";
        //
        // numMp4Quality
        //
        resources.ApplyResources(this.numMp4Quality, "numMp4Quality");
        this.numMp4Quality.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
        this.numMp4Quality.Name = "numMp4Quality";
        this.numMp4Quality.Value = new decimal(new int[] {
            85,
            0,
            0,
            0});
        //
        // lblMp4Quality
        //
        resources.ApplyResources(this.lblMp4Quality, "lblMp4Quality");
        this.lblMp4Quality.Name = "lblMp4Quality";
        //
        // lblMp4Bitrate
        //
        resources.ApplyResources(this.lblMp4Bitrate, "lblMp4Bitrate");
        this.lblMp4Bitrate.Name = "lblMp4Bitrate";
        //
        // numMp4Bitrate
        //
        resources.ApplyResources(this.numMp4Bitrate, "numMp4Bitrate");
        this.numMp4Bitrate.Maximum = new decimal(new int[] {
            999999,
            0,
            0,
            0});
        this.numMp4Bitrate.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            0});
        this.numMp4Bitrate.Name = "numMp4Bitrate";
        this.numMp4Bitrate.Value = new decimal(new int[] {
            6000,
            0,
            0,
            0});
        //
        // btn3840
        //
        resources.ApplyResources(this.btn3840, "btn3840");
        this.btn3840.Name = "btn3840";
        this.btn3840.UseVisualStyleBackColor = true;
        this.btn3840.Click += new System.EventHandler(this.btn3840_Click);
        //
        // btn2560
        //
        resources.ApplyResources(this.btn2560, "btn2560");
        this.btn2560.Name = "btn2560";
        this.btn2560.UseVisualStyleBackColor = true;
        this.btn2560.Click += new System.EventHandler(this.btn2560_Click);
        //
        // CreateVideoForm
        //
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.btn3840);
        this.Controls.Add(this.btn2560);
        this.Controls.Add(this.label10);
        this.Controls.Add(this.numPerformanceRating);
        this.Controls.Add(this.panel_manualSize);
        this.Controls.Add(this.label5);
        this.Controls.Add(this.label4);
        this.Controls.Add(this.label3);
        this.Controls.Add(this.numFrameRate);
        this.Controls.Add(this.btnShowHelp);
        this.Controls.Add(this.btn1920);
        this.Controls.Add(this.btn800);
        this.Controls.Add(this.btn1280);
        this.Controls.Add(this.btn640);
        this.Controls.Add(this.btnBrowse);
        this.Controls.Add(this.txtBoxFile);
        this.Controls.Add(this.btnCancel);
        this.Controls.Add(this.btnOk);
        this.Controls.Add(this.panel_MP4);
        this.Controls.Add(this.panel_wmv);
        this.Controls.Add(this.panel_avi);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "CreateVideoForm";
        this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
        ((System.ComponentModel.ISupportInitialize)(this.numHeight)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numWidth)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numFrameRate)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numWmvQuality)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numWmvMaxBitrate)).EndInit();
        this.panel_avi.ResumeLayout(false);
        this.panel_avi.PerformLayout();
        this.panel_wmv.ResumeLayout(false);
        this.panel_wmv.PerformLayout();
        this.panel_manualSize.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.numPerformanceRating)).EndInit();
        this.panel_MP4.ResumeLayout(false);
        this.panel_MP4.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.numMp4Quality)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numMp4Bitrate)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();

    }
    #endregion

    /// <summary>
    /// Supplies both the default performance rating and the viewer that records. btnOk_Click reads
    /// it without a null check.
    /// </summary>
    private readonly View3DSession session;
    /// <summary>
    /// Passed to CreateVideo unchanged. The form never calls it itself.
    /// </summary>
    private readonly IAnimator animation;
    /// <summary>
    /// Set once in the constructor and used both as the size controls' Maximum and as the preset
    /// clamp, so the two limits stay equal.
    /// </summary>
    private readonly int maxSize;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Button btnOk;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.NumericUpDown numHeight;
    private System.Windows.Forms.NumericUpDown numWidth;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.TextBox txtBoxFile;
    private System.Windows.Forms.Button btnBrowse;
    private System.Windows.Forms.Button btn640;
    private System.Windows.Forms.Button btn1280;
    private System.Windows.Forms.Button btn800;
    private System.Windows.Forms.Button btn1920;
    private System.Windows.Forms.Button btnShowHelp;
    private System.Windows.Forms.CheckBox chkAviCompress;
    private System.Windows.Forms.NumericUpDown numFrameRate;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label lblWmvQuality;
    private System.Windows.Forms.NumericUpDown numWmvQuality;
    private System.Windows.Forms.Label lblWmvMaxBitrate;
    private System.Windows.Forms.NumericUpDown numWmvMaxBitrate;
    private System.Windows.Forms.Label lblAviCompressionDetails;
    private System.Windows.Forms.Panel panel_avi;
    private System.Windows.Forms.Panel panel_wmv;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.Label label7;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.Label label9;
    private System.Windows.Forms.Label label8;
    private System.Windows.Forms.Panel panel_manualSize;
    private System.Windows.Forms.Label label10;
    private System.Windows.Forms.NumericUpDown numPerformanceRating;
    private System.Windows.Forms.CheckBox chkWmvVbr;
    private System.Windows.Forms.Panel panel_MP4;
    private System.Windows.Forms.CheckBox chkMp4Vbr;
    private System.Windows.Forms.Label label11;
    private System.Windows.Forms.Label label12;
    private System.Windows.Forms.Label label13;
    private System.Windows.Forms.NumericUpDown numMp4Quality;
    private System.Windows.Forms.Label lblMp4Quality;
    private System.Windows.Forms.Label lblMp4Bitrate;
    private System.Windows.Forms.NumericUpDown numMp4Bitrate;
    private System.Windows.Forms.Button btn3840;
    private System.Windows.Forms.Button btn2560;
}
