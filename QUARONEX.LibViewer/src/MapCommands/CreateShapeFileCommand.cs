/*
 * Lets the user define a new vector table in a dialog, then adds it to the map as a feature layer.
 * The new layer becomes the edited layer unless another layer is already being edited. In a 3D
 * viewer a Z-aware layer is also checked in the layer tree. Any exception is logged instead of
 * shown.
 */
using System;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Layer;
using System.Windows.Forms;
using QUARONEX.LibViewer.View3D.Controls;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider;

namespace QUARONEX.LibViewer.MapCommands
{
    /// <summary>
    /// Command for creating a shape file based on the entries of a form.
    /// </summary>
    public class CreateShapeFileCommand : ButtonBaseCommand
    {
        public CreateShapeFileCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.CreateShapefile, ResLibViewerImages.NewShapefile, arrangeable, _button, _menuItem, true, GlobalLicensing.ModuleNameCaseSensitive.BasicFeatureEditTools)
        {
            // Lists the command among the feature editing tools.
            Category = ResLibViewerStrings.Feature_Editing;
        }

        /// <summary>
        /// This method is called when the command is executed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnClick(object sender, EventArgs e)
        {
            try
            {
                // The dialog opens with polygon as its preset geometry type.
                var frm = new CreateShapefileForm(GeometryType.Polygon, false, main);
                // Nothing is created unless the dialog ends with OK.
                if (frm.ShowDialogEx() == DialogResult.OK)
                {
                    // The layer is named after the table produced by the form.
                    var layer = FeatureLayer.CreateFromTable(frm.FeatureTable, main, frm.FeatureTable.TableName);
                    main.AddLayers(layer);

                    // An edit session already running on another layer is kept, and the new layer
                    // becomes the edited layer only when no layer is being edited.
                    if (main.EditedFeatureLayer == null || !main.EditedFeatureLayer.Editing)
                    {
                        main.SetEditedFeatureLayer(layer);
                    }

                    // Only a Z-aware layer in a ViewerControl is checked in that control's layer
                    // node states.
                    if (main.GetActiveMapControl() is ViewerControl viewer && layer.ZAware)
                        viewer.LayerNodeStates.SetCheckState(layer, CheckState.Checked);
                }
            }
            catch (Exception ex)
            {
                // Failures while creating or adding the layer are logged and not reported to the
                // user.
                GlobalLog.LogError(ex);
            }
        }
    }
}
