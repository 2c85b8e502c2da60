/*
 * Resamples a row-major float grid of w by h cells to width by height cells, by either area
 * averaging or bilinear interpolation. The public resample overloads choose the path: the first
 * switches on hasNoDataVal, and the others return source unchanged when the sizes match, otherwise
 * calling a private worker. Area averaging works one output row at a time: a vertical pass fills a
 * w-wide scratch row, then a horizontal pass reduces that row into the output. The noData variants
 * skip cells equal to noDataVal and write noDataVal wherever too little valid weight remains.
 * Workers read through pinned pointers, so source must hold at least w*h values.
 */
namespace QUARONEX.LibGo.Helpers;

using System;

public static class Resample
{
	public static float[] resample(float[] source, int w, int h, int width, int height, bool areaRS, bool hasNoDataVal, float noDataVal)
	{
		if (hasNoDataVal)
		{
			return resample(source, w, h, width, height, areaRS, noDataVal);
		}
		else
		{
			return resample(source, w, h, width, height, areaRS);
		}
	}

	public static float[] resample(float[] source, int w, int h, int width, int height, bool areaRS)
	{
		float[] ret;

		// identity resample is a NOOP
		if (w == width && h == height)
		{
			// Returns the caller's own array, not a copy, so later writes to the result also
			// change source.
			return source;
		}

		if (areaRS)
		{
			ret = AreaResample(source, w, h, width, height);
		}
		else
		{
			ret = BilinResample(source, w, h, width, height);
		}
		return ret;
	}

	/// <summary>
	/// Each output cell is the mean of the source area it covers, and edge cells that are only
	/// partly covered are weighted by their overlap. Example: h=4 and height=3 give ys≈1.333.
	/// Output row 1 spans 1.333 to 2.667, so source rows 1 and 2 each get weight 0.667, and their
	/// sum of 1.333 divided by ys gives a plain mean.
	/// </summary>
	private static unsafe float[] AreaResample(float[] sourcea, int w, int h, int width, int height)
	{
		float ys = ((float)h) / height;
		float xs = ((float)w) / width;

		float[] result = new float[height * width];
		float[] tmp = new float[w];
		float sourcePixelWeight, offsetStart, offsetStop, result2;
		int y2, x2, tmpIndex, tmpYIndex;

		fixed (float* source = sourcea)
		fixed (float* res = result)
		fixed (float* tmpp = tmp)
		for (tmpIndex = 0; tmpIndex < height; tmpIndex++)
		{
			// Vertical pass: for each source column, the source rows under this output row are
			// summed by weight into tmp.
			tmpYIndex = 0;
			while (tmpYIndex < w)
			{
				offsetStart = tmpIndex * ys;
				offsetStop = (tmpIndex + 1) * ys;
				// This is the end row, not included in the sum, and it is clamped to h so that
				// float rounding on the last span cannot step past row h-1.
				y2 = Math.Min((int)Math.Ceiling(offsetStop), h);
				result2 = 0;
				for (x2 = (int)Math.Floor(offsetStart); x2 < y2; x2++)
				{
					sourcePixelWeight = 1;
					if (x2 < offsetStart)
					{
						sourcePixelWeight -= (offsetStart - x2);
					}
					if (x2 + 1 > offsetStop)
					{
						sourcePixelWeight -= (x2 + 1 - offsetStop);
					}
					result2 += sourcePixelWeight * source[tmpYIndex + x2 * w];
				}
				tmpp[tmpYIndex] = result2 / ys;
				++tmpYIndex;
			}
			// Horizontal pass: the same overlap weighting runs over the tmp columns and is divided
			// by xs.
			tmpYIndex = 0;
			while (tmpYIndex < width)
			{
				offsetStart = tmpYIndex * xs;
				offsetStop = (tmpYIndex + 1) * xs;
				y2 = Math.Min((int)Math.Ceiling(offsetStop), w);
				result2 = 0;
				for (x2 = (int)Math.Floor(offsetStart); x2 < y2; x2++)
				{
					sourcePixelWeight = 1;
					if (x2 < offsetStart)
					{
						sourcePixelWeight -= (offsetStart - x2);
					}
					if (x2 + 1 > offsetStop)
					{
						sourcePixelWeight -= (x2 + 1 - offsetStop);
					}
					result2 += sourcePixelWeight * tmpp[x2];
				}
				res[tmpYIndex + tmpIndex * width] = result2 / xs;
				++tmpYIndex;
			}
		}
		return result;
	}

