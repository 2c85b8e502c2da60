using System;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Processing.Correlator
{
    /// <summary>
    /// Identifies the raster behind an eventual raster, so copies of one eventual raster share one
    /// key: the full path of a raster with a file, else the loaded raster itself.
    /// </summary>
    public readonly struct EventualRasterIdentity : IEquatable<EventualRasterIdentity>
    {
        private readonly object identity;

        public EventualRasterIdentity(EventuallyShared<DataRaster> raster)
        {
            identity = string.IsNullOrEmpty(raster.Path) ? raster.Get() : System.IO.Path.GetFullPath(raster.Path);
        }

        public bool Equals(EventualRasterIdentity other) => Equals(identity, other.identity);

        public override bool Equals(object obj) => obj is EventualRasterIdentity other && Equals(other);

        public override int GetHashCode() => identity.GetHashCode();
    }
}
