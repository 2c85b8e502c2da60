/*
 * Immutable settings for building pyramids: resampling, compression, how levels are chosen and
 * whether RRD or internal pyramids are used.
 */
using System;

namespace QUARONEX.LibGo.Data.Raster;

public sealed class PyramidOptions
{
	public const string NoCompression = "";
	public const string AutoCompression = "AUTO";
	
	public readonly PyramidResampleType ResampleType;
	public readonly string Compression;
	public readonly bool ForceRRD;
	public readonly bool PreferInternalPyramids;
	public readonly IDeterminePyramidLevels DetermineLevels;
	
	/// <summary>
	/// A new instance on each access, built from the library-wide defaults.
	/// </summary>
	public static PyramidOptions Default => new PyramidOptions(
		RasterReadingWriting.DefaultPyramidResampleType,
		RasterReadingWriting.DefaultCompression,
		RasterReadingWriting.DefaultDeterminePyramidLevels);
	
	public PyramidOptions(
		PyramidResampleType resampleType = PyramidResampleType.NEAREST,
		string compression = NoCompression,
		IDeterminePyramidLevels? determineLevels = null,
		bool forceRRD = false,
		bool preferInternalPyramids = false)
	{
		this.ResampleType = resampleType;
		this.Compression = compression;
		// A null strategy falls back to building every level, so DetermineLevels is never null.
		this.DetermineLevels = determineLevels ?? IDeterminePyramidLevels.All;
		this.ForceRRD = forceRRD;
		this.PreferInternalPyramids = preferInternalPyramids;
	}

	[Obsolete("Use other constructor instead.")]
	public PyramidOptions(PyramidResampleType resampleType, string compression, bool skipFirstPyramidLevel, bool forceRRD = false, bool preferInternalPyramids = false)
	{
		this.ResampleType = resampleType;
		this.Compression = compression;
		// Maps the flag onto the shared All or FirstSkipped strategy.
		this.DetermineLevels = IDeterminePyramidLevels.Get(skipFirstPyramidLevel);
		this.ForceRRD = forceRRD;
		this.PreferInternalPyramids = preferInternalPyramids;
	}

	/// <summary>
	/// Nearest resampling, no compression and every level, with RRD not forced and internal
	/// pyramids not preferred; unlike Default, this is one shared instance.
	/// </summary>
	public static readonly PyramidOptions Optimal = new PyramidOptions(
		PyramidResampleType.NEAREST, 
		PyramidOptions.NoCompression, 
		null, 
		false,
		false);
}
