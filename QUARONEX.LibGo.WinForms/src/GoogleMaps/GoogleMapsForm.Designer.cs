namespace QUARONEX.LibGo.WinForms.GoogleMaps
{
    partial class GoogleMapsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            webBrowser = new System.Windows.Forms.WebBrowser();
            SuspendLayout();
            //
            // webBrowser
            //
            webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            webBrowser.Location = new System.Drawing.Point(0, 0);
            webBrowser.Name = "webBrowser";
            webBrowser.ScriptErrorsSuppressed = true;
            webBrowser.Size = new System.Drawing.Size(784, 561);
            webBrowser.TabIndex = 0;
            //
            // GoogleMapsForm
            //
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(784, 561);
            Controls.Add(webBrowser);
            Name = "GoogleMapsForm";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Google Maps";
            ResumeLayout(false);
        }

        #endregion
        private System.Windows.Forms.WebBrowser webBrowser;
    }
}
