/*
 * Merges a list of geometries of one declared type into a single geometry, and computes per-column
 * statistics over the rows being merged. CreateDissolvedGeometry first adjusts each input to the
 * spatial reference and Z setting. It then combines the inputs by type: a point group keeps its
 * first point, multipoints are filtered through a vertex cleaner, lines are gathered into one
 * polyline, and polygons are unioned. The constructor walks the rows once, in list order, and
 * updates one running value per configured stats column. The resulting object holds the geometry,
 * the rows and the stats together.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using System.Globalization;


namespace QUARONEX.LibGo.Data.Feature
{
	public class DissolvedFeature
	{
		/// <summary>
		/// When stats are computed this counts the rows walked, otherwise it is copied from
		/// features.Count; either way it ends equal to the row count.
		/// </summary>
		public readonly int Count;
		public readonly FeatureRow First;
		public readonly List<FeatureRow> Features;
		public readonly DGeometry Geometry;
		/// <summary>
		/// Null when no stats infos are given; otherwise one slot per info, in the same order. A
		/// Min slot whose column is null on every row stays double.MaxValue, and a FirstSet slot
		/// stays null.
		/// </summary>
		public readonly object[] Stats;  //Once calculated

		public static DGeometry CreateDissolvedGeometry(ProcessInfo processInfo, List<DGeometry> geometries, GeometryType geometryType, bool zAware, ISpatRef spatRef, GeoOpCheckMode geoOpCheckMode = GeoOpCheckMode.Default)
		{
			// An Unknown type, or a type with no branch below, falls through to the final null.
			if (geometryType != GeometryType.Unknown)
			{
				if (geometries.Count == 0) return null;
				if (geometries.Count == 1)
				{
					// A single input is only adjusted and converted, never merged; a null first
					// element passes null on through the ?. operator.
					return DGeometry.ToGeometryType(geometryType, geometries[0]?.CreateAdjusted(spatRef, zAware), true, false);
				}

				if (geometryType == GeometryType.Point)
				{
					foreach (DGeometry g in geometries)
					{
						// Returns inside the first iteration, so only the first geometry of a
						// Point group is used.
						return DGeometry.ToGeometryType(geometryType, g.CreateAdjusted(spatRef, zAware), true, false);
					}
				}
				else if (geometryType == GeometryType.MultiPoint)
				{
					var builder = new DMultiPointBuilder(spatRef, zAware, geometries.Count);
					// The tolerance comes from the spatial reference's precision, or the default
					// precision when spatRef is null; vertices the cleaner reports as invalid are
					// skipped, and inputs that are neither DMultiPoint nor DPoint are ignored.
					var cleaner = new VertexCleaner((spatRef?.CoordinatePrecision ?? CoordinatePrecision.DefaultUnknownPrecision).PointsDuplicateTol);
					foreach (DGeometry g in geometries)
					{
						if (g is DMultiPoint mp)
						{
							for (int i = 0; i < mp.PointCount; i++)
							{
								DVector2 p = mp.Points[i];
								if (cleaner.CheckVertex(p, out DVector2 outP).valid)
								{
									// XY comes from the cleaned vertex, while Z is read from the
									// original point index i.
									if (zAware) builder.Add(outP, mp.PointHeights[i]);
									else builder.Add(outP);
								}
							}
						}
						else if (g is DPoint p)
						{
							DVector2 v = p.Vec2;
							if (cleaner.CheckVertex(v, out DVector2 outV).valid)
							{
								if (zAware) builder.Add(outV, p.Z);
								else builder.Add(outV);
							}
						}
					}
					return builder.BuildMultiPoint().GetValidMultiPoint(null);
				}
				else if (geometryType == GeometryType.Polyline)
				{
					// Polylines contribute all their lines after adjustment; any other input type
					// is ignored.
					var lines = new IntelligentArrayList<DLine>();
					foreach (DGeometry g in geometries)
					{
						if (g is DPolyline polyline)
						{
							var adj = polyline.CreateAdjustedPolyline(spatRef, zAware);
							lines.AddRange(adj.Lines);
						}
						else if (g is DLine line)
						{
							var adj = line.CreateAdjustedLine(spatRef, zAware);
							lines.Add(adj);
						}
					}
					if (lines.Count > 0)
					{
						var line = new DPolyline(lines.MoveOrCopyToImmutable(), spatRef);
						// If no lines were collected, this branch is skipped and the method
						// returns null.
						line = line.GetValidPolyline(null).ConnectLines();

						return line;
					}
				}
				else if (geometryType == GeometryType.Polygon)
				{
					var multiPolygons = new List<DMultiPolygon>();
					foreach (DGeometry g in geometries)
					{
						if (g is DMultiPolygon multiPolygon)
						{
							var mp = multiPolygon.CreateAdjustedMultiPolygon(spatRef, zAware);
							multiPolygons.Add(mp);
						}
						else if (g is DSinglePolygon singlePolygon)
						{
							DSinglePolygon sp = singlePolygon.CreateAdjustedSinglePolygon(spatRef, zAware);
							multiPolygons.Add(sp.GetPolygonComponents());
						}
					}
					// Single polygons are wrapped as multipolygon components so that every input
					// goes into one unary union under geoOpCheckMode.
					return GeometryOperator.ComputeUnaryUnionPolygon(processInfo, multiPolygons, geoOpCheckMode);
				}
			}
			return null;
		}

		public DissolvedFeature(DGeometry geometry, DissolveColumnStatsInfo[] dissolveColumnStatsInfos, List<FeatureRow> features)
		{
			First = features[0];
			Features = features;
			Geometry = geometry;

			if (dissolveColumnStatsInfos != null && dissolveColumnStatsInfos.Length > 0)
			{
				//Process also stats
				Stats = new object[dissolveColumnStatsInfos.Length];
				for (int i = 0; i < Stats.Length; i++)
				{
					if (dissolveColumnStatsInfos[i].Operation == DissolveStatsOperation.Min)
						Stats[i] = double.MaxValue;
					else if (dissolveColumnStatsInfos[i].Operation == DissolveStatsOperation.Max)
						Stats[i] = double.MinValue;
					else if (dissolveColumnStatsInfos[i].Operation == DissolveStatsOperation.Sum || dissolveColumnStatsInfos[i].Operation == DissolveStatsOperation.Mean)
						Stats[i] = 0.0;
				}

				// Count is the number of features already processed; the running mean uses the
				// number of non-null values already met in its own column.
				Count = 0;
				int[] meanCounts = new int[Stats.Length];
				foreach (FeatureRow feature in features)
				{
					for (int i = 0; i < Stats.Length; i++)
					{
						var info = dissolveColumnStatsInfos[i];
						if (feature.IsNull(info.Column) == false)
						{
							object val = feature[info.Column];

							if (info.Operation == DissolveStatsOperation.Min)
								Stats[i] = Math.Min((double)Stats[i], Convert.ToDouble(val, CultureInfo.InvariantCulture));
							else if (info.Operation == DissolveStatsOperation.Max)
								Stats[i] = Math.Max((double)Stats[i], Convert.ToDouble(val, CultureInfo.InvariantCulture));
							else if (info.Operation == DissolveStatsOperation.Sum)
								Stats[i] = (double)Stats[i] + Convert.ToDouble(val, CultureInfo.InvariantCulture);
							else if (info.Operation == DissolveStatsOperation.Mean)
							{
								// Worked example with values 4, null, 8: after 4 the mean is
								// (0*0+4)/1 = 4 and the count is 1; the null is skipped; after 8
								// it is (4*1+8)/2 = 6.
								Stats[i] = ((double)Stats[i] * meanCounts[i] + Convert.ToDouble(val, CultureInfo.InvariantCulture)) / (meanCounts[i] + 1);
								meanCounts[i]++;
							}
							else if (info.Operation == DissolveStatsOperation.FirstSet)
							{
								if (Stats[i] == null) Stats[i] = val;
							}
						}
						// Runs even for null values, which add an empty string, so separators are
						// kept: "a", null, "b" gives "a", then "a;", then "a;;b".
						if (info.Operation == DissolveStatsOperation.Concatenate)
						{
							string val = "";
							if (feature.IsNull(info.Column) == false)
							{
								if (info.Column.DataType == typeof(DateTime))
								{
									string format = info.Column.ExtendedProperties[ExtendedColumnProperty.DateTimeFormat] as string;
									if (string.IsNullOrWhiteSpace(format))
									{
										// Used when the column has no blank-free format property;
										// ToString(format) without a provider formats with the
										// current culture.
										format = "yyyy-MM-dd HH:mm:ss.FFF";
									}
									val = ((DateTime)feature[info.Column]).ToString(format);
								}
								else if (info.Column.DataType == typeof(byte[]))
								{
									var bytes = feature[info.Column] as byte[];
									if (bytes != null)
									{
										// Binary values are joined as Base64, arrays through
										// ToFormattedString, and all other types through
										// invariant-culture Convert.ToString.
										val = Convert.ToBase64String(bytes);
									}
								}
								else if (info.Column.DataType == typeof(Array))
								{
									var array = feature[info.Column] as Array;
									if (array != null)
									{
										val = array.ToFormattedString(CultureInfo.InvariantCulture);
									}
								}
								else
								{
									val = Convert.ToString(feature[info.Column], CultureInfo.InvariantCulture);
								}
							}
							if (Stats[i] is not string ex)
							{
								Stats[i] = val;
							}
							else
							{
								Stats[i] = ex + ";" + val;
							}
						}
					}
					Count++;
				}
			}
			else
			{
				Count = features.Count;
			}
		}
	}
}
