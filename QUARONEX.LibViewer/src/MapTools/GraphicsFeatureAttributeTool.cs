/*
 * Places a feature attribute label at a sketched point. The flow is: suggest a name, let the user
 * pick a feature layer from a tree dialog, create and add the label layer, then optionally ask for
 * a label expression and apply the selected features' attributes. The label layer is added as soon
 * as the dialog returns OK, even if no feature layer or no expression follows. Exceptions are
 * written to the global log. The Delete key removes the selected layers.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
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
    /// tool for drawing feature attribute graphics
    /// </summary>
    public class GraphicsFeatureAttributeTool : BaseSketchTool
    {
        public GraphicsFeatureAttributeTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, params string[] requiredExtensions)
            : base(_main, ResLibViewerStrings.AddFeatureAttributeLayer, ResLibViewerImages.AddFeatureAttributeLayer, arrangeable, _button, _menuItem,
                true, GeometryType.Point, false, false, false, SnappingOption.Always,
                SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed, false, requiredExtensions)
        {
        }

        protected override void GeometrySketched(DGeometry geometry)
        {
            try
            {

                string userLabelMarkComment = ResLibViewerStrings.FeatureAttribute;
                userLabelMarkComment = main.SuggestLayerName(userLabelMarkComment, true);
                // A null or empty suggested name stops the flow before any dialog opens.
                if (!String.IsNullOrEmpty(userLabelMarkComment))
                {
                    RootWrappedObjectNode rootWrObjNode = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.ParentManager.LayerGroup,
            new Helpers.WrappedLayerClassifiers.FeatureLayerClassifier(), null);
                    SelectFromTreeForm dlg = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, rootWrObjNode);
                    if (GuiHelpers.ShowDialogEx(dlg) == DialogResult.OK)
                    {
                        // The sketched geometry is used as the label's anchor point, with the
                        // default label symbology.
                        FeatureAttributeLayer g = new FeatureAttributeLayer(main, userLabelMarkComment, geometry as DPoint,
                            main.GraphicsSymbology.LabelSymbology.Create());
                        main.AddGraphicsLayers(g);
                        FeatureLayer fl = dlg.SelectedObject as FeatureLayer;
                        if (fl != null)
                        {
                            // The expression prompt is bound to the picked feature layer. A blank
                            // answer leaves the label expression unset, and the attributes are not
                            // applied.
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
