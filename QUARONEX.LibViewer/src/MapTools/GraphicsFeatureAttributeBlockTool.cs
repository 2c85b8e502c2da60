/*
 * Creates a feature attribute block graphic from a dragged rectangle. It asks for a name, then for
 * a feature layer in a tree dialog, then for a label expression. The block layer is added as soon
 * as the dialog returns OK. The expression is applied only when a FeatureLayer was picked and a
 * non-blank expression was entered. Any exception in this flow is logged, not shown to the user.
 */
using System;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;



namespace QUARONEX.LibViewer.MapTools
{
    /// <summary>
    /// tool for drawing a feature attribute block graphics
    /// </summary>
    public class GraphicsFeatureAttributeBlockTool : BaseExtentTool
    {
        public GraphicsFeatureAttributeBlockTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, params string[] requiredExtensions)
            : base(_main, ResLibViewerStrings.AddFeatureAttributeBlock, ResLibViewerImages.FeatureAttributeBlockAdd, arrangeable, _button, _menuItem,
                true, 5, SnappingOption.Always,
                SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed, _main.FeatureEditingSettings.CombinedSketchSymbology, false, false, requiredExtensions)
        {
        }

        protected override void extentFinished(MapControl mapControl, Extent extent)
        {
            try
            {
                string userLabelMarkComment = ResLibViewerStrings.FeatureAttributeBlock;
                // A null or empty suggested name ends the flow without showing any dialog.
                userLabelMarkComment = main.SuggestLayerName(userLabelMarkComment, true);
                if (!String.IsNullOrEmpty(userLabelMarkComment))
                {
                    // The tree offered in the dialog is built from the parent manager's layer
                    // group, filtered by the feature-layer classifier.
                    RootWrappedObjectNode rootWrObjNode = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.ParentManager.LayerGroup,
            new Helpers.WrappedLayerClassifiers.FeatureLayerClassifier(), null);
                    SelectFromTreeForm dlg = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, rootWrObjNode);
                    if (GuiHelpers.ShowDialogEx(dlg) == DialogResult.OK)
                    {
                        // The block covers the dragged extent and starts with the default label
                        // symbology.
                        FeatureAttributeBlockLayer g = new FeatureAttributeBlockLayer(main, userLabelMarkComment, new DEnvelope(extent, main.SpatialReference),
                            main.GraphicsSymbology.LabelSymbology.Create());
                        main.AddGraphicsLayers(g);
                        FeatureLayer fl = dlg.SelectedObject as FeatureLayer;
                        if (fl != null)
                        {
                            // The expression prompt is bound to the chosen feature layer; a null,
                            // empty or blank answer leaves the label expression unset.
                            string inputString = Helpers.Expressions.GenericFieldCalculatorExpressionHelper.GetUserExpression(null, fl, false);
                            if (!String.IsNullOrWhiteSpace(inputString))
                            {
                                g.LabelExpression = inputString;
                                g.ApplySelectedFeatureAttributes();
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        /// <summary>
        /// A single click creates nothing; only a dragged extent makes a block.
        /// </summary>
        protected override void pointFinished(MapControl mapControl, int mouseX, int mouseY)
        {
        }

        public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
        {
            // delete graphics
            if (e.KeyCode == Keys.Delete)
            {
                e.Handled = true;
                main.LayerSelection.RemoveSelected(true);
                return;
            }
            base.OnKeyDown(mapControl, e);
        }
    }

}
