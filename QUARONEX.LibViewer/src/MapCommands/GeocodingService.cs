using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibViewer.MapCommands
{
    /// <summary>
    /// One online geocoding service, reached through the "Geocoding|option=value|..." connection
    /// of the geocoding feature table loader.
    /// </summary>
    public class GeocodingService
    {
        public readonly string ServiceName;
        public readonly string Connection;

        public GeocodingService(string serviceName, string connection)
        {
            ServiceName = serviceName;
            Connection = connection;
        }

        /// <summary>
        /// The places the service finds for searchText as a table named layerName, in spatRef;
        /// without a spatial reference the result's own is taken and handed back for the next
        /// search. Null when nothing is found.
        /// </summary>
        public FeatureTable PerformSearch(string layerName, string searchText, ref ISpatRef spatRef)
        {
            var table = FeatureTableLoader.CreateLoader(Connection, layerName, searchText).OpenExisting(ProcessInfo.NoDialog, spatRef);
            if (table != null)
                spatRef ??= table.DestSpatRef;
            return table;
        }
    }
}
