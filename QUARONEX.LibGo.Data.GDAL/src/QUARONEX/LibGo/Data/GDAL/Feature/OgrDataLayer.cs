/*
 * Wraps an OGR layer taken from a data source. When the layer is disposed, it also releases its
 * hold on that source. Feature enumeration uses an interleaved reader when the source driver is
 * OSM, and the base reader otherwise.
 */
using System;
using System.Collections.Generic;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using Microsoft.Extensions.Logging;
using OSGeo.OGR;
using OSGeo.OSR;

namespace QUARONEX.LibGo.Data.GDAL.Feature;

public class OgrDataLayer : OgrLayer
{
    internal OgrDataLayer(OgrLayerSource ds, Layer layer, string tableName, string tableQuery) : base(ds, layer, tableName, tableQuery) { }

    protected override void Dispose(bool disposing)
    {
        // Setting layer to null makes a second Dispose a no-op, so the layer source is released
        // only once per layer.
        if (disposing && layer != null)
        {
            layer.Dispose();
            layer = null;
            LayerSource.ReleaseLayerSource();
        }
    }

    public override IEnumerable<OSGeo.OGR.Feature> GetFeatureEnumerable(ProcessInfo processInfo, string logPrefix)
    {
        // The driver name is compared without regard to case, so "osm" also takes the interleaved
        // path.
        if ("OSM".Equals(LayerSource.DriverName, StringComparison.InvariantCultureIgnoreCase))
        {
            return GetInterleavedFeatureEnumerable(processInfo, this, logPrefix);
        }
        else
        {
            return base.GetFeatureEnumerable(processInfo, logPrefix);
        }
    }
}
