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

	/// <summary>
	/// Draws indexExtent of the raster into span, whose pixel (0, 0) is the extent's start. With more
	/// than one thread, renderers that allow it draw bands of rows side by side.
	/// </summary>
	public void Render(PinnedSpan2D<ARGB> span, IndexExtent indexExtent, int threadCount,
		out bool hasTransparentPixels)
	{
		int partCount = Math.Min(threadCount, indexExtent.Height);
		if (DISABLE_MULTI_THREADING || !SupportsMultiThreading || partCount <= 1)
		{
			renderToBitMap(span, indexExtent, out hasTransparentPixels);
			return;
		}

		int rowsPerPart = (indexExtent.Height + partCount - 1) / partCount;
		bool anyTransparent = false;
		Parallel.For(0, partCount, new ParallelOptions { MaxDegreeOfParallelism = partCount }, part =>
		{
			int firstRow = part * rowsPerPart;
			int lastRow = Math.Min(firstRow + rowsPerPart, indexExtent.Height) - 1;
			if (firstRow > lastRow)
				return;

			var partSpan = span.GetSpan2D(new IndexExtent(0, firstRow, indexExtent.Width - 1, lastRow));
			var partExtent = new IndexExtent(indexExtent.Start.X, indexExtent.Start.Y + firstRow,
				indexExtent.End.X, indexExtent.Start.Y + lastRow);
			renderToBitMap(partSpan, partExtent, out bool partTransparent);
			if (partTransparent)
				Volatile.Write(ref anyTransparent, true);
		});
		hasTransparentPixels = anyTransparent;
	}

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
	/// pixel lines up with one source cell; it has four byte bands, the channels of the ARGB pixels.
	/// </summary>
	public RasterInformation GetRenderedRasterInfo()
		=> new(origRasterInfo.Width, origRasterInfo.Height,
			RasterPixelType.PT_UCHAR, null, 4,
			origRasterInfo.Origin, origRasterInfo.CellSize,
			origRasterInfo.SpatRef);

	protected BaseRasterRender(RasterInformation origRasterInfo)
	{
		this.origRasterInfo = origRasterInfo;
	}
}
