/*
 * Names the image decoder kinds with fixed codes, where 12 to 14 are unassigned, and defines a
 * decoder that turns raw bytes of a known width and height into image data, with a mapping for
 * each band index.
 */
using System;


#nullable enable
namespace QUARONEX.LibGo.Data.Helpers {

	public enum ImageDecoderType {
		Gdi = 1,
		DirectXTex = 2,
		WebP = 3,
		FreeImage = 4,
		GDAL = 5,
		ImageSharp = 6,
		SkiaSharp = 7,
		Imagery = 8,
		Jpeg = 9,
		Png = 10,
		Bmp = 11,
		JpegEx = 15
	}

	public interface IImageDecoder {
		int BandCount {
			get;
		}

		int GetBandMapping(int bandIndex);

		ImageData LoadImageDataFromBytes(Memory<byte> bytes, int width, int height);
	}

}
