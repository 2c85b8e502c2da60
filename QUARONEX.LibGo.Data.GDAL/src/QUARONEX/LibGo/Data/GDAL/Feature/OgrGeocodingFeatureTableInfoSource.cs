/*
 * Presents a geocoding connection as a feature-table source that has no listed tables and answers
 * only queries. GetQueryTableInfo gets a session for the connection, geocodes the name and query,
 * and reads the table info from the resulting layer. Nested finally blocks dispose that layer and
 * release the session even if reading throws. A null geocoding result gives null.
 */
using System;
using System.Buffers.Binary;

using QUARONEX.LibGo.Data.Feature;

namespace QUARONEX.LibGo.Data.GDAL.Feature
{
    public class OgrGeocodingFeatureTableInfoSource : IFeatureTableInfoSource
    {
        public string Connection { get; }

        #region IFeatureTableInfoSource Members

        /// <summary>
        /// Index- and name-based access throws NotSupportedException, and GetTableNames returns
        /// null rather than an empty array.
        /// </summary>
        public int TableCount => 0;

        public string GetTableName(int idx)
        {
			throw new NotSupportedException();
		}

		public string[] GetTableNames()
		{
			return null;
        }

        public FeatureTableInfo GetTableInfo(int idx)
        {
			throw new NotSupportedException();
		}

        public FeatureTableInfo GetTableInfoByName(string tableName)
        {
			throw new NotSupportedException();
		}

        public bool SupportsQuery => true;

        public FeatureTableInfo GetQueryTableInfo(string name, string query)
        {
			var dss = OgrGeocodingSession.GetGeocodingSession(Connection);
            try
            {
                var dl = dss.Geocode(name, query);
                if (dl == null)
                    return null;
                try
                {
                    return dl.GetFeatureTableInfo();
                }
                finally
                {
                    dl.Dispose();
                }
            }
            finally
            {
                dss.ReleaseLayerSource();
            }
        }
        #endregion

        #region Constructor

        public OgrGeocodingFeatureTableInfoSource(string connection)
        {
            Connection = connection;
        }
        #endregion
    }
}
