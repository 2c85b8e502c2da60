using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers.CoordTransformation;

namespace QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables
{
    public readonly partial struct PointFeatureEntry
    {
        /// <summary>
        /// The feature's point at the given height; without one, at its own z when the layer's Z
        /// mode takes it from the geometry (Z aware, Z min, Z max), else at the layer's default
        /// height. A feature without a point stays at the origin.
        /// </summary>
        public PointFeatureEntry( FeatureRow feature, BaseFeatClassDrawable drawable, double? height, GlobalCoordTransform transform )
        {
            this.m_feature = feature;
            var point = feature.Geometry as DPoint;
            var pos = point != null ? new DVector3( point.X, point.Y, double.IsNaN( point.Z ) ? 0 : point.Z ) : default;
            if ( height.HasValue )
                pos.Z = height.Value;
            else if ( drawable.FeatureLayer.ZValueMode is not ( ZValueModeEnum.ZAware or ZValueModeEnum.ZMin or ZValueModeEnum.ZMax ) )
                pos.Z = drawable.FeatureLayer.DefaultHeight;
            this.Position = pos;
        }
    }
}
