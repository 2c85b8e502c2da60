/*
 * Manages cached OGR geocoding sessions keyed by their option list, and turns pipe-separated query
 * strings into layers over the results. GetGeocodingSession parses a connection into options and
 * reuses an open session with the same key or creates one; the caller releases it with
 * ReleaseLayerSource, as the info source does. Geocode runs a forward or reverse lookup and wraps
 * a non-null result in an OgrGeocodingLayer, adding one to usedCount, which the layer gives back
 * when disposed. ReleaseInternals disposes the native session at most once.
 */
using System;
using System.Text;
using OSGeo.OGR;
using OSGeo.GDAL;



namespace QUARONEX.LibGo.Data.GDAL.Feature
{
    public class OgrGeocodingSession : OgrLayerSource
    {
        /// <summary>
        /// Owned by this source and disposed in ReleaseInternals, which nulls it so a second
        /// release does nothing.
        /// </summary>
        private GeocodingSession session;
        /// <summary>
        /// Key such as "Geocoding|a|b"; the same options in a different order produce another
        /// session.
        /// </summary>
        private static string getKey(string[] options)
        {
            var sb = new StringBuilder();
            sb.Append("Geocoding");
            if (options != null)
            {
                foreach (var o in options)
                {
                    sb.Append('|');
                    sb.Append(o);
                }
            }
            return sb.ToString();
        }

        public static OgrGeocodingSession GetGeocodingSession(string connection)
        {
            string[] options = null;

            if (connection != null)
            {
                // The "Geocoding" prefix is optional, and the remainder is split on "|" into
                // session options, with empty entries dropped.
                if (connection.StartsWith("Geocoding", StringComparison.InvariantCultureIgnoreCase))
                {
                    connection = connection.Remove(0, "Geocoding".Length);
                }
                // For example "Geocoding|A=1||B=2" becomes "|A=1||B=2", then ["A=1","B=2"] with
                // key "Geocoding|A=1|B=2". A null connection leaves options null and gives the key
                // "Geocoding".
                options = connection.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
            }

            var key = getKey(options);

            if (TryGetOpenConnection(key, out var layerSource))
            {
                if (layerSource is OgrGeocodingSession ogrDataSet)
                {
                    return ogrDataSet;
                }
                // A cached entry of another type under the same key is released, and a new session
                // replaces it.
                layerSource.ReleaseLayerSource();
            }

            var session = Ogr.GeocodeCreateSession(options);

            // The connection is stored without its prefix. The arguments after "Geocoding" give
            // update 0 and keepOpen true, in the positions OgrDataSource uses for its base call.
            return new OgrGeocodingSession(connection, key, session);
        }

        internal OgrGeocodingSession(string connection, string key, GeocodingSession session)
            : base(connection, key, "Geocoding", 0, true, false)
        {
            this.session = session;
        }

        protected override void ReleaseInternals()
        {
            if (session != null)
            {
                session.Dispose();
                session = null;
            }
        }

        public OgrGeocodingLayer Geocode(string name, string fullQueryWithOptions)
        {
            string query = null;
            string[] layerOptions = null;

            OSGeo.OGR.Layer layer;

            string[] options = null;
            // "Reverse|lat|lng|opts..." gives a reverse lookup, with invariant-culture numbers
            // such as "52.5|13.4"; fewer than two values throw.
            if (fullQueryWithOptions.StartsWith("Reverse|", StringComparison.InvariantCultureIgnoreCase))
            {
                options = fullQueryWithOptions.Remove(0, "Reverse|".Length).Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                var lat = double.Parse(options[0], System.Globalization.CultureInfo.InvariantCulture);
                var lng = double.Parse(options[1], System.Globalization.CultureInfo.InvariantCulture);
                if (options.Length > 2)
                {
                    layerOptions = new string[options.Length - 2];
                    // For example "Reverse|52.5|13.4|LIMIT=1" gives layerOptions ["LIMIT=1"]; with
                    // exactly two values layerOptions stays null.
                    Array.Copy(options, 2, layerOptions, 0, layerOptions.Length);
                }
                layer = session.GeocodeReverse(lat, lng, layerOptions);
            }
            else
            {
                // Otherwise the first part is the query and the rest are layer options; an empty
                // query string leaves query null.
                options = fullQueryWithOptions.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                if (options.Length > 0)
                {
                    query = options[0];
                    // For example "Berlin|LIMIT=5" gives query "Berlin" and layerOptions
                    // ["LIMIT=5"]. A bare query gives an empty layerOptions array rather than
                    // null.
                    layerOptions = new string[options.Length - 1];
                    Array.Copy(options, 1, layerOptions, 0, layerOptions.Length);
                }
                layer = session.Geocode(query, null, layerOptions);
            }

            OgrGeocodingLayer ogrLayer = null;

            // A null result returns null and takes no session reference.
            if (layer != null)
            {
                ogrLayer = new OgrGeocodingLayer(this, layer, name, fullQueryWithOptions);
                // This increment is paired with the release in OgrGeocodingLayer.Dispose. The
                // layer keeps the full query string, options included, as its query name.
                usedCount++;
            }

            return ogrLayer;
        }
    }
}
