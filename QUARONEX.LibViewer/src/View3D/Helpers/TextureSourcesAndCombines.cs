/*
 * Supplies texture images and describes the parts of a combined texture. Each TextureSource
 * returns a ScratchImage and a flag telling whether the caller must dispose it: the decoding
 * sources hand over a new image, while ScratchImageTextureSource lends its own. A component is
 * either a constant or one channel of a source.
 */
using System;
using System.IO;
using DirectXTexNet;
using QUARONEX.LibGo.Data.DirectXTex;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.View3D.Drawables.Components;

namespace QUARONEX.LibViewer.View3D.Helpers;

public abstract class TextureSource
{
	/// <summary>
	/// When dispose is true, the caller owns the returned image and must dispose it.
	/// </summary>
	public abstract ScratchImage LoadImage(out bool dispose);
}

public sealed class ModelBufferTextureSource : TextureSource, IDisposable
{
	private DrawableModel.ModelBufferView bufferView;

	private DxTexFormat dxTexFormat;

	public ModelBufferTextureSource(DrawableModel.ModelBufferView bufferView, DxTexFormat dxTexFormat)
	{
		this.bufferView = bufferView;
		this.dxTexFormat = dxTexFormat;
	}

	public override ScratchImage LoadImage(out bool dispose)
	{
		dispose = true;
		return TexHelper.Instance.LoadFromMemory(bufferView.GetSpan(), dxTexFormat);
	}

	public override string ToString()
	{
		return $"ModelBufferTextureSource ({dxTexFormat})";
	}

	public void Dispose()
	{
		// Dispose only drops the reference; nothing is released.
		bufferView = null;
	}
}

public sealed class BufferTextureSource : TextureSource, IDisposable
{
	private byte[] buffer;

	private int offset;

	private int length;

	private DxTexFormat dxTexFormat;

	public BufferTextureSource(byte[] buffer, int offset, int length, DxTexFormat dxTexFormat)
	{
		this.buffer = buffer;
		this.offset = offset;
		this.length = length;
		this.dxTexFormat = dxTexFormat;
	}

	public override unsafe ScratchImage LoadImage(out bool dispose)
	{
		dispose = true;
		// The array is pinned only while offset..offset+length is decoded into a new image, which
		// the caller then owns.
		fixed (byte* ptr = buffer)
		{
			return TexHelper.Instance.LoadFromMemory((IntPtr)(ptr + offset), length, dxTexFormat);
		}
	}

	public override string ToString()
	{
		return $"BufferTextureSource ({dxTexFormat})";
	}

	public void Dispose()
	{
		buffer = null;
	}
}

public sealed class ScratchImageTextureSource : TextureSource, IDisposable
{
	private ScratchImage scratchImage;

	public ScratchImageTextureSource(ScratchImage scratchImage)
	{
		this.scratchImage = scratchImage;
	}

	public override ScratchImage LoadImage(out bool dispose)
	{
		// The held image is lent rather than handed over, so it stays owned by this source until
		// Dispose frees it.
		dispose = false;
		return scratchImage;
	}

	public override string ToString()
	{
		return "ScratchImageTextureSource";
	}

	public void Dispose()
	{
		if (scratchImage != null)
		{
			scratchImage.Dispose();
			scratchImage = null;
		}
	}
}

public sealed class FileTextureSource : TextureSource
{
	public readonly string FilePath;

	private readonly string Identifier;

	public FileTextureSource(string filePath)
	{
		FilePath = filePath;
		// The upper-cased full path is the identity, so different spellings of the same path
		// compare equal and hash alike.
		Identifier = FileHelpers.GetFullPathSafe(filePath).ToUpper();
	}

	public override bool Equals(object obj)
	{
		return obj is FileTextureSource fileTextureSource && fileTextureSource.Identifier == Identifier;
	}

	public override int GetHashCode()
	{
		return Identifier.GetHashCode();
	}

	public override string ToString()
	{
		return "FileTextureSource (" + FilePath + ")";
	}

	public override ScratchImage LoadImage(out bool dispose)
	{
		dispose = true;
		// When IsExistingNormalFile is false, FS.OpenFile supplies a stream, which is decoded with
		// the format DetermineFormat picks from the path.
		if (FS.IsExistingNormalFile(FilePath))
		{
			return TexHelper.Instance.LoadFromFile(FilePath);
		}

		using var iStreamHandler = FS.OpenFile(FilePath);
		return TexHelper.Instance.LoadFromMemory(iStreamHandler.Stream, TexHelper.Instance.DetermineFormat(FilePath));
	}
}

public sealed class CombinedTextureComponent
{
	public readonly TextureSource Source;

	public readonly TextureChannel SourceChannel;

	public readonly double ConstantValue;

	public CombinedTextureComponent(double constantValue)
	{
		ConstantValue = constantValue;
	}

	public CombinedTextureComponent(TextureSource source, TextureChannel sourceChannel)
	{
		Source = source;
		SourceChannel = sourceChannel;
	}

	public override bool Equals(object obj)
	{
		// Source is compared with object.Equals, which accepts the null Source of a constant
		// component and lets file sources match by path.
		return obj is CombinedTextureComponent && Equals(Source, ((CombinedTextureComponent)obj).Source) && SourceChannel == ((CombinedTextureComponent)obj).SourceChannel && ConstantValue == ((CombinedTextureComponent)obj).ConstantValue;
	}

	public override int GetHashCode()
	{
		return HashCode.Combine(Source, SourceChannel, ConstantValue);
	}
}
