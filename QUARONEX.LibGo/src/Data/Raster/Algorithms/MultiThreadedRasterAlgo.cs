/*
 * Applies a square kernel to every band of a raster and writes the result into a target raster.
 * The work runs either on the calling thread or split by rows over several tasks. With more than
 * one thread, each worker gets a contiguous row range and a shared lock object, which it installs
 * for its own thread while filtering. The caller holds its thread lock and waits for all tasks.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Threading;

namespace QUARONEX.LibGo.Data.Raster.Algorithms;

public static class MultiThreadedRasterAlgo
{
	/// <summary>
	/// Creates the target from orig's raster information but with newPixelType, then fills it and
	/// returns it.
	/// </summary>
	public static DataRaster createFilteredVersion(DataRaster orig, string outFile, RasterPixelType newPixelType,
		double[] kernel, bool allMustBeDefined, int threadCnt, RasterCreationOptions creationOptions,
		ThreadSafeCacheManager? cacheManager = null,
		BandDataMode? bandDataMode = null)
	{
		DataRaster target = RasterCreator.CreateRaster(outFile,
			new RasterInformation(orig, newPixelType),
			creationOptions, cacheManager, bandDataMode);

		createFilteredVersion(orig, target, kernel, allMustBeDefined, threadCnt);
		return target;
	}

	public static void createFilteredVersion(DataRaster orig, DataRaster target, double[] kernel, bool allMustBeDefined,
		int threadCnt)
	{
		// A single thread filters each band whole, with no row split.
		if (threadCnt == 1)
		{
			for (int a = 0; a < target.BandCount; a++)
				orig[a].CreateFilteredVersion(ProcessInfo.NoDialog, target[a], toFilterKernel(kernel, allMustBeDefined));
		}
		else
		{
			CurrentThread.EnterLock();
			try
			{
				FilterThreadStarter[] starters = new FilterThreadStarter[threadCnt];
				// Rows are shared out as evenly as possible so the bands cover every row. Example:
				// 10 rows over 3 threads split 0-2, 3-5, 6-9.
				int yStep = (int)Math.Ceiling((double)orig.Height / threadCnt);

				LockObject lockObj = new();

				IndexExtent writeExtent = new(0, 0, orig.Width - 1, orig.Height - 1);
				int minY = 0;

				for (int a = 0; a < threadCnt; a++)
				{
					writeExtent.Start.Y = minY;
					// The long cast keeps (a + 1) * Height from overflowing int before the
					// division.
					minY = (int)((long)(a + 1) * orig.Height / threadCnt);

					if (a == threadCnt - 1)
						minY = orig.Height; // for last thread

					writeExtent.End.Y = minY - 1;

					starters[a] = new FilterThreadStarter(orig, target, writeExtent, kernel, allMustBeDefined, lockObj);
				}

				List<Task> w = new();
				for (int a = 0; a < threadCnt; a++)
					w.Add(Task.Run(starters[a].RunWorkItem));

				Task.WaitAll(w);
			}
			finally
			{
				CurrentThread.ExitLock();
			}
		}
	}

	/// <summary>
	/// A square kernel of odd size centred on the pixel; allMustBeDefined asks every weighted neighbour to be defined.
	/// </summary>
	private static FilterKernel toFilterKernel(double[] kernel, bool allMustBeDefined)
	{
		// r is half the side length, rounded down. For example, 9 weights give side 3 and r 1, an
		// extent of -1..1 on both axes, and 25 weights give r 2.
		int r = (int)Math.Sqrt(kernel.Length) / 2;
		return new FilterKernel(allMustBeDefined, false, 0.0, new IndexExtent(-r, -r, r, r), kernel, true);
	}

	/// <summary>
	/// Holds one worker's inputs so that RunWorkItem can be handed to Task.Run as a parameterless
	/// method.
	/// </summary>
	private sealed class FilterThreadStarter
	{
		private readonly DataRaster source;
		private readonly DataRaster target;
		private readonly IndexExtent writeExtent;
		private readonly double[] kernel;
		private readonly bool allMustBeDefined;
		private readonly LockObject lockObject;

		public FilterThreadStarter(DataRaster source, DataRaster target, IndexExtent writeExtent, double[] kernel,
			bool allMustBeDefined, LockObject lockObject)
		{
			this.source = source;
			this.target = target;
			this.writeExtent = writeExtent;
			this.kernel = kernel;
			this.allMustBeDefined = allMustBeDefined;
			this.lockObject = lockObject;
		}

		public void RunWorkItem()
		{
			// The shared lock object is set for this pool thread only while filtering runs. The
			// previous one is restored even if filtering throws.
			LockObject oldLockObject = CurrentThread.SetLockObject(lockObject);
			try
			{
				// Each worker writes only its row range, so threads never write the same rows.
				for (int a = 0; a < target.BandCount; a++)
					source[a].CreateFilteredVersion(ProcessInfo.NoDialog, target[a], toFilterKernel(kernel, allMustBeDefined),
						writeExtent);
			}
			finally
			{
				CurrentThread.SetLockObject(oldLockObject);
			}
		}
	}
}
