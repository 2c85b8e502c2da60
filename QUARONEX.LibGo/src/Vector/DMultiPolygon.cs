using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector.GeometryConverters;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Vector {
	public sealed partial class DMultiPolygon : DGeometry {
		#region constructors
		/// <summary>
		/// Creates a DMultiPolygon or returns null if no polygons are given.
		/// </summary>
		/// <param name="polygons"></param>
		/// <returns></returns>
		public static DMultiPolygon Create (ImmutableArray<DSinglePolygon> polygons) {
			// Takes the spatial reference and Z awareness from the first polygon; the other
			// polygons are not checked against it.
			if (polygons.IsDefaultOrEmpty)
				return null;
			return new DMultiPolygon (polygons, polygons [0].SpatRef, polygons [0].IsZAware);
		}

		/// <summary>
		/// Creates a DMultiPolygon or returns null if no polygons are given.
		/// </summary>
		/// <param name="polygons"></param>
		/// <param name="spatRef"></param>
		/// <param name="zAware"></param>
		/// <returns></returns>
		public static DMultiPolygon Create (ImmutableArray<DSinglePolygon> polygons, ISpatRef spatRef, bool zAware) {
			if (polygons.IsDefaultOrEmpty)
				return null;
			return new DMultiPolygon (polygons, spatRef, zAware);
		}
		public DMultiPolygon (Extent extent, ISpatRef spatRef) : base (spatRef, false) {
			Polygons = ImmutableArray.Create (new DSinglePolygon (extent, spatRef));
		}

		public DMultiPolygon (ImmutableArray<DVector2> wpos, ISpatRef spatRef) : base (spatRef, false) {
			if (wpos.IsNotDefault ()) {
				Polygons = ImmutableArray.Create (new DSinglePolygon (new DRing (wpos, spatRef)));
			} else {
				throw new Exception ("Cannot create empty polygon.");
			}
		}

		public DMultiPolygon (DSinglePolygon polygon) : base (polygon.SpatRef, polygon.IsZAware) {
			Polygons = ImmutableArray.Create (polygon);
		}
		/// <summary>
		/// Safe on default or empty arrays so it can run in the base constructor call before the
		/// emptiness check throws.
		/// </summary>
		static bool getZAware (ImmutableArray<DSinglePolygon> polygons) {
			return polygons.IsNotDefault () && polygons.Length > 0 && polygons [0].IsZAware;
		}
		static ISpatRef getSpatRef (ImmutableArray<DSinglePolygon> polygons) {
			return polygons.IsNotDefault () && polygons.Length > 0 ? polygons [0].SpatRef : null;
		}

		public DMultiPolygon (ImmutableArray<DSinglePolygon> polygons, ISpatRef spatRef) : base (spatRef, getZAware (polygons)) {
			if (polygons.IsNotDefault () && polygons.Length > 0) {
				Polygons = polygons;
			} else {
				throw new Exception ("Cannot create empty polygon.");
			}
		}

		public DMultiPolygon (ImmutableArray<DSinglePolygon> polygons) : base (getSpatRef (polygons), getZAware (polygons)) {
			if (polygons.IsNotDefault () && polygons.Length > 0) {
				Polygons = polygons;
			} else
				throw new Exception ("Cannot create empty polygon.");
		}

		public DMultiPolygon (ImmutableArray<DSinglePolygon> polygons, ISpatRef spatRef, bool zAware) : base (spatRef, zAware) {
			if (polygons.IsNotDefault () && polygons.Length > 0) {
				Polygons = polygons;
			} else {
				throw new Exception ("Cannot create empty polygon.");
			}
		}

		/// <summary>
		/// Takes over computed caches from a source geometry; the caller must ensure they still fit
		/// the given polygons, or the cached extent, area and lengths will be wrong.
		/// </summary>
		public DMultiPolygon (ImmutableArray<DSinglePolygon> polygons, ISpatRef spatRef, bool zAware,
			Cached<Extent> cachedExtent, Cached<MinMax> cachedZMinMax, Cached<double> cachedTotalArea, Cached<double> cachedTotalLength, Cached<double> cachedOuterPerimeter) : base (spatRef, zAware) {
			if (polygons.IsNotDefault () && polygons.Length > 0) {
				Polygons = polygons;
			} else {
				throw new Exception ("Cannot create empty polygon.");
			}
			CachedExtent = cachedExtent;
			CachedZMinMax = cachedZMinMax;
			CachedTotalArea = cachedTotalArea;
			CachedTotalLength = cachedTotalLength;
			CachedOuterPerimeter = cachedOuterPerimeter;
		}
		#endregion

        #region PolygonValidation

		public override bool IsValid () {
			// Compares by reference: valid means validation returned this very instance, not an
			// equal copy.
			return GetValidMultiPolygon (null) == this;
		}
		public override bool IsConfirmedValid () {
			// Only reads the cache and never runs validation; returns false until validation has
			// run or SetIsValid was called.
			return cachedValidPolygon?.Value == this;
		}

		/// <summary>
		/// Makes sure that all polygon parts with wrong winding order are switched.
		/// Works for all polygons but linestrings.
		/// Returns this if no fix was necessary otherwise a new DMultiPolygon.
		/// </summary>
		/// <returns></returns>
		public override DGeometry GetWindingOrderChecked () {
			return GetWindingOrderCheckedMultiPolygon ();
		}
		/// <summary>
		/// Makes sure that all polygon parts with wrong winding order are switched.
		/// Returns this if no fix was necessary otherwise a new DMultiPolygon.
		/// </summary>
		/// <returns></returns>
		public DMultiPolygon GetWindingOrderCheckedMultiPolygon () {
			// Already marked valid, so winding order needs no check.
			if (cachedValidPolygon?.Value == this)
				return this;
			// Copy-on-write: the builder is made only on the first part whose winding changed,
			// then filled with the earlier unchanged parts; if no part changes, this is returned
			// and nothing is allocated.
			ImmutableArrayFixedSizeBuilder<DSinglePolygon> newPolys = null;
			for (int i = 0; i < Polygons.Length; i++) {
				DSinglePolygon poly = Polygons [i].GetWindingOrderCheckedSinglePolygon ();
				if (poly != Polygons [i] && newPolys == null) {
					newPolys = new (Polygons.Length);
					for (int j = 0; j < i; j++) {
						newPolys [j] = Polygons [j];
					}
				}
				if (newPolys != null) {
					newPolys [i] = poly;
				}
			}
			if (newPolys != null) {
				return new DMultiPolygon (newPolys.MoveToImmutable (), SpatRef, IsZAware);
			} else {
				return this;
			}
		}
		public override DGeometry GetValid (List<ProblemPosition> problems, bool unmodifiedIsValid = false) {
			return GetValidMultiPolygon (problems, unmodifiedIsValid);
		}
		/// <summary>
		/// Marks this and all parts valid without checking; callers must be sure the geometry is
		/// valid.
		/// </summary>
		public override void SetIsValid () {
			cachedValidPolygon = new Cached<DMultiPolygon> (this);
			foreach (DSinglePolygon single in Polygons) {
				single.SetIsValid ();
			}
		}


		private Cached<DMultiPolygon> cachedValidPolygon;
		/// <summary>
		/// Checks (and fixes) if all polygons are valid (ccw and no loops).
		/// If the DMultiPolygon consists of one polygon only, the original object is returned if it is valid.
		/// </summary>
		/// <returns>A valid DMultiPolygon or null if no valid geometry can be built from original geometry.</returns>
		public DMultiPolygon GetValidMultiPolygon (List<ProblemPosition> problems, bool unmodifiedIsValid = false) {
			// The cache is recomputed when problems are requested and the cached result is not
			// this object, so callers that want the problem list get it even after a failed
			// validation was cached.
			if (cachedValidPolygon == null || (problems != null && cachedValidPolygon.Value != this)) {
				// A single part is validated alone; its result can be this, null, a new single
				// polygon, or a multipolygon when repair splits the part.
				if (Polygons.Length == 1) {
					DGeometry poly = Polygons [0].GetValid (problems, unmodifiedIsValid);
					if (poly == Polygons [0]) {
						cachedValidPolygon = new Cached<DMultiPolygon> (this);
					} else if (poly == null) {
						cachedValidPolygon = new Cached<DMultiPolygon> (null);
					} else if (poly is DMultiPolygon mp) {
						cachedValidPolygon = new Cached<DMultiPolygon> (mp);
					} else {
						// Repair returned one single polygon, so it is wrapped, and the wrapper is
						// marked valid so later checks on it skip the work.
						DMultiPolygon poly2 = new DMultiPolygon (ImmutableArray.Create ((DSinglePolygon)poly), SpatRef, IsZAware);
						cachedValidPolygon = poly2.cachedValidPolygon = new Cached<DMultiPolygon> (poly2);
					}
				} else {
					bool isCompletelyValid = true;
					List<DSinglePolygon> validPolys = null;
					for (int i = 0; i < Polygons.Length; i++) {
						DSinglePolygon poly = Polygons [i];
						DGeometry validPoly = poly.GetValid (problems);
						// Stays true only while every part came back as the same instance; once
						// false it stays false for the rest of the loop.
						isCompletelyValid &= (poly == validPoly);

						if (!isCompletelyValid) {
							// The list is built lazily on the first changed part and seeded with
							// the unchanged parts before it, so order is kept and no list is made
							// when nothing changes.
							if (validPolys == null) {
								validPolys = new List<DSinglePolygon> (Polygons.Length);
								for (int j = 0; j < i; j++) {
									validPolys.Add (Polygons [j]);
								}
							}
							// A part that cannot be repaired (null) is dropped; a part that repair
							// split into several is flattened into its pieces.
							if (validPoly != null) {
								if (validPoly is DMultiPolygon mp) {
									validPolys.AddRange (mp.Polygons);
								} else if (validPoly is DSinglePolygon sp) {
									validPolys.Add (sp);
								}
							}
						}
					}
					// With unmodifiedIsValid the overlap test between parts is skipped when no
					// part changed, so this is cached as valid without checking for overlapping
					// parts.
					if (unmodifiedIsValid && isCompletelyValid) {
						cachedValidPolygon = new Cached<DMultiPolygon> (this);
						return this;
					}

					// Create returns null when every part was dropped, which caches null below.
					DMultiPolygon valid = isCompletelyValid ? this : Create (validPolys.ToImmutableArray (), SpatRef, IsZAware);

					if (valid == null) {
						cachedValidPolygon = new Cached<DMultiPolygon> (null);
					} else {
						// One remaining part cannot overlap another, so the pairwise overlap test
						// is skipped.
						if (valid.Polygons.Length == 1) {
							cachedValidPolygon = valid.cachedValidPolygon = new Cached<DMultiPolygon> (valid);
						} else {
							// Pairwise test of all parts; O(n²) in the part count. Without a
							// problem list it stops at the first overlap; with one it runs on to
							// collect every overlap.
							bool loops = false;
							List<ProblemPosition> intersections = problems != null ? new List<ProblemPosition> () : null;
							for (int i = 0; i < valid.Polygons.Length; i++) {
								for (int j = i + 1; j < valid.Polygons.Length; j++) {
									if (GeometryIntersection.IsSinglePolygonIntersectingSinglePolygon (valid.Polygons [i], valid.Polygons [j], intersections, GeometryProblem.RingIntersection)) {
										loops = true;
										if (problems == null) break;
									}
								}
								if (loops && problems == null) break;
							}
							if (loops) {
								DMultiPolygon cleanedValid = GeometryOperator.MakeValidAndCleanedPolygon (valid);
								// Overlap positions are only reported when cleaning actually
								// changed the geometry.
								if (problems != null && cleanedValid != valid) {
									problems.AddRange (intersections);
								}
								cachedValidPolygon = new Cached<DMultiPolygon> (cleanedValid);
							} else {
								if (isCompletelyValid) {
									cachedValidPolygon = new Cached<DMultiPolygon> (this);
								} else {
									cachedValidPolygon = valid.cachedValidPolygon = new Cached<DMultiPolygon> (valid);
								}
							}
						}
					}
				}
			}
			// May be null when no valid geometry could be built.
			return cachedValidPolygon.Value;
		}
		/// <summary>
		/// Checks self loops of each part and crossings between every pair of exterior rings; inner
		/// rings of different parts are not compared with each other. Without a problem list it
		/// returns at the first hit.
		/// </summary>
		public bool HasLoops (List<ProblemPosition> problems) {
			bool loops = false;

			for (int i = 0; i < Polygons.Length; i++) {
				loops |= Polygons [i].HasLoops (problems);
				if (loops && problems == null) return true;
				for (int j = i + 1; j < Polygons.Length; j++) {
					loops |= SplitInfo.HasIntersections (Polygons [i].ExRing, Polygons [j].ExRing, problems, GeometryProblem.RingIntersection);
					if (loops && problems == null) return true;
				}
			}
			return loops;
		}

		public override DGeometry GetFixed (List<ProblemPosition> problems) {
			return GetFixedMultiPolygon (problems);
		}
		public DMultiPolygon GetFixedMultiPolygon (List<ProblemPosition> problems) {
			DMultiPolygon valid;
			// Organizing may throw; on failure the problem is logged, reported at the first
			// exterior start point, and the unorganized geometry is still passed to validation.
			try {
				valid = OrganizePolygon (OrganizePolygonMode.AssumeNothing, problems);
			} catch (Exception e) {
				GlobalLog.LogWarning (e, "OrganizePolygon failed.");
				problems?.Add (new ProblemPosition (GeometryProblem.CannotOrganizePolygonProblem, Polygons [0].ExRing.StartPoint));
				valid = this;
			}
			return valid.GetValidMultiPolygon (problems);
		}
		#endregion
		#region constructor with multiple parts
		/// <summary>
		/// Uses only the first element for spatial reference and Z awareness; returns on the first
		/// loop pass.
		/// </summary>
		static ISpatRef getSpatRef (ICollection<DMultiPolygon> polys) {
			if (polys != null) {
				foreach (DMultiPolygon poly in polys) {
					return poly.SpatRef;
				}
			}
			return null;
		}
		static bool getZAware (ICollection<DMultiPolygon> polys) {
			if (polys != null) {
				foreach (DMultiPolygon poly in polys) {
					return poly.IsZAware;
				}
			}
			return false;
		}
		/// <summary>
		/// Flattens the parts of all given multipolygons into one list in input order; throws when
		/// the collection is null, empty, or holds no parts.
		/// </summary>
		public DMultiPolygon (ICollection<DMultiPolygon> singlePartPolys) : base (getSpatRef (singlePartPolys), getZAware (singlePartPolys)) {
			if (singlePartPolys != null && singlePartPolys.Count > 0) {
				IntelligentArrayList<DSinglePolygon> polys = new IntelligentArrayList<DSinglePolygon> (singlePartPolys.Count);
				foreach (DMultiPolygon singlePart in singlePartPolys) {
					polys.AddRange (singlePart.Polygons);
				}
				if (polys.Count > 0) {
					Polygons = polys.MoveOrCopyToImmutable ();
				} else {
					throw new Exception ("Cannot create empty polygon.");
				}
			} else {
				throw new Exception ("Cannot create empty polygon.");
			}
		}
		#endregion
		#region Extents
		public readonly ImmutableArray<DSinglePolygon> Polygons;
		/// <summary>
		/// Returns the surrounding Extent (outer ring and inner rings).
		/// </summary>
		public Cached<Extent> CachedExtent { get; private set; }
		/// <summary>
		/// Returns the surrounding Extent of the outer ring of all polygons.
		/// </summary>
		public override Extent Extent {
			// Polygons is never empty after construction, so index 0 is always there and seeds the
			// union.
			get {
				if (CachedExtent == null) {
					Extent extent = Polygons [0].Extent;
					for(int i = 1, len = Polygons.Length; i < len; i++) {
						Extent single = Polygons [i].Extent;
						extent.Include (in single);
					}
					CachedExtent = new Cached<Extent> (extent);
				}
				return CachedExtent.Value;
			}
		}

		/// <summary>
		/// Yields the first exterior vertex of each part, one per part.
		/// </summary>
		public override IEnumerable<DVector2> OnePointPerPart {
			get {
				foreach (DSinglePolygon poly in Polygons) {
					yield return poly.ExRing.Points [0];
				}
			}
		}
		public override IEnumerable<DVector2> AllPoints {
			get {
				foreach (DSinglePolygon poly in Polygons) {
					foreach (DVector2 pos in poly.AllPoints) {
						yield return pos;
					}
				}
			}
		}
		public override IEnumerable<DVector3> AllPoints3D {
			get {
				foreach (DSinglePolygon poly in Polygons) {
					foreach (DVector3 pos in poly.AllPoints3D) {
						yield return pos;
					}
				}
			}
		}

		public override IEnumerable<DPath> EnumeratePaths () {
			foreach (DSinglePolygon poly in Polygons) {
				yield return poly.ExRing;
				foreach (DRing ring in poly.InRings) {
					yield return ring;
				}
			}
		}
		#endregion


		#region labelPoints

		public override IEnumerable<DVector2> LabelPoints {
			get {
				foreach (DSinglePolygon single in Polygons) {
					foreach (DVector2 pnt in single.LabelPoints) {
						yield return pnt;
					}
				}
			}
		}
		/// <summary>
		/// With onlyOne on several parts, only the part with the largest area is labelled.
		/// </summary>
		public override IEnumerable<(DVector2, DSinglePolygon, DVector2)> EnumerateLabelPoints (bool onlyOne, double minExtentDiagLenSq) {
			if (Polygons.Length == 1) {
				return Polygons [0].EnumerateLabelPoints (onlyOne, minExtentDiagLenSq);
			} else {
				if (onlyOne) {
					return Polygons.MaxBy (p => p.Area).EnumerateLabelPoints (true, minExtentDiagLenSq);
				} else {
					return Polygons.SelectMany(g => g.EnumerateLabelPoints (false, minExtentDiagLenSq));
				}
			}
		}

		public override IEnumerable<(DVector2, float, DSinglePolygon, DVector2)> EnumerateRotatedLabelPoints (bool onlyOne, double minExtentDiagLenSq) {
			if (Polygons.Length == 1) {
				return Polygons [0].EnumerateRotatedLabelPoints (onlyOne, minExtentDiagLenSq);
			} else {
				if (onlyOne) {
					return Polygons.MaxBy (p => p.Area).EnumerateRotatedLabelPoints (true, minExtentDiagLenSq);
				} else {
					return Polygons.SelectMany(g => g.EnumerateRotatedLabelPoints (false, minExtentDiagLenSq));
				}
			}
		}

		/// <summary>
		/// With onlyOneLabel the whole multipolygon is one label part; otherwise each part gets its
		/// own single label part.
		/// </summary>
		public override void AddLabelParts (List<LabelGeometryPart> parts, bool onlyOneLabel) {
			if (onlyOneLabel) {
				parts.Add (new LabelGeometryPart (this, GeometryType.Polygon, true));
			} else {
				foreach (DSinglePolygon single in Polygons) {
					single.AddLabelParts (parts, true);
				}
			}
		}

		/// <summary>
		/// Segment ids use interior id -1 for the exterior ring and the inner ring index otherwise,
		/// matching GetHeight and getSegment.
		/// </summary>
		public IEnumerable<(DVector2 position,SegmentId segmentId, double segmentFactor)> EnumerateLabelPointsAlongLines (double offset, double pointEvery) {

			for (int i = 0; i < Polygons.Length; i++) {
				DSinglePolygon poly = Polygons [i];
				foreach (SegmentPosition pos in poly.ExRing.EnumeratePointsAlongPath (offset, pointEvery)) {
					yield return (pos.Position, new SegmentId (i, -1, pos.SegmentId), pos.SegmentFactor);
				}
				for (int j = 0; j < poly.InRings.Length; j++) {
					DRing ring = poly.InRings [j];
					foreach (SegmentPosition pos in ring.EnumeratePointsAlongPath (offset, pointEvery)) {
						yield return (pos.Position, new SegmentId (i, j, pos.SegmentId), pos.SegmentFactor);
					}
				}
			}
		}

		#endregion

		#region statistic properties (Min/Max/Length/Area)

		/// <summary>
		/// Non Z-aware geometries report an inverted range (MaxValue/MinValue) so they never widen
		/// a min/max gathered across geometries.
		/// </summary>
		public override double MinHeight => IsZAware ? MinZ : double.MaxValue;
		public override double MaxHeight => IsZAware ? MaxZ : double.MinValue;

		public Cached<double> CachedTotalArea { get; private set; }
		/// <summary>
		/// Sume of all polygon areas.
		/// </summary>
		public double Area {
			get {
				if (CachedTotalArea == null) {
					double area = 0;
					foreach (DSinglePolygon poly in Polygons) {
						area += poly.Area;
					}
					CachedTotalArea = new Cached<double> (area);
				}
				return CachedTotalArea.Value;
			}
		}

		public Cached<double> CachedTotalLength { get; private set; }
		/// <summary>
		/// Sume of all polygon length's.
		/// </summary>
		public double TotalLength { 
			get {
				if (CachedTotalLength == null) {
					double length = 0;
					foreach (DSinglePolygon poly in Polygons) {
						length += poly.TotalLength;
					}
					CachedTotalLength = new Cached<double> (length);
				}
				return CachedTotalLength.Value;
			}
		}

		public Cached<double> CachedOuterPerimeter { get; private set; }
		/// <summary>
		/// Sume of all outer ring length's.
		/// </summary>
		public double OuterPerimeter {
			get {
				if (CachedOuterPerimeter == null) {
					double length = 0;
					foreach (DSinglePolygon poly in Polygons) {
						length += poly.ExRing.Length;
					}
					CachedOuterPerimeter = new Cached<double> (length);
				}
				return CachedOuterPerimeter.Value;
			}
		}

		/// <summary>
		/// Sume of all outer ring length's or only rings that have no polygon around.
		/// </summary>
		public double GetOuterPerimeterEx () {
			double length = 0;
			for (int i = 0; i < Polygons.Length; i++) {
				if (isOuterExRing (i)) {
					length += Polygons [i].ExRing.Length;
				}
			}
			return length;
		}
		/// <summary>
		/// Sume of all outer ring areas. If not ignored all inner ring areas are subtracted too.
		/// </summary>
		public double getArea (bool ignoreHoles) {
			// This branch adds up exterior ring areas only.
			if (ignoreHoles) {
				double area = 0;
				foreach(DSinglePolygon single in Polygons) {
					area += new DSinglePolygon (single.ExRing).Area;
				}
				return area;
			} else {
				return Area;
			}
		}
		/// <summary>
		/// Starts from an inverted range so the first part sets both bounds.
		/// </summary>
		private void computeHeightsMinMax () {
			double minZ = double.MaxValue, maxZ = double.MinValue;
			foreach (DSinglePolygon poly in Polygons) {
				minZ = Math.Min (minZ, poly.MinZ);
				maxZ = Math.Max (maxZ, poly.MaxZ);
			}
			CachedZMinMax = new Cached<MinMax> (new MinMax (minZ, maxZ));
		}

		public Cached<MinMax> CachedZMinMax { get; private set; }
		public override double MinZ {
			get {
				if (CachedZMinMax == null) computeHeightsMinMax ();
				return CachedZMinMax.Value.Min;
			}
		}
		public override double MaxZ {
			get {
				if (CachedZMinMax == null) computeHeightsMinMax ();
				return CachedZMinMax.Value.Max;
			}
		}

		public override DBoundingBox GetBoundingBox () {
			return new DBoundingBox (Extent, MinZ, MaxZ);
		}

		public override GeometryType GeoType {
			get => GeometryType.Polygon;
		}
		public override int PointCount {
			get {
				return getPointCnt (true);
			}
		}
		public override int GeometryCount => Polygons.Length;
		public override IEnumerable<DGeometry> EnumerateParts () {
			return Polygons;
		}

		public int getPointCnt (bool includeInRings) {
			int count = 0;
			foreach (DSinglePolygon single in Polygons) {
				count += single.getPointCnt (includeInRings);
			}
			return count;
		}
		public int getSegmentCnt (bool includeInRings) {
			int count = 0;
			foreach (DSinglePolygon single in Polygons) {
				count += single.getSegmentCnt (includeInRings);
			}
			return count;
		}
		public int getInnerRingCnt () {
			int count = 0;
			foreach (DSinglePolygon single in Polygons) {
				count += single.InRings.Length;
			}
			return count;
		}
        #endregion


        #region Query Operations

        #region IsInside

        public override bool IsPointInsideSimple (DVector2 point) {
			return IsInsideSimple (point);
		}
		public bool IsInsideSimple (DVector2 pos) {
			// The extent test with Precision tolerance rejects far points before the per-part
			// tests.
			if (!Extent.isPointInsideWithTolerance (in pos, Precision))
				return false;
			for (int i = 0; i < Polygons.Length; i++) {
				if (Polygons [i].IsInsideSimple (pos))
					return true;
			}
			return false;
		}
		public bool IsInside (DVector2 pos, bool includeBorders) {
			if (!Extent.isPointInsideWithTolerance (in pos, Precision))
				return false;
			for (int i = 0; i < Polygons.Length; i++) {
				if (Polygons [i].IsInside (pos, includeBorders))
					return true;
			}
			return false;
		}

		public override bool HitTest (DVector2 point, double tolerance) {
			foreach (DSinglePolygon single in Polygons) {
				if (single.HitTest (point, tolerance))
					return true;
			}
			return false;
		}
		/// <summary>
		/// Determines if the exterior ring identified by the given ringId is an outer ring.
		/// </summary>
		/// <param name="ringId"></param>
		/// <returns></returns>
		public bool isOuterExRing (int ringId) {
			// A single part has nothing around it.
			if (Polygons.Length == 1) return true;
			DRing ring = Polygons [ringId].ExRing;

			for (int i = 0; i < Polygons.Length; i++) {
				DRing otherRing = Polygons [i].ExRing;
				if (i != ringId) {
					Extent otherExtent = otherRing.Extent;
					Extent ext = ring.Extent;
					// A ring can only lie inside another whose extent contains its own, so the
					// vertex test runs only for those; one vertex inside the other ring is enough
					// to count this ring as enclosed.
					if (otherExtent.ContainsWithTolerance (in ext, Precision)) {
						foreach (DVector2 point in ring.Points) {
							if (otherRing.IsInside (point, false)) {
								return false;
							}
						}
					}
				}
			}
			return true;
		}

		#endregion

		#region getCuts
		public int getCutsAtX (ref List<double> cuts, double X) {
			int cnt = 0;
			for (int i = 0; i < Polygons.Length; i++) {
				cnt += Polygons [i].getCutsAtX (ref cuts, X);
			}
			return cnt;
		}
		public int getCutsAtY (ref List<double> cuts, double Y) {
			int cnt = 0;
			for (int i = 0; i < Polygons.Length; i++) {
				cnt += Polygons [i].getCutsAtY (ref cuts, Y);
			}
			return cnt;
		}

        #endregion

        #region getDistance
        public bool IntersectsExRingExtent (Extent _extent) {
			Extent e = Extent;
			// Rejects on the overall extent first, then needs at least one part extent that
			// intersects.
			if (Extent.Intersect (in e, in _extent).isEmpty)
				return false;

			for (int i = 0; i < Polygons.Length; i++) {
				e = Polygons [i].Extent;
				if (!Extent.Intersect (in e, in _extent).isEmpty)
					return true;
			}
			return false;
		}
		public static DSinglePolygon getExRingAt (List<DMultiPolygon> polys, DVector2 pos) {
			foreach (DMultiPolygon poly in polys) {
				foreach (DSinglePolygon single in poly.Polygons) {
					if (single.IsInside (pos, true))
						return single;
				}
			}
			return null;
		}

		public double getDistanceToPoint (DVector2 pnt, out DVector2 nearestPnt) {
			// Points inside return distance 0 with the point itself; only outside points search
			// the nearest edge.
			if (IsInsideSimple (pnt)) {
				nearestPnt = pnt;
				return 0;
			}
			getNearestSegment (pnt, out nearestPnt, out double minDist, out _);
			return minDist;
		}

		public static bool IntersectsExRingExtent (DMultiPolygon[] polygons, Extent extent) {
			foreach (DMultiPolygon polygon in polygons) {
				if (polygon.IntersectsExRingExtent (extent))
					return true;
			}
			return false;
		}
		#endregion

		#region get z Value
		public double GetHeight (SegmentId segmentId, double segmentFactor) {
			if (segmentId.interiorId == -1) {
				return Polygons [segmentId.exteriorId].ExRing.GetHeight (segmentId.segmentId, segmentFactor);
			} else {
				return Polygons [segmentId.exteriorId].InRings [segmentId.interiorId].GetHeight (segmentId.segmentId, segmentFactor);
			}
		}
		public DMultiPolygon CopyHeightsFrom (DMultiPolygon heightSource) {
			// Works on a Z-aware copy so heights can be written; the source heights are read by
			// nearest edge.
			DMultiPolygonBuilder thisBuilder = new (CreateAdjustedMultiPolygon (SpatRef, true));
			foreach (DSinglePolygonBuilder singleBuilder in thisBuilder.Polygons) {
				setVertexHeights (singleBuilder.ExRing, heightSource);
				if (singleBuilder.InRings != null && singleBuilder.InRings.Count > 0) {
					foreach (DRingBuilder ring in singleBuilder.InRings) {
						setVertexHeights (ring, heightSource);
					}
				}
			}
			return thisBuilder.BuildMultiPolygon ();
		}
		static void setVertexHeights (DRingBuilder ringBuilder, DMultiPolygon heightSource) {
			int pntCnt = ringBuilder.PointCount;
			double h;
			DVector2 pos, nearestPnt;
			// Search radius is five times the duplicate point tolerance; vertices with no source
			// edge that close get height 0.
			double dist = 5 * heightSource.Precision.PointsDuplicateTol;
			for (int j = 0; j < pntCnt; j++) {
				pos = ringBuilder.GetPosition (j);
				if (heightSource.getNearestSegment (pos, dist, out nearestPnt, out _, out double factor) is SegmentId segmentId) {
					h = heightSource.GetHeight (segmentId, factor);
				} else {
					h = 0;
				}
				ringBuilder.SetHeight (j, h);
			}
		}

        #endregion

        #region nearest Segment

		public bool IsSegmentNear (DVector2 pos, double maxDist) {
			if (Extent.isPointInsideWithTolerance (in pos, maxDist)) {
				foreach (DSinglePolygon single in Polygons) {
					if (single.IsSegmentNear (pos, maxDist))
						return true;
				}
			}
			return false;
		}

		public SegmentId getNearestSegment (DVector2 pnt, out DVector2 nearestPnt, out double smallestDist, out double nearestSegmentFactor) {
			// With an unbounded radius a segment is always found while any ring has segments, so
			// .Value is taken directly.
			return getNearestSegment (pnt, double.MaxValue, out nearestPnt, out smallestDist, out nearestSegmentFactor).Value;
		}
		public SegmentId? getNearestSegment (DVector2 pnt, double maxDist, out DVector2 nearestPnt, out double smallestDist, out double nearestSegmentFactor) {
			nearestPnt = default;
			// The running best distance is also the search radius, so later rings and extents are
			// tested only against the nearer range found so far.
			smallestDist = maxDist;
			nearestSegmentFactor = -1;
			double dist;
			DVector2 nearest;
			SegmentId? ret = null;
			// SegmentId is a value copied into ret, so later changes to lineId do not touch a
			// stored result.
			SegmentId lineId = new ();
			lineId.exteriorId = 0;
			foreach (DSinglePolygon poly in Polygons) {
				if (poly.Extent.isPointInsideWithTolerance (in pnt, smallestDist)) {
					lineId.interiorId = -1;
					int? segmentId = poly.ExRing.getNearestSegment (pnt, smallestDist, out nearest, out dist, out double segmentFactor);
					if (segmentId != null && dist < smallestDist) {
						lineId.segmentId = (int)segmentId;
						nearestPnt = nearest;
						smallestDist = dist;
						nearestSegmentFactor = segmentFactor;
						ret = lineId;
					}
					foreach (DRing ring in poly.InRings) {
						// Counts up from -1, so the first inner ring gets id 0.
						lineId.interiorId++;
						if (ring.Extent.isPointInsideWithTolerance (in pnt, smallestDist)) {
							segmentId = ring.getNearestSegment (pnt, smallestDist, out nearest, out dist, out double segmentFactor2);
							if (segmentId != null && dist < smallestDist) {
								lineId.segmentId = (int)segmentId;
								nearestPnt = nearest;
								smallestDist = dist;
								nearestSegmentFactor = segmentFactor2;
								ret = lineId;
							}
						}
					}
				}
				// Incremented for every part, including skipped ones, so the id always matches the
				// index in Polygons.
				lineId.exteriorId++;
			}
			return ret;
		}

		public override bool Snap (DVector2 pos, double maxSnapDist, bool checkLines, out DVector2 snapPos, out double snapDist) {
			if (checkLines) {
				return getNearestSegment (pos, maxSnapDist, out snapPos, out snapDist, out _) != null;
			} else {
				return getNearestVertex (pos, maxSnapDist, out snapPos, out snapDist) != null;
			}
		}

		public override void AddSnapPositions (DVector2 pos, double maxSnapDist, bool allowLineSnaps, bool allowTracing, ISnapInfo snapInfo, List<SnapPosition> snapPositions) {
			foreach (DSinglePolygon poly in Polygons) {
				poly.AddSnapPositions (pos, maxSnapDist, allowLineSnaps, allowTracing, snapInfo, snapPositions);
			}
		}

		/// <summary>
		/// Rings of a multipolygon give no line piece here; always null.
		/// </summary>
		public override DLine TryGetLineFromTo (int fromSegmentId, double fromSegmentFactor, int toSegmentId, double toSegmentFactor, bool handleClosedLineAsRing = false) {
			return null;
		}
		#endregion

		#region get Vertex
		public DVector3 getNearestVertex (DVector2 currentPoint) {
			VertexId vertexId = getNearestVertex (currentPoint, out _, out _);
			return getVertex3 (vertexId);
		}
		public VertexId getNearestVertex (DVector2 pnt, out DVector2 nearestPnt, out double smallestDist) {
			// Unbounded radius, so a vertex is always found and .Value is taken directly.
			return getNearestVertex (pnt, double.MaxValue, out nearestPnt, out smallestDist).Value;
		}

		public VertexId? getNearestVertex (DVector2 pnt, double maxDist, out DVector2 nearestPnt, out double smallestDist) {
			nearestPnt = default;
			smallestDist = maxDist;
			double dist;
			DVector2 nearest;
			VertexId? ret = null;
			VertexId vertexId = new ();
			// Ids follow the same scheme as getNearestSegment: exterior index, -1 or inner ring
			// index, then the vertex index.
			vertexId.exteriorId = 0;
			foreach (DSinglePolygon poly in Polygons) {
				if (poly.Extent.isPointInsideWithTolerance (in pnt, smallestDist)) {
					vertexId.interiorId = -1;
					int? pntId = poly.ExRing.getNearestVertex (pnt, smallestDist, out nearest, out dist);
					if (pntId != null && dist < smallestDist) {
						vertexId.vertexId = (int)pntId;
						nearestPnt = nearest;
						smallestDist = dist;
						ret = vertexId;
					}

					foreach (DRing ring in poly.InRings) {
						vertexId.interiorId++;
						if (ring.Extent.isPointInsideWithTolerance (in pnt, smallestDist)) {
							pntId = ring.getNearestVertex (pnt, smallestDist, out nearest, out dist);
							if (pntId != null && dist < smallestDist) {
								vertexId.vertexId = (int)pntId;
								nearestPnt = nearest;
								smallestDist = dist;
								ret = vertexId;
							}
						}
					}
				}
				vertexId.exteriorId++;
			}
			return ret;
		}
		#endregion
		#region try get Segment
		public DVector2 getVertex (VertexId vertexId) {
			return vertexId.interiorId == -1 ? Polygons [vertexId.exteriorId].ExRing.Points [vertexId.vertexId] :
											Polygons [vertexId.exteriorId].InRings [vertexId.interiorId].Points [vertexId.vertexId];
		}
		public DVector3 getVertex3 (VertexId vertexId) {
			return vertexId.interiorId == -1 ? Polygons [vertexId.exteriorId].ExRing.getV3 (vertexId.vertexId) :
											Polygons [vertexId.exteriorId].InRings [vertexId.interiorId].getV3 (vertexId.vertexId);
		}
		public PathSegment getSegment (SegmentId lineId) {
			return lineId.interiorId == -1 ? Polygons [lineId.exteriorId].ExRing.getSegment (lineId.segmentId) :
											Polygons [lineId.exteriorId].InRings [lineId.interiorId].getSegment (lineId.segmentId);
		}
		public SegmentId getShortestSegment (List<PathSegment> shortSegments, double getAllShorter, out double minLength) {
			// Stays (-1, -1, -1) with minLength MaxValue if no ring reports a finite length.
			SegmentId shortestSegment = new (-1, -1, -1);
			minLength = double.MaxValue;
			SegmentId curSegment = default;
			for (int i = 0; i < Polygons.Length; i++) {
				curSegment.exteriorId = i;
				curSegment.interiorId = -1;
				int segment = Polygons [i].ExRing.getShortestSegment (shortSegments, getAllShorter, out double curLength);
				curSegment.segmentId = segment;
				if (curLength < minLength) {
					shortestSegment = curSegment;
					minLength = curLength;
				}
				for (int j = 0; j < Polygons [i].InRings.Length; j++) {
					curSegment.interiorId = j;
					segment = Polygons [i].InRings [j].getShortestSegment (shortSegments, getAllShorter, out curLength);
					curSegment.segmentId = segment;
					if (curLength < minLength) {
						shortestSegment = curSegment;
						minLength = curLength;
					}
				}
			}
			return shortestSegment;
		}
		public int getMinRingPntCnt () {
			int minRingSize = int.MaxValue;
			foreach (DSinglePolygon single in Polygons) {
				if (single.ExRing.Points.Length < minRingSize) {
					minRingSize = single.ExRing.Points.Length;
				}
				foreach (DRing ring in single.InRings) {
					if (ring.Points.Length < minRingSize) {
						minRingSize = ring.Points.Length;
					}
				}
			}
			return minRingSize;
		}

		#endregion

		#endregion

		#region Geometry Operations

		#region adjusting GeometryOperations
		public override DGeometry CreateAdjusted (ISpatRef spatRef, bool zAware) {
			return CreateAdjustedMultiPolygon ( spatRef, zAware);
		}
		public DMultiPolygon CreateAdjustedMultiPolygon (ISpatRef spatRef, bool zAware) {
			// Returns this only when the spatial reference, Z awareness and every part are
			// unchanged.
			bool eq = spatRef == SpatRef && zAware == IsZAware;
			ImmutableArrayFixedSizeBuilder < DSinglePolygon > singles = new (Polygons.Length);
			for (int i = 0; i < singles.Length; i++) {
				singles[i] = Polygons [i].CreateAdjustedSinglePolygon (spatRef, zAware);
				eq &= singles [i] == Polygons [i];
			}
			if (eq)
				return this;
			// Extent, area and lengths carry over; the Z range is kept only when Z awareness is
			// unchanged, because it changes with it.
			return new DMultiPolygon (singles.MoveToImmutable (), spatRef, zAware, CachedExtent, zAware == IsZAware ? CachedZMinMax : null, CachedTotalArea, CachedTotalLength, CachedOuterPerimeter);
		}
		#endregion

		#region transforming GeometryOperations
		public override DGeometry CreateTransformed (ICoordTransform transform) {
			return CreateTransformedMultiPolygon (transform);
		}
		public DMultiPolygon CreateTransformedMultiPolygon (ICoordTransform transform, double refX = double.NaN) {
			if (transform == null) {
				return this;
			}
			ISpatRef spatRef = SpatRef;
			if (transform.SetSpatRef) {
				// For a geographic target, the transformed extent center X is the reference X
				// passed to every part, so all parts use the same reference.
				if (double.IsNaN (refX) && transform.TargetSpatRef != null && transform.TargetSpatRef.IsGeographic ()) {
					refX = transform.Transform (Extent.Center).X;
				}
				spatRef = transform.TargetSpatRef;
			}
			ImmutableArrayFixedSizeBuilder<DSinglePolygon> singles = new (Polygons.Length);
			for (int i = 0; i < singles.Length; i++) {
				singles [i] = Polygons [i].CreateTransformedSinglePolygon (transform, refX);
			}
			// Caches are not carried over since the coordinates changed.
			return new DMultiPolygon (singles.MoveToImmutable (), spatRef);
		}
		public override DGeometry CreateTransformed3D (ICoordTransform3D transform) {
			return CreateTransformed3DMultiPolygon (transform);
		}

		public DMultiPolygon CreateTransformed3DMultiPolygon (ICoordTransform3D transform, double refX = double.NaN) {
			if (transform == null) {
				return this;
			}
			var spatRef = SpatRef;
			if (transform.SetSpatRef) {
				if (double.IsNaN (refX) && transform.TargetSpatRef != null && transform.TargetSpatRef.IsGeographic ()) {
					refX = transform.Transform3D (new DVector3 (Extent.Center, 0)).X;
				}
				spatRef = transform.TargetSpatRef;
			}
			ImmutableArrayFixedSizeBuilder<DSinglePolygon> singles = new (Polygons.Length);
			for (int i = 0; i < singles.Length; i++) {
				singles [i] = Polygons [i].CreateTransformed3DSinglePolygon (transform, refX);
			}
			return new DMultiPolygon (singles.MoveToImmutable (), spatRef);
		}
		#endregion

		#region modifying GeometryOperations
		public override DGeometry CreateDensified (double maxDist) {
			return CreateDensifiedMultiPolygon (maxDist);
		}

		public DMultiPolygon CreateDensifiedMultiPolygon (double maxDist) {
			// Despite its name this flag is true when some part changed; then a new geometry is
			// built.
			bool isEq = false;
			IntelligentArrayList<DSinglePolygon> polys = new (Polygons.Length);
			foreach (DSinglePolygon single in Polygons) {
				DSinglePolygon densified = single.CreateDensifiedSinglePolygon (maxDist);
				if (densified != single) {
					isEq = true;
				}
				if (densified != null) {
					polys.Add (densified);
				}
			}

			if (isEq) {
				if (polys.Count > 0) {
					// Caches are reused from the source geometry; parts that come back null are
					// dropped, and if none remain the result is null.
					return new DMultiPolygon (polys.MoveOrCopyToImmutable (), SpatRef, IsZAware, CachedExtent, CachedZMinMax, CachedTotalArea, CachedTotalLength, CachedOuterPerimeter);
				} else {
					return null;
				}
			} else {
				return this;
			}
		}
		public override DGeometry CreateGeneralized (double tolerance, IGeometrySimplifier simplifier) {
			return CreateGeneralizedMultiPolygon (tolerance, simplifier);
		}
		public DMultiPolygon CreateGeneralizedMultiPolygon (double tolerance, IGeometrySimplifier simplifier) {
			bool isEq = false;
			IntelligentArrayList<DSinglePolygon> polys = new (Polygons.Length);
			foreach (DSinglePolygon single in Polygons) {
				DGeometry density = single.CreateGeneralized (tolerance, simplifier);
				if (density != single) {
					isEq = true;
				}
				if (density != null) {
					if (density is DSinglePolygon singleDense) {
						polys.Add (singleDense);
					} else if (density is DMultiPolygon multiDense) {
						polys.AddRange (multiDense.Polygons);
					}
				}
			}

			if (isEq) {
				if (polys.Count > 0) {
					// Generalizing can make parts overlap or cross, so the result is validated
					// again.
					return new DMultiPolygon (polys.MoveOrCopyToImmutable (), SpatRef, IsZAware).GetValidMultiPolygon (null);
				} else {
					return null;
				}
			} else {
				return this;
			}
		}
		public override DGeometry CreateFiltered (IVertexFilter filter, List<ProblemPosition> problems) {
			return CreateFilteredMultiPolygon (filter, problems);
		}
		public DMultiPolygon CreateFilteredMultiPolygon (IVertexFilter filter, List<ProblemPosition> problems) {
			bool isEq = false;
			IntelligentArrayList<DSinglePolygon> polys = new (Polygons.Length);
			foreach (DSinglePolygon single in Polygons) {
				DGeometry density = single.CreateFiltered (filter, problems);
				if (density != single) {
					isEq = true;
				}
				if (density != null) {
					if (density is DSinglePolygon singleDense) {
						polys.Add (singleDense);
					} else if (density is DMultiPolygon multiDense) {
						polys.AddRange (multiDense.Polygons);
					}
				}
			}

			if (isEq) {
				if (polys.Count > 0) {
					return new DMultiPolygon (polys.MoveOrCopyToImmutable (), SpatRef, IsZAware);
				} else {
					return null;
				}
			} else {
				return this;
			}
		}

		public DMultiPolygon AddPoint (DVector3 point, VertexId index) {
			List<DSinglePolygon> builder = new List<DSinglePolygon> ();
			// Interior id -1 adds to the exterior ring of the addressed part; otherwise to that
			// inner ring. Other parts are reused as they are.
			if (index.interiorId == -1) {
				for (int i = 0; i < Polygons.Length; i++) {
					if (i == index.exteriorId) {
						builder.Add (Polygons [i].AddPointToExteriorRing (point, index.vertexId));
					} else {
						builder.Add (Polygons [i]);
					}
				}
			} else {
				for (int i = 0; i < Polygons.Length; i++) {
					if (i == index.exteriorId) {
						DSinglePolygon poly = Polygons [i];
						ImmutableArray<DRing> inRings;
						if (poly.InRings.Length > 0) {
							ImmutableArrayFixedSizeBuilder<DRing> build = new (poly.InRings.Length);
							for (int j = 0; j < build.Length; j++) {
								if (j == index.interiorId) {
									build [j] = poly.InRings [j].AddPointToRing (point, index.vertexId);
								} else {
									build [j] = poly.InRings [j];
								}
							}
							inRings = build.MoveToImmutable ();
						} else {
							inRings = ImmutableArray<DRing>.Empty;
						}
						// Rebuilt from the same exterior ring and the new inner ring list.
						DSinglePolygon single = new DSinglePolygon (poly.ExRing, inRings);
						builder.Add (single);
					} else {
						builder.Add (Polygons [i]);
					}
				}
			}
			return new DMultiPolygon (builder.ToImmutableArray (), SpatRef);
		}
		public DMultiPolygon RemovePoint (VertexId index) {
			List<DSinglePolygon> builder = new List<DSinglePolygon> ();
			if (index.interiorId == -1) {
				for (int i = 0; i < Polygons.Length; i++) {
					if (i == index.exteriorId) {
						builder.Add (Polygons [i].RemovePointFromExteriorRing (index.vertexId));
					} else {
						builder.Add (Polygons [i]);
					}
				}
			} else {
				for (int i = 0; i < Polygons.Length; i++) {
					if (i == index.exteriorId) {
						DSinglePolygon poly = Polygons [i];
						ImmutableArray < DRing > inRings;
						if (poly.InRings.Length > 0) {
							ImmutableArrayFixedSizeBuilder<DRing> build = new (poly.InRings.Length);
							for (int j = 0; j < build.Length; j++) {
								if (j == index.interiorId) {
									build [j] = poly.InRings [j].RemovePointFromRing (index.vertexId);
								} else {
									build [j] = poly.InRings [j];
								}
							}
							inRings = build.MoveToImmutable ();
						} else {
							inRings = ImmutableArray<DRing>.Empty;
						}
						DSinglePolygon single = new DSinglePolygon (poly.ExRing, inRings);
						builder.Add (single);
					} else {
						builder.Add (Polygons [i]);
					}
				}
			}
			return new DMultiPolygon (builder.ToImmutableArray (), SpatRef);
		}
		public DMultiPolygon CreateSmoothedVersion (double tolerance) {
			List<DSinglePolygon> builder = new ();
			foreach (DSinglePolygon poly in Polygons) {
				// Smoothed rings that DRing.Create rejects are dropped; a dropped exterior ring
				// drops its whole part with its holes.
				DRing exRing = DRing.Create ([.. LineInterpolationHelpers.DoSmoothing (Precision, poly.ExRing.Points, tolerance)], poly.SpatRef);
				if (exRing != null) {
					List<DRing> inRings = new ();
					foreach (DRing ring in poly.InRings) {
						DRing newRing = DRing.Create ([.. LineInterpolationHelpers.DoSmoothing (Precision, ring.Points, tolerance)], ring.SpatRef);
						if (newRing != null) {
							inRings.Add (newRing);
						}
					}
					builder.Add (new DSinglePolygon (exRing, [.. inRings]));
				}
			}
			// Smoothing can create crossings, so the result is validated; null when no part is
			// left.
			return builder.Count > 0 ? new DMultiPolygon ([..builder], SpatRef).GetValidMultiPolygon (null) : null;
		}

		public DMultiPolygonBuilder CreateMultiPolygonBuilder () {
			return new DMultiPolygonBuilder (this);
		}
		public override DGeometryBuilder CreateBuilder () {
			return CreateMultiPolygonBuilder ();
		}
		

		public override IAddMissingVertices PrepareMissingVertices () {
			return new MultiPolygonMissingVertices(this);
		}
		#endregion
		#endregion

		#region Helpers
#if PRETTYXML_API // remnant of the former string-conversion API (ToPlainText/PrettyXml overrides that DGeometry no longer declares); nothing calls it
		#region String Conversion
		#region plain text conversion
		public override string ToPlainText (StringType stringType) {
			bool isShortEventually = isShort (stringType);

			if (Polygons == null)
				return string.Format ("MULTIPOLYGON");
			// In short form, above ToStringMaxMultiParts parts only counts are printed.
			if (isShortEventually && Polygons.Length > ToStringMaxMultiParts)
				return string.Format ("MULTIPOLYGON ({0} polygons, {1} points)", Polygons.Length, getPointCnt (true));
			string sRet = "MULTIPOLYGON (";
			string[] parts = new string [Polygons.Length];
			for (int p = 0; p < parts.Length; p++) {
				parts [p] = Polygons [p].ToPlainText (stringType);
			}
			sRet += string.Join (", ", parts);
			sRet += ")";
			return sRet;
		}

        #endregion

        #region pretty xml conversion

		public override void GetPrettyXmlStrings (List<PrettyXmlString> prettyXmlStrings, StringType stringType, string firstPointInfo = null) {
			bool isShortEventually = isShort (stringType);
			PrettyXmlString prettyXmlString = new ( "MULTIPOLYGON (");
			if (Polygons != null) {
				if (!isShortEventually || Polygons.Length <= ToStringMaxMultiParts) {
					for (int p = 0; p < Polygons.Length; p++) {
						if (p > 0) prettyXmlString.entry += ", ";
						Polygons [p].GetPrettyXmlStrings (prettyXmlStrings, stringType);
					}
				} else {
					prettyXmlString.entry += string.Format ("{0} polygons, {1} points", Polygons.Length, getPointCnt (true));
				}
			}
			prettyXmlString.entry += ")";
			prettyXmlStrings.Add (prettyXmlString);
		}
		#endregion

		#endregion
#endif

		#endregion

		#region Converters

		#region Y GeometryConversions
		public override int GetWkbSize (WkbStyle style, int srid) {
			// Four extra bytes hold the part count written by WriteWkbBytes; each part is written
			// with srid 0 so only the outer header carries it.
			int size = GetWkbHeaderSize (style, srid) + 4;
			foreach (DSinglePolygon single in Polygons) {
				size += single.GetWkbSize (style, 0);
			}
			return size;
		}

		public override void WriteWkbBytes (WriteBuffer writeBuffer, WkbStyle style, int srid) {
			WriteWkbHeaderBytes (writeBuffer, style, srid, WkbIdentifier.MultiPolygon);
			// Must match GetWkbSize byte for byte: header, Int32 count, then parts in the same
			// order.
			writeBuffer.WriteInt32 (Polygons.Length);
			foreach (DSinglePolygon single in Polygons) {
				single.WriteWkbBytes (writeBuffer, style, 0);
			}
		}

		/// <summary>
		///  Throws a Exception if a Point is intended to be converted into another geometry type (and throwException = true).
		/// </summary>
		/// <param name="multiSingleOnly">if true allows only multipart geometries converted into single part geometries.</param>
		/// <param name="throwException">An Exception will be thrown instead of returning null if any problem occurs.</param>
		/// <returns></returns>
		public override DPoint ToPoint (bool multiSingleOnly, bool throwException) {
			if (throwException) {
				throw new Exception ("Cannot convert MultiPolygon to Point.");
			}
			return null;
		}
		/// <summary>
		///  Throws a Exception if a MultiPolygon is intended to be converted into a multi point and subclasses are not allowed.
		/// </summary>
		/// <param name="multiSingleOnly">if true allows only multipart geometries converted into single part geometries (MultiPoint to Point, Polyline to Line, MultiPolygon to SinglePolygon, MultiPatch to Patch).</param>
		/// <param name="throwException">if true An Exception will be thrown instead of returning null if any (automatic) problem occurs.</param>
		/// <returns></returns>
		public override DMultiPoint ToMultiPoint (bool multiSingleOnly, bool throwException) {
			if (multiSingleOnly) {
				if (throwException) {
					throw new Exception ("Cannot convert MultiPolygon to MultiPoint (Only MultiSingle Conversion was allowed).");
				} else {
					return null;
				}
			}
			// One part without holes converts directly from its exterior ring.
			if (Polygons.Length == 1 && Polygons [0].InRings.Length == 0) {
				return new DMultiPoint (Polygons [0].ExRing);
			}
			IntelligentArrayList<DVector2> ptsb = new (PointCount);
			foreach (DSinglePolygon single in Polygons) {
				ptsb.AddRange (single.ExRing.Points);
				foreach(DRing ring in single.InRings) {
					ptsb.AddRange (ring.Points);
				}
			}
			ImmutableArray<DVector2> pts = ptsb.MoveOrCopyToImmutable ();
			ImmutableArray<double> zs;
			if (IsZAware) {
				// Heights are gathered in the same ring order as the points so each height lines
				// up with its point.
				IntelligentArrayList<double> hsb = new (ptsb.Count);
				foreach (DSinglePolygon single in Polygons) {
					hsb.AddRange (single.ExRing.PointHeights);
					foreach (DRing ring in single.InRings) {
						hsb.AddRange (ring.PointHeights);
					}
				}
				zs = hsb.MoveOrCopyToImmutable ();
			} else {
				zs = default;
			}
			return new DMultiPoint (pts, zs, SpatRef);
		}

		/// <summary>
		///  Throws a Exception if a Line is intended to be converted into another geometry type (and throwException = true).
		/// </summary>
		/// <param name="multiSingleOnly">if true allows only multipart geometries converted into single part geometries.</param>
		/// <param name="throwException">An Exception will be thrown instead of returning null if any problem occurs.</param>
		/// <returns></returns>
		public override DLine ToLine (bool multiSingleOnly, bool throwException) {
			if (multiSingleOnly) {
				if (throwException) {
					throw new Exception ("Cannot convert MultiPolygon to Line (Only MultiSingle Conversion was allowed).");
				} else {
					return null;
				}
			}
			if (Polygons.Length == 1 && Polygons [0].InRings.Length == 0) {
				return new DLine (Polygons [0].ExRing);
			}
			if (throwException) {
				throw new Exception ("Cannot convert MultiPolygon consisting of more than one ring to Line.");
			}
			return null;
		}

		/// <summary>
		///  Throws a Exception if a MultiPolygon is intended to be converted into a polyline and subclasses are not allowed.
		/// </summary>
		/// <param name="multiSingleOnly">if true allows only multipart geometries converted into single part geometries (MultiPoint to Point, Polyline to Line, MultiPolygon to SinglePolygon, MultiPatch to Patch).</param>
		/// <param name="throwException">if true An Exception will be thrown instead of returning null if any (automatic) problem occurs.</param>
		/// <returns></returns>
		public override DPolyline ToPolyline (bool multiSingleOnly, bool throwException) {
			if (multiSingleOnly) {
				if (throwException) {
					throw new Exception ("Cannot convert MultiPolygon to Polyline (Only MultiSingle Conversion was allowed).");
				} else {
					return null;
				}
			}
			List<DLine> lines = new ();
			foreach (DSinglePolygon single in Polygons) {
				lines.Add (new DLine (single.ExRing));
				foreach (DRing ring in single.InRings) {
					lines.Add (new DLine (ring));
				}
			}
			return new DPolyline (lines.ToImmutableArray (), SpatRef);
		}

		/// <summary>
		///  Throws a Exception if a Polygon is intended to be converted into another geometry type (and throwException = true).
		/// </summary>
		/// <param name="multiSingleOnly">if true allows only multipart geometries converted into single part geometries.</param>
		/// <param name="throwException">An Exception will be thrown instead of returning null if any problem occurs.</param>
		/// <returns></returns>
		public override DRing ToRing (bool multiSingleOnly, bool throwException) {
			if (multiSingleOnly) {
				if (throwException) {
					throw new Exception ("Cannot convert MultiPolygon to Ring (Only MultiSingle Conversion was allowed).");
				} else {
					return null;
				}
			}
			if (Polygons.Length == 1 && Polygons [0].InRings.Length == 0) {
				return Polygons [0].ExRing;
			}
			if (throwException) {
				throw new Exception ("Cannot convert MultiPolygon consisting of more than one ring to Ring.");
			}
			return null;
		}

		/// <summary>
		///  Throws a Exception if a MultiPolygon is intended to be converted into a polygon and subclasses are not allowed.
		/// </summary>
		/// <param name="multiSingleOnly">if true allows only multipart geometries converted into single part geometries (MultiPoint to Point, Polyline to Line, MultiPolygon to SinglePolygon, MultiPatch to Patch).</param>
		/// <param name="throwException">if true An Exception will be thrown instead of returning null if any (automatic) problem occurs.</param>
		/// <returns></returns>
		public override DSinglePolygon ToSinglePolygon (bool multiSingleOnly, bool throwException) {
			// Converts whenever there is exactly one part, no matter what multiSingleOnly is.
			if (Polygons.Length == 1) {
				return Polygons [0];
			}
			if (throwException) {
				throw new Exception ("Cannot convert MultiPolygon consisting of more than one polygon to SinglePolygon.");
			}
			return null;
		}

		/// <summary>
		///  Throws a Exception if a Point is intended to be converted into another geometry type (and throwException = true).
		/// </summary>
		/// <param name="multiSingleOnly">if true allows only multipart geometries converted into single part geometries.</param>
		/// <param name="throwException">An Exception will be thrown instead of returning null if any problem occurs.</param>
		/// <returns></returns>
		public override DMultiPolygon ToMultiPolygon (bool multiSingleOnly, bool throwException) {
			return this;
		}

		/// <summary>
		///  Throws a Exception if a MultiPolygon is intended to be converted into an Envelope (and subclasses are not allowed).
		/// </summary>
		/// <param name="multiSingleOnly">if true allows only multipart geometries converted into single part geometries.</param>
		/// <param name="throwException">if true An Exception will be thrown instead of returning null if any (automatic) problem occurs.</param>
		/// <returns></returns>
		public override DEnvelope ToEnvelope (bool multiSingleOnly, bool throwException) {
			if (multiSingleOnly) {
				if (throwException) {
					throw new Exception ("Cannot convert MultiPolygon to Envelope (Only MultiSingle Conversion was allowed).");
				} else {
					return null;
				}
			}
			return GetEnvelope ();
		}

		/// <summary>
		///  Throws a Exception if a Point is intended to be converted into another geometry type (and throwException = true).
		/// </summary>
		/// <param name="multiSingleOnly">if true allows only multipart geometries converted into single part geometries.</param>
		/// <param name="throwException">An Exception will be thrown instead of returning null if any problem occurs.</param>
		/// <returns></returns>
		public override DMultiPatch ToMultiPatch (bool multiSingleOnly, bool throwException) {
			if (throwException) {
				throw new Exception ("Cannot convert MultiPolygon to MultiPatch.");
			}
			return null;
		}

		/// <summary>
		///  Converts this geometry to a geometry collection.
		/// </summary>
		/// <param name="multiSingleOnly">if true allows only multipart geometries converted into single part geometries.</param>
		/// <param name="throwException">An Exception will be thrown instead of returning null if any problem occurs.</param>
		/// <returns></returns>
		public override DGeometryCollection ToGeometryCollection (bool multiSingleOnly, bool throwException) {
			return new DGeometryCollection (this);
		}

		/// <summary>
		/// Converts this geometry to a MultiPolygon.
		/// </summary>
		/// <returns></returns>
		public override DMultiPolygon GetPolygonComponents () {
			return this;
		}
		#endregion

		#region equal operations
		public override bool IsSame (DGeometry other) {
			return other is DMultiPolygon polys && IsSameMultiPolygon (polys);
		}
		public bool IsSameMultiPolygon (DMultiPolygon other) {
			if (other == this)
				return true;
			if (other == null)
				return false;
			// Cheap count checks on parts, rings and points run for all parts before the costlier
			// ring comparisons; parts are compared by position, so the same parts in another order
			// are not the same.
			if (Polygons.Length != other.Polygons.Length)
				return false;
			for (int i = 0; i < Polygons.Length; i++) {
				if (Polygons [i].ExRing.Points.Length != other.Polygons [i].ExRing.Points.Length) {
					return false;
				}
				if (Polygons [i].InRings.Length != other.Polygons [i].InRings.Length) {
					return false;
				}
				for (int j = 0; j < Polygons [i].InRings.Length; j++) {
					if (Polygons [i].InRings [j].Points.Length != other.Polygons [i].InRings [j].Points.Length) {
						return false;
					}
				}
			}
			for (int i = 0; i < Polygons.Length; i++) {
				if (!Polygons [i].ExRing.IsSameRing (other.Polygons [i].ExRing))
					return false;

				for (int j = 0; j < Polygons [i].InRings.Length; j++) {
					if (!Polygons [i].InRings [j].IsSameRing (other.Polygons [i].InRings [j]))
						return false;
				}
			}
			return true;
		}
		#endregion
		#endregion
	}
}
