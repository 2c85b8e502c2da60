/*
 * Bundles a raster sub-dataset's connection, name and optional open options into read-only fields.
 * openOptions defaults to null, and the array is stored as passed.
 */
using System.Collections.Immutable;

namespace QUARONEX.LibGo.Data.Raster
{
    public sealed class RasterSubDataset
    {
        public readonly string Connection;
        public readonly string[] OpenOptions;
        public readonly string Name;

        public RasterSubDataset(string connection, string name, string[] openOptions = null)
        {
            Connection = connection;
            Name = name;
            OpenOptions = openOptions;
        }
    }
}
