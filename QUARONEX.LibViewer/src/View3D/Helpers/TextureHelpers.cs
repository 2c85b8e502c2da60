/*
 * Creates immutable Direct3D 11 shader-resource textures and returns them wrapped in
 * ShaderResourceView. Array, span, pointer and bitmap inputs are described as a single DirectXTex
 * image over the caller's memory. Every 1D and 2D path ends in createTexture, which applies the
 * optional load flags, mipmaps and compression, estimates the size and creates the texture under
 * the device lock. The caller's memory only has to stay valid until the call returns.
 */
using System;
using System.Buffers;
using System.Runtime.InteropServices;
using DirectXTexNet;
using QUARONEX.LibGo.Data.DirectXTex;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using Vortice.Direct3D;
using Vortice.Direct3D11;
using Vortice.DXGI;
using D3D11 = Vortice.Direct3D11.D3D11;

using Image = DirectXTexNet.Image;
namespace QUARONEX.LibViewer.View3D.Helpers;

public static class TextureHelpers
{
	/// <summary>
	/// This moves End and keeps Start; for Start 5 and Width 10, (10 + 3) / 4 * 4 is 12, so End
	/// becomes 5 + 12 - 1 = 16.
	/// </summary>
	public static void MakeMultipleOfFour(ref IndexExtent indexExtent)
	{
		indexExtent.End.X = indexExtent.Start.X + (indexExtent.Width + 3) / 4 * 4 - 1;
		indexExtent.End.Y = indexExtent.Start.Y + (indexExtent.Height + 3) / 4 * 4 - 1;
	}

	public static ShaderResourceView<ID3D11Texture1D> createTexture1D<T>(ID3D11Device device, T[] tdata, int width, Format format, TextureOptions textureOptions, out int sizeInBytes)
	{
		// Pinning only for this call is enough, because the texture is created before the call
		// returns.
		var handle = GCHandle.Alloc(tdata, GCHandleType.Pinned);
		try
		{
			return createTexture1D(device, handle.AddrOfPinnedObject(), width, format, textureOptions, out sizeInBytes);
		}
		finally
		{
			handle.Free();
		}
	}

	public static ShaderResourceView<ID3D11Texture1D> createTexture1D(ID3D11Device device, IntPtr ptr, int width, Format format, TextureOptions textureOptions, out int sizeInBytes)
	{
		var dxgi_FORMAT = (DXGI_FORMAT)format;
		// Rows are taken as tightly packed, so width 256 in a 32-bit format gives 1024 bytes; the
		// slice pitch is the same because there is one row.
		long rowPitch = width * (long)TexHelper.Instance.BitsPerPixel(dxgi_FORMAT) / 8L;
		var slicePitch = rowPitch;
		var image = new Image(width, 1, dxgi_FORMAT, rowPitch, slicePitch, ptr, null);
		var x = new TexMetadata(width, 1, 1, 1, 1, TEX_MISC_FLAG.NONE, TEX_MISC_FLAG2.NONE, dxgi_FORMAT, TEX_DIMENSION.TEXTURE1D);
		using var scratchImage = TexHelper.Instance.InitializeTemporary([image], x);
		return createTexture1D(device, scratchImage, textureOptions, out sizeInBytes);
	}

	public static ShaderResourceView<ID3D11Texture1D> createTexture1D(ID3D11Device device, ScratchImage scratchImage, TextureOptions textureOptions, out int sizeInBytes)
	{
		// Disposing the local texture wrapper leaves the view's own reference to the resource, so
		// the returned view keeps the texture alive.
		using var texture = new ID3D11Texture1D(createTexture(device, scratchImage, textureOptions, out sizeInBytes, out _, out _));
		return new ShaderResourceView<ID3D11Texture1D>(device, texture);
	}

	public static ShaderResourceView<ID3D11Texture2D> createTransparentTexture2D(ID3D11Device device, int width = 1, int height = 1)
	{
		return createConstantTexture2D(device, new RGBA(0, 0, 0, 0), width, height);
	}

	public static ShaderResourceView<ID3D11Texture2D> createConstantTexture2D(ID3D11Device device, RGBA color, int width, int height)
	{
		using var scratchImage = TexHelper.Instance.Initialize2D(DXGI_FORMAT.R8G8B8A8_UNORM, width, height, 1, 1);
		var imageCount = scratchImage.GetImageCount();
		for (var i = 0; i < imageCount; i++)
		{
			var subSpan = scratchImage.GetImage(i).GetPinnedSpan2D<RGBA>();
			subSpan.SetAll(color);
		}

		return createTexture2D(device, scratchImage, TextureOptions.SimpleForceSRGB, out _, out _, out _);
	}

