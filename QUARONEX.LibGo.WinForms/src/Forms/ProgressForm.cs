/*
 * Shows a top-most progress window that is driven from outside through its internal methods and an
 * IProgressFormHandler. Callers add and dispose ProgressStatusControl bars, append log lines and
 * set the title and cancel state. After each change, setControlStates decides which of the
 * placeholder bar, the bar panel and the log are visible, and it shrinks the client height to
 * match. Cancel clicks go to the handler, and close requests are refused unless CloseForReal is
 * used. A modal instance keeps its window handle so it can be shown again by restoring its
 * opacity.
 */
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.Helpers;

using System;
using System.ComponentModel;

using System.Windows.Forms;

namespace QUARONEX.LibGo.WinForms.Forms
{

    /// <summary>
    /// ProgressForm for displaying progress to the user in a modal window.  Unlike a MessageBox, this
    /// window can be updated with additional information during processing, as well as log output.
    /// </summary>
    public class ProgressForm : Form
    {
        public IProgressFormHandler FormHandler;

        /// <summary>
        /// Captured after DPI scaling, with the log and the bars both laid out.
        /// </summary>
        private readonly int fullWidth, fullHeight;
        private int currentHeight;

        private bool allowCancel;
        private bool hasCanceled;
        private bool hasLogged;
        private bool hasCreatedProgressBar;
        private bool logWasFocused;
        private string title = " ";

        private IContainer components;
        private FlowLayoutPanel flowLayoutPanel1;
        private Button button1;
        private TextBox txtLog;
        private FlowLayoutPanel flowLayoutPanel2;
        private Label label1;

        /// <summary>
        /// Cached visibility starts as true to match the designer; setControlStates writes a
        /// control only when the wanted state differs.
        /// </summary>
        private bool logVisible = true;
        private bool dummyProgressBarVisible = true;
        private bool progressBarsVisible = true;
        /// <summary>
        /// Added to flowLayoutPanel1 in the constructor, so a count of 1 there means only this
        /// placeholder is present.
        /// </summary>
        private readonly ProgressStatusControl dummyProgressBar = new ProgressStatusControl();

        /// <summary>
        /// Create a new instance of ProgressForm
        /// </summary>
        /// <param name="formHandler"></param>
        public ProgressForm(IProgressFormHandler formHandler)
        {
            FormHandler = formHandler;

            InitializeComponent();

            ShowIcon = true;
            GuiHelpers.CheckFormIconAndTabOrder(this, TabOrderManager.TabScheme.AcrossFirst);

            // Force window to pre-allocate window handle, so that it doesn't break later when it
            // gets allocated when non-GUI thread invokes an update.
            CreateHandle();
            CreateControl();

            Text = title;
            button1.Text = ResMessageBoxEx.Cancel;
            button1.Visible = false;
            button1.Enabled = false;

            // This sets the scaling to the default 96 dpi setting for fonts in the windows dialog
            if (GuiHelpers.DpiScaling != 1.0f)
                Scale(new System.Drawing.SizeF(GuiHelpers.DpiScaling, GuiHelpers.DpiScaling));

            fullWidth = ClientSize.Width;
            fullHeight = ClientSize.Height;
            currentHeight = fullHeight;

            dummyProgressBar.SetProgressStyle(ProgressBarStyle.Continuous);
            dummyProgressBar.SetStatus(null);
            flowLayoutPanel1.Controls.Add(dummyProgressBar);
        }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            this.setControlStates();
        }

        private void setControlStates()
        {
            // A fresh form with one control and nothing logged shows the placeholder and the
            // panel. Logging with no bar ever created hides both and shows the log. Adding a real
            // bar hides the placeholder, and disposing bars back to one control after one was
            // created shows it again.
            bool hasZeroProgressBars = flowLayoutPanel1.Controls.Count == 1 && (!hasLogged || hasCreatedProgressBar);
            bool hasSomeProgressBars = hasZeroProgressBars || hasCreatedProgressBar;

            if (hasLogged != logVisible)
            {
                txtLog.Visible = logVisible = hasLogged;
                // When the log appears, focus moves to the cancel button if cancelling is allowed,
                // otherwise to label1.
                if (logVisible)
                {
                    if (allowCancel)
                    {
                        button1.Focus();
                    }
                    else
                    {
                        label1.Focus();
                    }
                }
            }
            if (hasZeroProgressBars != dummyProgressBarVisible)
            {
                dummyProgressBar.Visible = dummyProgressBarVisible = hasZeroProgressBars;
            }
            if (hasSomeProgressBars != progressBarsVisible)
            {
                flowLayoutPanel1.Visible = progressBarsVisible = hasSomeProgressBars;
            }

            // At most one section is subtracted; at scaling 1 the designer height of 231 minus the
            // log's 90 gives 141 while nothing has been logged.
            int heightNeeded = fullHeight;
            if (!logVisible)
            {
                heightNeeded -= txtLog.Height;
            }
            else if (!progressBarsVisible)
            {
                heightNeeded -= flowLayoutPanel1.Height;
            }

            if (heightNeeded != currentHeight)
            {
                currentHeight = heightNeeded;
                ClientSize = new System.Drawing.Size(this.fullWidth, heightNeeded);
            }
        }

