/*
 * Modal dialog around a satellite selection control: the constructor fills the control with the
 * current and available entries and the symbol lists, OK and Cancel close it with the matching
 * DialogResult, and the result property reads the edited entries back from the control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Extensions.SatOrbProp.Controls;
using QUARONEX.LibViewer.Extensions.SatOrbProp.Helpers;

namespace QUARONEX.LibViewer.Extensions.SatOrbProp.Forms
{
    /// <summary>
    /// Dialog that edits a layer's satellite list in a SelectSatellitesControl; the caller reads
    /// SelectedSatelliteInformations after an OK result.
    /// </summary>
    public class SelectSatelliteForm : Form
    {
        #region Fields

        private readonly IContainer components;
        private SelectSatellitesControl selectSatellitesControl;
        private Button button_OK;
        private Button button_Cancel;
        private Button btnShowHelp;

        #endregion

        #region Constructors

        public SelectSatelliteForm(SopLayerSatelliteInformation[] selectedSatelliteInformations, List<SopLayerSatelliteInformation> availableSatelliteInformations,
            SymbolLists symbolLists, SopLayerSatelliteInformation selectedInformation)
        {
            // The controls are created here, so this must run before the selection control is
            // initialized or the help button is wired.
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            selectSatellitesControl.InitSelectSatellitesControl(selectedSatelliteInformations, availableSatelliteInformations, symbolLists, selectedInformation);
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Copies of the edited entries, so the caller's list stays as it was until it assigns them.
        /// </summary>
        public SopLayerSatelliteInformation[] SelectedSatelliteInformations => selectSatellitesControl.SelectedSatelliteInformations;

        #endregion

        #region Event Handling

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Anchors let the selection control grow with the form while OK and Cancel keep to the
        /// bottom right and help to the bottom left; AcceptButton and CancelButton map Enter and
        /// Escape to OK and Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.selectSatellitesControl = new SelectSatellitesControl();
            this.button_OK = new Button();
            this.button_Cancel = new Button();
            this.btnShowHelp = new Button();
            base.SuspendLayout();
            this.selectSatellitesControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.selectSatellitesControl.Location = new System.Drawing.Point(12, 12);
            this.selectSatellitesControl.Name = "selectSatellitesControl";
            this.selectSatellitesControl.Size = new System.Drawing.Size(560, 400);
            this.selectSatellitesControl.TabIndex = 0;
            this.button_OK.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
            this.button_OK.DialogResult = DialogResult.OK;
            this.button_OK.Location = new System.Drawing.Point(416, 424);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 1;
            this.button_OK.Text = "OK";
            this.button_OK.UseVisualStyleBackColor = true;
            this.button_Cancel.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
            this.button_Cancel.DialogResult = DialogResult.Cancel;
            this.button_Cancel.Location = new System.Drawing.Point(497, 424);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new System.Drawing.Size(75, 23);
            this.button_Cancel.TabIndex = 2;
            this.button_Cancel.Text = "Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            this.btnShowHelp.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnShowHelp.FlatAppearance.BorderSize = 0;
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.FlatStyle = FlatStyle.Flat;
            this.btnShowHelp.Image = ResLibViewerExtSatOrbPropImages.help_unselected;
            this.btnShowHelp.Location = new System.Drawing.Point(12, 422);
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.Size = new System.Drawing.Size(25, 25);
            this.btnShowHelp.TabIndex = 3;
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;
            base.AcceptButton = this.button_OK;
            base.CancelButton = this.button_Cancel;
            base.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
            base.AutoScaleMode = AutoScaleMode.Dpi;
            base.ClientSize = new System.Drawing.Size(584, 459);
            base.Controls.Add(this.btnShowHelp);
            base.Controls.Add(this.button_Cancel);
            base.Controls.Add(this.button_OK);
            base.Controls.Add(this.selectSatellitesControl);
            base.MinimizeBox = false;
            base.Name = "SelectSatelliteForm";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = ResLibViewerExtSatOrbPropStrings.Select_Satellites;
            base.ResumeLayout(false);
        }
        #endregion
    }
}
