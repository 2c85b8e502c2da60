using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.Layer
{
    /// <summary>
    /// The boxes the map viewers zoom to for a feature of a feature layer.
    /// </summary>
    public static class FeatureRowZoomExtensions
    {
        /// <summary>
        /// The feature's 3D box as the layer shows it in the 3D view.
        /// </summary>
        public static DBoundingBox GetBoundingBox(this FeatureRow feature, FeatureLayer layer)
        {
            return layer.GetFeatureWorldBBox(feature);
        }

        /// <summary>
        /// The feature's 2D extent as a box without height (its Z range is inverted, which the
        /// zoom reads as 2D); empty without geometry.
        /// </summary>
        public static DBoundingBox GetExtent(this FeatureRow feature, FeatureLayer layer)
        {
            return feature.Geometry == null ? DBoundingBox.Empty : new DBoundingBox(feature.Geometry.Extent, 0, -1);
        }
    }
}