        internal void SetTextAndCancelButton(string newTitle, bool newAllowCancel, bool newHasCanceled)
        {
            if (newTitle != title)
            {
                this.title = newTitle;
                this.Text = title;
            }

            if (newAllowCancel != allowCancel || newHasCanceled != hasCanceled)
            {
                bool cancelNewlyAllowed = newAllowCancel && !allowCancel;

                allowCancel = newAllowCancel;
                hasCanceled = newHasCanceled;

                if (hasCanceled)
                {
                    button1.Text = ResLibGoStrings.Canceling___;
                }
                else
                {
                    button1.Text = ResMessageBoxEx.Cancel;
                }

                button1.Enabled = allowCancel;
                // After a cancel, the button stays visible with the canceling text even when it is
                // disabled.
                button1.Visible = allowCancel | hasCanceled;
                if (cancelNewlyAllowed)
                {
                    button1.Focus();
                }
            }
        }

        internal void AddProgressBar(ProgressStatusControl control)
        {
            flowLayoutPanel1.Controls.Add(control);
            flowLayoutPanel1.ScrollControlIntoView(control);
            // The created flag keeps the bar panel shown even if log lines arrive later.
            hasCreatedProgressBar = true;
            setControlStates();
        }

        internal void DisposeProgressBar(ProgressStatusControl control)
        {
            flowLayoutPanel1.Controls.Remove(control);
            control.Dispose();
            // Only a return to the placeholder alone can change what is visible, so layout is
            // recomputed just then.
            if (flowLayoutPanel1.Controls.Count == 1)
            {
                setControlStates();
            }
        }

        internal void ResetDialog()
        {
            // All flags return to their initial values before layout is recomputed; the log text
            // is cleared only when something was logged.
            bool wasLogged = hasLogged;
            hasLogged = false;
            logWasFocused = false;
            hasCreatedProgressBar = false;
            setControlStates();

            if (wasLogged)
            {
                txtLog.Clear();
            }
            dummyProgressBar.SetProgressStyle(ProgressBarStyle.Continuous);
        }

        internal void LogMessage(string message)
        {
            bool isFocused = txtLog.Focused;
            // logWasFocused stays true once the log has had focus during any message, until
            // ResetDialog clears it; both it and the current focus go to AppendTextEx.
            logWasFocused |= isFocused;
            hasLogged = true;
            txtLog.AppendTextEx(message + System.Environment.NewLine, logWasFocused, isFocused);
            setControlStates();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // The form itself changes nothing here, and a null handler makes the click do nothing.
            if (null != FormHandler)
                FormHandler.Cancel();
        }

        public void CloseForReal()
        {
            // allowClose is raised only for this one Close call; every other close request is
            // cancelled in OnFormClosing.
            allowClose = true;
            this.Close();
            allowClose = false;
        }

        private bool allowClose;
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (!allowClose)
                e.Cancel = true;
        }

        public void ShowProgressDialog()
        {
            // If Modal form was destroyed and recreated, we want to change the progress
            // bar some to indicate work is actually going on.
            dummyProgressBar.SetProgress(0);
            dummyProgressBar.SetProgressStyle(ProgressBarStyle.Blocks);

            if (Modal)
                // It's already shown, so we just need to update its transparency to visible again
                Opacity = 1.0;
            else
                Show();
        }

        protected override void DestroyHandle()
        {
            // Modal form gets destroyed when hiding it, so avoid that if it's a modal window.
            if (!Modal || Disposing)
                base.DestroyHandle();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// AutoScaleMode is None so that the constructor's explicit Scale call handles DPI.
        /// flowLayoutPanel2 stacks the bar panel, log and button top-down, so hidden sections close
        /// up as the client height shrinks.
        /// </summary>
        private void InitializeComponent()
        {
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.button1 = new Button();
            this.txtLog = new TextBox();
            this.flowLayoutPanel2 = new FlowLayoutPanel();
            this.label1 = new Label();
            this.flowLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoScroll = true;
            this.flowLayoutPanel1.FlowDirection = FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(18, 0);
            this.flowLayoutPanel1.Margin = new Padding(18, 0, 0, 3);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(318, 90);
            this.flowLayoutPanel1.TabIndex = 0;
            this.flowLayoutPanel1.WrapContents = false;
            // 
            // button1
            // 
            this.button1.Anchor = AnchorStyles.None;
            this.button1.Location = new System.Drawing.Point(94, 189);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(147, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "Cancel";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // txtLog
            // 
            this.txtLog.Location = new System.Drawing.Point(0, 93);
            this.txtLog.Margin = new Padding(0, 0, 0, 3);
            this.txtLog.Multiline = true;
            this.txtLog.Name = "txtLog";
            this.txtLog.ReadOnly = true;
            this.txtLog.ScrollBars = ScrollBars.Vertical;
            this.txtLog.Size = new System.Drawing.Size(336, 90);
            this.txtLog.TabIndex = 9;
            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.AutoScroll = true;
            this.flowLayoutPanel2.Controls.Add(this.flowLayoutPanel1);
            this.flowLayoutPanel2.Controls.Add(this.txtLog);
            this.flowLayoutPanel2.Controls.Add(this.button1);
            this.flowLayoutPanel2.FlowDirection = FlowDirection.TopDown;
            this.flowLayoutPanel2.Location = new System.Drawing.Point(17, 11);
            this.flowLayoutPanel2.Margin = new Padding(0);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.Size = new System.Drawing.Size(336, 216);
            this.flowLayoutPanel2.TabIndex = 10;
            this.flowLayoutPanel2.WrapContents = false;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(5, 13);
            this.label1.TabIndex = 0;
            // 
            // ProgressForm
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(368, 231);
            this.ControlBox = false;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.flowLayoutPanel2);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "ProgressForm";
            this.TopMost = true;
            this.flowLayoutPanel2.ResumeLayout(false);
            this.flowLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
