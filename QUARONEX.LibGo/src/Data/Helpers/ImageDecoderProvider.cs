using System.Numerics;

namespace QUARONEX.LibGo.Data.Helpers;

/// <summary>
/// Hands out image decoders for tiles of one pixel type; registered with
/// <see cref="ImageDecoderProviderManager"/>.
/// </summary>
public abstract class ImageDecoderProvider
{
	public int Priority { get; }

	protected ImageDecoderProvider(int priority)
	{
		Priority = priority;
	}

	/// <summary>
	/// A decoder for bandCount bands of TPixelType, or null when this provider does not decode that
	/// type (null type: any), band count or image format (a MIME type such as "image/png", or null).
	/// </summary>
	public abstract IImageDecoder? GetImageDecoder<TPixelType>(ImageDecoderType? type, int bandCount, string? imageFormat)
		where TPixelType : unmanaged, IBinaryNumber<TPixelType>;
}
