/*
 * Lets an operation read some bands of a source raster and write them to chosen bands of a target
 * raster. RasterBandMapping turns a per-target list of source bands into deduplicated source
 * slots. The mapped pixel and block sets then open one accessor per used source band or per mapped
 * target band and expose them in target order. Because one source accessor can fill several target
 * slots, each set keeps a separate disposables list so every accessor is disposed once.
 */
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Runtime;
using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.Data.Raster;

#region RasterBandMapping
public sealed class RasterBandMapping {
	public readonly int[] UsedBandIndices;
	public readonly int[] TranslatedBandIndices;
	public readonly int[] MappedTargetBandIndices;

	/// <summary>
	/// bandMapping[t] is the source band for target t, and a negative value means unmapped. trimEnd
	/// drops trailing unmapped targets, e.g. [1, -1, -1] keeps only target 0.
	/// </summary>
	public RasterBandMapping(int[] bandMapping, bool trimEnd) {
		int n = bandMapping.Length;
		if (trimEnd) {
			while (n > 0 && bandMapping[n - 1] < 0)
				--n;
		} 
		var usedBands = new Dictionary<int, int>(n);
		TranslatedBandIndices = new int[n];
		int unmapId = -1;
		int m = 0;
		for (int t = 0; t < n; ++t) {
			int sourceBand = bandMapping[t];
			// Each unmapped target gets its own negative key, -1, -2 and so on. This way unmapped
			// targets never share a slot, while repeated source bands do.
			if (sourceBand < 0) {
				sourceBand = unmapId--;
			} else {
				++m;
			}
			// Slots are numbered in order of first appearance. For [2, -1, 2, 0],
			// TranslatedBandIndices becomes [0, 1, 0, 2], UsedBandIndices [2, -1, 0] and
			// MappedTargetBandIndices [0, 2, 3].
			if (!usedBands.TryGetValue(sourceBand, out var s)) {
				s = usedBands.Count;
				usedBands.Add(sourceBand, s);
			}
			TranslatedBandIndices[t] = s;
		}
		UsedBandIndices = new int[usedBands.Count];
		// The dictionary values are exactly 0..Count-1, so every slot of UsedBandIndices is
		// filled.
		foreach (var usedBand in usedBands) {
			UsedBandIndices[usedBand.Value] = usedBand.Key;
		}
		MappedTargetBandIndices = new int[m];
		m = 0;
		for (int t = 0; t < TargetBandCount; ++t) {
			if (GetSourceBandIndex(t) >= 0)
				MappedTargetBandIndices[m++] = t;
		}
	}

	public int TargetBandCount => TranslatedBandIndices.Length;
	/// <summary>
	/// Negative for an unmapped target.
	/// </summary>
	public int GetSourceBandIndex(int index) => UsedBandIndices[TranslatedBandIndices[index]];
}
#endregion

#region MappedRasterPixels
public class MappedRasterPixels : IDisposable {
	public readonly DataRaster Raster;
	private readonly IBandPixels[] pixels;
	/// <summary>
	/// Kept apart from pixels because a source accessor can appear in several target slots;
	/// disposing this list disposes each one once. Null entries stand for unmapped bands.
	/// </summary>
	private readonly IDisposable?[] disposables;

	public int MappedBandCount => pixels.Length;

	public RasterInformation Info => Raster;

	public IBandPixels this[int index] {
		[MethodImpl(MethodImplOptions.AggressiveOptimization | MethodImplOptions.AggressiveInlining)]
		get => pixels[index];
	}

	public MappedRasterPixels(DataRaster raster, IBandPixels[] pixels, IDisposable?[] disposables) {
		Raster = raster;
		this.pixels = pixels;
		this.disposables = disposables;
	}

	/// <summary>
	/// Unmapped target slots are null and are skipped.
	/// </summary>
	public void Flush() {
		foreach (var pixel in pixels) {
			pixel?.Flush();
		}
	}

	public void Dispose() {
		if (disposables != null) {
			foreach (var d in disposables) {
				d?.Dispose();
			}
		}
	}
}
#endregion

