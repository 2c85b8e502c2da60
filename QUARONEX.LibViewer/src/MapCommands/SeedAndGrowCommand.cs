/*
 * Opens one seed-and-grow tool window and reuses it for as long as it has not been disposed. The
 * command is enabled only for an edited layer in edit mode that allows creating features and is
 * not ZAware. That layer must also be either a polygon layer or a work layer.
 */
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Layer;
using System;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class SeedAndGrowCommand : ButtonBaseCommand
    {
        #region Private Fields

        /// <summary>
        /// Last form created by this command. It is kept so that later clicks reactivate it instead
        /// of opening another, and it is replaced once it has been disposed.
        /// </summary>
        private SeedAndGrowForm form;

        #endregion Private Fields

        #region Public Constructors

        public SeedAndGrowCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) : 
            base(_main, ResLibViewerStrings.SeedAndGrow, 
                ResLibViewerImages.TypedSeedAndGrow, arrangeable, _button, _menuItem, false, "SeedGrowTool")
        {
            Category = ResLibViewerStrings.Feature_Editing;
        }

        #endregion Public Constructors

        #region ICommand

        public override void OnClick(object sender, EventArgs e)
        {
            // On the first click the field is null, and once the form is disposed the check fails
            // again. Both cases create and show a new form, while any other click only calls
            // ActivateTool.
            if (form == null || form.IsDisposed)
            {
                form = new SeedAndGrowForm(main);
                GuiHelpers.ShowOnTopOf(form, main.Form);
            }
            else
                form.ActivateTool();
        }

        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);
            // ZAware layers are excluded. A polygon layer passes the final check, and so does a
            // work layer of any shape.
            enabled &= main.EditedFeatureLayer != null && main.EditedFeatureLayer.Editing && main.EditedFeatureLayer.AllowCreateFeatures
                && !main.EditedFeatureLayer.ZAware && (main.EditedFeatureLayer.ShapeType == QUARONEX.LibGo.Vector.GeometryType.Polygon ||
                                                       main.EditedFeatureLayer.IsWorkLayer);
        }
        #endregion ICommand
    }
}
