/*
 * Groups the per-band pixel accessors of one raster, or of one block of it, into a disposable set.
 * Each generic level passes the same array to its base and keeps a more strongly typed reference.
 * It hides the indexer with new, so callers get typed band access without casts. Create fetches
 * one accessor per band in band order, and Dispose disposes each of them. For block sets,
 * RequestWriteOnDispose is forwarded to every band's block accessor.
 */
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using System;
using System.Numerics;
using System.Runtime;
using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.Data.Raster;

#region RasterPixels

#region RasterPixels
public abstract class RasterPixels : IDisposable {
	public readonly DataRaster Raster;
	private readonly IBandPixels[] pixels;

	/// <summary>
	/// Equals the length of the array given at construction, so for Create it matches the raster's
	/// band count.
	/// </summary>
	public int BandCount => pixels.Length;

	public RasterInformation Info => Raster;

	/// <summary>
	/// There is no bounds check beyond the array's own, so an out-of-range band throws.
	/// </summary>
	public IBandPixels this[int index] {
		[MethodImpl(MethodImplOptions.AggressiveOptimization | MethodImplOptions.AggressiveInlining)]
		get => pixels[index];
	}

	protected RasterPixels(DataRaster raster, IBandPixels[] pixels) {
		Raster = raster;
		this.pixels = pixels;
	}

	public abstract void Dispose();
}
#endregion

#region RasterPixels<TPixelType>
public abstract partial class RasterPixels<TPixelType> : RasterPixels
	where TPixelType : unmanaged, IBinaryNumber<TPixelType> {
	public readonly DataRaster<TPixelType> Raster;
	/// <summary>
	/// Holds the same array instance passed to the base, typed so the hiding indexer needs no cast.
	/// </summary>
	private readonly IBandPixels<TPixelType>[] pixels;

	protected RasterPixels(DataRaster<TPixelType> raster, IBandPixels<TPixelType>[] pixels) : base(raster, pixels) {
		Raster = raster;
		this.pixels = pixels;
	}

	public new IBandPixels<TPixelType> this[int index] {
		[MethodImpl(MethodImplOptions.AggressiveOptimization | MethodImplOptions.AggressiveInlining)]
		get => pixels[index];
	}
}
#endregion

#region RasterPixels<TPixelType, TBandData>
public sealed partial class RasterPixels<TPixelType, TBandData> : RasterPixels<TPixelType>
	where TPixelType : unmanaged, IBinaryNumber<TPixelType>
	where TBandData : struct, IBandData<TPixelType> {
	public readonly DataRaster<TPixelType, TBandData> Raster;
	private readonly BandPixels<TPixelType, TBandData>[] pixels;

	private RasterPixels(DataRaster<TPixelType, TBandData> raster, BandPixels<TPixelType, TBandData>[] pixels) : base(raster, pixels) {
		Raster = raster;
		this.pixels = pixels;
	}

	/// <summary>
	/// Index b of the result holds the accessor for band b of the raster.
	/// </summary>
	public static RasterPixels<TPixelType, TBandData> Create(DataRaster<TPixelType, TBandData> raster) {
		var pixels = new BandPixels<TPixelType, TBandData>[raster.BandCount];
		for (var b = 0; b < raster.BandCount; ++b) {
			pixels[b] = raster[b].GetPixels();
		}
		return new RasterPixels<TPixelType, TBandData>(raster, pixels);
	}

	public new BandPixels<TPixelType, TBandData> this[int index] {
		[MethodImpl(MethodImplOptions.AggressiveOptimization | MethodImplOptions.AggressiveInlining)]
		get => pixels[index];
	}

	public override void Dispose() {
		foreach (var pixel in pixels) {
			pixel.Dispose();
		}
	}
}
#endregion

#endregion

#region RasterBlockPixels
public abstract class RasterBlockPixels : IDisposable {
	private readonly IBlockPixels[] pixels;

	public int BandCount => pixels.Length;

	public IBlockPixels this[int index] {
		[MethodImpl(MethodImplOptions.AggressiveOptimization | MethodImplOptions.AggressiveInlining)]
		get => pixels[index];
	}

	protected RasterBlockPixels(IBlockPixels[] pixels) {
		this.pixels = pixels;
	}

	/// <summary>
	/// Passing false does nothing; it never cancels an earlier request.
	/// </summary>
	public void RequestWriteOnDispose(bool request) {
		if (request)
			RequestWriteOnDispose();
	}

	public void RequestWriteOnDispose() {
		foreach (var pixel in pixels) {
			pixel.RequestWriteOnDispose();
		}
	}

	public abstract void Dispose();
}
#endregion

#region RasterBlockPixels<TPixelType>
public sealed partial class RasterBlockPixels<TPixelType> : RasterBlockPixels
	where TPixelType : unmanaged, IBinaryNumber<TPixelType> {
	private readonly BlockPixels<TPixelType>[] pixels;

	private RasterBlockPixels(BlockPixels<TPixelType>[] pixels) : base(pixels) {
		this.pixels = pixels;
	}

	/// <summary>
	/// Fetches the block at block index bindex from every band, so all entries describe the same
	/// block position.
	/// </summary>
	public static RasterBlockPixels<TPixelType> Create<TBandData>(DataRaster<TPixelType, TBandData> raster, Index2 bindex)
		where TBandData : struct, IBandData<TPixelType> {
		var pixels = new BlockPixels<TPixelType>[raster.BandCount];
		for (var b = 0; b < raster.BandCount; ++b) {
			pixels[b] = raster[b].GetBlockPixels(bindex);
		}
		return new RasterBlockPixels<TPixelType>(pixels);
	}

	public new BlockPixels<TPixelType> this[int index] {
		[MethodImpl(MethodImplOptions.AggressiveOptimization | MethodImplOptions.AggressiveInlining)]
		get => pixels[index];
	}

	public override void Dispose() {
		foreach (var pixel in pixels) {
			pixel.Dispose();
		}
	}
}
#endregion
