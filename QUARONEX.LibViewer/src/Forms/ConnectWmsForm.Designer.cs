namespace QUARONEX.LibViewer.Forms
{
    partial class ConnectWmsForm
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectWmsForm));
            this.textBox_url = new System.Windows.Forms.TextBox();
            this.button_GetLayers = new System.Windows.Forms.Button();
            this.checkedListBox_layers = new QUARONEX.LibGo.WinForms.Controls.CheckedListBoxEx();
            this.button_Load = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.checkBox_CombineLayers = new System.Windows.Forms.CheckBox();
            this.button_all = new System.Windows.Forms.Button();
            this.button_none = new System.Windows.Forms.Button();
            this.button_inv = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.listBox_EPSG = new System.Windows.Forms.ListBox();
            this.button_cancel = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.comboBox_Version = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.textBox_scale = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.comboBox_ImageFormat = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.textBox_User = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.textBox_Password = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.checkBox_IgnoreGetMapUrl = new System.Windows.Forms.CheckBox();
            this.checkBox_DefaultCredentials = new System.Windows.Forms.CheckBox();
            this.checkBox_BypassProxy = new System.Windows.Forms.CheckBox();
            this.button_Open = new System.Windows.Forms.Button();
            this.button_Save = new System.Windows.Forms.Button();
            this.buttonInfo = new System.Windows.Forms.Button();
            this.textBoxFilter = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // textBox_url
            // 
            resources.ApplyResources(this.textBox_url, "textBox_url");
            this.textBox_url.Name = "textBox_url";
            // 
            // button_GetLayers
            // 
            resources.ApplyResources(this.button_GetLayers, "button_GetLayers");
            this.button_GetLayers.Name = "button_GetLayers";
            this.button_GetLayers.UseVisualStyleBackColor = true;
            this.button_GetLayers.Click += new System.EventHandler(this.button_GetLayers_Click);
            // 
            // checkedListBox_layers
            // 
            resources.ApplyResources(this.checkedListBox_layers, "checkedListBox_layers");
            this.checkedListBox_layers.CheckOnClick = true;
            this.checkedListBox_layers.FormattingEnabled = true;
            this.checkedListBox_layers.Name = "checkedListBox_layers";
            this.checkedListBox_layers.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkedListBox_layers_ItemCheck);
            // 
            // button_Load
            // 
            resources.ApplyResources(this.button_Load, "button_Load");
            this.button_Load.Name = "button_Load";
            this.button_Load.UseVisualStyleBackColor = true;
            this.button_Load.Click += new System.EventHandler(this.button_Load_Click);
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
            // checkBox_CombineLayers
            // 
            resources.ApplyResources(this.checkBox_CombineLayers, "checkBox_CombineLayers");
            this.checkBox_CombineLayers.Name = "checkBox_CombineLayers";
            this.checkBox_CombineLayers.UseVisualStyleBackColor = true;
            // 
            // button_all
            // 
            resources.ApplyResources(this.button_all, "button_all");
            this.button_all.Image = ResLibViewerImages.Check_All;
            this.button_all.Name = "button_all";
            this.button_all.UseVisualStyleBackColor = true;
            this.button_all.Click += new System.EventHandler(this.button_all_Click);
            // 
            // button_none
            // 
            resources.ApplyResources(this.button_none, "button_none");
            this.button_none.Image = ResLibViewerImages.Uncheck_All;
            this.button_none.Name = "button_none";
            this.button_none.UseVisualStyleBackColor = true;
            this.button_none.Click += new System.EventHandler(this.button_none_Click);
            // 
            // button_inv
            // 
            resources.ApplyResources(this.button_inv, "button_inv");
            this.button_inv.Image = ResLibViewerImages.Toggle_Checked;
            this.button_inv.Name = "button_inv";
            this.button_inv.UseVisualStyleBackColor = true;
            this.button_inv.Click += new System.EventHandler(this.button_inv_Click);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // listBox_EPSG
            // 
            resources.ApplyResources(this.listBox_EPSG, "listBox_EPSG");
            this.listBox_EPSG.FormattingEnabled = true;
            this.listBox_EPSG.Name = "listBox_EPSG";
            // 
            // button_cancel
            // 
            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // comboBox_Version
            // 
            this.comboBox_Version.FormattingEnabled = true;
            this.comboBox_Version.Items.AddRange(new object[] {
            resources.GetString("comboBox_Version.Items"),
            resources.GetString("comboBox_Version.Items1")});
            resources.ApplyResources(this.comboBox_Version, "comboBox_Version");
            this.comboBox_Version.Name = "comboBox_Version";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // textBox_scale
            // 
            resources.ApplyResources(this.textBox_scale, "textBox_scale");
            this.textBox_scale.Name = "textBox_scale";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // comboBox_ImageFormat
            // 
            resources.ApplyResources(this.comboBox_ImageFormat, "comboBox_ImageFormat");
            this.comboBox_ImageFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_ImageFormat.FormattingEnabled = true;
            this.comboBox_ImageFormat.Name = "comboBox_ImageFormat";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // textBox_User
            // 
            resources.ApplyResources(this.textBox_User, "textBox_User");
            this.textBox_User.Name = "textBox_User";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // textBox_Password
            // 
            resources.ApplyResources(this.textBox_Password, "textBox_Password");
            this.textBox_Password.Name = "textBox_Password";
            this.textBox_Password.UseSystemPasswordChar = true;
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // checkBox_IgnoreGetMapUrl
            // 
            resources.ApplyResources(this.checkBox_IgnoreGetMapUrl, "checkBox_IgnoreGetMapUrl");
            this.checkBox_IgnoreGetMapUrl.Name = "checkBox_IgnoreGetMapUrl";
            this.checkBox_IgnoreGetMapUrl.UseVisualStyleBackColor = true;
            // 
            // checkBox_DefaultCredentials
            // 
            resources.ApplyResources(this.checkBox_DefaultCredentials, "checkBox_DefaultCredentials");
            this.checkBox_DefaultCredentials.Name = "checkBox_DefaultCredentials";
            this.checkBox_DefaultCredentials.UseVisualStyleBackColor = true;
            this.checkBox_DefaultCredentials.CheckedChanged += new System.EventHandler(this.checkBox_DefaultCredentials_CheckedChanged);
            // 
            // checkBox_BypassProxy
            // 
            resources.ApplyResources(this.checkBox_BypassProxy, "checkBox_BypassProxy");
            this.checkBox_BypassProxy.Name = "checkBox_BypassProxy";
            this.checkBox_BypassProxy.UseVisualStyleBackColor = true;
            // 
            // button_Open
            // 
            resources.ApplyResources(this.button_Open, "button_Open");
            this.button_Open.Image = ResLibViewerImages.Folder;
            this.button_Open.Name = "button_Open";
            this.button_Open.UseVisualStyleBackColor = true;
            this.button_Open.Click += new System.EventHandler(this.button_Open_Click);
            // 
            // button_Save
            // 
            resources.ApplyResources(this.button_Save, "button_Save");
            this.button_Save.Image = ResLibViewerImages.Save;
            this.button_Save.Name = "button_Save";
            this.button_Save.UseVisualStyleBackColor = true;
            this.button_Save.Click += new System.EventHandler(this.button_Save_Click);
            // 
            // buttonInfo
            // 
            resources.ApplyResources(this.buttonInfo, "buttonInfo");
            this.buttonInfo.Image = ResLibViewerImages.Info;
            this.buttonInfo.Name = "buttonInfo";
            this.buttonInfo.UseVisualStyleBackColor = true;
            this.buttonInfo.Click += new System.EventHandler(this.buttonInfo_Click);
            // 
            // textBoxFilter
            // 
            resources.ApplyResources(this.textBoxFilter, "textBoxFilter");
            this.textBoxFilter.Name = "textBoxFilter";
            this.textBoxFilter.TextChanged += new System.EventHandler(this.textBoxFilter_TextChanged);
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // ConnectWmsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.textBoxFilter);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.buttonInfo);
            this.Controls.Add(this.button_Open);
            this.Controls.Add(this.button_Save);
            this.Controls.Add(this.checkBox_BypassProxy);
            this.Controls.Add(this.checkBox_DefaultCredentials);
            this.Controls.Add(this.checkBox_IgnoreGetMapUrl);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.textBox_Password);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.textBox_User);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.comboBox_ImageFormat);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.textBox_scale);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.comboBox_Version);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.listBox_EPSG);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.button_inv);
            this.Controls.Add(this.button_none);
            this.Controls.Add(this.button_all);
            this.Controls.Add(this.checkBox_CombineLayers);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.button_Load);
            this.Controls.Add(this.checkedListBox_layers);
            this.Controls.Add(this.button_GetLayers);
            this.Controls.Add(this.textBox_url);
            this.Controls.Add(this.label6);
            this.MinimizeBox = false;
            this.Name = "ConnectWmsForm";
            this.ShowIcon = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox textBox_url;
        private System.Windows.Forms.Button button_GetLayers;
        private QUARONEX.LibGo.WinForms.Controls.CheckedListBoxEx checkedListBox_layers;
        private System.Windows.Forms.Button button_Load;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.CheckBox checkBox_CombineLayers;
        private System.Windows.Forms.Button button_all;
        private System.Windows.Forms.Button button_none;
        private System.Windows.Forms.Button button_inv;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ListBox listBox_EPSG;
        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox comboBox_Version;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox textBox_scale;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ComboBox comboBox_ImageFormat;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox textBox_User;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox textBox_Password;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.CheckBox checkBox_IgnoreGetMapUrl;
        private System.Windows.Forms.CheckBox checkBox_DefaultCredentials;
        private System.Windows.Forms.CheckBox checkBox_BypassProxy;
        private System.Windows.Forms.Button button_Open;
        private System.Windows.Forms.Button button_Save;
        private System.Windows.Forms.Button buttonInfo;
        private System.Windows.Forms.TextBox textBoxFilter;
        private System.Windows.Forms.Label label11;
    }
}