	/// <summary>
	/// Output corners map onto source corners, so the first and last rows and columns are copied
	/// exactly. Example: h=3 and height=5 give ys=0.5, so output row 3 lands at 1.5 and mixes
	/// source rows 1 and 2 by 0.5 each.
	/// </summary>
	private static unsafe float[] BilinResample(float[] sourcea, int w, int h, int width, int height)
	{
		float ys = (h - 1f) / (height - 1);
		float xs = (w - 1f) / (width - 1);
		float[] result = new float[height * width];
		int xIndex, yIndex, xOrig, yOrig, yOrig2, xOrig2;
		float yCoord, xCoord, y1, y2, x1, x2;

		fixed (float* source = sourcea)
		fixed (float* res = result)
		for (yIndex = 0; yIndex < height; yIndex++)
		{
			yCoord = yIndex * ys;
			yOrig = (int)yCoord;
			// At the last row the clamp makes yOrig2 equal yOrig and y1 becomes 0, so all the
			// weight falls on that one row.
			yOrig2 = Math.Min(yOrig + 1, h - 1);
			// y1 is the weight of row yOrig and y2 the weight of row yOrig2; x1 and x2 play the
			// same role for columns.
			y1 = yOrig2 - yCoord;
			y2 = 1 - y1;
			for (xIndex = 0; xIndex < width; xIndex++)
			{
				xCoord = xIndex * xs;
				xOrig = (int)xCoord;
				xOrig2 = Math.Min(xOrig + 1, w - 1);
				x1 = xOrig2 - xCoord;
				x2 = 1 - x1;
				res[xIndex + yIndex * width] = x1 * y1 * source[xOrig + yOrig * w] + x1 * y2 * source[xOrig + yOrig2 * w] +
						x2 * y1 * source[xOrig2 + yOrig * w] + x2 * y2 * source[xOrig2 + yOrig2 * w];
			}
		}
		return result;
	}

	//New functions that accept the extra noDataVal parameter
	public static float[] resample(float[] source, int w, int h, int width, int height, bool areaRS, float noDataVal)
	{
		float[] ret;

		// identity resample is a NOOP
		if (w == width && h == height)
		{
			return source;
		}

		if (areaRS)
		{
			ret = AreaResample(source, w, h, width, height, noDataVal);
		}
		else
		{
			ret = BilinResample(source, w, h, width, height, noDataVal);
		}
		return ret;
	}

	private static unsafe float[] AreaResample(float[] sourcea, int w, int h, int width, int height, float noDataVal)
	{
		float ys = ((float)h) / height;
		float xs = ((float)w) / width;

		float[] result = new float[height * width];
		float[] tmp = new float[w];

		//70% of a pixel. A pixel with less valid weight than this is too contaminated by nodata to be used.
		float noDataTrustThreshold = 0.7f * ys, noDataTrustThreshold2 = 0.7f * xs;

		float sourcePixelWeight, offsetStart, offsetStop, result2, weightSum;
		int y2, x2, tmpIndex, tmpYIndex;

		fixed (float* source = sourcea)
		fixed (float* res = result)
		fixed (float* tmpp = tmp)
		for (tmpIndex = 0; tmpIndex < height; tmpIndex++)
		{
			tmpYIndex = 0;
			while (tmpYIndex < w)
			{
				offsetStart = tmpIndex * ys;
				offsetStop = (tmpIndex + 1) * ys;
				y2 = Math.Min((int)Math.Ceiling(offsetStop), h);
				result2 = 0;
				weightSum = 0;
				for (x2 = (int)Math.Floor(offsetStart); x2 < y2; x2++)
				{
					sourcePixelWeight = 1;
					if (x2 < offsetStart)
					{
						sourcePixelWeight -= (offsetStart - x2);
					}
					if (x2 + 1 > offsetStop)
					{
						sourcePixelWeight -= (x2 + 1 - offsetStop);
					}

					// Nodata cells add neither value nor weight, so the mean is taken over the
					// valid overlap only.
					if (source[tmpYIndex + x2 * w] != noDataVal)
					{
						result2 += sourcePixelWeight * source[tmpYIndex + x2 * w];
						weightSum += sourcePixelWeight;
					}

				}
				// The threshold is 70% of the full span ys. With ys≈1.333 it is 0.933, so losing
				// one of two rows of weight 0.667 yields noDataVal.
				tmpp[tmpYIndex] = weightSum > noDataTrustThreshold ? result2 / weightSum : noDataVal;
				++tmpYIndex;
			}
			tmpYIndex = 0;
			while (tmpYIndex < width)
			{
				offsetStart = tmpYIndex * xs;
				offsetStop = (tmpYIndex + 1) * xs;
				y2 = Math.Min((int)Math.Ceiling(offsetStop), w);
				result2 = 0;
				weightSum = 0;
				for (x2 = (int)Math.Floor(offsetStart); x2 < y2; x2++)
				{
					sourcePixelWeight = 1;
					if (x2 < offsetStart)
					{
						sourcePixelWeight -= (offsetStart - x2);
					}
					if (x2 + 1 > offsetStop)
					{
						sourcePixelWeight -= (x2 + 1 - offsetStop);
					}
					// Cells of tmp that the vertical pass already marked as nodata are skipped in
					// the same way.
					if (tmpp[x2] != noDataVal)
					{
						result2 += sourcePixelWeight * tmpp[x2];
						weightSum += sourcePixelWeight;
					}

				}
				res[tmpYIndex + tmpIndex * width] = weightSum > noDataTrustThreshold2 ? result2 / weightSum : noDataVal;
				++tmpYIndex;
			}
		}
		return result;
	}

