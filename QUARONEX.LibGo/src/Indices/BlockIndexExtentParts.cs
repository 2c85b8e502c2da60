using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Indices
{
	/// <summary>
	/// The parts of a band to work on: each part is a block index and the pixel extent inside that
	/// block (inclusive pixel indices of the band). A block may be handed out in several parts.
	/// </summary>
	public abstract class BlockIndexExtentParts
	{
		public abstract long GetPartCount();

		/// <summary>
		/// The range of block indices the parts lie in.
		/// </summary>
		public abstract IndexExtent Extent { get; }

		public abstract IEnumerable<(Index2 Index, IndexExtent IndexExtent)> EnumerateParts();

		/// <summary>
		/// Runs body for each part; in parallel when processInfo has more than one worker thread.
		/// </summary>
		public void RunForBlocks(ProcessInfo processInfo, Action<(Index2 Index, IndexExtent IndexExtent)> body)
		{
			if (processInfo.WorkerThreadCount <= 1)
			{
				foreach (var part in EnumerateParts())
				{
					processInfo.ThrowIfCancellationRequested();
					body(part);
				}
				return;
			}
			Parallel.ForEach(EnumerateParts(), processInfo.CreateParallelOptions(), body);
		}

		/// <summary>
		/// Runs body for each part; body may stop the loop through the loop state, which is null
		/// when run on one thread.
		/// </summary>
		public void RunForBlocks(ProcessInfo processInfo, Action<(Index2 Index, IndexExtent IndexExtent), ParallelLoopState?> body)
		{
			if (processInfo.WorkerThreadCount <= 1)
			{
				foreach (var part in EnumerateParts())
				{
					processInfo.ThrowIfCancellationRequested();
					body(part, null);
				}
				return;
			}
			Parallel.ForEach(EnumerateParts(), processInfo.CreateParallelOptions(), body);
		}

		/// <summary>
		/// Runs body for each part with a state per thread, created by localInit and handed to
		/// localFinally at the end. Run on one thread, the loop state passed to body is null.
		/// </summary>
		public void RunForBlocks<TLocal>(ProcessInfo processInfo, Func<(Index2 Index, IndexExtent IndexExtent), ParallelLoopState, TLocal, TLocal> body, Func<TLocal> localInit, Action<TLocal> localFinally)
		{
			if (processInfo.WorkerThreadCount <= 1)
			{
				var local = localInit();
				try
				{
					foreach (var part in EnumerateParts())
					{
						processInfo.ThrowIfCancellationRequested();
						local = body(part, null, local);
					}
				}
				finally
				{
					localFinally(local);
				}
				return;
			}
			Parallel.ForEach(EnumerateParts(), processInfo.CreateParallelOptions(), localInit, body, localFinally);
		}
	}
}
