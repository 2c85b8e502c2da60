/*
 * Lets the user pick a display name and a head, left-hand and right-hand model for multi-user
 * sessions, reading and writing the user info held in the session config. The constructor builds
 * the layout and scales the grid rows. Initialize binds each grid to the available models and
 * selects the saved ones. CanApply checks the inputs, and Apply writes them back and notifies the
 * client and session. Calls must run in that order, since Apply relies on the session set by
 * Initialize and the selections checked by CanApply.
 */
using QUARONEX.LibGo.MultiUser;
using QUARONEX.LibViewer.View3D.MultiUser;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.View3D.Controls
{
    public class MultiUserSettingsUserControl : UserControl
    {
        /// <summary>
        /// Set only by Initialize and null until then; Apply dereferences it.
        /// </summary>
        private View3DSession session;

        private IContainer components = null;
        private Label label4;
        private TextBox textBoxUserName;
        private TableLayoutPanel tableLayoutPanel1;
        private Label label2;
        private Label label1;
        private DoubleBufferedDataGridView dgvHeadModel;
        private DoubleBufferedDataGridView dgvRightHandModel;
        private DoubleBufferedDataGridView dgvLeftHandModel;
        private Label label3;
        private DataGridViewImageColumn ColumnIMage;
        private DataGridViewTextBoxColumn ColumnName;
        private DataGridViewImageColumn dataGridViewImageColumn2;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private DataGridViewImageColumn dataGridViewImageColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private Panel panel1;

        public MultiUserSettingsUserControl()
        {
            InitializeComponent();

            var dgvHeadRowHeight = this.dgvHeadModel.RowTemplate.Height;
            // Replaces the fixed 64 set by InitializeComponent so all three grids share one
            // DPI-scaled height, for example 64 * 1.5 = 96 pixels at 150% scaling.
            this.dgvRightHandModel.RowTemplate.Height = this.dgvLeftHandModel.RowTemplate.Height = dgvHeadRowHeight = (int)(64 * GuiHelpers.DpiScaling);
            this.dgvHeadModel.RowTemplate.Height = dgvHeadRowHeight;
        }

        /// <summary>
        /// Each grid uses the same steps: bind the model list, find the entry whose Name equals the
        /// saved model, and if found select only that row and scroll it to the top.
        /// </summary>
        public void Initialize(View3DSession session)
        {
            this.session = session;

            var userInfo = this.session.Config.UserInfo;

            List<UserObjectModelEntry> headModels = UserObjectModel.GetAvailableModels(UserObjectType.Head);
            dgvHeadModel.AutoGenerateColumns = false;
            dgvHeadModel.DataSource = headModels;
            int index = headModels.FindIndex((m) => { return m.Name == userInfo.HeadModel; });
            // FindIndex returns -1 when the saved name is not in the list, so the grid keeps
            // whatever selection binding gave it.
            if (index > -1)
            {
                // Clearing first keeps exactly one row selected, which CanApply requires.
                dgvHeadModel.ClearSelection();
                dgvHeadModel.Rows[index].Selected = true;
                dgvHeadModel.FirstDisplayedScrollingRowIndex = index;
            }

            List<UserObjectModelEntry> leftHandModels = UserObjectModel.GetAvailableModels(UserObjectType.LeftHand);
            dgvLeftHandModel.AutoGenerateColumns = false;
            dgvLeftHandModel.DataSource = leftHandModels;
            index = leftHandModels.FindIndex((m) => { return m.Name == userInfo.LeftHandModel; });
            if (index > -1)
            {
                dgvLeftHandModel.ClearSelection();
                dgvLeftHandModel.Rows[index].Selected = true;
                dgvLeftHandModel.FirstDisplayedScrollingRowIndex = index;
            }

            List<UserObjectModelEntry> rightHandModels = UserObjectModel.GetAvailableModels(UserObjectType.RightHand);
            dgvRightHandModel.AutoGenerateColumns = false;
            dgvRightHandModel.DataSource = rightHandModels;
            index = rightHandModels.FindIndex((m) => { return m.Name == userInfo.RightHandModel; });
            if (index > -1)
            {
                dgvRightHandModel.ClearSelection();
                dgvRightHandModel.Rows[index].Selected = true;
                dgvRightHandModel.FirstDisplayedScrollingRowIndex = index;
            }
            
            textBoxUserName.Text = userInfo.UserName;
        }                       

        /// <summary>
        /// Apply reads SelectedRows[0] from every grid, so it must only run after this returns
        /// true: a non-blank name and exactly one selected row per grid.
        /// </summary>
        public bool CanApply()
        {
            if (String.IsNullOrWhiteSpace(this.textBoxUserName.Text))
                return false;
            if (this.dgvHeadModel.SelectedRows.Count != 1)
                return false;
            if (this.dgvLeftHandModel.SelectedRows.Count != 1)
                return false;
            if (this.dgvRightHandModel.SelectedRows.Count != 1)
                return false;
            return true;
        }

        public void Apply()
        {
            var userInfo = session.Config.UserInfo;
            userInfo.HeadModel = ((UserObjectModelEntry)dgvHeadModel.SelectedRows[0].DataBoundItem).Name;
            userInfo.LeftHandModel = ((UserObjectModelEntry)dgvLeftHandModel.SelectedRows[0].DataBoundItem).Name;
            userInfo.RightHandModel = ((UserObjectModelEntry)dgvRightHandModel.SelectedRows[0].DataBoundItem).Name;
            userInfo.UserName = this.textBoxUserName.Text;

            // Without a connected client the new values are only stored in the config. With one,
            // they are applied to the local user and then sent.
            if (session.Client != null)
            {
                session.Client.User.ApplyNewUserInfo();
                session.Client.SendUserInfo();
            }

            // Raised whether or not a client exists, so listeners see the change either way.
            session.OnMultiUserChanged();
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
        /// Each grid binds an image column to the Image property and a fill column to Name, with
        /// headers hidden and whole-row selection.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MultiUserSettingsUserControl));
            this.label4 = new Label();
            this.textBoxUserName = new TextBox();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.label2 = new Label();
            this.label1 = new Label();
            this.dgvHeadModel = new DoubleBufferedDataGridView();
            this.ColumnIMage = new DataGridViewImageColumn();
            this.ColumnName = new DataGridViewTextBoxColumn();
            this.dgvRightHandModel = new DoubleBufferedDataGridView();
            this.dataGridViewImageColumn2 = new DataGridViewImageColumn();
            this.dataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
            this.dgvLeftHandModel = new DoubleBufferedDataGridView();
            this.dataGridViewImageColumn1 = new DataGridViewImageColumn();
            this.dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            this.label3 = new Label();
            this.panel1 = new Panel();
            this.tableLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)(this.dgvHeadModel)).BeginInit();
            ((ISupportInitialize)(this.dgvRightHandModel)).BeginInit();
            ((ISupportInitialize)(this.dgvLeftHandModel)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // textBoxUserName
            // 
            resources.ApplyResources(this.textBoxUserName, "textBoxUserName");
            this.textBoxUserName.Name = "textBoxUserName";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.label2, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.dgvHeadModel, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.dgvRightHandModel, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.dgvLeftHandModel, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.label3, 1, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // dgvHeadModel
            // 
            this.dgvHeadModel.AllowUserToAddRows = false;
            this.dgvHeadModel.AllowUserToDeleteRows = false;
            this.dgvHeadModel.AllowUserToResizeColumns = false;
            this.dgvHeadModel.AllowUserToResizeRows = false;
            this.dgvHeadModel.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvHeadModel.ColumnHeadersVisible = false;
            this.dgvHeadModel.Columns.AddRange(new DataGridViewColumn[] {
            this.ColumnIMage,
            this.ColumnName});
            resources.ApplyResources(this.dgvHeadModel, "dgvHeadModel");
            this.dgvHeadModel.Name = "dgvHeadModel";
            this.dgvHeadModel.RowHeadersVisible = false;
            this.tableLayoutPanel1.SetRowSpan(this.dgvHeadModel, 3);
            this.dgvHeadModel.RowTemplate.Height = 64;
            this.dgvHeadModel.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // 
            // ColumnIMage
            // 
            this.ColumnIMage.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.ColumnIMage.DataPropertyName = "Image";
            resources.ApplyResources(this.ColumnIMage, "ColumnIMage");
            this.ColumnIMage.ImageLayout = DataGridViewImageCellLayout.Zoom;
            this.ColumnIMage.Name = "ColumnIMage";
            // 
            // ColumnName
            // 
            this.ColumnName.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.ColumnName.DataPropertyName = "Name";
            resources.ApplyResources(this.ColumnName, "ColumnName");
            this.ColumnName.Name = "ColumnName";
            // 
            // dgvRightHandModel
            // 
            this.dgvRightHandModel.AllowUserToAddRows = false;
            this.dgvRightHandModel.AllowUserToDeleteRows = false;
            this.dgvRightHandModel.AllowUserToResizeColumns = false;
            this.dgvRightHandModel.AllowUserToResizeRows = false;
            this.dgvRightHandModel.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvRightHandModel.ColumnHeadersVisible = false;
            this.dgvRightHandModel.Columns.AddRange(new DataGridViewColumn[] {
            this.dataGridViewImageColumn2,
            this.dataGridViewTextBoxColumn2});
            resources.ApplyResources(this.dgvRightHandModel, "dgvRightHandModel");
            this.dgvRightHandModel.Name = "dgvRightHandModel";
            this.dgvRightHandModel.RowHeadersVisible = false;
            this.dgvRightHandModel.RowTemplate.Height = 64;
            this.dgvRightHandModel.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // 
            // dataGridViewImageColumn2
            // 
            this.dataGridViewImageColumn2.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.dataGridViewImageColumn2.DataPropertyName = "Image";
            resources.ApplyResources(this.dataGridViewImageColumn2, "dataGridViewImageColumn2");
            this.dataGridViewImageColumn2.ImageLayout = DataGridViewImageCellLayout.Zoom;
            this.dataGridViewImageColumn2.Name = "dataGridViewImageColumn2";
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn2.DataPropertyName = "Name";
            resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            // 
            // dgvLeftHandModel
            // 
            this.dgvLeftHandModel.AllowUserToAddRows = false;
            this.dgvLeftHandModel.AllowUserToDeleteRows = false;
            this.dgvLeftHandModel.AllowUserToResizeColumns = false;
            this.dgvLeftHandModel.AllowUserToResizeRows = false;
            this.dgvLeftHandModel.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvLeftHandModel.ColumnHeadersVisible = false;
            this.dgvLeftHandModel.Columns.AddRange(new DataGridViewColumn[] {
            this.dataGridViewImageColumn1,
            this.dataGridViewTextBoxColumn1});
            resources.ApplyResources(this.dgvLeftHandModel, "dgvLeftHandModel");
            this.dgvLeftHandModel.Name = "dgvLeftHandModel";
            this.dgvLeftHandModel.RowHeadersVisible = false;
            this.dgvLeftHandModel.RowTemplate.Height = 64;
            this.dgvLeftHandModel.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // 
            // dataGridViewImageColumn1
            // 
            this.dataGridViewImageColumn1.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.dataGridViewImageColumn1.DataPropertyName = "Image";
            resources.ApplyResources(this.dataGridViewImageColumn1, "dataGridViewImageColumn1");
            this.dataGridViewImageColumn1.ImageLayout = DataGridViewImageCellLayout.Zoom;
            this.dataGridViewImageColumn1.Name = "dataGridViewImageColumn1";
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn1.DataPropertyName = "Name";
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label4);
            this.panel1.Controls.Add(this.textBoxUserName);
            this.panel1.Controls.Add(this.tableLayoutPanel1);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // MultiUserSettingsUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.panel1);
            this.Name = "MultiUserSettingsUserControl";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((ISupportInitialize)(this.dgvHeadModel)).EndInit();
            ((ISupportInitialize)(this.dgvRightHandModel)).EndInit();
            ((ISupportInitialize)(this.dgvLeftHandModel)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
