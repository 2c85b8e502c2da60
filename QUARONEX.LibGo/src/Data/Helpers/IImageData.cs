using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Helpers;

/// <summary>
/// Interleaved image pixels in memory: the bands of a pixel lie side by side, rows follow at a row pitch.
/// </summary>
public interface IImageData : IDisposable
{
	nint DataPtr { get; }

	int[] GetBandMapping();

	int GetBandMapping(int bandIndex);

	UnsafeSpan2D<TPixelType> GetSpan2D<TPixelType>() where TPixelType : unmanaged;

	UnsafeSpan3D<TPixelType> GetSpan3D<TPixelType>() where TPixelType : unmanaged;
}
