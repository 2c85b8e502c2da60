/*
 * Keeps running statistics over a stream of doubles, namely count, sum, sum of squares, min and
 * max, and optionally the count of each distinct value. Mean and standard deviation come from the
 * sums. Median, percentiles and the predominant value read the per-value dictionary, so they need
 * withValueCount set to true. Those derived results are cached and cleared on every AddValue and
 * Reset.
 */
using System.Collections.Generic;

using System.Linq;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Misc
{
	public class StatisticCalculator
	{
		private readonly bool withValueCount;

		public StatisticCalculator(bool withValueCount)
		{
			this.withValueCount = withValueCount;

			Reset();
		}

		/// <summary>
		/// These start at sentinel values so that the first added value replaces both; Max and Min
		/// report 0 while empty.
		/// </summary>
		protected double max;
		protected double min;

		private double[]? cachedSortedvalues;
		private double cachedMedian = double.NaN;
		private double cachedPredominant = double.NaN;

		public Dictionary<double, long>? ValueCount { get; protected set; }

		public long Count { get; protected set; }

		public double Max => Count == 0 ? 0 : max;

		public double Min => Count == 0 ? 0 : min;

		public double SqSum { get; protected set; }

		public double Sum { get; protected set; } = 0;

		public void AddValue(double val)
		{
			ResetCache();

			Sum += val;
			if (val < min) min = val;
			if (val > max) max = val;
			SqSum += val * val;

			if (withValueCount)
			{
				if(ValueCount!.TryGetValue(val,out var count))
				{
					ValueCount[val] = ++count;
				}
				else
				{
					ValueCount[val] = 1;
				}
			}

			Count++;
		}

		private void ResetCache()
		{
			cachedMedian = double.NaN;
			cachedPredominant = double.NaN;
			cachedSortedvalues = null;
		}

		public void Reset()
		{
			ResetCache();

			Count = 0;
			max = double.MinValue;
			min = double.MaxValue;
			SqSum = 0;
			Sum = 0;

			if (withValueCount)
				ValueCount = new Dictionary<double, long>();
		}

		public double GetMean()
		{
			return Count == 0 ? 0 : Sum / Count;
		}

		public double Mean => GetMean();

		public double GetStdDev()
		{
			if (Count == 0)
				return 0;

			double mean = GetMean();

			// Population variance is the mean of squares minus the squared mean; for values 1 and
			// 3, that is 10 / 2 - 2 * 2 = 1, so the result is 1.
			return MiscHelpers.SqrtSafe((SqSum / Count) - (mean * mean));
		}

		public double StdDev => GetStdDev();

		public double GetMedian()
		{
			if (Count == 0)
				return 0;

			if (double.IsNaN(cachedMedian))
				cachedMedian = GetPercentile(0.5);

			return cachedMedian;
		}

		public double Median => GetMedian();

		public double GetPredominant()
		{
			if (Count == 0)
				return 0;

			if (double.IsNaN(cachedPredominant))
			{
				cachedPredominant = 0;
				// On equal counts, the first value met in dictionary order is kept.
				long max = 0;

				foreach (var pair in ValueCount!)
				{
					if (pair.Value > max)
					{
						cachedPredominant = pair.Key;
						max = pair.Value;
					}
				}
			}

			return cachedPredominant;
		}

		public double Predominant => GetPredominant();

		public double GetPercentile(double percentile)
		{
			if (Count == 0)
				return 0;

			// A single distinct value answers every percentile.
			if (ValueCount!.Count == 1)
				return ValueCount.First().Key;

			if (percentile <= 0)
				return min;

			if (percentile >= 1)
				return max;

			if (cachedSortedvalues == null)
			{
				cachedSortedvalues = new double[ValueCount.Count];
				// Sorted distinct values are cached until the next change.
				ValueCount.Keys.CopyTo(cachedSortedvalues, 0);

				System.Array.Sort(cachedSortedvalues);
			}

			// The target rank is floor((Count - 1) * p), and the loop walks the sorted values
			// summing their counts until the sum passes that rank. For values 1, 2, 2, 5 and p =
			// 0.5, the rank is 1; the sums run 1, then 3, so the result is 2.
			long remainingCount = (long)((Count - 1) * percentile);

			double result = max;
			long current = 0;

			for (int i = 0; i < cachedSortedvalues.Length; i++)
			{
				double v = cachedSortedvalues[i];

				current += ValueCount[v];

				if (current > remainingCount)
				{
					result = v;
					break;
				}
			}

			return result;
		}
	}
}
