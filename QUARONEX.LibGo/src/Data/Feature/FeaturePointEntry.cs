/*
 * Keeps feature start and end points in a list sorted by X + Y, so points near a given one are
 * found by scanning a short key range. GetMinMax builds that range, Insert keeps the list in
 * order, and FindIndex scans the range for one feature's entry.
 */
using System;
using System.Collections.Generic;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Feature
{
	public sealed class FeaturePointEntry : IComparable<FeaturePointEntry>
	{
		public readonly FeatureRow Feature;
		public readonly DVector2 Point;
		public readonly bool IsFromPoint;
		public readonly double Value;
		/// <summary>
		/// Starts as Unknown and stays writable so callers can classify the end later.
		/// </summary>
		public IsLooseEnd IsLooseEnd;

		public object Key
		{
			get { return Feature.GetFeatureKey(); }
		}

		public string Type
		{
			get { return IsFromPoint ? ResLibGoStrings.FromPoint : ResLibGoStrings.ToPoint; }
		}

		public double X
		{
			get { return Point.X; }
		}

		public double Y
		{
			get { return Point.Y; }
		}

		public FeaturePointEntry(FeatureRow feature, DVector2 point, bool isFromPoint)
		{
			Feature = feature;
			Point = point;
			IsFromPoint = isFromPoint;
			Value = point.X + point.Y;
			IsLooseEnd = IsLooseEnd.Unknown;
		}

		public int CompareTo(FeaturePointEntry other)
		{
			return Value.CompareTo(other.Value);
		}

		/// <summary>
		/// Lower-bound search: returns the first index whose Value is at least searchVal, or the
		/// last index when none is. An empty list gives 0, because (0 + -1) / 2 truncates to 0.
		/// </summary>
		public static int BinarySearch(List<FeaturePointEntry> list, double searchVal)
		{
			var currentMin = 0;
			var currentMax = list.Count - 1;
			var currentMedian = (currentMin + currentMax) / 2;

			while (currentMin < currentMax)
			{
				if (searchVal <= list[currentMedian].Value)
					currentMax = currentMedian;
				else
					currentMin = currentMedian + 1;
				currentMedian = (currentMin + currentMax) / 2;
			}
			return currentMedian;
		}

		public static void GetMinMax(CoordinatePrecision precision, DVector2 point, out double currentMinVal, out double currentMaxVal)
		{
			// A point within the tolerance in both X and Y has a sum within twice the tolerance of
			// this sum, so the window cannot miss it.
			currentMinVal = point.X + point.Y - 2 * precision.PointsIdenticalTol;
			currentMaxVal = point.X + point.Y + 2 * precision.PointsIdenticalTol;
		}

		public static void GetMinMax(CoordinatePrecision precision, Extent extent, out double currentMinVal, out double currentMaxVal)
		{
			currentMinVal = extent.Min.X + extent.Min.Y - 2 * precision.PointsIdenticalTol;
			currentMaxVal = extent.Max.X + extent.Max.Y + 2 * precision.PointsIdenticalTol;
		}

		public static void Insert(List<FeaturePointEntry> sortedEntries, FeaturePointEntry entry)
		{
			var index = BinarySearch(sortedEntries, entry.Value);
			// When every Value is smaller, the search stops at the last index, so the entry goes
			// after it. For [1,3,3,5], the value 6 goes to index 4 and the value 4 to index 3.
			if (index < sortedEntries.Count && sortedEntries[index].Value <= entry.Value)
				index++;
			sortedEntries.Insert(index, entry);
		}

		public static int FindIndex(CoordinatePrecision precision, List<FeaturePointEntry> sortedEntries, FeatureRow feature, DVector2 point, bool isFromPoint)
		{
			double currentMinVal, currentMaxVal;
			FeaturePointEntry.GetMinMax(precision, point, out currentMinVal, out currentMaxVal);
			var entryIndex = BinarySearch(sortedEntries, currentMinVal);
			while (entryIndex < sortedEntries.Count)
			{
				var entry = sortedEntries[entryIndex];
				if (entry.Value > currentMaxVal)
					break;
				// Entries match by feature reference and end type, not by coordinates; the method
				// returns -1 when the window holds no match.
				if (entry.Feature == feature && entry.IsFromPoint == isFromPoint)
					return entryIndex;
				entryIndex++;
			}
			return -1;
		}
	}
}
