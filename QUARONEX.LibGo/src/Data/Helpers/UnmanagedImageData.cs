/*
 * Wraps one pinned native buffer of interleaved pixels. Each pixel holds all mapped bands side by
 * side, and rows start rowPitch bytes apart. Either constructor sets the layout and DataPtr, and
 * the span getters view the buffer through DataPtr once the pixel type matches the element size.
 * Dispose and the finalizer both release the memory through FreeMemory.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;

namespace QUARONEX.LibGo.Data.Helpers;

public sealed partial class UnmanagedImageData : IImageData
{
	private PinnedData? pinnedData;
	private readonly int[] bandMapping;
	private readonly int bandCount;
	private readonly int width, height;
	private readonly int elementSize;
	private readonly long rowPitch;

	public nint DataPtr { get; private set; }

	public static unsafe UnmanagedImageData Create<TPixelType>(int[] bandMapping, int width, int height,
		long rowPitch = -1, long totalBytes = -1)
		where TPixelType : unmanaged
	{
		return new UnmanagedImageData(bandMapping, width, height, sizeof(TPixelType), rowPitch, totalBytes);
	}

	/// <summary>
	/// A negative rowPitch means tightly packed rows, and a negative totalBytes means height rows
	/// of rowPitch bytes. For example, width 100 with 3 bands of 2 bytes gives elementSize 6,
	/// rowPitch 600 and 600 * height bytes.
	/// </summary>
	public UnmanagedImageData(int[] bandMapping, int width, int height, int sizePerBandElement, long rowPitch = -1,
		long totalBytes = -1)
	{
		this.bandMapping = bandMapping;
		bandCount = bandMapping.Length;
		this.width = width;
		this.height = height;
		elementSize = bandCount * sizePerBandElement;
		this.rowPitch = rowPitch;
		if (this.rowPitch < 0)
			this.rowPitch = (long)this.width * elementSize;
		if (totalBytes < 0)
			totalBytes = this.height * this.rowPitch;

		// The buffer is not zeroed, so pixels hold arbitrary bytes until they are written.
		pinnedData = PinnedAllocator.Allocate<byte>(totalBytes, zero: false, mode: PinnedAllocatorMode.Native);
		DataPtr = pinnedData.Pointer;
	}

	/// <summary>
	/// Uses the given buffer and rowPitch as they are, with no defaults applied.
	/// </summary>
	public UnmanagedImageData(int[] bandMapping, int width, int height, int sizePerBandElement,
		long rowPitch, PinnedData pinnedData)
	{
		this.bandMapping = bandMapping;
		bandCount = bandMapping.Length;
		this.width = width;
		this.height = height;
		elementSize = bandCount * sizePerBandElement;
		this.rowPitch = rowPitch;
		this.pinnedData = pinnedData;
		DataPtr = pinnedData.Pointer;
	}

	public int[] GetBandMapping()
	{
		return bandMapping;
	}

	public int GetBandMapping(int bandIndex)
	{
		return bandMapping[bandIndex];
	}

	public unsafe UnsafeSpan2D<TPixelType> GetSpan2D<TPixelType>() where TPixelType : unmanaged
	{
		// The pixel type must cover all bands at once, such as a 3-byte struct for three byte
		// bands.
		if (sizeof(TPixelType) != elementSize)
			throw new Exception("TPixelSize does not match elementSize.");

		return new UnsafeSpan2D<TPixelType>(DataPtr, width, height, rowPitch, this);
	}

	public unsafe UnsafeSpan3D<TPixelType> GetSpan3D<TPixelType>() where TPixelType : unmanaged
	{
		if (sizeof(TPixelType) * bandCount != elementSize)
			throw new Exception("TPixelSize*bandCount does not match element size.");

		return new UnsafeSpan3D<TPixelType>(DataPtr, bandCount, width, height, elementSize, rowPitch, this);
	}

	~UnmanagedImageData()
	{
		FreeMemory();
	}

	public void Dispose()
	{
		FreeMemory();
		GC.SuppressFinalize(this);
	}
}
