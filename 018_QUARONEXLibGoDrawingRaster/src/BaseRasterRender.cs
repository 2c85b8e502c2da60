using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Drawing.Raster;

public abstract class BaseRasterRender : IDisposable
{
	private const bool DISABLE_MULTI_THREADING = false;

	protected readonly RasterInformation origRasterInfo;

	public abstract bool SupportsMultiThreading { get; }
	protected abstract void renderToBitMap(PinnedSpan2D<ARGB> span,
		IndexExtent indexExtent,
		out bool hasTransparentPixels);

    public virtual bool IsAlphaPremultiplied => false;

    public MinMax? MinMax
	{
		get;
		protected set;
	}

    /// <summary>
    /// By default every value maps to all-zero channels, which is fully transparent.
    /// </summary>
    public virtual ColorValue GetColor(double val) => new(0, 0, 0, 0);


    public virtual MinMax? GetUsedMinMax() => MinMax;


	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

    protected virtual void Dispose(bool disposing)
	{
	}

	/// <summary>
	/// Output keeps the source size, origin, cell size and spatial reference, so each rendered
	/// pixel lines up with one source cell; it has four bands.
	/// </summary>
	public RasterInformation GetRenderedRasterInfo()
		=> new(origRasterInfo.Width, origRasterInfo.Height,
			RasterPixelType.PT_FLOAT, null, 4,
			origRasterInfo.Origin, origRasterInfo.CellSize,
			origRasterInfo.SpatRef);

	protected BaseRasterRender(RasterInformation origRasterInfo)
	{
		this.origRasterInfo = origRasterInfo;
	}
}
