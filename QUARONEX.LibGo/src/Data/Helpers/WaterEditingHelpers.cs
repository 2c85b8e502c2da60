/*
 * Prepares water geometry and estimates a lake's water level from a DEM. ClearVertices resets
 * polyline heights to a no-data marker. The height calculation first reprojects the polygons into
 * the DEM's spatial reference. It then builds a banking ring around the lake by buffering the lake
 * and cutting away the lake and other water. DEM statistics are gathered inside that ring, and
 * bankingHeight is subtracted from the chosen minimum, maximum or percentile.
 */
using QUARONEX.LibGo.Data.Misc;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Numerics;

namespace QUARONEX.LibGo.Data.Helpers
{
	public static class WaterEditingHelpers
	{
		/// <summary>
		/// Height that ClearVertices writes to every vertex to mark it as having no height.
		/// </summary>
		public const double NoDataVertexHeight = -32768;

		public static DPolyline ClearVertices(DPolyline polyline)
		{
			var lines = new List<DLine>();
			foreach (var oldLine in polyline.Lines)
			{
				var heights = new double[oldLine.PointCount];
				for (int i = 0; i < heights.Length; i++)
					heights[i] = NoDataVertexHeight;
				// Points and spatial reference are kept; only the heights change.
				var line = new DLine(oldLine.Points, ImmutableArray.Create(heights), oldLine.SpatRef);
				lines.Add(line);
			}
			return new DPolyline(lines.ToImmutableArray());
		}

		public static double CalculateHeightForLake(ProcessInfo processInfo, DMultiPolygon lakePolygon, List<DSinglePolygon> allWaterPolygons, DataRaster dem,
			double bankingHeight, double percentile, double? buffer, out DMultiPolygon bankingPolygon)
		{
			lakePolygon = GeoHelpers.To<DMultiPolygon>(lakePolygon, dem.SpatRef);
			// A null list stays null and is passed on as null.
			allWaterPolygons = allWaterPolygons?.Select(s => GeoHelpers.To<DSinglePolygon>(s, dem.SpatRef)!).ToList();
			return CalculateHeightForLakeSameProjection(processInfo, lakePolygon, allWaterPolygons, dem, bankingHeight, percentile, buffer, out bankingPolygon);
		}

		public static double CalculateHeightForLakeSameProjection(ProcessInfo processInfo, DMultiPolygon lakePolygon, List<DSinglePolygon> allWaterPolygons, DataRaster dem,
			double bankingHeight, double percentile, double? buffer, out DMultiPolygon bankingPolygon)
		{
			bankingPolygon = CreateBankingPolygon(processInfo, lakePolygon, allWaterPolygons, dem, buffer);
			if (bankingPolygon == null)
				throw new Exception("Polygon has no banking and was skipped.");

			using (var pixels = dem[0].GetPixels())
			{
				var pixelProcessor = new ComputeStatsPixelProcessor(pixels, percentile > 0);
				ProcessRasterHelpers.ProcessWithPolygon(processInfo, pixelProcessor, bankingPolygon, true, 1);
				// Min still at double.MaxValue is taken to mean no pixel lay inside the ring, so
				// the DEM's no-data value is returned.
				if (pixelProcessor.Min == double.MaxValue)
					return dem.DoubleNoDataValue;
				// Example: percentile 0.5, a percentile value of 102.4 and bankingHeight 0.4
				// return 102.0. A percentile of 0 or below uses the minimum, and 1 or above uses
				// the maximum.
				if (percentile <= 0)
					return pixelProcessor.Min - bankingHeight;
				if (percentile >= 1)
					return pixelProcessor.Max - bankingHeight;
				else
					return pixelProcessor.GetPercentile(percentile) - bankingHeight;
			}
		}

		public static DMultiPolygon CreateBankingPolygon(ProcessInfo processInfo, DMultiPolygon lakePolygon, List<DSinglePolygon> allWaterPolygons, DataRaster dem, double? buffer)
		{
			if (lakePolygon == null)
				return null;

			// The default buffer is 1% longer than the cell size vector; for example, 10 by 10
			// cells give about 14.28.
			if (!buffer.HasValue)
				buffer = dem.CellSize.Length() * 1.01d;

			// Progress is split into one step per operation; for example, three water polygons
			// give five steps of 0.2. The final smoothing adds no step.
			var numOps = (2 + (allWaterPolygons?.Count ?? 0));
			double factor = 1d / numOps;
			using (var pb = processInfo.Pbc?.Create(ResLibGoDataStrings.Processing, ProgressStyle.Continuous))
			{
				var bankingPolygons = DGeometry.GetPolygonComponents(
					GeometryOperator.ComputeBuffered(lakePolygon, buffer.Value));
				pb?.IncrementProgress(factor);
				processInfo.ThrowIfCancellationRequested();

				bankingPolygons = DGeometry.GetPolygonComponents(
					GeometryOperator.ComputeDifference(bankingPolygons, lakePolygon));
				pb?.IncrementProgress(factor);
				processInfo.ThrowIfCancellationRequested();

				if (allWaterPolygons is not null)
				{
					foreach (var waterPolygon in allWaterPolygons)
					{
						bankingPolygons = DGeometry.GetPolygonComponents(
							GeometryOperator.ComputeDifference(bankingPolygons, waterPolygon));
						// A null result ends the method with null, which
						// CalculateHeightForLakeSameProjection turns into an exception.
						if (bankingPolygons == null)
							return null;
						pb?.IncrementProgress(factor);
						processInfo.ThrowIfCancellationRequested();
					}
				}

				// just in case due to missing precision smoothen the polygon
				bankingPolygons = DGeometry.GetPolygonComponents(
					GeometryOperator.ComputeBuffered(bankingPolygons, buffer.Value * 0.001));
				return bankingPolygons;
			}
		}
	}
}
