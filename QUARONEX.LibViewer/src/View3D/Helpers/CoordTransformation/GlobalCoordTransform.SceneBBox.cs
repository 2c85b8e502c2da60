using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.View3D.Helpers.CoordTransformation
{
    public partial class GlobalCoordTransform
    {
        /// <summary>Metres per degree of latitude (and of longitude at the equator) on the WGS84 sphere approximation.</summary>
        private const double MetersPerDegree = 111319.49079327357;

        /// <summary>
        /// Sets the full and the loaded scene box, the clipping flag, the vertical exaggeration and
        /// the spatial reference, and recomputes everything derived from them.
        /// </summary>
        public GlobalTransformChanges SetSceneBBox(DBoundingBox fullWorldBBox, DBoundingBox loadedWorldBBox, bool clipWithLoadedWorldExtent, float exaggeration, ISpatRef spatialReference = null)
        {
            var oldScaleToLocal = ScaleToLocal;
            bool loadedWorldBBoxChanged = !LoadedWorldBBox.Equals(loadedWorldBBox) || ClipWithLoadedWorldExtent != clipWithLoadedWorldExtent;

            FullWorldBBox = fullWorldBBox;
            LoadedWorldBBox = loadedWorldBBox;
            ClipWithLoadedWorldExtent = clipWithLoadedWorldExtent;
            Exaggeration = exaggeration;
            SpatialReference = spatialReference;
            updateDerivedInfo();

            return new GlobalTransformChanges(loadedWorldBBoxChanged, in oldScaleToLocal, ScaleToLocal);
        }

        /// <summary>
        /// Derived values: origin and diagonal of the full box, centre and extent of the loaded box,
        /// world-to-metre scale (degrees of a geographic reference become metres at the loaded
        /// centre; heights are metres) and world-to-local scale (metres with Z times the
        /// exaggeration).
        /// </summary>
        private void updateDerivedInfo()
        {
            WorldOrigin = FullWorldBBox.Min;
            WorldDiagonal = FullWorldBBox.Max - FullWorldBBox.Min;

            LoadedWorldCenter = new DVector3(
                (LoadedWorldBBox.Min.X + LoadedWorldBBox.Max.X) * 0.5,
                (LoadedWorldBBox.Min.Y + LoadedWorldBBox.Max.Y) * 0.5,
                (LoadedWorldBBox.Min.Z + LoadedWorldBBox.Max.Z) * 0.5);
            LoadedWorldExtent = new Extent(LoadedWorldBBox.Min.getVec2(), LoadedWorldBBox.Max.getVec2());
            LoadedWorldExtentMaxLen = Math.Max(LoadedWorldExtent.Width, LoadedWorldExtent.Height);
            LoadedWorldExtentAspectRatio = (float)(LoadedWorldExtent.Height / LoadedWorldExtent.Width);

            WorldIsMetric = SpatialReference == null || !SpatialReference.IsGeographic();
            if (WorldIsMetric)
            {
                GeographicCenter = DVector2.Zero;
                ScaleToMeter = new DVector3(1);
            }
            else
            {
                GeographicCenter = LoadedWorldCenter.getVec2();
                var metersPerDegreeX = MetersPerDegree * Math.Cos(GeographicCenter.Y * Math.PI / 180);
                ScaleToMeter = new DVector3(metersPerDegreeX, MetersPerDegree, 1);
            }

            ScaleToLocal = new DVector3(ScaleToMeter.X, ScaleToMeter.Y, ScaleToMeter.Z * Exaggeration);
            LoadedLocalExtentMaxLen = (float)Math.Max(LoadedWorldExtent.Width * ScaleToLocal.X, LoadedWorldExtent.Height * ScaleToLocal.Y);
            LoadedLocalExtentMaxLenThousands = LoadedLocalExtentMaxLen / 1000f;
        }
    }
}
