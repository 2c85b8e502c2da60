namespace QUARONEX.LibGo.WinForms.Forms
{
    partial class BinaryStorageInfoForm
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
            splitContainer = new System.Windows.Forms.SplitContainer();
            propertyGrid = new System.Windows.Forms.PropertyGrid();
            dataGridViewObjects = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)splitContainer).BeginInit();
            splitContainer.Panel1.SuspendLayout();
            splitContainer.Panel2.SuspendLayout();
            splitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dataGridViewObjects).BeginInit();
            SuspendLayout();
            //
            // splitContainer
            //
            splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            splitContainer.Location = new System.Drawing.Point(0, 0);
            splitContainer.Name = "splitContainer";
            splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            splitContainer.Panel1.Controls.Add(propertyGrid);
            splitContainer.Panel2.Controls.Add(dataGridViewObjects);
            splitContainer.Size = new System.Drawing.Size(784, 561);
            splitContainer.SplitterDistance = 280;
            splitContainer.TabIndex = 0;
            //
            // propertyGrid
            //
            propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            propertyGrid.HelpVisible = false;
            propertyGrid.Location = new System.Drawing.Point(0, 0);
            propertyGrid.Name = "propertyGrid";
            propertyGrid.Size = new System.Drawing.Size(784, 280);
            propertyGrid.TabIndex = 0;
            propertyGrid.ToolbarVisible = false;
            //
            // dataGridViewObjects
            //
            dataGridViewObjects.AllowUserToAddRows = false;
            dataGridViewObjects.AllowUserToDeleteRows = false;
            dataGridViewObjects.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            dataGridViewObjects.Dock = System.Windows.Forms.DockStyle.Fill;
            dataGridViewObjects.Location = new System.Drawing.Point(0, 0);
            dataGridViewObjects.Name = "dataGridViewObjects";
            dataGridViewObjects.ReadOnly = true;
            dataGridViewObjects.Size = new System.Drawing.Size(784, 277);
            dataGridViewObjects.TabIndex = 0;
            //
            // BinaryStorageInfoForm
            //
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(784, 561);
            Controls.Add(splitContainer);
            Name = "BinaryStorageInfoForm";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            splitContainer.Panel1.ResumeLayout(false);
            splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitContainer).EndInit();
            splitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)dataGridViewObjects).EndInit();
            ResumeLayout(false);
        }

        #endregion
        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.PropertyGrid propertyGrid;
        private System.Windows.Forms.DataGridView dataGridViewObjects;
    }
}