#region MappedRasterPixels<TPixelType>
public partial class MappedRasterPixels<TPixelType> : MappedRasterPixels
	where TPixelType : unmanaged, IBinaryNumber<TPixelType> {
	public readonly DataRaster<TPixelType> Raster;
	private readonly IBandPixels<TPixelType>[] pixels;

	public MappedRasterPixels(DataRaster<TPixelType> raster, IBandPixels<TPixelType>[] pixels, IDisposable?[] disposables) : base(raster, pixels, disposables) {
		Raster = raster;
		this.pixels = pixels;
	}

	public new IBandPixels<TPixelType> this[int index] {
		[MethodImpl(MethodImplOptions.AggressiveOptimization | MethodImplOptions.AggressiveInlining)]
		get => pixels[index];
	}
}
#endregion

#region MappedRasterPixels<TPixelType, TBandData>
public sealed partial class MappedRasterPixels<TPixelType, TBandData> : MappedRasterPixels<TPixelType>
	where TPixelType : unmanaged, IBinaryNumber<TPixelType>
	where TBandData : struct, IBandData<TPixelType> {
	public readonly DataRaster<TPixelType, TBandData> Raster;
	private readonly BandPixels<TPixelType, TBandData>[] pixels;

	private MappedRasterPixels(DataRaster<TPixelType, TBandData> raster, BandPixels<TPixelType, TBandData>[] pixels, IDisposable?[] disposables) : base(raster, pixels, disposables) {
		Raster = raster;
		this.pixels = pixels;
	}

	/// <summary>
	/// Creates one accessor per mapped target band, taken from the same band index of the target
	/// raster, and unmapped slots stay null. The array itself serves as the disposables list, since
	/// no accessor repeats.
	/// </summary>
	public static MappedRasterPixels<TPixelType, TBandData> CreateTarget(DataRaster<TPixelType, TBandData> raster, RasterBandMapping mapping) {
		var pixels = new BandPixels<TPixelType, TBandData>[mapping.TargetBandCount];
		foreach (int t in mapping.MappedTargetBandIndices)
			pixels[t] = raster[t].GetPixels();
		IDisposable?[] disposables = pixels;
		return new MappedRasterPixels<TPixelType, TBandData>(raster, pixels, disposables);
	}

	/// <summary>
	/// Creates one accessor per used source slot. Slots of unmapped targets hold a negative band
	/// and stay null.
	/// </summary>
	public static MappedRasterPixels<TPixelType, TBandData> CreateSource(DataRaster<TPixelType, TBandData> raster, RasterBandMapping mapping) {
		var sourcePixels = new BandPixels<TPixelType, TBandData>[mapping.UsedBandIndices.Length];
		for (int i = 0; i < sourcePixels.Length; ++i) {
			int s = mapping.UsedBandIndices[i];
			if (s >= 0)
				sourcePixels[i] = raster[s].GetPixels();
		}
		IDisposable?[] disposables = sourcePixels;
		BandPixels<TPixelType, TBandData>[] pixels;
		// Lengths differ only when a source band repeats. Without repeats, TranslatedBandIndices
		// is the identity, e.g. [0, 1, 2], so the slot array is already in target order and is
		// reused.
		if (mapping.TranslatedBandIndices.Length != mapping.UsedBandIndices.Length) {
			pixels = new BandPixels<TPixelType, TBandData>[mapping.TranslatedBandIndices.Length];
			for (int t = 0; t < pixels.Length; ++t)
				pixels[t] = sourcePixels[mapping.TranslatedBandIndices[t]];
		} else  {
			pixels = sourcePixels;
		}
		return new MappedRasterPixels<TPixelType, TBandData>(raster, pixels, disposables);
	}

	public new BandPixels<TPixelType, TBandData> this[int index] {
		[MethodImpl(MethodImplOptions.AggressiveOptimization | MethodImplOptions.AggressiveInlining)]
		get => pixels[index];
	}
}
#endregion

