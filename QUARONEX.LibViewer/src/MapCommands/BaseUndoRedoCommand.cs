/*
 * Base for undo and redo buttons: through IUndoRedoButton a caller pushes whether anything can be
 * undone or redone, together with a tooltip. The command stays disabled while nothing is
 * available. SetUndoRedoButtonStatus stores both values and applies them to the tool strip on its
 * owner's thread. With no owner control, the values are only stored, and they take effect at the
 * next status query.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibViewer.MapCommands
{
    public abstract class BaseUndoRedoCommand : ButtonBaseCommand, QUARONEX.LibGo.UndoRedo.IUndoRedoButton
    {
        private bool hasUndoRedos;
        private string tooltip;
        private readonly string origButtonText;
        protected BaseUndoRedoCommand(MapViewerManager _main,
             string name, Image icon, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, name, icon, arrangeable, _button, _menuItem, true)
        {
            // Captured at construction and used as the tooltip whenever the pushed tooltip is
            // empty.
            this.origButtonText = this.Text;
        }

        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);
            enabled &= hasUndoRedos;
        }

        public void SetUndoRedoButtonStatus(bool hasUndoRedos, string tooltip)
        {
            this.hasUndoRedos = hasUndoRedos;
            this.tooltip = tooltip;
            // The button's owner comes first; the menu item's owner is used only when there is no
            // button or owner.
            Control owner = this.Button?.Owner ?? MenuItem?.Owner;
            if (owner != null)
            {
                // Invoke blocks until the UI thread has applied the update, so the caller returns
                // only after the buttons reflect the new state.
                if (owner.InvokeRequired)
                    owner.Invoke(new Action(SetUndoRedoButtonStatusInternal));
                else
                    SetUndoRedoButtonStatusInternal();
            }
        }

        private void SetUndoRedoButtonStatusInternal()
        {
            UpdateStatus();
            // Buttons are touched only while the command is visible after the status refresh.
            if (IsVisible)
            {
                if (this.Button != null)
                {
                    this.Button.Owner.SuspendLayout();
                    // Availability is switched off and back on around the changes while layout is
                    // suspended, so the strip lays out once with the new tooltip and enabled
                    // state.
                    this.Button.Available = false;
                    this.Button.Enabled = hasUndoRedos;
                    string tooltip = this.tooltip;
                    if (string.IsNullOrEmpty(tooltip))
                        tooltip = this.origButtonText;
                    this.ToolTipText = tooltip;
                    this.Button.Available = true;
                    this.Button.Owner.ResumeLayout();
                }
                if (this.MenuItem != null)
                    this.MenuItem.Enabled = hasUndoRedos;
            }
        }
    }
}
