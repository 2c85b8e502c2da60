/*
 * Base for commands that move through the map's extent history. It places them in the map viewing
 * category and re-evaluates their status whenever the manager raises ExtentQueueChangedEvent, so
 * their enabled state follows changes to the extent queue.
 */
using QUARONEX.LibGo.WinForms.Helpers;
using System.Drawing;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    public abstract class BaseNextLastExtentCommand : ButtonBaseCommand
    {
        protected BaseNextLastExtentCommand(MapViewerManager _main,
             string name, Image icon, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, name, icon, arrangeable, _button, _menuItem, true)
        {
            this.main.ExtentQueueChangedEvent += main_ExtentQueueChangedEvent;
            Category = ResLibViewerStrings.Map_Viewing_Controls;
        }

        private void main_ExtentQueueChangedEvent(MapViewerManager manager)
        {
            UpdateStatus();
        }

        protected override void Dispose(bool disposing)
        {
            // Base disposal runs first, then the event handler is detached, so the manager no
            // longer holds this command through the event.
            base.Dispose(disposing);
            if(disposing)
                this.main.ExtentQueueChangedEvent -= main_ExtentQueueChangedEvent;
        }
    }
}
