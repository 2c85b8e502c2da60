/*
 * Wraps an OGR layer from a geocoding source. Disposing it frees the OGR layer and releases the
 * source it was built from, and it reports no working-unit filter support.
 */
using OSGeo.GDAL;
using OSGeo.OGR;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.GDAL.Helpers;
using QUARONEX.LibGo.Helpers;

using Feature = OSGeo.OGR.Feature;
using FieldType = OSGeo.OGR.OGRFieldType;

namespace QUARONEX.LibGo.Data.GDAL.Feature
{
    public class OgrGeocodingLayer : OgrLayer
    {
        #region Implementation

        internal OgrGeocodingLayer(OgrLayerSource ds, Layer layer, string tableName, string queryName)
            : base(ds, layer, tableName, queryName)
        {
        }
        #endregion
        #region IFeatureTableLayer Members

        protected override void Dispose(bool disposing)
        {
            // Clearing layer makes a second Dispose skip both the dispose and the
            // ReleaseLayerSource call, so the source is released at most once.
            if (disposing && layer != null)
            {
                layer.Dispose();
                layer = null;
                LayerSource.ReleaseLayerSource();
            }
        }

        public override bool SupportsWorkingUnitFilter => false;

        #endregion
    }
}
