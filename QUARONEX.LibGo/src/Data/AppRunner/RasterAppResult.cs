namespace QUARONEX.LibGo.Data.AppRunner;

using QUARONEX.LibGo.AppRunner;
using QUARONEX.LibGo.Data.Raster;

/// <summary> A result of a Raster creating app. </summary>
public class RasterAppResult : AppResult
{
    /// <summary> Gets or sets the Raster. </summary>
    /// <value> The Raster. </value>
    public EventualRaster Raster { get; set; }

    /// <summary> Releases the unmanaged resources used by this object and optionally releases the managed
    ///  resources. </summary>
    /// <param name="disposing"> True to release both managed and unmanaged resources; false to release
    ///  only unmanaged resources. </param>
    protected override void Dispose(bool disposing)
    {
        // The raster is owned by this result and is disposed with it only on explicit disposal.
        base.Dispose(disposing);
        if (disposing)
        {
            Raster?.Dispose();
        }
    }
}