	public static ShaderResourceView<ID3D11Texture2D> createConstantTextureCube(ID3D11Device device, RGBA color, int width, int height)
	{
		using var scratchImage = TexHelper.Instance.InitializeCube(DXGI_FORMAT.R8G8B8A8_UNORM, width, height, 1, 1);
		// A cube scratch image holds one image per face, so the loop paints every face the same
		// colour.
		var imageCount = scratchImage.GetImageCount();
		for (var i = 0; i < imageCount; i++)
		{
			var subSpan = scratchImage.GetImage(i).GetPinnedSpan2D<RGBA>();
			subSpan.SetAll(color);
		}

		return createTexture2D(device, scratchImage, TextureOptions.SimpleForceSRGB, out _, out _, out _);
	}

	public static ShaderResourceView<ID3D11Texture2D> createTextureCube(ID3D11Device device, string[] files, TextureOptions textureOptions, out int sizeInBytes)
	{
		// The files become the cube's array slices in order, and the first file's size and format
		// are used for all six, so the files must match.
		if (files.Length != 6)
		{
			throw new ArgumentException("exactly 6 images required for texture cube");
		}

		var scratchImages = new ScratchImage[files.Length];
		var images = new Image[files.Length];
		try
		{
			for (var i = 0; i < scratchImages.Length; i++)
			{
				scratchImages[i] = TexHelper.Instance.LoadFromFile(files[i]);
				images[i] = scratchImages[i].GetImage(0);
			}

			var image = images[0];
			var texMetadata = new TexMetadata(image.Width, image.Height, 1, images.Length, 1, TEX_MISC_FLAG.TEXTURECUBE, TEX_MISC_FLAG2.NONE, image.Format, TEX_DIMENSION.TEXTURE2D);
			// The loaded scratch images own the pixels these images point to, so they are disposed
			// in the finally block only after the texture exists; entries left null by a failed
			// load are skipped.
			using var scratchImage = TexHelper.Instance.InitializeTemporary(images, texMetadata);
			return createTexture2D(device, scratchImage, textureOptions, out sizeInBytes, out _, out _);
		}
		finally
		{
			scratchImages.ForEach(delegate (ScratchImage scratch)
			{
				scratch?.Dispose();
			});
		}
	}

