/*
 * Immutable record of one feature, its geometry and height settings, with a world bounding box
 * computed once at construction.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables.Helpers
{
    public readonly struct FeatureEntry<T> where T : DGeometry
    {
        public readonly FeatureRow Feature;
        public readonly T Geometry;
        public readonly bool UseBaseHeight;
        public readonly double BaseHeight;
        public readonly double ExtrusionHeight;
        public readonly DBoundingBox WorldBBox;
       

        public FeatureEntry(FeatureRow feature, T geometry, bool useBaseHeight, double baseHeight, double extrusionHeight)
        {
            this.Feature = feature;
            this.Geometry = geometry;
            this.UseBaseHeight = useBaseHeight;
            this.BaseHeight = baseHeight;
            this.ExtrusionHeight = extrusionHeight;
           
            // With a base height the box is flat: the 2D extent with min and max Z both set to the
            // base height.
            if (UseBaseHeight)
            {
                WorldBBox = new DBoundingBox(Geometry.Extent, BaseHeight, BaseHeight);
            }
            else
            {
                WorldBBox = Geometry.GetBoundingBox();
            }
            // A positive extrusion raises the top and a negative one lowers the bottom. Example:
            // base height 10 with extrusion 5 gives Z 10..15; with -5 it gives 5..10.
            if (ExtrusionHeight > 0)
            {
                WorldBBox.Max.Z += ExtrusionHeight;
            }
            else if (ExtrusionHeight < 0)
            {
                WorldBBox.Min.Z += ExtrusionHeight;
            }
        }
    }
}
