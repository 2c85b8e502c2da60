/*
 * Builds one 8-bit RGBA texture by filling each output channel either from a chosen channel of
 * another texture source or from a constant. LoadImage loads every distinct source once, converts
 * it to R8G8B8A8 and keeps it in a dictionary keyed by source, so equal sources used by several
 * components share one load. The output takes the largest width and height found among the
 * sources. It is then filled channel by channel with nearest-texel sampling, and the converted
 * sources are disposed in a finally block while the caller owns the returned image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DirectXTexNet;
using QUARONEX.LibGo.Data.DirectXTex;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Vector;

namespace QUARONEX.LibViewer.View3D.Helpers;

/// <summary>
/// A texture whose red, green, blue and alpha channels are taken from channels of other textures
/// or are constants (e.g. occlusion, roughness and metalness from separate maps, or an albedo with
/// the opacity of another file). A missing fourth component gives alpha 1. Sources of another size
/// are sampled at the nearest texel of the largest one.
/// </summary>
public sealed class CombinedTextureSource : TextureSource
{
	/// <summary>
	/// Indexed by output channel: 0 red, 1 green, 2 blue, 3 alpha; entries past the fourth are
	/// never read.
	/// </summary>
	public readonly CombinedTextureComponent[] Components;

	public CombinedTextureSource(params CombinedTextureComponent[] components)
	{
		Components = components;
	}

	public override bool Equals(object obj)
	{
		// Order matters: the same components in another order give a different texture and are not
		// equal.
		return obj is CombinedTextureSource other && Components.SequenceEqual(other.Components);
	}

	public override int GetHashCode()
	{
		var hash = new HashCode();
		foreach (var component in Components)
			hash.Add(component);
		return hash.ToHashCode();
	}

	public override string ToString()
	{
		return "CombinedTextureSource (" + string.Join(", ", Components.Select(c => c.Source == null ? c.ConstantValue.ToString() : c.Source + "." + c.SourceChannel)) + ")";
	}

	public override unsafe ScratchImage LoadImage(out bool dispose)
	{
		// The result is always a new image, so the caller must dispose it.
		dispose = true;
		var images = new Dictionary<TextureSource, ScratchImage>();
		try
		{
			// Both start at 1, so a texture made only of constants is 1×1.
			int width = 1, height = 1;
			foreach (var source in Components.Select(c => c.Source).Where(s => s != null).Distinct())
			{
				var image = source.LoadImage(out bool disposeImage);
				try
				{
					var rgba = image.Convert(DXGI_FORMAT.R8G8B8A8_UNORM, TEX_FILTER_FLAGS.DEFAULT, 0.5f);
					images.Add(source, rgba);
					var metadata = rgba.GetMetadata();
					width = Math.Max(width, metadata.Width);
					height = Math.Max(height, metadata.Height);
				}
				finally
				{
					if (disposeImage)
						image.Dispose();
				}
			}

			var result = TexHelper.Instance.Initialize2D(DXGI_FORMAT.R8G8B8A8_UNORM, width, height, 1, 1);
			var target = result.GetImage(0).GetPinnedSpan2D<RGBA>();
			for (int channel = 0; channel < 4; channel++)
			{
				// Any channel without a component gets the constant 1, i.e. 255, not only alpha.
				var component = channel < Components.Length ? Components[channel] : new CombinedTextureComponent(1.0);
				if (component.Source == null)
				{
					// Clamped to 0..1 and rounded: 0.5 gives Math.Round(127.5) = 128.
					byte value = (byte)Math.Round(Math.Clamp(component.ConstantValue, 0, 1) * 255);
					for (int y = 0; y < height; y++)
						for (int x = 0; x < width; x++)
							setChannel(ref target[x, y], channel, value);
					continue;
				}
				var sourceImage = images[component.Source];
				var sourceMetadata = sourceImage.GetMetadata();
				var source = sourceImage.GetImage(0).GetPinnedSpan2D<RGBA>();
				for (int y = 0; y < height; y++)
				{
					// Nearest texel by integer scaling, and the long keeps y × source height from
					// overflowing int. Example: target height 1024, source height 512, y = 1023
					// gives 1023 × 512 / 1024 = 511.
					int sy = (int)((long)y * sourceMetadata.Height / height);
					for (int x = 0; x < width; x++)
					{
						int sx = (int)((long)x * sourceMetadata.Width / width);
						setChannel(ref target[x, y], channel, getChannel(source[sx, sy], component.SourceChannel));
					}
				}
			}
			return result;
		}
		finally
		{
			foreach (var image in images.Values)
				image.Dispose();
		}
	}

	private static byte getChannel(in RGBA pixel, TextureChannel channel) => channel switch
	{
		TextureChannel.Red => pixel.R,
		TextureChannel.Green => pixel.G,
		TextureChannel.Blue => pixel.B,
		_ => pixel.A,
	};

	private static void setChannel(ref RGBA pixel, int channel, byte value)
	{
		switch (channel)
		{
			case 0: pixel.R = value; break;
			case 1: pixel.G = value; break;
			case 2: pixel.B = value; break;
			default: pixel.A = value; break;
		}
	}
}
