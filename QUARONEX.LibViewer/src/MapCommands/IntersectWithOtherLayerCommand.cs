/*
 * Feature-editing command whose only specific behavior is the geometric operation it supplies to
 * ComputeWithOtherLayerCommand: intersecting a geometry with another layer's multipolygon. It is
 * listed in the feature-editing category.
 */
using System.ComponentModel;
using System.Windows.Forms;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.MapCommands
{

    /// <summary>a command to intersect features to other vector layer.</summary>
    [ToolboxItem(false)]
    public class IntersectWithOtherLayerCommand : ComputeWithOtherLayerCommand
    {
        public IntersectWithOtherLayerCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) :
            base(_main, ResLibViewerStrings.IntersectWithOtherLayer, ResLibViewerImages.intersect_with_other,
                arrangeable, _button, _menuItem, true, "AdvancedFeatureEditTools")
        {
            Category = ResLibViewerStrings.Feature_Editing;
        }

        /// <summary>
        /// Delegates to GeometryOperator.ComputeIntersection, with the feature geometry first and
        /// the other layer's polygon second, and returns its result unchanged.
        /// </summary>
        protected override DGeometry Compute(DGeometry geometry, DMultiPolygon otherPolygon)
        {
            return GeometryOperator.ComputeIntersection(geometry, otherPolygon);            
        }
    }

}
