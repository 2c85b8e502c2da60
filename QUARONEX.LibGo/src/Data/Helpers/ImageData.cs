using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Data.Helpers;

/// <summary>
/// Pixels an image decoder produced: Size pixels of DataBandCount interleaved band elements of
/// SizePerBandElement bytes each, in PinnedData. Strides are counted in band elements: PixelStride.X
/// from one pixel to the next, PixelStride.Y from one row to the next, BandStride from one band to
/// the next. BandMapping gives, per requested band, its index among the decoded bands. The holder
/// disposes PinnedData.
/// </summary>
public sealed class ImageData
{
	public int DataBandCount { get; }
	public int SizePerBandElement { get; }
	public int[] BandMapping { get; }
	public Index2 Size { get; }
	public LongIndex2 PixelStride { get; }
	public long BandStride { get; }
	public PinnedData? PinnedData { get; }

	public ImageData(int dataBandCount, int sizePerBandElement, int[] bandMapping, Index2 size, LongIndex2 pixelStride,
		long bandStride, PinnedData? pinnedData)
	{
		DataBandCount = dataBandCount;
		SizePerBandElement = sizePerBandElement;
		BandMapping = bandMapping;
		Size = size;
		PixelStride = pixelStride;
		BandStride = bandStride;
		PinnedData = pinnedData;
	}
}
