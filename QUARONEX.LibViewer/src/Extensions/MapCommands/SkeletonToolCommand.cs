using System;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.MapCommands;


namespace QUARONEX.LibViewer.Extensions.MapCommands
{
    /// <summary>
    /// Represents the command that opens the skeleton tool form.
    /// </summary>
    public class SkeletonToolCommand : ButtonBaseCommand
    {
        /// <summary>
        /// Define a CTOR
        /// </summary>
        /// <param name="_main">A MapViewerManager.</param>
        /// <param name="_button">A ToolStripItem button associated with the command.</param>
        /// <param name="_menuItem">A ToolStripMenuItem associated with the command.</param>
        public SkeletonToolCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, "Skeleton Tool", null, true, _button, _menuItem, true, "SkeletonComputation")
        {
            Category = ResLibViewerStrings.Vector_Processing;
        }

        /// <summary>
        /// Defines what happens when the command is clicked.
        /// </summary>
        public override void OnClick(object sender, EventArgs e)
        {
            // A new form opens on every click, placed on top of the main window.
            new SkeletonToolForm(main).ShowOnTopOf(main.Form);
        }

        /// <summary>
        /// Gets a value that indicates whether the command should react on the user defined shortcut.
        /// </summary>
        public override Boolean AllowKeyShortCut
        {
            // Shortcuts stay off until the form supports them.
            get { return false; /* as long as the form does not explicitly support this */ }
        }
    }
}
