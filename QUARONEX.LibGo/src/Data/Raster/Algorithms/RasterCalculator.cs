/*
 * Computes an output raster whose bands are filled by per-pixel functions built from creators. The
 * constructor checks that the creators' outputs add up to the target band count. ComputeRaster
 * creates the file, dispatches on its pixel and band data types into a generic helper, and
 * discards the file if anything throws. The helper splits the raster into blocks, gives each
 * worker its own function set sharing a PixelIndex, and writes each function's outputs into
 * consecutive bands. Disposing the calculator disposes every function creator and then the input
 * creator.
 */
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using System;
using System.Threading.Tasks;
using NumericConverters = QUARONEX.LibGo.Helpers.NumericConverters;

namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
	public sealed class RasterCalculator : IDisposable
	{
		public readonly RasterInformation RasterInfo;
		public readonly RasterCalculatorInputCreator InputCreator;
		public readonly RasterCalculatorFunctionCreator[] FunctionCreators;

		public RasterCalculator(RasterCalculatorInputCreator inputCreator, params RasterCalculatorFunctionCreator[] functionCreators)
		{
			InputCreator = inputCreator;
			RasterInfo = inputCreator.TargetInfo;
			FunctionCreators = functionCreators;

			if (functionCreators == null || functionCreators.Length == 0)
				throw new Exception("No function defined");

			if (RasterInfo == null)
				throw new Exception("Raster info not defined");

			if (RasterInfo.BandCount == 0)
				throw new Exception("Invalid band count");

			int count = 0;
			foreach (var creator in functionCreators)
				count += creator.OutputCount;

			// Outputs map to bands one to one, so creators with 1 and 2 outputs need a 3-band
			// target.
			if (count != RasterInfo.BandCount)
				throw new Exception("Band count does not match cout of output parameters");
		}
		public void Dispose()
		{
			foreach (RasterCalculatorFunctionCreator fc in FunctionCreators)
				fc.Dispose();
			InputCreator.Dispose();
		}

		public DataRaster ComputeRaster(ProcessInfo processInfo, string filePath, RasterCreationOptions creationOptions,
				ThreadSafeCacheManager manager = null, BandDataMode? mode = null)
		{
			DataRaster outputRaster = RasterCreator.CreateRaster(filePath, RasterInfo, creationOptions, manager, mode);
			try
			{
				// Generics.Call selects the generic instance that matches the raster's pixel and
				// band data types; the dummy type arguments only name the method.
				Generics.Call(computeRasterGenHelper<NumericConverters.DummyNumber, DummyBandData<NumericConverters.DummyNumber>>,
					processInfo, outputRaster, outputRaster.GetPixelType(), outputRaster.GetBandDataType());
			}
			catch
			{
				// A failed computation leaves no partial file, and the exception is rethrown.
				outputRaster.Discard();
				throw;
			}
			return outputRaster;
		}

		private void computeRasterGenHelper<TPixelType, TBandData>(ProcessInfo processInfo, DataRaster _raster)
				where TPixelType : unmanaged, System.Numerics.IBinaryNumber<TPixelType> where TBandData : struct, IBandData<TPixelType>
		{
			DataRaster<TPixelType, TBandData> raster = (DataRaster<TPixelType, TBandData>)_raster;
			using (IProgressBar progressBar = processInfo.Pbc?.Create(ResLibGoStrings.Processing_Raster, ProgressStyle.Continuous))
			{
				// With several workers the raster is split by blocks; with a single worker it is
				// split by pixels.
				var indexExtentParts = raster.GetAllBlocks(
					processInfo.WorkerThreadCount > 1 ? SplitBlockMode.ByBlocks : SplitBlockMode.ByPixels);
				float progressIncrement = 1.0f / indexExtentParts.GetPartCount();

				// Each invocation receives one block and the worker's own function set, and
				// returns that set for reuse on the next block.
				Func<(Index2 BlockStart, IndexExtent TargetBlock), ParallelLoopState, RasterCalculatorFunctions, RasterCalculatorFunctions>
					computeFunc;
				
				// special optimization for single band images: avoid boxing!
				if(RasterInfo.BandCount == 1)
				{
					computeFunc = (targetBlock, state, functions) =>
					{
						using (var bandData = raster[0].GetBlockPixels(targetBlock.BlockStart))
						{
							// The functions read the current pixel through this shared PixelIndex,
							// so X and Y must be set before Compute.
							PixelIndex pixelIndex = functions.PixelIndex;
							RasterCalculatorFunction function = functions.Functions[0];
							double[] outData = function._output; // avoid fetching this array fom the function on every pixel!

							for (int y = targetBlock.TargetBlock.Start.Y; y <= targetBlock.TargetBlock.End.Y; y++)
							{
								pixelIndex.Y = y;

								for (int x = targetBlock.TargetBlock.Start.X; x <= targetBlock.TargetBlock.End.X; x++)
								{
									pixelIndex.X = x;

									//compute function
									function.Compute();
									double data = outData[0];

									// A NaN result leaves the target pixel unchanged.
									if (!double.IsNaN(data))
										bandData[x, y] = Generic.FromDouble<TPixelType>(data);
								}
							}
							progressBar?.IncrementProgress(progressIncrement);
							return functions;
						}
					};
				}
				else
				{
					computeFunc = (targetBlock, state, functions) =>
					{
						using (var bandData = raster.GetBlockPixels(targetBlock.BlockStart))
						{
							PixelIndex pixelIndex = functions.PixelIndex;

							for (int y = targetBlock.TargetBlock.Start.Y; y <= targetBlock.TargetBlock.End.Y; y++)
							{
								pixelIndex.Y = y;

								for (int x = targetBlock.TargetBlock.Start.X; x <= targetBlock.TargetBlock.End.X; x++)
								{
									pixelIndex.X = x;

									// b runs across all functions: if the first yields two values
									// and the second yields one, they go to bands 0, 1 and 2.
									int b = 0;
									//iterate all functions to compute, the outputs are directly written into the outputpixels 
									foreach (RasterCalculatorFunction rcf in functions.Functions)
									{
										//compute function
										rcf.Compute();
										//write it into the pixels (output[b][pixelIndex.X, pixelIndex.Y]
										double[] output = rcf._output;
										for (int i = 0; i < output.Length; i++)
										{
											if (!double.IsNaN(output[i]))
												bandData[b][x, y] = Generic.FromDouble<TPixelType>(output[i]);
											b++;
										}
									}
								}
							}
							progressBar?.IncrementProgress(progressIncrement);
							return functions;
						}
					};
				}

				// Each worker's function set is built by the first delegate, with a PixelIndex on
				// the target info, and disposed by the second.
				indexExtentParts.RunForBlocks(processInfo, computeFunc,
					() => { return new RasterCalculatorFunctions(new PixelIndex(RasterInfo, processInfo, 0), FunctionCreators); },
					(functions) => functions?.Dispose( ));
			}
		}
	}
}
