/*
 * Writes a GPX file at filePath holding three layers, named waypoints, tracks and routes, and
 * fills them from the rows passed in. Each layer is created in WGS84 and wrapped in a new
 * FeatureTable through a GDALFeatureTableUpdater that also receives destSpatRef. Rows are then
 * inserted per table inside a StartEditing/StopEditing pair. The data source is released in a
 * finally block, so it is released whether or not any step fails.
 */
using System.Collections.Generic;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibGo.Data.GDAL.Feature;

public class GDALGpxDatasetCreator : IGpxDatasetCreator
{
    public int Priority { get; }

    public GDALGpxDatasetCreator(int priority = 1000)
    {
        Priority = priority;
    }

    /// <summary>
    /// Any of the three row sequences may be null, and that layer is then left empty. An empty
    /// sequence still opens and closes an edit session but writes no rows.
    /// </summary>
    public void CreateNewGpxDataset(string filePath, ISpatRef destSpatRef, IEnumerable<FeatureRow>? waypoints, IEnumerable<FeatureRow>? tracks, IEnumerable<FeatureRow>? routes)
    {
        var ds = OgrDataSource.CreateDataSource(filePath);
        try
        {
            // One capability set is shared by all three tables because they all belong to the same
            // new file.
            var fileTableCaps = new FeatureTableCaps(true, true, true, false, false);
            using var wpLayer = ds.CreateLayer("waypoints", GeometryType.Point, true, SpatRefHelpers.GcsWgs84, null);
            var wpTable = new FeatureTable();
            new GDALFeatureTableUpdater<FeatureTable>(ProcessInfo.NoDialog, wpTable, GDALFeatureTableLoader.Create(filePath, "waypoints"), wpLayer, false, fileTableCaps, GeometryType.Point, true, false, false,
                SpatRefHelpers.GcsWgs84, destSpatRef);
            using var trkLayer = ds.CreateLayer("tracks", GeometryType.Polyline, true, SpatRefHelpers.GcsWgs84, null);
            var trkTable = new FeatureTable();
            new GDALFeatureTableUpdater<FeatureTable>(ProcessInfo.NoDialog, trkTable, GDALFeatureTableLoader.Create(filePath, "tracks"), trkLayer, false, fileTableCaps, GeometryType.Polyline, true, false, false,
                SpatRefHelpers.GcsWgs84, destSpatRef);
            // In GDAL's GPX driver, FORCE_GPX_ROUTE=YES makes line geometries be written as route
            // elements instead of track elements. This is the only thing that separates the routes
            // layer from the tracks layer, since both are Polyline.
            var creationOptions = StringOptions.AddIfNew(null, "FORCE_GPX_ROUTE", "YES");
            var ftCreationOptions = new FeatureTableCreationOptions(false, null, creationOptions);
            using var rtLayer = ds.CreateLayer("routes", GeometryType.Polyline, true, SpatRefHelpers.GcsWgs84, ftCreationOptions);
            var rtTable = new FeatureTable();
            new GDALFeatureTableUpdater<FeatureTable>(ProcessInfo.NoDialog, rtTable, GDALFeatureTableLoader.Create(filePath, "routes"), rtLayer, false, fileTableCaps, GeometryType.Polyline, true, false, false,
                SpatRefHelpers.GcsWgs84, destSpatRef);
            if (waypoints != null)
            {
                wpTable.StartEditing();
                foreach (var wpRow in waypoints)
                {
                    FeatureTableHelpers.InsertFeature(wpRow, wpTable, false);
                }
                wpTable.StopEditing(ProcessInfo.NoDialog, true);
            }
            if (routes != null)
            {
                rtTable.StartEditing();
                foreach (var rtRow in routes)
                {
                    // Routes pass true as the last InsertFeature argument, while waypoints and
                    // tracks pass false.
                    FeatureTableHelpers.InsertFeature(rtRow, rtTable, true);
                }
                rtTable.StopEditing(ProcessInfo.NoDialog, true);
            }
            if (tracks != null)
            {
                trkTable.StartEditing();
                foreach (var trcRow in tracks)
                {
                    FeatureTableHelpers.InsertFeature(trcRow, trkTable, false);
                }
                trkTable.StopEditing(ProcessInfo.NoDialog, true);
            }
        }
        finally
        {
            // The using declarations end with the try block, so all three layers are disposed
            // before the data source is released here.
            ds.ReleaseLayerSource();
        }
    }
}
