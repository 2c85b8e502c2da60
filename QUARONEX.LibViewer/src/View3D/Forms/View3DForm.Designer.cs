namespace QUARONEX.LibViewer.View3D.Forms
{
    partial class View3DForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                toolstripHelper?.Dispose();
                toolstripHelper = null;
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripButton_TOC = new System.Windows.Forms.ToolStripButton();
            this.btnPrevView = new System.Windows.Forms.ToolStripButton();
            this.btnNextView = new System.Windows.Forms.ToolStripButton();
            this.btnFullExtent = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnRecordCurrentPos = new System.Windows.Forms.ToolStripButton();
            this.btnCreateVideo = new System.Windows.Forms.ToolStripButton();
            this.btnStartAnimation = new System.Windows.Forms.ToolStripButton();
            this.btnJumpBwd = new System.Windows.Forms.ToolStripButton();
            this.btnJumpFwd = new System.Windows.Forms.ToolStripButton();
            this.btnStopAnimation = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton_Shading = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_Shadows = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_Viewsheds = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripDropDownButton_Stereo = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripButton_FirstPerson = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_Fullscreen = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_InputConfig = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton_MultiUser = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_SendLayers = new System.Windows.Forms.ToolStripButton();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.view3DTreeControl = new QUARONEX.LibViewer.View3D.Controls.View3DTreeControl();
            this.labelMessage = new System.Windows.Forms.Label();
            this.messageTimer = new System.Windows.Forms.Timer(this.components);
            this.toolStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton_TOC,
            this.btnPrevView,
            this.btnNextView,
            this.btnFullExtent,
            this.toolStripSeparator1,
            this.btnRecordCurrentPos,
            this.btnCreateVideo,
            this.btnStartAnimation,
            this.btnJumpBwd,
            this.btnJumpFwd,
            this.btnStopAnimation,
            this.toolStripSeparator2,
            this.toolStripButton_Shading,
            this.toolStripButton_Shadows,
            this.toolStripButton_Viewsheds,
            this.toolStripSeparator3,
            this.toolStripDropDownButton_Stereo,
            this.toolStripButton_FirstPerson,
            this.toolStripButton_Fullscreen,
            this.toolStripButton_InputConfig,
            this.toolStripSeparator4,
            this.toolStripButton_MultiUser,
            this.toolStripButton_SendLayers});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(800, 25);
            this.toolStrip.TabIndex = 0;
            // 
            // toolStripButton_TOC
            // 
            this.toolStripButton_TOC.Checked = true;
            this.toolStripButton_TOC.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_TOC.Image = global::QUARONEX.LibViewer.ResLibViewerImages.legend_layer;
            this.toolStripButton_TOC.Name = "toolStripButton_TOC";
            this.toolStripButton_TOC.Text = "Layers";
            this.toolStripButton_TOC.Click += new System.EventHandler(this.toolStripButton_TOC_Click);
            // 
            // btnPrevView
            // 
            this.btnPrevView.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnPrevView.Enabled = false;
            this.btnPrevView.Name = "btnPrevView";
            this.btnPrevView.Text = "<";
            this.btnPrevView.ToolTipText = "Previous view";
            this.btnPrevView.Click += new System.EventHandler(this.btnPrevView_Click);
            // 
            // btnNextView
            // 
            this.btnNextView.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnNextView.Enabled = false;
            this.btnNextView.Name = "btnNextView";
            this.btnNextView.Text = ">";
            this.btnNextView.ToolTipText = "Next view";
            this.btnNextView.Click += new System.EventHandler(this.btnNextView_Click);
            // 
            // btnFullExtent
            // 
            this.btnFullExtent.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnFullExtent.Image = global::QUARONEX.LibViewer.ResLibViewerImages.FullExtent;
            this.btnFullExtent.Name = "btnFullExtent";
            this.btnFullExtent.Text = "Full extent";
            this.btnFullExtent.Click += new System.EventHandler(this.btnFullExtent_Click);
            // 
            // btnRecordCurrentPos
            // 
            this.btnRecordCurrentPos.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnRecordCurrentPos.Image = global::QUARONEX.LibViewer.ResLibViewerImages.ViewPoint;
            this.btnRecordCurrentPos.Name = "btnRecordCurrentPos";
            this.btnRecordCurrentPos.Text = "Record current position";
            // 
            // btnCreateVideo
            // 
            this.btnCreateVideo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnCreateVideo.Image = global::QUARONEX.LibViewer.ResLibViewerImages.snapshot;
            this.btnCreateVideo.Name = "btnCreateVideo";
            this.btnCreateVideo.Text = "Create video";
            // 
            // btnStartAnimation
            // 
            this.btnStartAnimation.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnStartAnimation.Name = "btnStartAnimation";
            this.btnStartAnimation.Text = "Start/pause animation";
            // 
            // btnJumpBwd
            // 
            this.btnJumpBwd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnJumpBwd.Name = "btnJumpBwd";
            this.btnJumpBwd.Text = "<<";
            this.btnJumpBwd.ToolTipText = "Jump backward";
            // 
            // btnJumpFwd
            // 
            this.btnJumpFwd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnJumpFwd.Name = "btnJumpFwd";
            this.btnJumpFwd.Text = ">>";
            this.btnJumpFwd.ToolTipText = "Jump forward";
            // 
            // btnStopAnimation
            // 
            this.btnStopAnimation.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnStopAnimation.Name = "btnStopAnimation";
            this.btnStopAnimation.Text = "■";
            this.btnStopAnimation.ToolTipText = "Stop animation";
            // 
            // toolStripButton_Shading
            // 
            this.toolStripButton_Shading.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_Shading.Image = global::QUARONEX.LibViewer.ResLibViewerImages.Hillshade;
            this.toolStripButton_Shading.Name = "toolStripButton_Shading";
            this.toolStripButton_Shading.Text = "Shading";
            // 
            // toolStripButton_Shadows
            // 
            this.toolStripButton_Shadows.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_Shadows.Image = global::QUARONEX.LibViewer.ResLibViewerImages.shadows;
            this.toolStripButton_Shadows.Name = "toolStripButton_Shadows";
            this.toolStripButton_Shadows.Text = "Shadows";
            // 
            // toolStripButton_Viewsheds
            // 
            this.toolStripButton_Viewsheds.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_Viewsheds.Image = global::QUARONEX.LibViewer.ResLibViewerImages.ViewShedLayerIcon;
            this.toolStripButton_Viewsheds.Name = "toolStripButton_Viewsheds";
            this.toolStripButton_Viewsheds.Text = "Viewsheds";
            // 
            // toolStripDropDownButton_Stereo
            // 
            this.toolStripDropDownButton_Stereo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripDropDownButton_Stereo.Image = global::QUARONEX.LibViewer.ResLibViewerImages.Anaglyph;
            this.toolStripDropDownButton_Stereo.Name = "toolStripDropDownButton_Stereo";
            this.toolStripDropDownButton_Stereo.Text = "Stereo";
            // 
            // toolStripButton_FirstPerson
            // 
            this.toolStripButton_FirstPerson.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton_FirstPerson.Name = "toolStripButton_FirstPerson";
            this.toolStripButton_FirstPerson.Text = "1st";
            this.toolStripButton_FirstPerson.ToolTipText = "First person mode";
            this.toolStripButton_FirstPerson.Click += new System.EventHandler(this.toolStripButton_FirstPerson_Click);
            // 
            // toolStripButton_Fullscreen
            // 
            this.toolStripButton_Fullscreen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton_Fullscreen.Name = "toolStripButton_Fullscreen";
            this.toolStripButton_Fullscreen.Text = "[ ]";
            this.toolStripButton_Fullscreen.ToolTipText = "Fullscreen";
            this.toolStripButton_Fullscreen.Click += new System.EventHandler(this.toolStripButton_Fullscreen_Click);
            // 
            // toolStripButton_InputConfig
            // 
            this.toolStripButton_InputConfig.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton_InputConfig.Name = "toolStripButton_InputConfig";
            this.toolStripButton_InputConfig.Text = "Input";
            this.toolStripButton_InputConfig.ToolTipText = "Edit input configuration";
            this.toolStripButton_InputConfig.Click += new System.EventHandler(this.toolStripButton_InputConfig_Click);
            // 
            // toolStripButton_MultiUser
            // 
            this.toolStripButton_MultiUser.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton_MultiUser.Name = "toolStripButton_MultiUser";
            this.toolStripButton_MultiUser.Text = "Multi-user";
            this.toolStripButton_MultiUser.Click += new System.EventHandler(this.toolStripButton_MultiUser_Click);
            // 
            // toolStripButton_SendLayers
            // 
            this.toolStripButton_SendLayers.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_SendLayers.Image = global::QUARONEX.LibViewer.ResLibViewerImages.send;
            this.toolStripButton_SendLayers.Name = "toolStripButton_SendLayers";
            this.toolStripButton_SendLayers.Text = "Send selected layers";
            this.toolStripButton_SendLayers.Visible = false;
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer.Location = new System.Drawing.Point(0, 25);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.view3DTreeControl);
            this.splitContainer.Size = new System.Drawing.Size(800, 555);
            this.splitContainer.SplitterDistance = 325;
            this.splitContainer.TabIndex = 1;
            // 
            // view3DTreeControl
            // 
            this.view3DTreeControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.view3DTreeControl.Location = new System.Drawing.Point(0, 0);
            this.view3DTreeControl.Name = "view3DTreeControl";
            this.view3DTreeControl.TabIndex = 0;
            // 
            // labelMessage
            // 
            this.labelMessage.AutoEllipsis = true;
            this.labelMessage.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.labelMessage.Location = new System.Drawing.Point(0, 580);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new System.Drawing.Size(800, 20);
            this.labelMessage.TabIndex = 2;
            this.labelMessage.Visible = false;
            // 
            // messageTimer
            // 
            this.messageTimer.Tick += new System.EventHandler(this.messageTimer_Tick);
            // 
            // View3DForm
            // 
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.labelMessage);
            this.Controls.Add(this.toolStrip);
            this.Name = "View3DForm";
            this.Size = new System.Drawing.Size(800, 600);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.splitContainer.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton toolStripButton_TOC;
        private System.Windows.Forms.ToolStripButton btnPrevView;
        private System.Windows.Forms.ToolStripButton btnNextView;
        private System.Windows.Forms.ToolStripButton btnFullExtent;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton btnRecordCurrentPos;
        private System.Windows.Forms.ToolStripButton btnCreateVideo;
        private System.Windows.Forms.ToolStripButton btnStartAnimation;
        private System.Windows.Forms.ToolStripButton btnJumpBwd;
        private System.Windows.Forms.ToolStripButton btnJumpFwd;
        private System.Windows.Forms.ToolStripButton btnStopAnimation;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton toolStripButton_Shading;
        private System.Windows.Forms.ToolStripButton toolStripButton_Shadows;
        private System.Windows.Forms.ToolStripButton toolStripButton_Viewsheds;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton_Stereo;
        private System.Windows.Forms.ToolStripButton toolStripButton_FirstPerson;
        private System.Windows.Forms.ToolStripButton toolStripButton_Fullscreen;
        private System.Windows.Forms.ToolStripButton toolStripButton_InputConfig;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton toolStripButton_MultiUser;
        private System.Windows.Forms.ToolStripButton toolStripButton_SendLayers;
        private System.Windows.Forms.SplitContainer splitContainer;
        private QUARONEX.LibViewer.View3D.Controls.View3DTreeControl view3DTreeControl;
        private System.Windows.Forms.Label labelMessage;
        private System.Windows.Forms.Timer messageTimer;
    }
}
