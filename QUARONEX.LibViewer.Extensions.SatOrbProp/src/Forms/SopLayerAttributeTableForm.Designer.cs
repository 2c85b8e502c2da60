using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibViewer.Extensions.SatOrbProp.Helpers;
using QUARONEX.LibViewer.Extensions.SatOrbProp.Layer;

namespace QUARONEX.LibViewer.Extensions.SatOrbProp.Forms
{
    partial class SopLayerAttributeTableForm
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SopLayerAttributeTableForm));
            dataGridView1 = new NoSelectDataGridView();
            toolStrip1 = new ToolStripEx();
            toolStripButton_Select = new System.Windows.Forms.ToolStripButton();
            toolStripButtonClearSelection = new System.Windows.Forms.ToolStripButton();
            tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            buttonHelp = new System.Windows.Forms.Button();
            tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            radioButtonShowSelected = new System.Windows.Forms.RadioButton();
            radioButtonShowAll = new System.Windows.Forms.RadioButton();
            label3 = new System.Windows.Forms.Label();
            label_featurecount = new System.Windows.Forms.Label();
            button_options = new System.Windows.Forms.Button();
            contextMenuStripOptions = new System.Windows.Forms.ContextMenuStrip(components);
            resetSelectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            removeFromSelectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            exportSelectedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            showSkyMapForSelectedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            selectAllPointsFromThisPathToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            restrictTimeToThisPathToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            setViewshedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            setLightingForThisPointToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            createViewPointToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            createFlightlineToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparatorView3D = new System.Windows.Forms.ToolStripSeparator();
            align3DViewerToSatellitePositionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            animateFlyoverIn3DViewerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            addAsFeatureToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItemSetColumnWidth = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItemColWidthContent = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItemColWidthHeader = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItemColWidthContentAndHeader = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)dataGridView1).BeginInit();
            toolStrip1.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            flowLayoutPanel2.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
            contextMenuStripOptions.SuspendLayout();
            SuspendLayout();
            // 
            // dataGridView1
            // 
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.AllowUserToDeleteRows = false;
            dataGridView1.AllowUserToResizeRows = false;
            resources.ApplyResources(dataGridView1, "dataGridView1");
            dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridView1.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            dataGridView1.Name = "dataGridView1";
            dataGridView1.ReadOnly = true;
            dataGridView1.RowHeaderMouseClick += dataGridView1_RowHeaderMouseClick;
            dataGridView1.RowHeaderMouseDoubleClick += dataGridView1_RowHeaderMouseDoubleClick;
            // 
            // toolStrip1
            // 
            resources.ApplyResources(toolStrip1, "toolStrip1");
            toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            toolStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { toolStripButton_Select, toolStripButtonClearSelection });
            toolStrip1.Name = "toolStrip1";
            // 
            // toolStripButton_Select
            // 
            toolStripButton_Select.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            toolStripButton_Select.Image = ResLibViewerExtSatOrbPropImages.GraphicsEditTool;
            resources.ApplyResources(toolStripButton_Select, "toolStripButton_Select");
            toolStripButton_Select.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            toolStripButton_Select.Name = "toolStripButton_Select";
            // 
            // toolStripButtonClearSelection
            // 
            toolStripButtonClearSelection.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            toolStripButtonClearSelection.Image = ResLibViewerExtSatOrbPropImages.UnselectFeatures;
            resources.ApplyResources(toolStripButtonClearSelection, "toolStripButtonClearSelection");
            toolStripButtonClearSelection.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            toolStripButtonClearSelection.Name = "toolStripButtonClearSelection";
            toolStripButtonClearSelection.Click += toolStripButtonClearSelection_Click;
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
            tableLayoutPanel2.Controls.Add(flowLayoutPanel2, 0, 1);
            tableLayoutPanel2.Controls.Add(dataGridView1, 0, 0);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // flowLayoutPanel2
            // 
            resources.ApplyResources(flowLayoutPanel2, "flowLayoutPanel2");
            flowLayoutPanel2.Controls.Add(buttonHelp);
            flowLayoutPanel2.Controls.Add(toolStrip1);
            flowLayoutPanel2.Controls.Add(tableLayoutPanel3);
            flowLayoutPanel2.Controls.Add(label_featurecount);
            flowLayoutPanel2.Controls.Add(button_options);
            flowLayoutPanel2.Name = "flowLayoutPanel2";
            // 
            // buttonHelp
            // 
            resources.ApplyResources(buttonHelp, "buttonHelp");
            buttonHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            buttonHelp.FlatAppearance.BorderSize = 0;
            buttonHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            buttonHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            buttonHelp.Image = ResLibViewerExtSatOrbPropImages.help_unselected;
            buttonHelp.Name = "buttonHelp";
            buttonHelp.TabStop = false;
            buttonHelp.UseVisualStyleBackColor = false;
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(tableLayoutPanel3, "tableLayoutPanel3");
            tableLayoutPanel3.Controls.Add(radioButtonShowSelected, 2, 0);
            tableLayoutPanel3.Controls.Add(radioButtonShowAll, 1, 0);
            tableLayoutPanel3.Controls.Add(label3, 0, 0);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // radioButtonShowSelected
            // 
            resources.ApplyResources(radioButtonShowSelected, "radioButtonShowSelected");
            radioButtonShowSelected.Name = "radioButtonShowSelected";
            radioButtonShowSelected.UseVisualStyleBackColor = true;
            // 
            // radioButtonShowAll
            // 
            resources.ApplyResources(radioButtonShowAll, "radioButtonShowAll");
            radioButtonShowAll.Checked = true;
            radioButtonShowAll.Name = "radioButtonShowAll";
            radioButtonShowAll.TabStop = true;
            radioButtonShowAll.UseVisualStyleBackColor = true;
            radioButtonShowAll.CheckedChanged += radioButtonShow_CheckedChanged;
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // label_featurecount
            // 
            resources.ApplyResources(label_featurecount, "label_featurecount");
            label_featurecount.Name = "label_featurecount";
            // 
            // button_options
            // 
            resources.ApplyResources(button_options, "button_options");
            button_options.Name = "button_options";
            button_options.UseVisualStyleBackColor = true;
            button_options.Click += button_options_Click;
            // 
            // contextMenuStripOptions
            // 
            contextMenuStripOptions.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { resetSelectionToolStripMenuItem, removeFromSelectionToolStripMenuItem, toolStripSeparator2, exportSelectedToolStripMenuItem, showSkyMapForSelectedToolStripMenuItem, toolStripMenuItem4, selectAllPointsFromThisPathToolStripMenuItem, restrictTimeToThisPathToolStripMenuItem, toolStripSeparator1, setViewshedToolStripMenuItem, setLightingForThisPointToolStripMenuItem, toolStripSeparator3, createViewPointToolStripMenuItem, createFlightlineToolStripMenuItem, toolStripSeparatorView3D, align3DViewerToSatellitePositionToolStripMenuItem, animateFlyoverIn3DViewerToolStripMenuItem, toolStripMenuItem1, addAsFeatureToolStripMenuItem, toolStripMenuItemSetColumnWidth });
            contextMenuStripOptions.Name = "contextMenuStrip_reselect";
            resources.ApplyResources(contextMenuStripOptions, "contextMenuStripOptions");
            // 
            // resetSelectionToolStripMenuItem
            // 
            resetSelectionToolStripMenuItem.Name = "resetSelectionToolStripMenuItem";
            resources.ApplyResources(resetSelectionToolStripMenuItem, "resetSelectionToolStripMenuItem");
            resetSelectionToolStripMenuItem.Click += resetSelectionToolStripMenuItem_Click;
            // 
            // removeFromSelectionToolStripMenuItem
            // 
            removeFromSelectionToolStripMenuItem.Name = "removeFromSelectionToolStripMenuItem";
            resources.ApplyResources(removeFromSelectionToolStripMenuItem, "removeFromSelectionToolStripMenuItem");
            removeFromSelectionToolStripMenuItem.Click += removeFromSelectionToolStripMenuItem_Click;
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(toolStripSeparator2, "toolStripSeparator2");
            // 
            // exportSelectedToolStripMenuItem
            // 
            exportSelectedToolStripMenuItem.Name = "exportSelectedToolStripMenuItem";
            resources.ApplyResources(exportSelectedToolStripMenuItem, "exportSelectedToolStripMenuItem");
            exportSelectedToolStripMenuItem.Click += exportSelectedToolStripMenuItem_Click;
            // 
            // showSkyMapForSelectedToolStripMenuItem
            // 
            showSkyMapForSelectedToolStripMenuItem.Name = "showSkyMapForSelectedToolStripMenuItem";
            resources.ApplyResources(showSkyMapForSelectedToolStripMenuItem, "showSkyMapForSelectedToolStripMenuItem");
            showSkyMapForSelectedToolStripMenuItem.Click += showSkyMapForSelectedToolStripMenuItem_Click;
            // 
            // toolStripMenuItem4
            // 
            toolStripMenuItem4.Name = "toolStripMenuItem4";
            resources.ApplyResources(toolStripMenuItem4, "toolStripMenuItem4");
            // 
            // selectAllPointsFromThisPathToolStripMenuItem
            // 
            selectAllPointsFromThisPathToolStripMenuItem.Name = "selectAllPointsFromThisPathToolStripMenuItem";
            resources.ApplyResources(selectAllPointsFromThisPathToolStripMenuItem, "selectAllPointsFromThisPathToolStripMenuItem");
            selectAllPointsFromThisPathToolStripMenuItem.Click += selectAllPointsFromThisPathToolStripMenuItem_Click;
            // 
            // restrictTimeToThisPathToolStripMenuItem
            // 
            restrictTimeToThisPathToolStripMenuItem.Name = "restrictTimeToThisPathToolStripMenuItem";
            resources.ApplyResources(restrictTimeToThisPathToolStripMenuItem, "restrictTimeToThisPathToolStripMenuItem");
            restrictTimeToThisPathToolStripMenuItem.Click += restrictTimeToThisPathToolStripMenuItem_Click;
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
            // 
            // setViewshedToolStripMenuItem
            // 
            setViewshedToolStripMenuItem.Name = "setViewshedToolStripMenuItem";
            resources.ApplyResources(setViewshedToolStripMenuItem, "setViewshedToolStripMenuItem");
            setViewshedToolStripMenuItem.Click += setViewshedToolStripMenuItem_Click;
            // 
            // setLightingForThisPointToolStripMenuItem
            // 
            setLightingForThisPointToolStripMenuItem.Name = "setLightingForThisPointToolStripMenuItem";
            resources.ApplyResources(setLightingForThisPointToolStripMenuItem, "setLightingForThisPointToolStripMenuItem");
            setLightingForThisPointToolStripMenuItem.Click += setLightingForThisPointToolStripMenuItem_Click;
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(toolStripSeparator3, "toolStripSeparator3");
            // 
            // createViewPointToolStripMenuItem
            // 
            createViewPointToolStripMenuItem.Name = "createViewPointToolStripMenuItem";
            resources.ApplyResources(createViewPointToolStripMenuItem, "createViewPointToolStripMenuItem");
            createViewPointToolStripMenuItem.Click += createViewPointToolStripMenuItem_Click;
            // 
            // createFlightlineToolStripMenuItem
            // 
            createFlightlineToolStripMenuItem.Name = "createFlightlineToolStripMenuItem";
            resources.ApplyResources(createFlightlineToolStripMenuItem, "createFlightlineToolStripMenuItem");
            createFlightlineToolStripMenuItem.Click += createFlightlineToolStripMenuItem_Click;
            // 
            // toolStripSeparatorView3D
            // 
            toolStripSeparatorView3D.Name = "toolStripSeparatorView3D";
            resources.ApplyResources(toolStripSeparatorView3D, "toolStripSeparatorView3D");
            // 
            // align3DViewerToSatellitePositionToolStripMenuItem
            // 
            align3DViewerToSatellitePositionToolStripMenuItem.Name = "align3DViewerToSatellitePositionToolStripMenuItem";
            resources.ApplyResources(align3DViewerToSatellitePositionToolStripMenuItem, "align3DViewerToSatellitePositionToolStripMenuItem");
            align3DViewerToSatellitePositionToolStripMenuItem.Click += align3DViewerToSatellitePositionToolStripMenuItem_Click;
            // 
            // animateFlyoverIn3DViewerToolStripMenuItem
            // 
            animateFlyoverIn3DViewerToolStripMenuItem.Name = "animateFlyoverIn3DViewerToolStripMenuItem";
            resources.ApplyResources(animateFlyoverIn3DViewerToolStripMenuItem, "animateFlyoverIn3DViewerToolStripMenuItem");
            animateFlyoverIn3DViewerToolStripMenuItem.Click += animateFlyoverIn3DViewerToolStripMenuItem_Click;
            // 
            // toolStripMenuItem1
            // 
            toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // addAsFeatureToolStripMenuItem
            // 
            addAsFeatureToolStripMenuItem.Name = "addAsFeatureToolStripMenuItem";
            resources.ApplyResources(addAsFeatureToolStripMenuItem, "addAsFeatureToolStripMenuItem");
            addAsFeatureToolStripMenuItem.Click += addAsFeatureToolStripMenuItem_Click;
            // 
            // toolStripMenuItemSetColumnWidth
            // 
            toolStripMenuItemSetColumnWidth.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { toolStripMenuItemColWidthContent, toolStripMenuItemColWidthHeader, toolStripMenuItemColWidthContentAndHeader });
            toolStripMenuItemSetColumnWidth.Name = "toolStripMenuItemSetColumnWidth";
            resources.ApplyResources(toolStripMenuItemSetColumnWidth, "toolStripMenuItemSetColumnWidth");
            // 
            // toolStripMenuItemColWidthContent
            // 
            toolStripMenuItemColWidthContent.Name = "toolStripMenuItemColWidthContent";
            resources.ApplyResources(toolStripMenuItemColWidthContent, "toolStripMenuItemColWidthContent");
            toolStripMenuItemColWidthContent.Click += contentToolStripMenuItem_Click;
            // 
            // toolStripMenuItemColWidthHeader
            // 
            toolStripMenuItemColWidthHeader.Name = "toolStripMenuItemColWidthHeader";
            resources.ApplyResources(toolStripMenuItemColWidthHeader, "toolStripMenuItemColWidthHeader");
            toolStripMenuItemColWidthHeader.Click += headerToolStripMenuItem_Click;
            // 
            // toolStripMenuItemColWidthContentAndHeader
            // 
            toolStripMenuItemColWidthContentAndHeader.Name = "toolStripMenuItemColWidthContentAndHeader";
            resources.ApplyResources(toolStripMenuItemColWidthContentAndHeader, "toolStripMenuItemColWidthContentAndHeader");
            toolStripMenuItemColWidthContentAndHeader.Click += contentHeaderToolStripMenuItem_Click;
            // 
            // <global>
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            Controls.Add(tableLayoutPanel2);
            Name = "SopLayerAttributeTableForm";
            ((System.ComponentModel.ISupportInitialize)dataGridView1).EndInit();
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            flowLayoutPanel2.ResumeLayout(false);
            flowLayoutPanel2.PerformLayout();
            tableLayoutPanel3.ResumeLayout(false);
            tableLayoutPanel3.PerformLayout();
            contextMenuStripOptions.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion

        private NoSelectDataGridView dataGridView1;

        private ToolStripEx toolStrip1;

        private System.Windows.Forms.ToolStripButton toolStripButton_Select;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;
        private System.Windows.Forms.Button button_options;
        private System.Windows.Forms.Label label_featurecount;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.RadioButton radioButtonShowSelected;
        private System.Windows.Forms.RadioButton radioButtonShowAll;
        private System.Windows.Forms.ToolStripMenuItem resetSelectionToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripOptions;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.ToolStripMenuItem createFlightlineToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorView3D;
        private System.Windows.Forms.ToolStripMenuItem createViewPointToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem exportSelectedToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem align3DViewerToSatellitePositionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem animateFlyoverIn3DViewerToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem restrictTimeToThisPathToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addAsFeatureToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem selectAllPointsFromThisPathToolStripMenuItem;
        private System.Windows.Forms.Button buttonHelp;
        private System.Windows.Forms.ToolStripMenuItem setLightingForThisPointToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem removeFromSelectionToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton toolStripButtonClearSelection;
        private System.Windows.Forms.ToolStripMenuItem setViewshedToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showSkyMapForSelectedToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemSetColumnWidth;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemColWidthContent;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemColWidthHeader;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemColWidthContentAndHeader;
    }
}