	/// <summary>
	/// Uses the same corner weights as the plain bilinear version, which sum to 1; nodata corners
	/// are dropped and the rest are renormalized. At the center of a cell each corner weighs 0.25,
	/// so one nodata corner leaves 0.75 and a mean of three, while two leave 0.5 and give
	/// noDataVal.
	/// </summary>
	private static unsafe float[] BilinResample(float[] sourcea, int w, int h, int width, int height, float noDataVal)
	{
		float ys = (h - 1f) / (height - 1);
		float xs = (w - 1f) / (width - 1);
		float[] result = new float[height * width];
		int xIndex, yIndex, xOrig, yOrig, yOrig2, xOrig2;
		float yCoord, xCoord, y1, y2, x1, x2, result2, sPW, x1y1, x1y2, x2y1, x2y2, weightSum;

		fixed (float* source = sourcea)
		fixed (float* res = result)
		for (yIndex = 0; yIndex < height; yIndex++)
		{
			yCoord = yIndex * ys;
			yOrig = (int)yCoord;
			yOrig2 = Math.Min(yOrig + 1, h - 1);
			y1 = yOrig2 - yCoord;
			y2 = 1 - y1;
			for (xIndex = 0; xIndex < width; xIndex++)
			{
				xCoord = xIndex * xs;
				xOrig = (int)xCoord;
				xOrig2 = Math.Min(xOrig + 1, w - 1);
				x1 = xOrig2 - xCoord;
				x2 = 1 - x1;
				x1y1 = x1 * y1;
				x1y2 = x1 * y2;
				x2y1 = x2 * y1;
				x2y2 = x2 * y2;

				result2 = 0;
				weightSum = 0;

				if (source[xOrig + yOrig * w] != noDataVal)
				{
					sPW = x1y1;
					result2 += sPW * source[xOrig + yOrig * w];
					weightSum += sPW;
				}
				if (source[xOrig + yOrig2 * w] != noDataVal)
				{
					sPW = x1y2;
					result2 += sPW * source[xOrig + yOrig2 * w];
					weightSum += sPW;
				}
				if (source[xOrig2 + yOrig * w] != noDataVal)
				{
					sPW = x2y1;
					result2 += sPW * source[xOrig2 + yOrig * w];
					weightSum += sPW;
				}
				if (source[xOrig2 + yOrig2 * w] != noDataVal)
				{
					sPW = x2y2;
					result2 += sPW * source[xOrig2 + yOrig2 * w];
					weightSum += sPW;
				}

				// The 0.7 threshold is absolute here because the full weight is 1, and a nodata
				// corner with zero weight never changes the outcome.
				res[xIndex + yIndex * width] = weightSum > 0.7f ? result2 / weightSum : noDataVal;
			}
		}
		return result;
	}
}
