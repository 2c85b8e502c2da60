/*
 * Strategies that turn raster information and a level limit into the downsampling factors of the
 * pyramid levels to build, or null when none apply. The options are every power-of-two level from
 * some start, one level that fits a pixel budget, or a fixed list.
 */
using System;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster;

public interface IDeterminePyramidLevels
{
	/// <summary>
	/// Shared instances for the two common cases; Get chooses between them.
	/// </summary>
	public static readonly IDeterminePyramidLevels All = new MultiplePyramidLevels(0);
	public static readonly IDeterminePyramidLevels FirstSkipped = new MultiplePyramidLevels(1);
	public static IDeterminePyramidLevels Get(bool skipFirstLevel) => skipFirstLevel ? FirstSkipped : All;

	int[] DetermineFactors(RasterInformation info, int maxLevel);
}

public class MultiplePyramidLevels : IDeterminePyramidLevels
{
	public int SkipFirstLevels { get; }

	public MultiplePyramidLevels(int skipFirstLevels)
	{
		this.SkipFirstLevels = skipFirstLevels;
	}
	
	public int[]? DetermineFactors(RasterInformation info, int maxLevel)
	{
		if (maxLevel > this.SkipFirstLevels)
		{
			// Factors are powers of two starting past the skipped levels: skipping 0 with maxLevel
			// 3 gives [2,4,8], and skipping 1 gives [4,8].
			var factors = new int[maxLevel - SkipFirstLevels];
			for (var i = 0; i < factors.Length; i++)
				factors[i] = 1 << (i + 1 + SkipFirstLevels);
			return factors;
		}

		return null;
	}
}

public class SinglePyramidLevel : IDeterminePyramidLevels
{
	private readonly long maxPixelCount;
	public SinglePyramidLevel(long maxPixelCount)
	{
		this.maxPixelCount = maxPixelCount;
	}

	public int[]? DetermineFactors(RasterInformation info, int maxLevel)
	{
		var width = info.Width;
		var height = info.Height;
		
		var pyramidLevel = 0;
		
		var currWidth = width;
		var currHeight = height;
		// Halves both sides per level, rounding up, until the pixel count fits: 10000x10000 with a
		// budget of 4,000,000 reaches 1250x1250 at level 3 and returns [8].
		while (currWidth * (long)currHeight > maxPixelCount)
		{
			pyramidLevel++;
			currWidth = (int)Math.Ceiling(width / (double)(1 << pyramidLevel));
			currHeight = (int)Math.Ceiling(height / (double)(1 << pyramidLevel));
		}
		
		// Null when the full raster already fits or the needed level exceeds maxLevel.
		if (pyramidLevel <= 0 || pyramidLevel > maxLevel)
			return null;
		
		return [1 << pyramidLevel];
	}
}

public class SpecificPyramidLevels : IDeterminePyramidLevels
{
	public readonly int[] Factors;

	public SpecificPyramidLevels(int[] factors)
	{
		Factors = factors;
	}
	
	/// <summary>
	/// Ignores the raster and maxLevel and returns the same array it was given.
	/// </summary>
	public int[]? DetermineFactors(RasterInformation info, int maxLevel) => Factors;
}
