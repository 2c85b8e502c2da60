using System;

namespace QUARONEX.LibGo.Data.GDAL
{
    /// <summary>
    /// A managed wrapper of a native GDAL/OGR object. IsOwned tells whether Dispose frees the
    /// native object or only lets go of a handle that belongs to another owner.
    /// </summary>
    public interface IGdalObject : IDisposable
    {
        bool IsOwned { get; }
    }
}
