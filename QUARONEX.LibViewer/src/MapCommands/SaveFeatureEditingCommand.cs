/*
 * Saves feature edits by stopping editing through StopFeatureEditingCommand.StopEditing and then
 * restarting it, so the layers stay in edit mode after saving. The click handler does this for the
 * currently edited layer. The static SaveEditing is also called by SaveAllFeatureEditingCommand
 * with several layers.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.Layer;
using System;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class SaveFeatureEditingCommand : ButtonBaseCommand
    {
        #region Public Constructors

        public SaveFeatureEditingCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) : 
            base(_main, ResLibViewerStrings.SaveEdits, 
                ResLibViewerImages.SaveEditing, arrangeable, _button, _menuItem, true, "BasicFeatureEditTools")
        {
            Category = ResLibViewerStrings.Feature_Editing;
        }

        #endregion Public Constructors

        #region ICommand

        public override void OnClick(object sender, EventArgs e)
        {
            if (main.EditedFeatureLayer != null && main.EditedFeatureLayer.Editing)
                SaveEditing(main.EditedFeatureLayer);
        }

        /// <summary>
        /// An empty array returns before anything is touched. Drawing is suspended on the manager
        /// of the first layer for the whole operation.
        /// </summary>
        public static void SaveEditing(params FeatureLayer[] layers)
        {
            if (layers.Length == 0)
                return;
            MapViewerManager mainForm = layers[0].Main;

            mainForm.SuspendDrawing();
            try
            {
                // Editing is restarted only when StopEditing returns true, and only for layers
                // that actually left edit mode. A layer that is still editing is never started a
                // second time.
                if (StopFeatureEditingCommand.StopEditing(true, layers))
                {
                    foreach (FeatureLayer layer in layers)
                        if (!layer.Editing)
                            layer.StartEditing(false);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from stopping or restarting are logged and not passed on to the
                // caller.
                GlobalLog.LogError(ex);
            }
            finally
            {
                // In finally, so drawing resumes even when stopping or restarting throws.
                mainForm.ResumeDrawing();
            }
        }

        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);
            // Layers flagged OnlyEditableAfterCreate disable the command, as they do in
            // SaveAllFeatureEditingCommand.
            enabled &= main.EditedFeatureLayer != null && main.EditedFeatureLayer.Editing &&
                     !main.EditedFeatureLayer.OnlyEditableAfterCreate;
        }
        #endregion ICommand
    }
}