	public static ShaderResourceView<ID3D11Texture2D> createTexture2D(ID3D11Device device, System.Drawing.Bitmap bmp, TextureOptions textureOptions, out int sizeInBytes)
	{
		// Format32bppArgb is stored as blue, green, red and alpha bytes, which matches B8G8R8A8;
		// the bits stay locked until the texture exists.
		var bitmapData = bmp.LockBits(new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
		try
		{
			return createTexture2D(device, bitmapData.Scan0, bitmapData.Width, bitmapData.Height, Format.B8G8R8A8_UNorm, bitmapData.Stride, textureOptions, out sizeInBytes);
		}
		finally
		{
			bmp.UnlockBits(bitmapData);
		}
	}

	public static unsafe ShaderResourceView<ID3D11Texture2D> createTexture2D<T>(ID3D11Device device, Span<T> tdata, int width, int height, Format format, TextureOptions textureOptions, out int sizeInBytes) where T : unmanaged
	{
		fixed (T* ptr = tdata)
		{
			return createTexture2D(device, (nint)ptr, width, height, format, -1L, textureOptions, out sizeInBytes);
		}
	}

	public static ShaderResourceView<ID3D11Texture2D> createTexture2D(ID3D11Device device, IntPtr ptr, int width, int height, Format format, long rowPitch, TextureOptions textureOptions, out int sizeInBytes)
	{
		var dxgi_FORMAT = (DXGI_FORMAT)format;
		// A non-positive pitch is replaced by a packed one: 100 pixels of a 32-bit format give 400
		// bytes, and a height of 50 gives a slice pitch of 20000.
		if (rowPitch <= 0)
		{
			rowPitch = width * (long)TexHelper.Instance.BitsPerPixel(dxgi_FORMAT) / 8L;
		}

		var slicePitch = rowPitch * height;
		var image = new Image(width, height, dxgi_FORMAT, rowPitch, slicePitch, ptr, null);
		var x = new TexMetadata(width, height, 1, 1, 1, TEX_MISC_FLAG.NONE, TEX_MISC_FLAG2.NONE, dxgi_FORMAT, TEX_DIMENSION.TEXTURE2D);
		using var scratchImage = TexHelper.Instance.InitializeTemporary([image], x);
		return createTexture2D(device, scratchImage, textureOptions, out sizeInBytes, out _, out _);
	}

	public static ShaderResourceView<ID3D11Texture2D> createTexture2D(ID3D11Device device, ScratchImage scratchImage, TextureOptions textureOptions, out int sizeInBytes, out int width, out int height)
	{
		using var texture = new ID3D11Texture2D(createTexture(device, scratchImage, textureOptions, out sizeInBytes, out width, out height));
		return new ShaderResourceView<ID3D11Texture2D>(device, texture);
	}

	private static IntPtr createTexture(ID3D11Device device, ScratchImage scratchImage, TextureOptions textureOptions, out int sizeInBytes, out int width, out int height)
	{
		// scratchImage2 always points at the newest image in the chain, and a step that returns
		// null leaves it unchanged. Only images created here are disposed, never the caller's.
		var scratchImage2 = scratchImage;
		ScratchImage scratchImage3 = null;
		ScratchImage scratchImage4 = null;
		ScratchImage scratchImage5 = null;
		try
		{
			// Load flags run before mipmap generation, so every mip level is built from the
			// flipped or premultiplied pixels; compression runs last.
			scratchImage5 = applyLoadFlags(scratchImage2, textureOptions.Flags);
			scratchImage2 = scratchImage5 ?? scratchImage2;

			if (textureOptions.MipMapLevels != 1)
			{
				scratchImage3 = MipMapHelper.GenerateMipMapsIfPossible(scratchImage2, textureOptions.MipMapLevels, PinnedAllocator.TempMemMode | PinnedAllocatorMode.EnsureAddressingIsPossibleInD3D);
				scratchImage2 = scratchImage3 ?? scratchImage2;
			}

			if ((textureOptions.Flags & TextureFlags.CompressionAllowed) != 0)
			{
				scratchImage4 = scratchImage2.CompressIfPossible(textureOptions, device.NativePointer);
				scratchImage2 = scratchImage4 ?? scratchImage2;
			}

			var metadata = scratchImage2.GetMetadata();
			// Each side is rounded up to a power of two, so 300 by 200 in a 32-bit format gives
			// 512 * 256 * 32 / 8 = 524288 bytes, and with mip levels this becomes 524288 * 4 / 3 =
			// 699050.
			sizeInBytes = metadata.Depth * metadata.ArraySize * metadata.Width.GetNextBiggerOrEqualPowerOfTwo() *
			              metadata.Height.GetNextBiggerOrEqualPowerOfTwo() * TexHelper.Instance.BitsPerPixel(metadata.Format) / 8;
			width = metadata.Width;
			height = metadata.Height;
			if (metadata.MipLevels != 1)
			{
				sizeInBytes = sizeInBytes * 4 / 3;
			}

			// The lock covers just the native creation. The cube flag and other misc flags come
			// from the metadata, while TreatAs2DTextureArray and ForceSRGB map to the matching
			// creation flags.
			using var deviceLock = DeviceLocker.GetDeviceLock();
			return scratchImage2.CreateTextureEx(device.NativePointer, D3D11_USAGE.IMMUTABLE, D3D11_BIND_FLAG.SHADER_RESOURCE, 0, metadata.MiscFlags, ((textureOptions.Flags & TextureFlags.TreatAs2DTextureArray) != 0 ? CREATETEX_FLAGS.CREATETEX_FORCE_2D_ARRAY_TEXTURE : CREATETEX_FLAGS.NONE)
				| ((textureOptions.Flags & TextureFlags.ForceSRGB) != 0 ? CREATETEX_FLAGS.CREATETEX_FORCE_SRGB : CREATETEX_FLAGS.NONE));
		}
		finally
		{
			scratchImage3?.Dispose();
			scratchImage4?.Dispose();
			scratchImage5?.Dispose();
		}
	}

	/// <summary>
	/// Applies the load flags to a copy of the image: ForceRGBA converts other formats to 8-bit
	/// RGBA, then on 8-bit RGBA/BGRA images IgnoreAlpha makes every pixel opaque, PremultiplyAlpha
	/// multiplies the colour by the alpha and FlipY reverses the rows. Returns null when nothing
	/// applies; the caller's image is never changed.
	/// </summary>
	private static unsafe ScratchImage applyLoadFlags(ScratchImage scratchImage, TextureFlags flags)
	{
		if ((flags & (TextureFlags.FlipY | TextureFlags.PremultiplyAlpha | TextureFlags.IgnoreAlpha | TextureFlags.ForceRGBA)) == 0)
			return null;
		var format = scratchImage.GetMetadata().Format;
		bool is8BitRgba = format is DXGI_FORMAT.R8G8B8A8_UNORM or DXGI_FORMAT.R8G8B8A8_UNORM_SRGB or DXGI_FORMAT.B8G8R8A8_UNORM or DXGI_FORMAT.B8G8R8A8_UNORM_SRGB;
		// Other formats are left alone unless ForceRGBA is set, since the pixel loops below assume
		// four bytes per pixel.
		if (!is8BitRgba && (flags & TextureFlags.ForceRGBA) == 0)
			return null;
		var result = scratchImage.Convert(is8BitRgba ? format : DXGI_FORMAT.R8G8B8A8_UNORM, TEX_FILTER_FLAGS.DEFAULT, 0.5f);
		for (int i = 0; i < result.GetImageCount(); i++)
		{
			var image = result.GetImage(i);
			for (int y = 0; y < image.Height; y++)
			{
				// Alpha is the fourth byte in both RGBA and BGRA.
				var row = (byte*)image.Pixels + y * image.RowPitch;
				for (int x = 0; x < image.Width; x++)
				{
					var pixel = row + 4 * x;
					// IgnoreAlpha wins over PremultiplyAlpha, so with both set only the alpha
					// becomes 255.
					if ((flags & TextureFlags.IgnoreAlpha) != 0)
						pixel[3] = 255;
					else if ((flags & TextureFlags.PremultiplyAlpha) != 0)
					{
						// Each colour channel is scaled by alpha and rounded to nearest: 200 with
						// alpha 128 gives (25600 + 127) / 255 = 100.
						for (int c = 0; c < 3; c++)
							pixel[c] = (byte)((pixel[c] * pixel[3] + 127) / 255);
					}
				}
			}
			// Rows are swapped in place, Width * 4 bytes each, so row padding is untouched; with
			// height 5, rows 0 and 4 and rows 1 and 3 swap, and row 2 stays.
			if ((flags & TextureFlags.FlipY) != 0)
			{
				int rowLength = image.Width * 4;
				for (int y = 0; y < image.Height / 2; y++)
				{
					var top = new Span<byte>((byte*)image.Pixels + y * image.RowPitch, rowLength);
					var bottom = new Span<byte>((byte*)image.Pixels + (image.Height - 1 - y) * image.RowPitch, rowLength);
					for (int b = 0; b < rowLength; b++)
						(top[b], bottom[b]) = (bottom[b], top[b]);
				}
			}
		}
		return result;
	}

	public static unsafe ShaderResourceView<ID3D11Texture3D> createTexture3D<T>(ID3D11Device device, Span<T> bdata, int width, int height, int depth, Format format) where T : unmanaged
	{
		// The pitches assume packed data: a 64-wide 8-bit format gives 64 bytes per row and, with
		// 64 rows, 4096 bytes per slice.
		var sysMemPitch = width * format.GetBitsPerPixel() / 8;
		var sysMemSlicePitch = sysMemPitch * height;
		var description = new Texture3DDescription
		{
			Width = (uint)width,
			Height = (uint)height,
			Depth = (uint)depth,
			Format = format,
			MipLevels = 1,
			BindFlags = BindFlags.ShaderResource,
			Usage = ResourceUsage.Immutable,
			CPUAccessFlags = CpuAccessFlags.None,
			MiscFlags = ResourceOptionFlags.None
		};
		// The span stays pinned only while the texture is created, and the view is made before the
		// local texture reference is released.
		fixed (T* data = bdata)
		{
			using var deviceLock = DeviceLocker.GetDeviceLock();
			using var texture = device.CreateTexture3D(description, new SubresourceData((nint)data, (uint)sysMemPitch, (uint)sysMemSlicePitch));
			return new ShaderResourceView<ID3D11Texture3D>(device, texture);
		}
	}
}
