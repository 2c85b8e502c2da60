namespace QUARONEX.LibViewer.Forms
{
    partial class CreateAspectForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
                components.Dispose( );
            base.Dispose( disposing );
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent( )
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( QUARONEX.LibViewer.Forms.CreateAspectForm ) );
            this.button_start      = new System.Windows.Forms.Button( );
            this.label1            = new System.Windows.Forms.Label( );
            this.btnShowHelp       = new System.Windows.Forms.Button( );
            this.button_browse     = new System.Windows.Forms.Button( );
            this.label2            = new System.Windows.Forms.Label( );
            this.textBox_file      = new System.Windows.Forms.TextBox( );
            this.button_SelectLayer = new System.Windows.Forms.Button( );
            this.textBox_SelectedLayer = new System.Windows.Forms.TextBox( );
            this.button_cancel     = new System.Windows.Forms.Button( );
            this.extentControl1    = new QUARONEX.LibViewer.Controls.ExtentControl( );



            this.SuspendLayout( );

            resources.ApplyResources( this.button_start, "button_start" );

            this.button_start.Name               = "button_start";
            this.button_start.UseVisualStyleBackColor = true;
            this.button_start.Click              += new System.EventHandler( this.button_start_Click );

            resources.ApplyResources( this.label1, "label1" );
            this.label1.Name                     = "label1";



            resources.ApplyResources( this.btnShowHelp, "btnShowHelp" );
            this.btnShowHelp.Cursor              = System.Windows.Forms.Cursors.Hand;
            this.btnShowHelp.FlatAppearance.BorderSize = 0;
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.Image               = QUARONEX.LibViewer.ResLibViewerImages.help_unselected;
            this.btnShowHelp.Name                = "btnShowHelp";
            this.btnShowHelp.TabStop             = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;

            resources.ApplyResources( this.button_browse, "button_browse" );
            this.button_browse.Name              = "button_browse";
            this.button_browse.UseVisualStyleBackColor = true;
            this.button_browse.Click             += new System.EventHandler( this.button_browse_Click );

            resources.ApplyResources( this.label2, "label2" );
            this.label2.Name                     = "label2";

            resources.ApplyResources( this.textBox_file, "textBox_file" );
            this.textBox_file.Name               = "textBox_file";

            resources.ApplyResources( this.button_SelectLayer, "button_SelectLayer" );
            this.button_SelectLayer.Image        = QUARONEX.LibViewer.ResLibViewerImages.select_layer_small;
            this.button_SelectLayer.Name         = "button_SelectLayer";
            this.button_SelectLayer.UseVisualStyleBackColor = true;
            this.button_SelectLayer.Click        += new System.EventHandler( this.button_SelectLayer_Click );

            resources.ApplyResources( this.textBox_SelectedLayer, "textBox_SelectedLayer" );
            this.textBox_SelectedLayer.BackColor = System.Drawing.Color.FromArgb( ( (int)( ( (byte)( 235 ) ) ) ), ( (int)( ( (byte)( 240 ) ) ) ), ( (int)( ( (byte)( 245 ) ) ) ) );
            this.textBox_SelectedLayer.Name      = "textBox_SelectedLayer";
            this.textBox_SelectedLayer.ReadOnly  = true;

            resources.ApplyResources( this.button_cancel, "button_cancel" );
            this.button_cancel.Name              = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click             += new System.EventHandler( this.button_cancel_Click );

            this.extentControl1.BorderStyle      = System.Windows.Forms.BorderStyle.FixedSingle;
            this.extentControl1.DefaultExtent    = null;
            resources.ApplyResources( this.extentControl1, "extentControl1" );
            this.extentControl1.Name             = "extentControl1";
            this.extentControl1.SpatialReference = null;
			
            resources.ApplyResources( this, "$this" );
            this.AutoScaleMode                   = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.extentControl1 );
            this.Controls.Add( this.button_cancel );
            this.Controls.Add( this.button_SelectLayer );
            this.Controls.Add( this.textBox_SelectedLayer );
            this.Controls.Add( this.button_browse );
            this.Controls.Add( this.label2 );
            this.Controls.Add( this.textBox_file );
            this.Controls.Add( this.btnShowHelp );
            this.Controls.Add( this.button_start );
            this.Controls.Add( this.label1 );
            this.FormBorderStyle                 = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox                     = false;
            this.MinimizeBox                     = false;
            this.Name                            = "CreateAspectForm";


            this.ResumeLayout( false );
            this.PerformLayout( );

        }
        #endregion

        private System.Windows.Forms.Button button_start;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Button button_browse;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBox_file;
        private System.Windows.Forms.Button button_SelectLayer;
        private System.Windows.Forms.TextBox textBox_SelectedLayer;
        private System.Windows.Forms.Button button_cancel;
        private QUARONEX.LibViewer.Controls.ExtentControl extentControl1;
    }
}
