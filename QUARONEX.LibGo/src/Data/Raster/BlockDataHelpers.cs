/*
 * Fills blocks of a target raster band from a source band, either by copying aligned blocks with a
 * pixel offset or by sampling each target pixel through map coordinates. InsertDataSamePixelType
 * and InsertData walk the source blocks that overlap one target block and copy or convert values
 * according to an InsertDataMode. InsertTransformed and InsertTransformedMultiBand map every
 * target pixel to map space, push it through an ICoordTransform and sample the source with the
 * chosen ResamplingTypes; their outer overloads cut the block into small tiles and try a cheaper
 * approximate transform for each tile. With a null transform, control passes to InsertResampled,
 * which samples the two axes separately and also implements the area-averaging and area-min/max
 * modes. All methods modify the passed block or array in place and return nothing.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers.NumericConverters;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using System;
using System.Linq;

namespace QUARONEX.LibGo.Data.Raster
{
	/// <summary>
	/// Holds no state; each method receives everything it reads or writes as arguments, and the
	/// only member besides the methods is a constant.
	/// </summary>
	public static class BlockDataHelpers
	{
		public const double BilinearAreaResampleThresh = 3;

		/// <summary>
		/// Sets every element of dataArray to val, with no numeric constraint on TPixelType; an
		/// empty array is left as it is.
		/// </summary>
		public static void InitBlock<TPixelType>(TPixelType[] dataArray, TPixelType val)
		{
			for (int i = 0; i < dataArray.Length; i++)
			{
				dataArray[i] = val;
			}
		}

		//masked, either whole block or index extent
		public static void InsertNoDataValue<TPixelType>(RasterInformation targetInfo, BlockData<TPixelType> targetBlock, IndexExtent targetIndexExtent)
			where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
		{
			// The extent is inclusive at both ends and given in block-local indices, so an extent
			// from (0,0) to (2,1) writes 3 × 2 = 6 pixels of the block.
			TPixelType noDataValue = NumericConverter<TPixelType>.GetNoDataValue(targetInfo.NullableNoDataValue);
			for (int yIndex = targetIndexExtent.Start.Y; yIndex <= targetIndexExtent.End.Y; yIndex++)
			{
				for (int xIndex = targetIndexExtent.Start.X; xIndex <= targetIndexExtent.End.X; xIndex++)
				{
					targetBlock[xIndex, yIndex] = noDataValue;
				}
			}
		}

		//masked, fill entire array
		public static void InsertNoDataValue<TPixelType>(RasterInformation targetInfo, TPixelType[] arr, bool alsoFillZeros)
			where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
		{
			TPixelType noDataValue = NumericConverter<TPixelType>.GetNoDataValue(targetInfo.NullableNoDataValue);
			// When the no-data value converts to 0.0 and alsoFillZeros is false, the loop is
			// skipped and the array keeps its contents; this relies on the caller's array already
			// holding zeros, as a newly allocated .NET array does.
			if (alsoFillZeros || NumericConverter<TPixelType>.Converter.ToDouble(noDataValue) != 0)
			{
				for (int i = 0; i < arr.Length; i++)
				{
					arr[i] = noDataValue;
				}
			}
		}

		/// <summary>
		/// Copies pixels of one shared type from otherBand into targetBlock, lining target raster
		/// pixel (targetStartX, targetStartY) up with source pixel (sourceStartX, sourceStartY). No
		/// conversion takes place; mode decides which source pixels are written and how source
		/// no-data is treated.
		/// </summary>
		public static void InsertDataSamePixelType<TPixelType, TBandData, TSourceBandData>
			(RasterInformation targetInfo,
				TBandData bandData,
				BlockData<TPixelType> targetBlock,
				InsertDataMode mode,
				Band<TPixelType, TSourceBandData> otherBand,
				int targetStartX, int targetStartY,
				int sourceStartX, int sourceStartY)
			where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
			where TBandData : struct, IBandData<TPixelType>
			where TSourceBandData : struct, IBandData<TPixelType>
		{
			TPixelType noDataValue;
			// The target no-data value comes from targetInfo when one is set, otherwise from the
			// type's default. It serves as the fill value and, in SkipTargetNoData, as the value
			// that is skipped.
			if (targetInfo.HasNoDataVal)
			{
				noDataValue = bandData.ToPixelType(targetInfo.DoubleNoDataValue);
			}
			else
			{
				noDataValue = NumericConverter<TPixelType>.DefaultNoDataValue;
			}
			TPixelType otherVal;

			TSourceBandData otherData = otherBand.Data;

			//calculate index extent of intersection
			IndexExtent targetIndexExtent = targetBlock.GetBlockIndexExtent();
			// Moves the block's local extent into source index space by adding block offset minus
			// targetStart plus sourceStart. Example: block offset 256, targetStartX 100 and
			// sourceStartX 0 give an offset of 156, so target raster pixel 256 lines up with
			// source pixel 156.
			targetIndexExtent.Offset(targetBlock.BlockOffsetX - targetStartX + sourceStartX, targetBlock.BlockOffsetY - targetStartY + sourceStartY);

			// Only TakeAll and FillNoData pre-fill; OnlyTakeObserved, SkipNoData and
			// SkipTargetNoData leave target pixels that fall outside the source unchanged.
			if (mode == InsertDataMode.TakeAll || mode == InsertDataMode.FillNoData)
			{
				//clamp target index extent -> no data in locations outside source
				IndexExtent clampedIndexExtent = targetIndexExtent;
				// ClampIndexExtent trims only the copy; the unclamped targetIndexExtent is still
				// what EnumerateRelevantBlocks receives below.
				otherBand.ClampIndexExtent(ref clampedIndexExtent);
				// If clamping shrank the extent in either direction, part of the block lies
				// outside the source. The whole block is then set to no-data first, and the
				// covered part is overwritten by the block loop that follows.
				if (clampedIndexExtent.Width != targetIndexExtent.Width || clampedIndexExtent.Height != targetIndexExtent.Height)
				{
					for (int yIndex = targetBlock.BlockStartY; yIndex <= targetBlock.BlockEndY; yIndex++)
					{
						for (int xIndex = targetBlock.BlockStartX; xIndex <= targetBlock.BlockEndX; xIndex++)
						{
							targetBlock[xIndex, yIndex] = noDataValue;
						}
					}
				}
			}

			//foreach relevant block
			foreach (BlockData<TPixelType> otherBlock in otherBand.EnumerateRelevantBlocks(targetIndexExtent, false))
			{
				// Turns a local index of otherBlock into a local index of targetBlock. Continuing
				// the example with a source block at offset 128: shift_x = 100 - 256 + 128 - 0 =
				// -28, so source local index 28 (raster pixel 156) lands on target local index 0
				// (raster pixel 256).
				int shift_x = targetStartX - targetBlock.BlockOffsetX + otherBlock.BlockOffsetX - sourceStartX;
				int shift_y = targetStartY - targetBlock.BlockOffsetY + otherBlock.BlockOffsetY - sourceStartY;
				// TakeAll and OnlyTakeObserved copy every value unchanged, source no-data
				// included.
				if (mode == InsertDataMode.TakeAll || mode == InsertDataMode.OnlyTakeObserved)
				{
					//fast copy
					for (int yIndex = otherBlock.BlockStartY; yIndex <= otherBlock.BlockEndY; yIndex++)
					{
						for (int xIndex = otherBlock.BlockStartX; xIndex <= otherBlock.BlockEndX; xIndex++)
						{
							targetBlock[xIndex + shift_x, yIndex + shift_y] = otherBlock[xIndex, yIndex];
						}
					}
				}
				else if (mode == InsertDataMode.FillNoData)
				{
					//fill no data
					for (int yIndex = otherBlock.BlockStartY; yIndex <= otherBlock.BlockEndY; yIndex++)
					{
						for (int xIndex = otherBlock.BlockStartX; xIndex <= otherBlock.BlockEndX; xIndex++)
						{
							otherVal = otherBlock[xIndex, yIndex];
							// Source no-data is rewritten as the target's no-data value, so the
							// target never receives the source's own marker when the two differ.
							if (otherData.IsNoDataValue(otherVal))
							{
								otherVal = noDataValue;
							}
							targetBlock[xIndex + shift_x, yIndex + shift_y] = otherVal;
						}
					}
				}
				else if (mode == InsertDataMode.SkipNoData)
				{
					//keep original
					for (int yIndex = otherBlock.BlockStartY; yIndex <= otherBlock.BlockEndY; yIndex++)
					{
						for (int xIndex = otherBlock.BlockStartX; xIndex <= otherBlock.BlockEndX; xIndex++)
						{
							otherVal = otherBlock[xIndex, yIndex];
							// Only values that the source band data reports as valid are written;
							// all others keep whatever the target held before.
							if (otherData.IsValidValue(otherVal))
							{
								targetBlock[xIndex + shift_x, yIndex + shift_y] = otherVal;
							}
						}
					}
				}
				else if (mode == InsertDataMode.SkipTargetNoData)
				{
					//keep original
					for (int yIndex = otherBlock.BlockStartY; yIndex <= otherBlock.BlockEndY; yIndex++)
					{
						for (int xIndex = otherBlock.BlockStartX; xIndex <= otherBlock.BlockEndX; xIndex++)
						{
							otherVal = otherBlock[xIndex, yIndex];
							// Compares against the target's no-data value, not the source's, so a
							// source pixel equal to the target marker is skipped and the target
							// pixel keeps its earlier value.
							if (bandData.IsDifferent(otherVal, noDataValue))
							{
								targetBlock[xIndex + shift_x, yIndex + shift_y] = otherVal;
							}
						}
					}
				}
			}
		}

		public static void InsertData<TPixelType, TConverter, TSourcePixelType, TSourceBandData>
			(RasterInformation targetInfo,
				TConverter converter,
				BlockData<TPixelType> targetBlock,
				InsertDataMode mode,
				Band<TSourcePixelType, TSourceBandData> otherBand,
				int targetStartX, int targetStartY,
				int sourceStartX, int sourceStartY)
			where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
			where TConverter : struct, IToPixelTypeConverter<TPixelType>
			where TSourcePixelType : unmanaged, IConvertible, IComparable<TSourcePixelType>
			where TSourceBandData : struct, IBandData<TSourcePixelType>
		{
			TPixelType noDataValue;
			if (targetInfo.HasNoDataVal)
			{
				// Built through NumericConverter from the double value, since no target band data
				// is passed to this overload.
				noDataValue = NumericConverter<TPixelType>.Converter.FromDouble(targetInfo.DoubleNoDataValue);
			}
			else
			{
				noDataValue = NumericConverter<TPixelType>.DefaultNoDataValue;
			}

			//calculate index extent of intersection
			IndexExtent targetIndexExtent = targetBlock.GetBlockIndexExtent();
			// Same offset into source index space as in InsertDataSamePixelType; with no offsets
			// the extent is simply the block's own.
			targetIndexExtent.Offset(targetBlock.BlockOffsetX - targetStartX + sourceStartX, targetBlock.BlockOffsetY - targetStartY + sourceStartY);

			TSourcePixelType otherVal;
			TSourceBandData otherData = otherBand.Data;

			if (mode == InsertDataMode.TakeAll || mode == InsertDataMode.FillNoData)
			{
				//clamp target index extent -> no data in locations outside source
				IndexExtent clampedIndexExtent = targetIndexExtent;
				otherBand.ClampIndexExtent(ref clampedIndexExtent);
				// Pre-fills the whole block with no-data when the source covers only part of it;
				// the overlap is overwritten below.
				if (clampedIndexExtent.Width != targetIndexExtent.Width || clampedIndexExtent.Height != targetIndexExtent.Height)
				{
					for (int yIndex = targetBlock.BlockStartY; yIndex <= targetBlock.BlockEndY; yIndex++)
					{
						for (int xIndex = targetBlock.BlockStartX; xIndex <= targetBlock.BlockEndX; xIndex++)
						{
							targetBlock[xIndex, yIndex] = noDataValue;
						}
					}
				}
			}

			//foreach relevant block
			foreach (BlockData<TSourcePixelType> otherBlock in otherBand.EnumerateRelevantBlocks(targetIndexExtent, false))
			{
				// Local source index plus shift gives the local target index, exactly as in
				// InsertDataSamePixelType.
				int shift_x = targetStartX - targetBlock.BlockOffsetX + otherBlock.BlockOffsetX - sourceStartX;
				int shift_y = targetStartY - targetBlock.BlockOffsetY + otherBlock.BlockOffsetY - sourceStartY;

				if (mode == InsertDataMode.TakeAll || mode == InsertDataMode.OnlyTakeObserved)
				{
					//fast copy
					for (int yIndex = otherBlock.BlockStartY; yIndex <= otherBlock.BlockEndY; yIndex++)
					{
						for (int xIndex = otherBlock.BlockStartX; xIndex <= otherBlock.BlockEndX; xIndex++)
						{
							// Every value is converted through double, source no-data included, so
							// a source marker arrives converted rather than replaced by the target
							// marker.
							targetBlock[xIndex + shift_x, yIndex + shift_y] = converter.ToPixelType(otherData.ToDouble(otherBlock[xIndex, yIndex]));
						}
					}
				}
				else if (mode == InsertDataMode.FillNoData)
				{
					//fill no data
					for (int yIndex = otherBlock.BlockStartY; yIndex <= otherBlock.BlockEndY; yIndex++)
					{
						for (int xIndex = otherBlock.BlockStartX; xIndex <= otherBlock.BlockEndX; xIndex++)
						{
							otherVal = otherBlock[xIndex, yIndex];
							// Source no-data is replaced by the target no-data value directly, so
							// the converter never sees the source marker in this mode.
							if (otherData.IsNoDataValue(otherVal))
							{
								targetBlock[xIndex + shift_x, yIndex + shift_y] = noDataValue;
							}
							else
							{
								targetBlock[xIndex + shift_x, yIndex + shift_y] = converter.ToPixelType(otherData.ToDouble(otherVal));
							}
						}
					}
				}
				else if (mode == InsertDataMode.SkipNoData)
				{
					//keep original
					for (int yIndex = otherBlock.BlockStartY; yIndex <= otherBlock.BlockEndY; yIndex++)
					{
						for (int xIndex = otherBlock.BlockStartX; xIndex <= otherBlock.BlockEndX; xIndex++)
						{
							otherVal = otherBlock[xIndex, yIndex];
							// Invalid source values are skipped and leave the target pixel as it
							// was.
							if (otherData.IsValidValue(otherVal))
							{
								targetBlock[xIndex + shift_x, yIndex + shift_y] = converter.ToPixelType(otherData.ToDouble(otherVal));
							}
						}
					}
				}
				else if (mode == InsertDataMode.SkipTargetNoData)
				{
					double doubleLocVal;
					// The test is made in double space against targetInfo.DoubleNoDataValue, read
					// without consulting HasNoDataVal. Example: with a target no-data of -9999, a
					// source value that converts to -9999.0 is not written.
					double doubleNoData = targetInfo.DoubleNoDataValue;
					for (int yIndex = otherBlock.BlockStartY; yIndex <= otherBlock.BlockEndY; yIndex++)
					{
						for (int xIndex = otherBlock.BlockStartX; xIndex <= otherBlock.BlockEndX; xIndex++)
						{
							doubleLocVal = otherData.ToDouble(otherBlock[xIndex, yIndex]);
							if (doubleLocVal != doubleNoData)
							{
								targetBlock[xIndex + shift_x, yIndex + shift_y] = converter.ToPixelType(doubleLocVal);
							}
						}
					}
				}
			}
		}

        /// <summary>
        /// InsertTransformed with the option to adapt the transformation method to avoid strong distortions in individual blocks due to projection. 
        /// Quality from 0 (no adaptions) to 10 (smallest heterogeneity, slowest runtime).
        /// </summary>
        /// <typeparam name="TPixelType"></typeparam>
        /// <typeparam name="TConverter"></typeparam>
        /// <typeparam name="TSourcePixelType"></typeparam>
        /// <typeparam name="TSourceBandData"></typeparam>
        /// <param name="targetInfo"></param>
        /// <param name="converter"></param>
        /// <param name="targetBlock"></param>
        /// <param name="projectionQuality"></param>
        /// <param name="transf"></param>
        /// <param name="type"></param>
        /// <param name="noDataThresh"></param>
        /// <param name="insertNoData"></param>
        /// <param name="canCopyValuesSamePixelType"></param>
        /// <param name="source"></param>
        public static void InsertTransformed<TPixelType, TConverter, TSourcePixelType, TSourceBandData>
			(RasterInformation targetInfo,
				TConverter converter,
				BlockData<TPixelType> targetBlock,
				ProjectionQuality projectionQuality,
				ICoordTransform transf,
				ResamplingTypes type,
				double noDataThresh,
				bool insertNoData,
				bool canCopyValuesSamePixelType,
				Band<TSourcePixelType, TSourceBandData> source)
			where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
			where TConverter : struct, IToPixelTypeConverter<TPixelType>
			where TSourcePixelType : unmanaged, IConvertible, IComparable<TSourcePixelType>
			where TSourceBandData : struct, IBandData<TSourcePixelType>
		{
			// A null transform goes to InsertResampled, which maps the two axes directly and
			// ignores projectionQuality.
			if (transf == null)
			{
				//no transformation (should be identity)
				InsertResampled(targetInfo, converter, targetBlock, type, noDataThresh, insertNoData, canCopyValuesSamePixelType, source);
				return;
			}

			// With quality None, or when the transform cannot build an approximation, the whole
			// block is resampled with the exact transform in a single call.
			if (projectionQuality == ProjectionQuality.None || !transf.CanCreateFasterApproxTransform)
			{
				//no adaption of transformation
				InsertTransformed(targetInfo, converter, targetBlock, targetBlock.GetBlockIndexExtent(), transf, type, noDataThresh, insertNoData, canCopyValuesSamePixelType, source);
				return;
			}

			IndexExtent targetIndexExtent = targetBlock.GetBlockIndexExtent();
			//approximate transformation
			int qualityStep = (int)projectionQuality;

			// The block is cut into square tiles whose edge is the numeric value of
			// projectionQuality. Example: width 256 and step 10 give ceil(25.6) = 26 tile columns,
			// the last one covering only 6 pixels because End is clamped below.
			int nrBlocksX = (int)Math.Ceiling((double)targetIndexExtent.Width / qualityStep);
			int nrBlocksY = (int)Math.Ceiling((double)targetIndexExtent.Height / qualityStep);

			IndexExtent miniIndexExtent = new IndexExtent();
			DVector2[] cornerPixels;
			DVector2[] cornerMaps = new DVector2[4];

			for (int blockIndY = 0; blockIndY < nrBlocksY; blockIndY++)
			{
				miniIndexExtent.Start.Y = targetIndexExtent.Start.Y + blockIndY * qualityStep;
				// End is inclusive and clamped to the block extent, so edge tiles may be narrower
				// or shorter than qualityStep.
				miniIndexExtent.End.Y = Math.Min(targetIndexExtent.End.Y, miniIndexExtent.Start.Y + qualityStep - 1);

				for (int blockIndX = 0; blockIndX < nrBlocksX; blockIndX++)
				{
					miniIndexExtent.Start.X = targetIndexExtent.Start.X + blockIndX * qualityStep;
					miniIndexExtent.End.X = Math.Min(targetIndexExtent.End.X, miniIndexExtent.Start.X + qualityStep - 1);

					//expanded block extent
					cornerMaps[0] = targetInfo.DPixelToMap(
						targetBlock.BlockOffsetX + miniIndexExtent.Start.X - 0.5,
						targetBlock.BlockOffsetY + miniIndexExtent.Start.Y - 0.5);
					// Corners are stored in the order top-left, top-right, bottom-right,
					// bottom-left in pixel index terms. Each is pushed half a pixel outward past
					// the tile's outermost indices, so the approximation spans the whole tile
					// footprint and not only the outermost sampling indices.
					cornerMaps[1] = targetInfo.DPixelToMap(
						targetBlock.BlockOffsetX + miniIndexExtent.End.X + 0.5,
						targetBlock.BlockOffsetY + miniIndexExtent.Start.Y - 0.5);
					cornerMaps[2] = targetInfo.DPixelToMap(
						targetBlock.BlockOffsetX + miniIndexExtent.End.X + 0.5,
						targetBlock.BlockOffsetY + miniIndexExtent.End.Y + 0.5);
					cornerMaps[3] = targetInfo.DPixelToMap(
						targetBlock.BlockOffsetX + miniIndexExtent.Start.X - 0.5,
						targetBlock.BlockOffsetY + miniIndexExtent.End.Y + 0.5);

					//adapt transformation
					using (ICoordTransform blockTransform = transf.CreateFastApproxTransform(cornerMaps, out cornerPixels))
					{
						// success stays true unless a corner transform fails. The acceptance test
						// below needs left-right order kept on both edges and the lower corners at
						// smaller Y than the upper ones, as in map coordinates where Y grows
						// upward (the transform output later goes to source.MapToDPixel). A
						// mirrored or folded tile fails and is resampled with the exact transf,
						// while the approximate transform is disposed by the using block either
						// way.
						bool success = true;

						// CreateFastApproxTransform may hand back the transformed corners itself;
						// if it does not, they are computed here through blockTransform.
						if (cornerPixels == null)
						{
							//transform cornerMaps
							cornerPixels = new DVector2[cornerMaps.Length];
							for (int i = 0; i < cornerMaps.Length; i++)
							{
								// TryTransform reports failure instead of throwing. The break
								// leaves later corners unset, which does no harm because success
								// short-circuits the test.
								if (!blockTransform.TryTransform(cornerMaps[i], out cornerPixels[i]))
								{
									success = false;
									break;
								}
							}
						}

						//check if transformed points are in clockwise order
						if (success
							&& cornerPixels[0].X < cornerPixels[1].X
							&& cornerPixels[3].X < cornerPixels[2].X
							&& cornerPixels[3].Y < cornerPixels[0].Y
							&& cornerPixels[2].Y < cornerPixels[1].Y)
						{
							//approximation accepted -> perform resampling
							InsertTransformed(
								targetInfo,
								converter,
								targetBlock,
								miniIndexExtent,
								blockTransform,
								type,
								noDataThresh,
								insertNoData,
								canCopyValuesSamePixelType,
								source);
						}
						else
						{
							//perform precise resampling
							InsertTransformed(
								targetInfo,
								converter,
								targetBlock,
								miniIndexExtent,
								transf,
								type,
								noDataThresh,
								insertNoData,
								canCopyValuesSamePixelType,
								source);
						}
					}
				}
			}
		}

		/// <summary>
		/// InsertTransformed with the option to adapt the transformation method to avoid strong distortions in individual blocks due to projection. 
		/// Quality from 0 (no adaptions) to 10 (smallest heterogeneity, slowest runtime).
		/// </summary>
		/// <typeparam name="TPixelType"></typeparam>
		/// <typeparam name="TConverter"></typeparam>
		/// <typeparam name="TSourcePixelType"></typeparam>
		/// <typeparam name="TSourceBandData"></typeparam>
		/// <param name="targetInfo"></param>
		/// <param name="converter"></param>
		/// <param name="targetBlocks"></param>
		/// <param name="projectionQuality"></param>
		/// <param name="transf"></param>
		/// <param name="type"></param>
		/// <param name="noDataThresh"></param>
		/// <param name="insertNoData"></param>
		/// <param name="sourceBands"></param>
		public static void InsertTransformedMultiBand<TPixelType, TConverter, TSourcePixelType, TSourceBandData>
			(RasterInformation targetInfo,
				TConverter[] converter,
				BlockData<TPixelType>[] targetBlocks,
				ProjectionQuality projectionQuality,
				ICoordTransform transf,
				ResamplingTypes type,
				double noDataThresh,
				bool insertNoData,
				bool canCopyValuesSamePixelType,
				Band<TSourcePixelType, TSourceBandData>[] sourceBands)
			where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
			where TConverter : struct, IToPixelTypeConverter<TPixelType>
			where TSourcePixelType : unmanaged, IConvertible, IComparable<TSourcePixelType>
			where TSourceBandData : struct, IBandData<TSourcePixelType>
		{
			// Without a transform, each band is resampled on its own by InsertResampled, pairing
			// converter[i], targetBlocks[i] and sourceBands[i]; all three arrays need at least
			// targetBlocks.Length entries.
			if (transf == null)
			{
				//no transformation (should be identity)
				for (int i = 0; i < targetBlocks.Length; i++)
				{
					InsertResampled(targetInfo, converter[i], targetBlocks[i], type, noDataThresh, insertNoData, canCopyValuesSamePixelType, sourceBands[i]);
				}
				return;
			}

			// Same fallback as the single-band overload, with the extent taken from
			// targetBlocks[0]; all target blocks are treated as sharing that extent.
			if (projectionQuality == ProjectionQuality.None || !transf.CanCreateFasterApproxTransform)
			{
				//no adaption of transformation
				InsertTransformedMultiBand(targetInfo, converter, targetBlocks, targetBlocks[0].GetBlockIndexExtent(), transf, type, noDataThresh, insertNoData, canCopyValuesSamePixelType, sourceBands);
				return;
			}

			// Tiling, corner placement and the acceptance test repeat the single-band overload.
			// Only the first target block's offsets are used, and one approximate transform serves
			// every band of a tile.
			IndexExtent targetIndexExtent = targetBlocks[0].GetBlockIndexExtent();
			//approximate transformation
			int qualityStep = (int)projectionQuality;

			int nrBlocksX = (int)Math.Ceiling((double)targetIndexExtent.Width / qualityStep);
			int nrBlocksY = (int)Math.Ceiling((double)targetIndexExtent.Height / qualityStep);

			IndexExtent miniIndexExtent = new IndexExtent();
			DVector2[] cornerPixels;
			DVector2[] cornerMaps = new DVector2[4];

			for (int blockIndY = 0; blockIndY < nrBlocksY; blockIndY++)
			{
				miniIndexExtent.Start.Y = targetIndexExtent.Start.Y + blockIndY * qualityStep;
				miniIndexExtent.End.Y = Math.Min(targetIndexExtent.End.Y, miniIndexExtent.Start.Y + qualityStep - 1);

				for (int blockIndX = 0; blockIndX < nrBlocksX; blockIndX++)
				{
					miniIndexExtent.Start.X = targetIndexExtent.Start.X + blockIndX * qualityStep;
					miniIndexExtent.End.X = Math.Min(targetIndexExtent.End.X, miniIndexExtent.Start.X + qualityStep - 1);

					//expanded block extent
					cornerMaps[0] = targetInfo.DPixelToMap(
						targetBlocks[0].BlockOffsetX + miniIndexExtent.Start.X - 0.5,
						targetBlocks[0].BlockOffsetY + miniIndexExtent.Start.Y - 0.5);
					cornerMaps[1] = targetInfo.DPixelToMap(
						targetBlocks[0].BlockOffsetX + miniIndexExtent.End.X + 0.5,
						targetBlocks[0].BlockOffsetY + miniIndexExtent.Start.Y - 0.5);
					cornerMaps[2] = targetInfo.DPixelToMap(
						targetBlocks[0].BlockOffsetX + miniIndexExtent.End.X + 0.5,
						targetBlocks[0].BlockOffsetY + miniIndexExtent.End.Y + 0.5);
					cornerMaps[3] = targetInfo.DPixelToMap(
						targetBlocks[0].BlockOffsetX + miniIndexExtent.Start.X - 0.5,
						targetBlocks[0].BlockOffsetY + miniIndexExtent.End.Y + 0.5);

					//adapt transformation
					using (ICoordTransform blockTransform = transf.CreateFastApproxTransform(cornerMaps, out cornerPixels))
					{
						bool success = true;

						if (cornerPixels == null)
						{
							//transform cornerMaps
							cornerPixels = new DVector2[cornerMaps.Length];
							for (int i = 0; i < cornerMaps.Length; i++)
							{
								if (!blockTransform.TryTransform(cornerMaps[i], out cornerPixels[i]))
								{
									success = false;
									break;
								}
							}
						}

						//check if transformed points are in clockwise order
						if (success
							&& cornerPixels[0].X < cornerPixels[1].X
							&& cornerPixels[3].X < cornerPixels[2].X
							&& cornerPixels[3].Y < cornerPixels[0].Y
							&& cornerPixels[2].Y < cornerPixels[1].Y)
						{
							//approximation accepted -> perform resampling
							InsertTransformedMultiBand(
								targetInfo,
								converter,
								targetBlocks,
								miniIndexExtent,
								blockTransform,
								type,
								noDataThresh,
								insertNoData,
								canCopyValuesSamePixelType,
								sourceBands);
						}
						else
						{
							//perform precise resampling
							InsertTransformedMultiBand(
								targetInfo,
								converter,
								targetBlocks,
								miniIndexExtent,
								transf,
								type,
								noDataThresh,
								insertNoData,
								canCopyValuesSamePixelType,
								sourceBands);
						}
					}
				}
			}
		}

		/// <summary>
		/// Inserts data from source raster into target raster.
		/// </summary>
		/// <typeparam name="TPixelType"></typeparam>
		/// <typeparam name="TConverter"></typeparam>
		/// <typeparam name="TSourcePixelType"></typeparam>
		/// <typeparam name="TSourceBandData"></typeparam>
		/// <param name="targetInfo">target raster</param>
		/// <param name="converter"></param>
		/// <param name="targetBlock">block in target raster</param>
		/// <param name="targetIndexExtent">index extent in target block</param>
		/// <param name="transf">transform to apply</param>
		/// <param name="type"></param>
		/// <param name="noDataThresh"></param>
		/// <param name="insertNoData"></param>
		/// <param name="canCopyValuesSamePixelType"></param>
		/// <param name="source">source raster</param>
		public static void InsertTransformed<TPixelType, TConverter, TSourcePixelType, TSourceBandData>
			(RasterInformation targetInfo,
				TConverter converter,
				BlockData<TPixelType> targetBlock,
				IndexExtent targetIndexExtent,
				ICoordTransform transf,
				ResamplingTypes type,
				double noDataThresh,
				bool insertNoData,
				bool canCopyValuesSamePixelType,
				Band<TSourcePixelType, TSourceBandData> source)
			where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
			where TConverter : struct, IToPixelTypeConverter<TPixelType>
			where TSourcePixelType : unmanaged, IConvertible, IComparable<TSourcePixelType>
			where TSourceBandData : struct, IBandData<TSourcePixelType>
		{
			// For each target pixel in the inclusive extent: take the map position of its
			// full-raster index, transform it, convert it to fractional source pixel coordinates
			// and sample with the chosen method. A sample equal to source.DoubleNoDataValue, or a
			// failed transform, writes the target no-data value only when insertNoData is set;
			// otherwise the pixel keeps its previous content.
			DVector2 src;
			double sourceVal;
			TPixelType noDataValue;
			if (targetInfo.HasNoDataVal)
			{
				noDataValue = NumericConverter<TPixelType>.Converter.FromDouble(targetInfo.DoubleNoDataValue);
			}
			else
			{
				noDataValue = NumericConverter<TPixelType>.DefaultNoDataValue;
			}

			// Bicubic sampling takes no noDataThresh; among the samplers here only GetBilinear
			// receives it.
			if (type == ResamplingTypes.Bicubic)
			{
				for (int yIndex = targetIndexExtent.Start.Y; yIndex <= targetIndexExtent.End.Y; yIndex++)
				{
					for (int xIndex = targetIndexExtent.Start.X; xIndex <= targetIndexExtent.End.X; xIndex++)
					{
						// Adding the block offset turns the local index into a full-raster index
						// before PixelToMap.
						src = targetInfo.PixelToMap(xIndex + targetBlock.BlockOffsetX, yIndex + targetBlock.BlockOffsetY);
						if (transf.TryTransform(src, out src))
						{
							src = source.MapToDPixel(src);
							sourceVal = source.GetBicubic(src.X, src.Y);

							// Missing data is recognised only by exact double equality with
							// source.DoubleNoDataValue.
							if (sourceVal == source.DoubleNoDataValue)
							{
								if (insertNoData)
								{
									targetBlock[xIndex, yIndex] = noDataValue;
								}
							}
							else
							{
								targetBlock[xIndex, yIndex] = converter.ToPixelType(sourceVal);
							}
						}
						else
						{
							if (insertNoData)
							{
								targetBlock[xIndex, yIndex] = noDataValue;
							}
						}
					}
				}
			}
			else if (type == ResamplingTypes.Bilinear)
			{
				for (int yIndex = targetIndexExtent.Start.Y; yIndex <= targetIndexExtent.End.Y; yIndex++)
				{
					for (int xIndex = targetIndexExtent.Start.X; xIndex <= targetIndexExtent.End.X; xIndex++)
					{
						src = targetInfo.PixelToMap(xIndex + targetBlock.BlockOffsetX, yIndex + targetBlock.BlockOffsetY);
						if (transf.TryTransform(src, out src))
						{
							src = source.MapToDPixel(src);
							sourceVal = source.GetBilinear(src.X, src.Y, noDataThresh);

							if (sourceVal == source.DoubleNoDataValue)
							{
								if (insertNoData)
								{
									targetBlock[xIndex, yIndex] = noDataValue;
								}
							}
							else
							{
								targetBlock[xIndex, yIndex] = converter.ToPixelType(sourceVal);
							}
						}
						else
						{
							if (insertNoData)
							{
								targetBlock[xIndex, yIndex] = noDataValue;
							}
						}
					}
				}
			}
			else if (type == ResamplingTypes.NearestNeighbor)
			{
				if (canCopyValuesSamePixelType)
				{
					// The as cast gives null unless TPixelType equals TSourcePixelType, so
					// canCopyValuesSamePixelType may be true only in that case. Raw source values
					// are then copied without a round trip through double.
					BlockData<TSourcePixelType> referredTargetBlock = targetBlock as BlockData<TSourcePixelType>;
					TSourcePixelType sourcePixelValue, sourceNoData;
					if (targetInfo.HasNoDataVal)
					{
						// sourceNoData is the target's no-data value expressed in the source pixel
						// type, which here is the same type.
						sourceNoData = source.Data.ToPixelType(targetInfo.DoubleNoDataValue);
					}
					else
					{
						sourceNoData = NumericConverter<TSourcePixelType>.DefaultNoDataValue;
					}
					
					//copy source pixels
					for (int yIndex = targetIndexExtent.Start.Y; yIndex <= targetIndexExtent.End.Y; yIndex++)
					{
						for (int xIndex = targetIndexExtent.Start.X; xIndex <= targetIndexExtent.End.X; xIndex++)
						{
							src = targetInfo.PixelToMap(xIndex + targetBlock.BlockOffsetX, yIndex + targetBlock.BlockOffsetY);
							if (transf.TryTransform(src, out src))
							{
								src = source.MapToDPixel(src);
								// If TryGetNearest returns false, the pixel receives no-data only
								// when insertNoData is set.
								if (source.TryGetNearest(src.X, src.Y, out sourcePixelValue))
								{
									referredTargetBlock[xIndex, yIndex] = sourcePixelValue;
								}
								else if (insertNoData)
								{
									referredTargetBlock[xIndex, yIndex] = sourceNoData;
								}
							}
							else if (insertNoData)
							{
								referredTargetBlock[xIndex, yIndex] = sourceNoData;
							}
						}
					}
				}
				else
				{
					for (int yIndex = targetIndexExtent.Start.Y; yIndex <= targetIndexExtent.End.Y; yIndex++)
					{
						for (int xIndex = targetIndexExtent.Start.X; xIndex <= targetIndexExtent.End.X; xIndex++)
						{
							src = targetInfo.PixelToMap(xIndex + targetBlock.BlockOffsetX, yIndex + targetBlock.BlockOffsetY);
							if (transf.TryTransform(src, out src))
							{
								src = source.MapToDPixel(src);
								// This path converts through double, so it works when the source
								// and target pixel types differ.
								sourceVal = source.GetNearestNeighbor(src.X, src.Y);

								if (sourceVal == source.DoubleNoDataValue)
								{
									if (insertNoData)
									{
										targetBlock[xIndex, yIndex] = noDataValue;
									}
								}
								else
								{
									targetBlock[xIndex, yIndex] = converter.ToPixelType(sourceVal);
								}
							}
							else
							{
								if (insertNoData)
								{
									targetBlock[xIndex, yIndex] = noDataValue;
								}
							}
						}
					}
				}
			}
			else if (type == ResamplingTypes.MaxValueNeighbor)
			{
				for (int yIndex = targetIndexExtent.Start.Y; yIndex <= targetIndexExtent.End.Y; yIndex++)
				{
					for (int xIndex = targetIndexExtent.Start.X; xIndex <= targetIndexExtent.End.X; xIndex++)
					{
						src = targetInfo.PixelToMap(xIndex + targetBlock.BlockOffsetX, yIndex + targetBlock.BlockOffsetY);
						if (transf.TryTransform(src, out src))
						{
							src = source.MapToDPixel(src);
							// GetMaxInNeigh here and GetMinInNeigh below follow the same no-data
							// handling as the other samplers.
							sourceVal = source.GetMaxInNeigh(src.X, src.Y);

							if (sourceVal == source.DoubleNoDataValue)
							{
								if (insertNoData)
								{
									targetBlock[xIndex, yIndex] = noDataValue;
								}
							}
							else
							{
								targetBlock[xIndex, yIndex] = converter.ToPixelType(sourceVal);
							}
						}
						else
						{
							if (insertNoData)
							{
								targetBlock[xIndex, yIndex] = noDataValue;
							}
						}
					}
				}
			}
			else if (type == ResamplingTypes.MinValueNeighbor)
			{
				for (int yIndex = targetIndexExtent.Start.Y; yIndex <= targetIndexExtent.End.Y; yIndex++)
				{
					for (int xIndex = targetIndexExtent.Start.X; xIndex <= targetIndexExtent.End.X; xIndex++)
					{
						src = targetInfo.PixelToMap(xIndex + targetBlock.BlockOffsetX, yIndex + targetBlock.BlockOffsetY);
						if (transf.TryTransform(src, out src))
						{
							src = source.MapToDPixel(src);
							sourceVal = source.GetMinInNeigh(src.X, src.Y);

							if (sourceVal == source.DoubleNoDataValue)
							{
								if (insertNoData)
								{
									targetBlock[xIndex, yIndex] = noDataValue;
								}
							}
							else
							{
								targetBlock[xIndex, yIndex] = converter.ToPixelType(sourceVal);
							}
						}
						else
						{
							if (insertNoData)
							{
								targetBlock[xIndex, yIndex] = noDataValue;
							}
						}
					}
				}
			}
			else
			{
				// AreaResample, MaxValueAreaResample and MinValueAreaResample end here, as does
				// any other unlisted type; only InsertResampled, reached with a null transform,
				// handles the area modes.
				throw new Exception("ResamplingType not supported");
			}
		}

		/// <summary>
		/// Inserts data from source raster into target raster.
		/// </summary>
		/// <typeparam name="TPixelType"></typeparam>
		/// <typeparam name="TConverter"></typeparam>
		/// <typeparam name="TSourcePixelType"></typeparam>
		/// <typeparam name="TSourceBandData"></typeparam>
		/// <param name="targetInfo">target raster</param>
		/// <param name="converter"></param>
		/// <param name="targetBlock">block in target raster</param>
		/// <param name="targetIndexExtent">index extent in target block</param>
		/// <param name="transf">transform to apply</param>
		/// <param name="type"></param>
		/// <param name="noDataThresh"></param>
		/// <param name="insertNoData"></param>
		/// <param name="sourceBands"></param>
		public static void InsertTransformedMultiBand<TPixelType, TConverter, TSourcePixelType, TSourceBandData>
			(RasterInformation targetInfo,
				TConverter[] converter,
				BlockData<TPixelType>[] targetBlocks,
				IndexExtent targetIndexExtent,
				ICoordTransform transf,
				ResamplingTypes type,
				double noDataThresh,
				bool insertNoData,
				bool canCopyValuesSamePixelType,
				Band<TSourcePixelType, TSourceBandData>[] sourceBands)
			where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
			where TConverter : struct, IToPixelTypeConverter<TPixelType>
			where TSourcePixelType : unmanaged, IConvertible, IComparable<TSourcePixelType>
			where TSourceBandData : struct, IBandData<TSourcePixelType>
		{
			// Same per-pixel logic as the single-band overload, but each target pixel is
			// transformed once and that source position is sampled in every band, so the cost of
			// the transform is shared across the bands.
			DVector2 srcPixel;
			double sourceVal;
			TPixelType noDataValue;
			if (targetInfo.HasNoDataVal)
			{
				noDataValue = NumericConverter<TPixelType>.Converter.FromDouble(targetInfo.DoubleNoDataValue);
			}
			else
			{
				noDataValue = NumericConverter<TPixelType>.DefaultNoDataValue;
			}

			// Only targetBlocks[0]'s offsets and the first source band's MapToDPixel place the
			// pixels, so all blocks and all source bands are treated as sharing one geometry.
			int xOffset = targetBlocks[0].BlockOffsetX;
			int yOffset = targetBlocks[0].BlockOffsetY;
			var firstSource = sourceBands[0];
			if (type == ResamplingTypes.Bicubic)
			{
				for (int yIndex = targetIndexExtent.Start.Y; yIndex <= targetIndexExtent.End.Y; yIndex++)
				{
					for (int xIndex = targetIndexExtent.Start.X; xIndex <= targetIndexExtent.End.X; xIndex++)
					{
						srcPixel = targetInfo.PixelToMap(xIndex + xOffset, yIndex + yOffset);
						if (transf.TryTransform(srcPixel, out srcPixel))
						{
							srcPixel = firstSource.MapToDPixel(srcPixel);
							for (int i = 0; i < targetBlocks.Length; i++)
							{
								sourceVal = sourceBands[i].GetBicubic(srcPixel.X, srcPixel.Y);
								if (sourceVal == sourceBands[i].DoubleNoDataValue)
								{
									if (insertNoData)
									{
										targetBlocks[i][xIndex, yIndex] = noDataValue;
									}
								}
								else
								{
									targetBlocks[i][xIndex, yIndex] = converter[i].ToPixelType(sourceVal);
								}
							}
						}
						else if (insertNoData)
						{
							// A failed transform writes no-data to this pixel in every band when
							// insertNoData is set.
							for (int i = 0; i < targetBlocks.Length; i++)
							{
								targetBlocks[i][xIndex, yIndex] = noDataValue;
							}
						}
					}
				}
			}
			else if (type == ResamplingTypes.Bilinear)
			{
				for (int yIndex = targetIndexExtent.Start.Y; yIndex <= targetIndexExtent.End.Y; yIndex++)
				{
					for (int xIndex = targetIndexExtent.Start.X; xIndex <= targetIndexExtent.End.X; xIndex++)
					{
						srcPixel = targetInfo.PixelToMap(xIndex + xOffset, yIndex + yOffset);
						if (transf.TryTransform(srcPixel, out srcPixel))
						{
							srcPixel = firstSource.MapToDPixel(srcPixel);
							for (int i = 0; i < targetBlocks.Length; i++)
							{
								sourceVal = sourceBands[i].GetBilinear(srcPixel.X, srcPixel.Y, noDataThresh);
								if (sourceVal == sourceBands[i].DoubleNoDataValue)
								{
									if (insertNoData)
									{
										targetBlocks[i][xIndex, yIndex] = noDataValue;
									}
								}
								else
								{
									targetBlocks[i][xIndex, yIndex] = converter[i].ToPixelType(sourceVal);
								}
							}
						}
						else if (insertNoData)
						{
							for (int i = 0; i < targetBlocks.Length; i++)
							{
								targetBlocks[i][xIndex, yIndex] = noDataValue;
							}
						}
					}
				}
			}
			else if (type == ResamplingTypes.NearestNeighbor)
			{
				if (canCopyValuesSamePixelType)
				{
					// Each block is cast once before the loops; an entry is null when that block's
					// pixel type differs from the source's.
					BlockData<TSourcePixelType>[] referredTargetBlocks = new BlockData<TSourcePixelType>[targetBlocks.Length];
					for (int i = 0; i < targetBlocks.Length; i++)
					{
						referredTargetBlocks[i] = targetBlocks[i] as BlockData<TSourcePixelType>;
					}
					TSourcePixelType sourcePixelValue, sourceNoData;
					if (targetInfo.HasNoDataVal)
					{
						// sourceNoData is derived through the first band's data and shared by all
						// bands.
						sourceNoData = sourceBands[0].Data.ToPixelType(targetInfo.DoubleNoDataValue);
					}
					else
					{
						sourceNoData = NumericConverter<TSourcePixelType>.DefaultNoDataValue;
					}
					
					//copy source pixels
					for (int yIndex = targetIndexExtent.Start.Y; yIndex <= targetIndexExtent.End.Y; yIndex++)
					{
						for (int xIndex = targetIndexExtent.Start.X; xIndex <= targetIndexExtent.End.X; xIndex++)
						{
							srcPixel = targetInfo.PixelToMap(xIndex + xOffset, yIndex + yOffset);
							if (transf.TryTransform(srcPixel, out srcPixel))
							{
								srcPixel = firstSource.MapToDPixel(srcPixel);
								for (int i = 0; i < targetBlocks.Length; i++)
								{
									if (sourceBands[i].TryGetNearest(srcPixel.X, srcPixel.Y, out sourcePixelValue))
									{
										referredTargetBlocks[i][xIndex, yIndex] = sourcePixelValue;
									}
									else if (insertNoData)
									{
										referredTargetBlocks[i][xIndex, yIndex] = sourceNoData;
									}
								}
							}
							else if (insertNoData)
							{
								for (int i = 0; i < targetBlocks.Length; i++)
								{
									referredTargetBlocks[i][xIndex, yIndex] = sourceNoData;
								}
							}
						}
					}
				}
				else
				{
					for (int yIndex = targetIndexExtent.Start.Y; yIndex <= targetIndexExtent.End.Y; yIndex++)
					{
						for (int xIndex = targetIndexExtent.Start.X; xIndex <= targetIndexExtent.End.X; xIndex++)
						{
							srcPixel = targetInfo.PixelToMap(xIndex + xOffset, yIndex + yOffset);
							if (transf.TryTransform(srcPixel, out srcPixel))
							{
								srcPixel = firstSource.MapToDPixel(srcPixel);
								for (int i = 0; i < targetBlocks.Length; i++)
								{
									sourceVal = sourceBands[i].GetNearestNeighbor(srcPixel.X, srcPixel.Y);
									if (sourceVal == sourceBands[i].DoubleNoDataValue)
									{
										if (insertNoData)
										{
											targetBlocks[i][xIndex, yIndex] = noDataValue;
										}
									}
									else
									{
										targetBlocks[i][xIndex, yIndex] = converter[i].ToPixelType(sourceVal);
									}
								}
							}
							else if (insertNoData)
							{
								for (int i = 0; i < targetBlocks.Length; i++)
								{
									targetBlocks[i][xIndex, yIndex] = noDataValue;
								}
							}
						}
					}
				}
			}
			else if (type == ResamplingTypes.MaxValueNeighbor)
			{
				for (int yIndex = targetIndexExtent.Start.Y; yIndex <= targetIndexExtent.End.Y; yIndex++)
				{
					for (int xIndex = targetIndexExtent.Start.X; xIndex <= targetIndexExtent.End.X; xIndex++)
					{
						srcPixel = targetInfo.PixelToMap(xIndex + xOffset, yIndex + yOffset);
						if (transf.TryTransform(srcPixel, out srcPixel))
						{
							srcPixel = firstSource.MapToDPixel(srcPixel);
							for (int i = 0; i < targetBlocks.Length; i++)
							{
								sourceVal = sourceBands[i].GetMaxInNeigh(srcPixel.X, srcPixel.Y);
								if (sourceVal == sourceBands[i].DoubleNoDataValue)
								{
									if (insertNoData)
									{
										targetBlocks[i][xIndex, yIndex] = noDataValue;
									}
								}
								else
								{
									targetBlocks[i][xIndex, yIndex] = converter[i].ToPixelType(sourceVal);
								}
							}
						}
						else if (insertNoData)
						{
							for (int i = 0; i < targetBlocks.Length; i++)
							{
								targetBlocks[i][xIndex, yIndex] = noDataValue;
							}
						}
					}
				}
			}
			else if (type == ResamplingTypes.MinValueNeighbor)
			{
				for (int yIndex = targetIndexExtent.Start.Y; yIndex <= targetIndexExtent.End.Y; yIndex++)
				{
					for (int xIndex = targetIndexExtent.Start.X; xIndex <= targetIndexExtent.End.X; xIndex++)
					{
						srcPixel = targetInfo.PixelToMap(xIndex + xOffset, yIndex + yOffset);
						if (transf.TryTransform(srcPixel, out srcPixel))
						{
							srcPixel = firstSource.MapToDPixel(srcPixel);
							for (int i = 0; i < targetBlocks.Length; i++)
							{
								sourceVal = sourceBands[i].GetMinInNeigh(srcPixel.X, srcPixel.Y);
								if (sourceVal == sourceBands[i].DoubleNoDataValue)
								{
									if (insertNoData)
									{
										targetBlocks[i][xIndex, yIndex] = noDataValue;
									}
								}
								else
								{
									targetBlocks[i][xIndex, yIndex] = converter[i].ToPixelType(sourceVal);
								}
							}
						}
						else if (insertNoData)
						{
							for (int i = 0; i < targetBlocks.Length; i++)
							{
								targetBlocks[i][xIndex, yIndex] = noDataValue;
							}
						}
					}
				}
			}
			else
			{
				// Same rejection as the single-band overload; the area modes are not handled in
				// this method.
				throw new Exception("ResamplingType not supported");
			}
		}
		

		/// <summary>
		/// Resamples source into the whole targetBlock without a coordinate transform, so target
		/// and source share one map system and X and Y map independently. Interpolating modes
		/// sample per pixel; the area modes aggregate every overlapping source pixel in two
		/// separable passes, vertical first and horizontal second.
		/// </summary>
		public static void InsertResampled<TPixelType, TConverter, TSourcePixelType, TSourceBandData>
			(RasterInformation targetInfo,
				TConverter converter,
				BlockData<TPixelType> targetBlock,
				ResamplingTypes type,
				double noDataThresh,
				bool insertNoData,
				bool canCopyValuesSamePixelType,
				Band<TSourcePixelType, TSourceBandData> source)
			where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
			where TConverter : struct, IToPixelTypeConverter<TPixelType>
			where TSourcePixelType : unmanaged, IConvertible, IComparable<TSourcePixelType>
			where TSourceBandData : struct, IBandData<TSourcePixelType>
		{
			double sX, sY, dVal;
			TPixelType noDataValue;
			if (targetInfo.HasNoDataVal)
			{
				noDataValue = NumericConverter<TPixelType>.Converter.FromDouble(targetInfo.DoubleNoDataValue);
			}
			else
			{
				noDataValue = NumericConverter<TPixelType>.DefaultNoDataValue;
			}

			if (type == ResamplingTypes.AreaResample)
			{
				//target cell size compared to source cell size
				double xCellSize = targetInfo.CellSize.X / source.CellSize.X;
				// Ratios of target to source cell size, i.e. how many source pixels one target
				// pixel spans along each axis; a 30 m target over a 10 m source gives 3.
				double yCellSize = targetInfo.CellSize.Y / source.CellSize.Y;

				// Map extent obtained from the block's GetFullRasterIndexExtent, used as the
				// origin for destXOffset and destYOffset below.
				Extent targetExtent = targetInfo.getExtent(targetBlock.GetFullRasterIndexExtent());

				//min number of pixel per pixel
				double yMin = noDataThresh * yCellSize;
				// The summed weight must exceed noDataThresh times the span: with a span of 3
				// source pixels and noDataThresh 0.5, more than 1.5 pixels' worth of valid data is
				// needed.
				double xMin = noDataThresh * xCellSize;

				//helper vars
				double curY2, curY1, value, count;
				int minH, maxH;

				// determine largest and smallest source pixel 
				// required for calculations
				int sX1 = Math.Max((int)Math.Floor(source.MapToDPixelX(targetExtent.Min.X)), 0);
				// Source columns that can touch the target extent, clamped to 0..Width-1; tmp
				// holds one vertical result per such column for the current target row.
				int sX2 = Math.Min((int)Math.Ceiling(source.MapToDPixelX(targetExtent.Max.X)), source.Width - 1);

				//init temp vertical averages
				double[] tmp = new double[sX2 - sX1 + 1];

				//init offsets
				double destXOffset = (targetExtent.Min.X - source.Extent.Min.X) / source.CellSize.X;
				// Distances in source pixels from the source's left and top edges to the target
				// extent's left and top edges; rows count downward from Extent.Max.Y.
				double destYOffset = (source.Extent.Max.Y - targetExtent.Max.Y) / source.CellSize.Y;

				//access source band data directly for maximum performance
				TSourceBandData sBand = source.Data;

				//calc vertical averages
				//those are stored for one complete destination row (value / pixel-by-pixel)
				//then horizontal averages are calculated
				for (int dY = targetBlock.BlockStartY; dY <= targetBlock.BlockEndY; dY++)
				{
					for (int sXIndex = sX1; sXIndex <= sX2; sXIndex++)
					{
						//find the corresponding source pixels for current pixel (x/y)
						curY1 = dY * yCellSize + destYOffset;
						// Target row dY covers source rows curY1..curY2 in fractional units.
						// Example: yCellSize 3 and destYOffset 0.5 give 0.5..3.5 for dY = 0, so
						// rows 0 to 3 are visited.
						curY2 = (dY + 1) * yCellSize + destYOffset;

						//find smallest and largest pixels needed for calculations
						minH = Math.Max((int)Math.Floor(curY1), 0);
						// maxH is exclusive and clamped to source.Height, so rows outside the
						// source raster are never read.
						maxH = Math.Min((int)Math.Ceiling(curY2), source.Height);

						value = 0;
						count = 0;

						// loop through the source raster subset
						for (int y = minH; y < maxH; y++)
						{
							// Reads raw band data as double directly rather than through Band's
							// sampling methods.
							dVal = sBand.GetDouble(sXIndex, y);

							//check nodata
							if (dVal != source.DoubleNoDataValue)
							{
								//calc weight
								double weight = 1;

								// calculate pixel outer partly inside 
								if (y < curY1) weight -= (curY1 - y);
								// Edge rows count only their overlapping fraction: in the example
								// row 0 weighs 1 - 0.5 = 0.5 and row 3 weighs 1 - (4 - 3.5) = 0.5,
								// rows 1 and 2 weigh 1, total 3.
								if (y + 1 > curY2) weight -= (y + 1 - curY2);

								//add weighted source pixel value
								value += weight * dVal;

								//add weight
								count += weight;
							}
						}

						// Too little valid coverage marks the column with
						// source.DoubleNoDataValue, which the horizontal pass then skips.
						if (count > yMin)
						{
							tmp[sXIndex - sX1] = value / count;
						}
						else
						{
							//no data (weird value)
							tmp[sXIndex - sX1] = source.DoubleNoDataValue;
						}

					}

					//now horizontal averages (for subset)
					for (int x = targetBlock.BlockStartX; x <= targetBlock.BlockEndX; x++)
					{
						//find the corresponding source pixels for current pixel (x/y)
						curY1 = x * xCellSize + destXOffset - sX1; //minus lower offset
						// Same overlap logic along X, shifted by sX1 so the positions index tmp
						// directly; the variables keep their Y names.
						curY2 = (x + 1) * xCellSize + destXOffset - sX1; //minus lower offset

						//find smallest and largest pixels needed for calculations
						minH = Math.Max((int)Math.Floor((double)curY1), 0);
						// Clamping to tmp.Length keeps reads inside the columns gathered by the
						// vertical pass.
						maxH = Math.Min((int)Math.Ceiling((double)curY2), tmp.Length);

						value = 0;
						count = 0;

						// loop through the source temp array
						for (int h = minH; h < maxH; h++)
						{
							//ignore no data
							if (tmp[h] != source.DoubleNoDataValue)
							{
								//calc weight
								double weight = 1;

								// calculate pixel outer partly inside 
								if (h < curY1) weight -= (curY1 - h);
								if (h + 1 > curY2) weight -= (h + 1 - curY2);

								//add weighted source pixel value
								value += weight * tmp[h];

								//add weight
								count += weight;
							}
						}

						//finally set the destination pixel-value
						if (count > xMin)
						{
							// The weighted mean is converted to the target type; when count does
							// not exceed xMin, the else branch writes noDataValue whatever
							// insertNoData is.
							targetBlock[x, dY] = converter.ToPixelType(value / count);
						}
						else
						{
							//no data
							targetBlock[x, dY] = noDataValue;
						}
					}
				}
			}
			else if (type == ResamplingTypes.Bilinear)
			{
				for (int y = targetBlock.BlockStartY; y <= targetBlock.BlockEndY; y++)
				{
					// Without a transform the source row depends only on y, so sY is computed once
					// per target row and sX once per pixel.
					sY = source.MapToDPixelY(targetInfo.PixelToMapY(y + targetBlock.BlockOffsetY));
					for (int x = targetBlock.BlockStartX; x <= targetBlock.BlockEndX; x++)
					{
						//source pixel
						sX = source.MapToDPixelX(targetInfo.PixelToMapX(x + targetBlock.BlockOffsetX));

						//bilinear interpolation
						dVal = source.GetBilinear(sX, sY, noDataThresh);

						// Same no-data rule as InsertTransformed: written only with insertNoData,
						// otherwise the target keeps its value.
						if (dVal == source.DoubleNoDataValue)
						{
							if (insertNoData)
							{
								targetBlock[x, y] = noDataValue;
							}
						}
						else
						{
							targetBlock[x, y] = converter.ToPixelType(dVal);
						}
					}
				}
			}
			else if (type == ResamplingTypes.Bicubic)
			{
				for (int y = targetBlock.BlockStartY; y <= targetBlock.BlockEndY; y++)
				{
					sY = source.MapToDPixelY(targetInfo.PixelToMapY(y + targetBlock.BlockOffsetY));
					for (int x = targetBlock.BlockStartX; x <= targetBlock.BlockEndX; x++)
					{
						//source pixel
						sX = source.MapToDPixelX(targetInfo.PixelToMapX(x + targetBlock.BlockOffsetX));

						//bicubic interpolation
						dVal = source.GetBicubic(sX, sY);

						if (dVal == source.DoubleNoDataValue)
						{
							if (insertNoData)
							{
								targetBlock[x, y] = noDataValue;
							}
						}
						else
						{
							targetBlock[x, y] = converter.ToPixelType(dVal);
						}
					}
				}
			}
			else if (type == ResamplingTypes.NearestNeighbor)
			{
				if (canCopyValuesSamePixelType)
				{
					// Same-type fast path as in InsertTransformed: TPixelType must equal
					// TSourcePixelType, or the cast gives null.
					BlockData<TSourcePixelType> referredTargetBlock = targetBlock as BlockData<TSourcePixelType>;
					TSourcePixelType sourcePixelValue, sourceNoData;
					if (targetInfo.HasNoDataVal)
					{
						sourceNoData = source.Data.ToPixelType(targetInfo.DoubleNoDataValue);
					}
					else
					{
						sourceNoData = NumericConverter<TSourcePixelType>.DefaultNoDataValue;
					}
					
					//copy source pixels
					for (int y = referredTargetBlock.BlockStartY; y <= referredTargetBlock.BlockEndY; y++)
					{
						sY = source.MapToDPixelY(targetInfo.PixelToMapY(y + referredTargetBlock.BlockOffsetY));
						for (int x = referredTargetBlock.BlockStartX; x <= referredTargetBlock.BlockEndX; x++)
						{
							//source pixel
							sX = source.MapToDPixelX(targetInfo.PixelToMapX(x + referredTargetBlock.BlockOffsetX));

							//copy source pixel
							if (source.TryGetNearest(sX, sY, out sourcePixelValue))
							{
								referredTargetBlock[x, y] = sourcePixelValue;
							}
							else if (insertNoData)
							{
								referredTargetBlock[x, y] = sourceNoData;
							}
						}
					}
				}
				else
				{
					for (int y = targetBlock.BlockStartY; y <= targetBlock.BlockEndY; y++)
					{
						sY = source.MapToDPixelY(targetInfo.PixelToMapY(y + targetBlock.BlockOffsetY));
						for (int x = targetBlock.BlockStartX; x <= targetBlock.BlockEndX; x++)
						{
							//source pixel
							sX = source.MapToDPixelX(targetInfo.PixelToMapX(x + targetBlock.BlockOffsetX));

							//nearest neighbor
							dVal = source.GetNearestNeighbor(sX, sY);

							if (dVal == source.DoubleNoDataValue)
							{
								if (insertNoData)
								{
									targetBlock[x, y] = noDataValue;
								}
							}
							else
							{
								targetBlock[x, y] = converter.ToPixelType(dVal);
							}
						}
					}
				}
			}
			else if (type == ResamplingTypes.MaxValueNeighbor)
			{
				for (int y = targetBlock.BlockStartY; y <= targetBlock.BlockEndY; y++)
				{
					sY = source.MapToDPixelY(targetInfo.PixelToMapY(y + targetBlock.BlockOffsetY));
					for (int x = targetBlock.BlockStartX; x <= targetBlock.BlockEndX; x++)
					{
						//source pixel
						sX = source.MapToDPixelX(targetInfo.PixelToMapX(x + targetBlock.BlockOffsetX));

						//max neighbor
						dVal = source.GetMaxInNeigh(sX, sY);

						if (dVal == source.DoubleNoDataValue)
						{
							if (insertNoData)
							{
								targetBlock[x, y] = noDataValue;
							}
						}
						else
						{
							targetBlock[x, y] = converter.ToPixelType(dVal);
						}
					}
				}
			}
			else if (type == ResamplingTypes.MinValueNeighbor)
			{
				for (int y = targetBlock.BlockStartY; y <= targetBlock.BlockEndY; y++)
				{
					sY = source.MapToDPixelY(targetInfo.PixelToMapY(y + targetBlock.BlockOffsetY));
					for (int x = targetBlock.BlockStartX; x <= targetBlock.BlockEndX; x++)
					{
						//source pixel
						sX = source.MapToDPixelX(targetInfo.PixelToMapX(x + targetBlock.BlockOffsetX));

						//min neighbor
						dVal = source.GetMinInNeigh(sX, sY);

						if (dVal == source.DoubleNoDataValue)
						{
							if (insertNoData)
							{
								targetBlock[x, y] = noDataValue;
							}
						}
						else
						{
							targetBlock[x, y] = converter.ToPixelType(dVal);
						}
					}
				}
			}
			else if (type == ResamplingTypes.MaxValueAreaResample || type == ResamplingTypes.MinValueAreaResample)
			{
				Func<double, double, double> MinMaxFunc;
				double targetVal;
				if (type == ResamplingTypes.MaxValueAreaResample)
				{
					// Max starts at negative infinity and Min at positive infinity, so the first
					// accepted value always replaces the start; anyValue keeps the start value
					// from ever being written.
					MinMaxFunc = Math.Max;
					targetVal = double.NegativeInfinity; //start with minimal value, will be replaced immediately
				}
				else
				{
					MinMaxFunc = Math.Min;
					targetVal = double.PositiveInfinity; //start with max value, will be replaced immediately
				}

				//target cell size compared to source cell size
				double xCellSize = targetInfo.CellSize.X / source.CellSize.X;
				double yCellSize = targetInfo.CellSize.Y / source.CellSize.Y;

				// Cell ratios, column range and offsets are computed as in the AreaResample
				// branch, but noDataThresh plays no part in these modes.
				Extent targetExtent = targetInfo.getExtent(targetBlock.GetFullRasterIndexExtent());

				//helper vars
				double curYUpper, curYLower, sourceVal;
				int minH, maxH;
				bool anyValue;

				// determine largest and smallest source pixel 
				// required for calculations
				int sX1 = Math.Max((int)Math.Floor(source.MapToDPixelX(targetExtent.Min.X)), 0);
				int sX2 = Math.Min((int)Math.Ceiling(source.MapToDPixelX(targetExtent.Max.X)), source.Width - 1);

				//init temp vertical averages
				double[] tmp = new double[sX2 - sX1 + 1];

				//init offsets
				double destXOffset = (targetExtent.Min.X - source.Extent.Min.X) / source.CellSize.X;
				double destYOffset = (source.Extent.Max.Y - targetExtent.Max.Y) / source.CellSize.Y;

				//access source band data directly for maximum performance
				TSourceBandData sBand = source.Data;

				//calc vertical averages
				//those are stored for one complete destination row (value / pixel-by-pixel)
				//then horizontal averages are calculated
				for (int dY = targetBlock.BlockStartY; dY <= targetBlock.BlockEndY; dY++)
				{
					for (int sXIndex = sX1; sXIndex <= sX2; sXIndex++)
					{
						//find the corresponding source pixels for current pixel (x/y)
						curYUpper = dY * yCellSize + destYOffset;
						curYLower = (dY + 1) * yCellSize + destYOffset;

						//find smallest and largest pixels needed for calculations
						minH = Math.Max((int)Math.Floor(curYUpper), 0);
						maxH = Math.Min((int)Math.Ceiling(curYLower), source.Height);

						// Each column starts again from the start value.
						sourceVal = targetVal;

						anyValue = false;
						// loop through the source raster subset
						for (int y = minH; y < maxH; y++)
						{
							dVal = sBand.GetDouble(sXIndex, y);

							//check nodata
							if (dVal != source.DoubleNoDataValue)
							{
								// require pixel mostly inside 
								if (curYUpper - y < 0.999 && y + 1 - curYLower < 0.999)
								{
									// MinMaxFunc is Math.Max or Math.Min, as chosen by the type.
									sourceVal = MinMaxFunc(sourceVal, dVal);
									anyValue = true;
								}
								//else don't update
							}
						}

						// A column with no accepted pixel carries source.DoubleNoDataValue into
						// the horizontal pass.
						if (anyValue)
						{
							tmp[sXIndex - sX1] = sourceVal;
						}
						else
						{
							//no data
							tmp[sXIndex - sX1] = source.DoubleNoDataValue;
						}

					}

					//now horizontal averages (for subset)
					for (int x = targetBlock.BlockStartX; x <= targetBlock.BlockEndX; x++)
					{
						//find the corresponding source pixels for current pixel (x/y)
						curYUpper = x * xCellSize + destXOffset - sX1; //minus lower offset
						// Horizontal pass over tmp with the same acceptance rule; the variables
						// still carry Y names although they hold X positions.
						curYLower = (x + 1) * xCellSize + destXOffset - sX1; //minus lower offset

						//find smallest and largest pixels needed for calculations
						minH = Math.Max((int)Math.Floor(curYUpper), 0);
						maxH = Math.Min((int)Math.Ceiling(curYLower), tmp.Length);

						sourceVal = targetVal;

						anyValue = false;
						// loop through the source temp array
						for (int h = minH; h < maxH; h++)
						{
							//ignore no data
							if (tmp[h] != source.DoubleNoDataValue)
							{
								// require pixel mostly inside 
								if (curYUpper - h < 0.999 && h + 1 - curYLower < 0.999)
								{
									sourceVal = MinMaxFunc(sourceVal, tmp[h]);
									anyValue = true;
								}
								//else don't update
							}
						}

						// A target pixel with no accepted column receives noDataValue whatever
						// insertNoData is.
						if (anyValue)
						{
							targetBlock[x, dY] = converter.ToPixelType(sourceVal);
						}
						else
						{
							//no data
							targetBlock[x, dY] = noDataValue;
						}
					}
				}
			}
			else
			{
				// Reached for any resampling type not handled by the branches above.
				throw new Exception("ResamplingType not supported");
			}
		}
	}
}
