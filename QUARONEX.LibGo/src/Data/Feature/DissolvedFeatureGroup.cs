/*
 * Collects the rows that share one set of dissolve values and yields their dissolved features.
 * Without intersection-only merging, all rows become one feature. Otherwise the geometries are
 * finished and validated, and pairs are tested for intersection, using a spatial index when one
 * exists and a pairwise scan when not. Each group the Dissolver reports becomes one
 * DissolvedFeature. Results are produced lazily, so the work and the cancellation checks happen
 * during enumeration.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;


namespace QUARONEX.LibGo.Data.Feature
{
	public class DissolvedFeatureGroup
	{
		private readonly List<FeatureRow> features = [];

		/// <summary>
		/// Stored as given; nothing in this class reads it.
		/// </summary>
		public List<object> dissolveFieldValues;

		public DissolvedFeatureGroup(List<object> dissolveFieldValues = null)
		{
			this.dissolveFieldValues = dissolveFieldValues;
		}

		public void Add(FeatureRow feature)
		{
			this.features.Add(feature);
		}

		public void AddRange(IEnumerable<FeatureRow> features)
		{
			this.features.AddRange(features);
		}

		/// <summary>
		/// A pair is merged when GeometryOperator.IntersectsEx reports an intersection.
		/// </summary>
		private bool shouldBeMergedFunc(DGeometry a, DGeometry b, GeoOpCheckMode geoOpCheckMode = GeoOpCheckMode.DefaultValidateOnly)
		{
			return GeometryOperator.IntersectsEx(a, b, geoOpCheckMode);
		}

		public IEnumerable<DissolvedFeature> GetDissolvedFeatures(bool onlyMergeIntersecting, DissolveColumnStatsInfo[] dissolveColumnStatsInfos, GeometryType geometryType, bool zAware, ISpatRef spatRef)
		{
			// Uses no progress dialog and the default spatial index options.
			return GetDissolvedFeatures(ProcessInfo.NoDialog, onlyMergeIntersecting, dissolveColumnStatsInfos, SpatialIndexOptions.Default, geometryType, zAware, spatRef);
		}

		public IEnumerable<DissolvedFeature> GetDissolvedFeatures(ProcessInfo processInfo, bool onlyMergeIntersecting, DissolveColumnStatsInfo[] dissolveColumnStatsInfos, SpatialIndexOptions spatialIndexOptions, GeometryType geometryType, bool zAware, ISpatRef spatRef)
		{
			// A single row needs no intersection tests. In this branch, rows with a null geometry
			// stay in Features and in the stats, but are left out of the geometry.
			if (!onlyMergeIntersecting || this.features.Count == 1)
			{
				DGeometry geom = DissolvedFeature.CreateDissolvedGeometry(processInfo, this.features.Where(f => f.Geometry != null).Select(f => f.Geometry).ToList(), geometryType, zAware, spatRef);
				yield return new DissolvedFeature(geom, dissolveColumnStatsInfos, this.features);
			}
			else if (this.features.Count > 0)
			{
				double pointsIdenticalTolerance = (spatRef?.CoordinatePrecision ?? CoordinatePrecision.DefaultUnknownPrecision).PointsIdenticalTol; //Use rather strict accuracy to avoid slowdown e.g. when each feature is unique based on geometry
				using var groups = new ProcessGeometriesGroups<ItemWithGeometry<FeatureRow>>();
				ProcessGeometriesGroup<ItemWithGeometry<FeatureRow>> group = groups.Add(ProcessGeometriesHelper.CreateGroupFromFeatures(this.features));
				GeoOpCheckMode geoOpCheckMode = GeoOpCheckMode.Default, outputCheck = GeometryOperator.GetOutputGeoCheckMode(geoOpCheckMode);
				// The groups are finished and validated before the index is built and Items is
				// read.
				groups.FinishAndValidate(processInfo, null, geoOpCheckMode, in spatialIndexOptions, pointsIdenticalTolerance);
				group.CreateSpatialIndex(group.ItemCount, in spatialIndexOptions);

				var dissolver = new Dissolver(group.ItemCount);
				ItemWithGeometry<FeatureRow>[] items = group.Items;

				using (var filterer = group.CreateFilterer())
				{
					for (int i = 0; i < items.Length; i++)
					{
						processInfo.ThrowIfCancellationRequested();
						DGeometry geoI = items[i].Geometry;
						if (geoI == null) continue;

						if (group.spatialIndex != null)
						{
							foreach (int j in filterer.GetRelevantIds(geoI, in spatialIndexOptions))
							{
								// Each unordered pair is tested once: ids at or below i, including
								// i itself, were already handled when the loop reached them.
								if (j <= i) continue;
								DGeometry geoJ = items[j].Geometry;
								if (geoJ == null) continue;

								// Checks are switched off per pair; the inputs already went
								// through FinishAndValidate above.
								if (shouldBeMergedFunc(geoI, geoJ, GeoOpCheckMode.Nothing))
								{
									dissolver.Merge(i, j);
								}
							}
						}
						else
						{
							// O(n^2) fallback linear scan
							for (int j = i + 1; j < items.Length; j++)
							{
								DGeometry geoJ = items[j].Geometry;
								if (geoJ == null) continue;

								if (shouldBeMergedFunc(geoI, geoJ, GeoOpCheckMode.Nothing))
								{
									dissolver.Merge(i, j);
								}
							}
						}
					}
					// Rows whose geometry is null still go into featuresInGroup and its stats;
					// only their geometry is left out.
					foreach (var dGroup in dissolver.EnumerateDissolvedGroups())
					{
						processInfo.ThrowIfCancellationRequested();
						int count = dGroup.Count;
						var featuresInGroup = new List<FeatureRow>(count);
						var geosInGroup = new List<DGeometry>(count);

						foreach (int idx in dGroup.EnumerateIds())
						{
							featuresInGroup.Add(items[idx].Item);
							DGeometry newGeo = items[idx].Geometry;
							if (newGeo != null) geosInGroup.Add(newGeo);
						}
						// The union uses the output check mode derived from Default, not the
						// per-pair Nothing mode.
						DGeometry combined = DissolvedFeature.CreateDissolvedGeometry(processInfo, geosInGroup, geometryType, zAware, spatRef, outputCheck);

						yield return new DissolvedFeature(combined, dissolveColumnStatsInfos, featuresInGroup);
					}
				}
			}
		}
	}
}
