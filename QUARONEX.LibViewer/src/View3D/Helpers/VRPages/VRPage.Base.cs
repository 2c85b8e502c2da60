using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Helpers.VRTools;

namespace QUARONEX.LibViewer.View3D.Helpers.VRPages
{
    /// <summary>
    /// A page of the VR hand panel: a WinForms user control that is drawn into the panel texture
    /// and clicked with the VR pointer. A click is passed to the control under the pointer as the
    /// matching action (button click, check box toggle, list item selection, colour pick).
    /// </summary>
    public abstract class VRPage : IDisposable
    {
        /// <summary>The page manager that shows this page.</summary>
        public VRPageManager? Parent { get; set; }

        public abstract UserControl UserControl { get; }

        public virtual bool IsAvailable => true;

        public virtual void OnActivated() { }

        public virtual void OnDeactivated() { }

        /// <summary>Input other than panel clicks; true when the page used it.</summary>
        public virtual bool HandleUserInput(ViewSettings viewOrig, VRFrameInfo currentFrameInfo) => false;

        /// <summary>Whether the button ends the page: OK and Cancel do.</summary>
        public virtual bool ClosesDialog(Button button)
        {
            return button.DialogResult == DialogResult.OK || button.DialogResult == DialogResult.Cancel;
        }

        /// <summary>Asks the page manager to draw the panel texture again.</summary>
        protected void InvalidateTexture()
        {
            Parent?.InvalidateTexture(this);
        }

        /// <summary>A click at a position of the user control (in its pixels).</summary>
        public void PerformClick(MouseEventArgs eventArgs, bool isDoubleClick, Keys modifierKeys, out bool redraw, out bool closeDialog, out VRPage? newDialog)
        {
            Control control = UserControl;
            Point loc = eventArgs.Location;
            // Descends to the innermost visible control under the point.
            while (true)
            {
                Control? child = control.GetChildAtPoint(loc, GetChildAtPointSkip.Invisible);
                if (child == null)
                    break;
                loc = new Point(loc.X - child.Left, loc.Y - child.Top);
                control = child;
            }
            PerformClick(control, loc, eventArgs, isDoubleClick, modifierKeys, out redraw, out closeDialog, out newDialog!);
        }

        protected virtual void PerformClick(Control control, Point loc, MouseEventArgs eventArgs, bool isDoubleClick,
            Keys modifierKeys, out bool redraw, out bool closeDialog, out VRPage newDialog)
        {
            redraw = false;
            closeDialog = false;
            newDialog = null!;
            if (!control.Enabled)
                return;
            redraw = true;
            switch (control)
            {
                case Button button:
                    if (ClosesDialog(button))
                        closeDialog = true;
                    else
                        button.PerformClick();
                    break;
                case CheckBox checkBox:
                    checkBox.Checked = !checkBox.Checked;
                    break;
                case RadioButton radioButton:
                    radioButton.Checked = true;
                    break;
                case ColorPickerPanel colorPanel:
                    newDialog = new VRColorWheelPage(colorPanel);
                    break;
                case CheckedListBox checkedListBox:
                    int checkIndex = checkedListBox.IndexFromPoint(loc);
                    if (checkIndex != ListBox.NoMatches)
                    {
                        checkedListBox.SelectedIndex = checkIndex;
                        checkedListBox.SetItemChecked(checkIndex, !checkedListBox.GetItemChecked(checkIndex));
                    }
                    break;
                case ListBox listBox:
                    int index = listBox.IndexFromPoint(loc);
                    if (index != ListBox.NoMatches)
                        listBox.SelectedIndex = index;
                    break;
                default:
                    redraw = false;
                    break;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }
    }
}
