/*
 * Shows a modal prompt for one string, pre-filled with a default, whose Browse button can fill it
 * from a file picker. OK, or Enter in the text box, copies the text into TextString and closes
 * with OK; Cancel closes with Cancel. The given name serves as both title and label.
 */
using QUARONEX.LibGo.WinForms;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms {
  public class GetFilePathOrUrlForm : Form {
    /// <summary>
    /// Set only when the user confirms; stays null after Cancel or closing the window.
    /// </summary>
    public string TextString;
    /// <summary>
    /// Only the three-argument constructor sets this, and it goes to the picker's Filter as a
    /// pipe-separated list of descriptions and patterns.
    /// </summary>
    private readonly string filter;

    private IContainer components;
    private Button button_ok;
    private TextBox textBox_string;
    private Label label1;
    private Button button_browse;
    private Button button_cancel;

    public GetFilePathOrUrlForm(string name, string def) {
      InitializeComponent();
      GuiHelpers.FixDpiScalingIssues(this);
      this.Text = name;
      label1.Text = name;
      textBox_string.Text = def;
    }

    /// <summary>
    /// The two-argument constructor runs first, so the controls exist and the name and default are
    /// shown before the filter is stored.
    /// </summary>
    public GetFilePathOrUrlForm(string name, string def, string filter)
      : this(name, def) {
      this.filter = filter;
    }

    private void button_ok_Click(object sender, EventArgs e) {
      TextString = textBox_string.Text;
      DialogResult = DialogResult.OK;
      Close();
    }

    private void textBox_string_KeyPress(object sender, KeyPressEventArgs e) {
      // Enter in the text box confirms the same way as the OK button.
      if (e.KeyChar == '\r') {
        TextString = textBox_string.Text;
        DialogResult = DialogResult.OK;
        Close();
      }
    }

    private void button_browse_Click(object sender, EventArgs e) {
      var fdlg = new OpenFileDialog {
        RestoreDirectory = true
      };
      // A null or empty filter falls back to showing all files.
      if (string.IsNullOrEmpty(filter)) fdlg.Filter = ResLibViewerStrings.All_Files + " (*.*)|*.*";
      else fdlg.Filter = filter;
      // Cancelling the file dialog leaves the typed text unchanged.
      if (fdlg.ShowDialogEx() == DialogResult.OK) textBox_string.Text = fdlg.FileName;
    }

    private void button_cancel_Click(object sender, EventArgs e) {
      DialogResult = DialogResult.Cancel;
      Close();
    }

    protected override void Dispose(bool disposing) {
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// AcceptButton and CancelButton also make Enter and Escape on the form act like OK and Cancel.
    /// </summary>
    private void InitializeComponent() {
      var resources = new ComponentResourceManager(typeof(GetFilePathOrUrlForm));
      button_ok = new Button();
      textBox_string = new TextBox();
      label1 = new Label();
      button_browse = new Button();
      button_cancel = new Button();
      SuspendLayout();
      //
      // button_ok
      //
      resources.ApplyResources(button_ok, "button_ok");
      button_ok.Name = "button_ok";
      button_ok.UseVisualStyleBackColor = true;
      button_ok.Click += new EventHandler(button_ok_Click);
      //
      // textBox_string
      //
      resources.ApplyResources(textBox_string, "textBox_string");
      textBox_string.Name = "textBox_string";
      textBox_string.KeyPress += new KeyPressEventHandler(textBox_string_KeyPress);
      //
      // label1
      //
      resources.ApplyResources(label1, "label1");
      label1.Name = "label1";
      //
      // button_browse
      //
      resources.ApplyResources(button_browse, "button_browse");
      button_browse.Name = "button_browse";
      button_browse.UseVisualStyleBackColor = true;
      button_browse.Click += new EventHandler(button_browse_Click);
      //
      // button_cancel
      //
      resources.ApplyResources(button_cancel, "button_cancel");
      button_cancel.Name = "button_cancel";
      button_cancel.UseVisualStyleBackColor = true;
      button_cancel.Click += new EventHandler(button_cancel_Click);
      //
      // GetFilePathOrUrlForm
      //
      AcceptButton = button_ok;
      resources.ApplyResources(this, "$this");
      AutoScaleMode = AutoScaleMode.Dpi;
      CancelButton = button_cancel;
      Controls.Add(button_cancel);
      Controls.Add(button_browse);
      Controls.Add(button_ok);
      Controls.Add(textBox_string);
      Controls.Add(label1);
      FormBorderStyle = FormBorderStyle.FixedSingle;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "GetFilePathOrUrlForm";
      SizeGripStyle = SizeGripStyle.Hide;
      ResumeLayout(false);
      PerformLayout();
    }
  }
}