#region MappedRasterBlockPixels
/// <summary>
/// Block-level counterpart of MappedRasterPixels, working on one block index at a time with the
/// same null-slot and disposal rules.
/// </summary>
public class MappedRasterBlockPixels : IDisposable {
	private readonly IBlockPixels[] pixels;
	private readonly IDisposable?[] disposables;

	public int MappedBandCount => pixels.Length;

	public IBlockPixels this[int index] {
		[MethodImpl(MethodImplOptions.AggressiveOptimization | MethodImplOptions.AggressiveInlining)]
		get => pixels[index];
	}

	public MappedRasterBlockPixels(IBlockPixels[] pixels, IDisposable?[] disposables) {
		this.pixels = pixels;
		this.disposables = disposables;
	}

	public void RequestWriteOnDispose(bool request) {
		if (request)
			RequestWriteOnDispose();
	}

	/// <summary>
	/// Null slots of unmapped bands are skipped.
	/// </summary>
	public void RequestWriteOnDispose() {
		foreach (var pixel in pixels) {
			pixel?.RequestWriteOnDispose();
		}
	}

	public void Dispose() {
		if (disposables != null) {
			foreach (var d in disposables) {
				d?.Dispose();
			}
		}
	}
}
#endregion

#region MappedRasterBlockPixels<TPixelType>
public sealed partial class MappedRasterBlockPixels<TPixelType> : MappedRasterBlockPixels
	where TPixelType : unmanaged, IBinaryNumber<TPixelType> {
	private readonly BlockPixels<TPixelType>[] pixels;

	private MappedRasterBlockPixels(BlockPixels<TPixelType>[] pixels, IDisposable?[] disposables) : base(pixels, disposables) {
		this.pixels = pixels;
	}

	/// <summary>
	/// Opens block bindex of each mapped target band. As in the whole-band version, unmapped slots
	/// stay null and the array doubles as the disposables list.
	/// </summary>
	public static MappedRasterBlockPixels<TPixelType> CreateTarget<TBandData>(DataRaster<TPixelType, TBandData> raster, RasterBandMapping mapping, Index2 bindex)
		where TBandData : struct, IBandData<TPixelType> {
		var pixels = new BlockPixels<TPixelType>[mapping.TargetBandCount];
		foreach (int t in mapping.MappedTargetBandIndices)
			pixels[t] = raster[t].GetBlockPixels(bindex);
		IDisposable?[] disposables = pixels;
		return new MappedRasterBlockPixels<TPixelType>(pixels, disposables);
	}

	/// <summary>
	/// Reads block bindex once per used source band, then fans the accessors out to target order
	/// when bands repeat.
	/// </summary>
	public static MappedRasterBlockPixels<TPixelType> CreateSource<TBandData>(DataRaster<TPixelType, TBandData> raster, RasterBandMapping mapping, Index2 bindex)
		where TBandData : struct, IBandData<TPixelType> {
		var sourcePixels = new BlockPixels<TPixelType>[mapping.UsedBandIndices.Length];
		for (int i = 0; i < sourcePixels.Length; ++i) {
			int s = mapping.UsedBandIndices[i];
			if (s >= 0)
				sourcePixels[i] = raster[s].GetBlockPixels(bindex);
		}
		IDisposable?[] disposables = sourcePixels;
		BlockPixels<TPixelType>[] pixels;
		if (mapping.TranslatedBandIndices.Length != mapping.UsedBandIndices.Length) {
			pixels = new BlockPixels<TPixelType>[mapping.TranslatedBandIndices.Length];
			for (int t = 0; t < pixels.Length; ++t)
				pixels[t] = sourcePixels[mapping.TranslatedBandIndices[t]];
		} else {
			pixels = sourcePixels;
		}
		return new MappedRasterBlockPixels<TPixelType>(pixels, disposables);
	}

	public new BlockPixels<TPixelType> this[int index] {
		[MethodImpl(MethodImplOptions.AggressiveOptimization | MethodImplOptions.AggressiveInlining)]
		get => pixels[index];
	}
}
#endregion
