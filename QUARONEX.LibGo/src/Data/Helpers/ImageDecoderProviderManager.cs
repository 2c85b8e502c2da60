using System.Numerics;

namespace QUARONEX.LibGo.Data.Helpers;

/// <summary>
/// The registered image decoder providers; lower Priority values are asked first.
/// </summary>
public static class ImageDecoderProviderManager
{
	private static ImageDecoderProvider[] providers = Array.Empty<ImageDecoderProvider>();
	private static readonly object providersLock = new object();

	public static void AddProvider(ImageDecoderProvider provider)
	{
		lock (providersLock)
		{
			var list = new List<ImageDecoderProvider>(providers) { provider };
			list.Sort((a, b) => a.Priority.CompareTo(b.Priority));
			providers = list.ToArray();
		}
	}

	/// <summary>
	/// The first decoder a provider hands out for the type (null: any), band count and image format,
	/// or null when no provider decodes them.
	/// </summary>
	public static IImageDecoder? GetImageDecoder<TPixelType>(ImageDecoderType? type, int bandCount, string? imageFormat = null)
		where TPixelType : unmanaged, IBinaryNumber<TPixelType>
	{
		foreach (var provider in providers)
		{
			var decoder = provider.GetImageDecoder<TPixelType>(type, bandCount, imageFormat);
			if (decoder != null)
				return decoder;
		}
		return null;
	}

	public static IImageDecoder? GetImageDecoder<TPixelType>(int bandCount)
		where TPixelType : unmanaged, IBinaryNumber<TPixelType>
		=> GetImageDecoder<TPixelType>(null, bandCount);
}
