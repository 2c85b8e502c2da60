/*
 * A polygon with one exterior ring and zero or more hole rings, immutable except for lazily filled
 * caches. Most members run the same operation on ExRing and then on each ring in InRings and
 * combine the results. Operations that derive a new geometry return this when every ring comes
 * back as the same reference, and build a new polygon otherwise. GetValid cleans each ring,
 * enforces winding order and checks how holes relate to the exterior and to each other. When it
 * finds a structural problem it rebuilds through DMultiPolygon and GeometryOperator, and stores
 * the outcome in cachedValidPolygon, which IsValid and IsConfirmedValid then compare by reference.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector.GeometryConverters;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Vector;

public sealed partial class DSinglePolygon : DGeometry, IComputeAxisAlignedLineCuts
{
	/// <summary>
	/// Three states: null means validity has not been computed yet; a Value equal to this means the
	/// polygon is valid as it is; any other Value, including null for a polygon that cannot be
	/// repaired, is the repaired replacement.
	/// </summary>
	private Cached<DGeometry> cachedValidPolygon;

	/// <summary>
	/// Filled on the first read of RotatedLabelPoint and never cleared; this is safe because the
	/// rings are readonly.
	/// </summary>
	private Cached<(DVector2 fixPoint, float deviation, DVector2 points)> cachedRotatedLabelPoint;

	/// <summary>
	/// Only used when the polygon has holes, because hole-free polygons take the label point from
	/// the exterior ring. Derived polygons whose coordinates do not move pass it on through the
	/// private constructor.
	/// </summary>
	public Cached<(DVector2 points, DVector2 extremeCorner)> CachedLabelPoint { get; private set; }

	public readonly DRing ExRing;

	public readonly ImmutableArray<DRing> InRings;

	public DSinglePolygon(Extent extent, ISpatRef spatRef)
		: base(spatRef, zAware: false)
	{
		// An empty extent has no corners to form a ring from, so construction fails instead of
		// producing a polygon without an exterior.
		if (!extent.isEmpty)
		{
			ExRing = new DRing(extent.getRingVectors(), spatRef);
			InRings = ImmutableArray<DRing>.Empty;
			return;
		}
		throw new Exception("Cannot create empty polygon.");
	}

	public DSinglePolygon(ImmutableArray<DVector2> _vecs, ISpatRef spatRef)
		: base(spatRef, zAware: false)
	{
		ExRing = new DRing(_vecs, spatRef);
		InRings = ImmutableArray<DRing>.Empty;
	}

	public DSinglePolygon(DRing _exRing)
		: base(_exRing.SpatRef, _exRing.IsZAware)
	{
		ExRing = _exRing;
		InRings = ImmutableArray<DRing>.Empty;
	}

	public DSinglePolygon(DRing _exRing, ImmutableArray<DRing> _inRings)
		: base(_exRing.SpatRef, _exRing.IsZAware)
	{
		ExRing = _exRing;
		// Both a default ImmutableArray and a zero-length one are stored as Empty, so the rest of
		// the class can read InRings.Length and enumerate InRings without checking for default.
		if (_inRings.IsNotDefault() && _inRings.Length > 0)
		{
			InRings = _inRings;
		}
		else
		{
			InRings = ImmutableArray<DRing>.Empty;
		}
	}

	/// <summary>
	/// Lets derived copies with the same coordinates keep an already computed label position
	/// instead of running ComputeLabelPosition again.
	/// </summary>
	private DSinglePolygon(DRing _exRing, ImmutableArray<DRing> _inRings, Cached<(DVector2 points, DVector2 extremeCorner)> cachedLabelPoint)
		: this(_exRing, _inRings)
	{
		CachedLabelPoint = cachedLabelPoint;
	}

	public override bool IsValid()
	{
		// GetValid returns this only when no repair was needed, so a reference check is enough.
		// Calling it may run the full validation and fill the cache.
		return ReferenceEquals(GetValid(), this);
	}

	public override bool IsConfirmedValid()
	{
		// Unlike IsValid this never triggers validation: it answers false until some call has
		// cached this object as its own valid form.
		if (cachedValidPolygon != null)
		{
			return ReferenceEquals(cachedValidPolygon.Value, this);
		}
		return false;
	}

	public override void SetIsValid()
	{
		// Marks the polygon and all its rings as valid without checking them, so a later GetValid
		// returns this immediately from the cache.
		cachedValidPolygon = new Cached<DGeometry>(this);
		ExRing.SetIsValid();
		ImmutableArray<DRing>.Enumerator enumerator = InRings.GetEnumerator();
		while (enumerator.MoveNext())
		{
			DRing inRing = enumerator.Current;
			inRing.SetIsValid();
		}
	}

	public override DGeometry GetWindingOrderChecked()
	{
		return GetWindingOrderCheckedSinglePolygon();
	}

	public DSinglePolygon GetWindingOrderCheckedSinglePolygon()
	{
		// A polygon already cached as valid has passed the winding check, so it is returned
		// without looking at the rings again.
		if (cachedValidPolygon != null && ReferenceEquals(cachedValidPolygon.Value, this))
		{
			return this;
		}
		ImmutableArrayFixedSizeBuilder<DRing> inRingsBuilder = null;
		DRing checkedExRing = getWindingOrderCheckedRing(ExRing, inner: false, null);
		// If the exterior was reversed, a new polygon is needed anyway, so the hole builder is
		// created up front and every hole is written into it by the loop below.
		if (!ReferenceEquals(checkedExRing, ExRing))
		{
			inRingsBuilder = new ImmutableArrayFixedSizeBuilder<DRing>(InRings.Length);
		}
		for (int i = 0; i < InRings.Length; i++)
		{
			DRing checkedInRing = getWindingOrderCheckedRing(InRings[i], inner: true, null);
			// Otherwise the builder is created only at the first reversed hole, and the holes
			// before it, which were unchanged, are copied in. For example, if hole 2 of 3 is
			// reversed, slots 0 and 1 are copied, then slots 2 and 3 are written in the loop.
			if (!ReferenceEquals(checkedInRing, InRings[i]) && inRingsBuilder == null)
			{
				inRingsBuilder = new ImmutableArrayFixedSizeBuilder<DRing>(InRings.Length);
				for (int j = 0; j < i; j++)
				{
					inRingsBuilder[j] = InRings[j];
				}
			}
			if (inRingsBuilder != null)
			{
				inRingsBuilder[i] = checkedInRing;
			}
		}
		if (inRingsBuilder != null)
		{
			return new DSinglePolygon(checkedExRing, inRingsBuilder.MoveToImmutable());
		}
		return this;
	}

	private static DRing getWindingOrderCheckedRing(DRing ring, bool inner, List<ProblemPosition> problems)
	{
		// Exterior rings must have positive area and holes negative. For example, an exterior with
		// Area -12 has inner false and Area < 0 true, which differ, so the ring is reversed; a
		// hole with Area -5 is kept. A ring with zero area has no orientation and is never
		// reversed.
		if (ring.Area != 0.0 && ((ring.Area < 0.0) != inner))
		{
			problems?.Add(new ProblemPosition(GeometryProblem.WindingOrder, ring.StartPoint));
			return ring.getReversedRing();
		}
		return ring;
	}

	public override DGeometry GetValid(List<ProblemPosition> problems, bool unmodifiedIsValid = false)
	{
		// Recomputes when nothing is cached, or when the caller wants problems and the cached
		// result is a repair, because the problem list has to be rebuilt. A cached result of this
		// has no problems to report.
		if (cachedValidPolygon == null || (problems != null && !ReferenceEquals(cachedValidPolygon.Value, this)))
		{
			bool needsReconstruct = false;
			// Intersection and structure findings go into this side list first and reach the
			// caller only if the rebuild actually changes the geometry; ring-level findings are
			// written to problems directly.
			List<ProblemPosition> possibleProblems = ((problems != null) ? new List<ProblemPosition>() : null);
			DRing cleanedRing = getCleanedRing(ExRing, inner: false, unmodifiedIsValid, ref needsReconstruct, problems, possibleProblems);
			// Without a usable exterior there is no polygon, so null is cached as the valid form.
			if (cleanedRing == null)
			{
				cachedValidPolygon = new Cached<DGeometry>(null);
			}
			else
			{
				bool ringsUnchanged = true;
				ImmutableArray<DRing> inRings = InRings;
				if (InRings.Length > 0)
				{
					List<DRing> cleanedInRings = null;
					for (int index = 0; index < InRings.Length; index++)
					{
						DRing dRing = InRings[index];
						DRing cleanedInRing = getCleanedRing(dRing, inner: true, unmodifiedIsValid, ref needsReconstruct, problems, possibleProblems);
						// Once one hole differs from its original, ringsUnchanged stays false. The
						// list is then started by copying the earlier unchanged holes, and every
						// later hole is appended. Holes that cleaned to null are left out.
						ringsUnchanged &= ReferenceEquals(cleanedInRing, dRing);
						if (!ringsUnchanged)
						{
							if (cleanedInRings == null)
							{
								cleanedInRings = new List<DRing>(InRings.Length);
								for (int i = 0; i < index; i++)
								{
									cleanedInRings.Add(InRings[i]);
								}
							}
							if (cleanedInRing != null)
							{
								cleanedInRings.Add(cleanedInRing);
							}
						}
					}
					if (!ringsUnchanged)
					{
						inRings = ImmutableArray.ToImmutableArray(cleanedInRings);
					}
				}
				ringsUnchanged &= ReferenceEquals(cleanedRing, ExRing);
				// With unmodifiedIsValid, rings that came back untouched are trusted as they are,
				// and the hole-containment checks below are skipped.
				if (unmodifiedIsValid && ringsUnchanged)
				{
					cachedValidPolygon = new Cached<DGeometry>(this);
					return this;
				}
				DSinglePolygon dSinglePolygon = (ringsUnchanged ? this : new DSinglePolygon(cleanedRing, inRings));
				// The structural checks run when no rebuild has been requested yet, or when
				// problems are being collected, because then every finding should be listed
				// instead of stopping at the first one.
				if (!needsReconstruct || possibleProblems != null)
				{
					if (dSinglePolygon.InRings.Length > 0)
					{
						for (int j = 0; j < dSinglePolygon.InRings.Length; j++)
						{
							// A hole that crosses the exterior forces a rebuild. Without a problem
							// list the first hit ends the search: the inner break leaves the hole
							// loop, and the check after the pair loop leaves the outer loop.
							if (SplitInfo.HasIntersections(dSinglePolygon.InRings[j], dSinglePolygon.ExRing, possibleProblems, GeometryProblem.RingIntersection))
							{
								needsReconstruct = true;
								if (possibleProblems == null)
								{
									break;
								}
							}
							else if (!dSinglePolygon.ExRing.IsInside(dSinglePolygon.InRings[j].Points[0], true))
							{
								needsReconstruct = true;
								if (possibleProblems == null)
								{
									break;
								}
								possibleProblems.Add(new ProblemPosition(GeometryProblem.RingStructure, dSinglePolygon.InRings[j].Points[0]));
							}
							// Each pair of holes is checked once (k > j). Two holes may neither
							// cross each other nor lie one inside the other; the containment test
							// is made in both directions using each ring's first point.
							for (int k = j + 1; k < dSinglePolygon.InRings.Length; k++)
							{
								if (SplitInfo.HasIntersections(dSinglePolygon.InRings[j], dSinglePolygon.InRings[k], possibleProblems, GeometryProblem.RingIntersection))
								{
									needsReconstruct = true;
									if (possibleProblems == null)
									{
										break;
									}
									continue;
								}
								if (dSinglePolygon.InRings[j].IsInside(dSinglePolygon.InRings[k].Points[0], true))
								{
									needsReconstruct = true;
									if (possibleProblems == null)
									{
										break;
									}
									possibleProblems.Add(new ProblemPosition(GeometryProblem.RingStructure, dSinglePolygon.InRings[k].Points[0]));
								}
								if (dSinglePolygon.InRings[k].IsInside(dSinglePolygon.InRings[j].Points[0], true))
								{
									needsReconstruct = true;
									if (possibleProblems == null)
									{
										break;
									}
									possibleProblems.Add(new ProblemPosition(GeometryProblem.RingStructure, dSinglePolygon.InRings[j].Points[0]));
								}
							}
							if (needsReconstruct && possibleProblems == null)
							{
								break;
							}
						}
					}
				}
				if (needsReconstruct)
				{
					// The rebuild works on multipolygons because repairing a crossing or a
					// misplaced hole can split the area into several parts.
					DMultiPolygon dMultiPolygon = new DMultiPolygon(dSinglePolygon);
					DMultiPolygon validMultiPolygon = GeometryOperator.MakeValidAndCleanedPolygon(dMultiPolygon);
					// A reference-equal result means the rebuild changed nothing, so the side
					// findings did not lead to a change and are not reported.
					if (problems != null && !ReferenceEquals(dMultiPolygon, validMultiPolygon))
					{
						problems.AddRange(possibleProblems);
					}
					if (validMultiPolygon == null)
					{
						cachedValidPolygon = new Cached<DGeometry>(null);
					}
					else if (validMultiPolygon.Polygons.Length == 1)
					{
						// A repair that yields one part is unwrapped, so callers get a
						// DSinglePolygon back where possible.
						cachedValidPolygon = new Cached<DGeometry>(validMultiPolygon.Polygons[0]);
					}
					else
					{
						cachedValidPolygon = new Cached<DGeometry>(validMultiPolygon);
					}
				}
				else
				{
					// The same cache object is stored in both this and the cleaned polygon, so the
					// cleaned copy reports IsConfirmedValid and its own GetValid returns at once.
					cachedValidPolygon = (dSinglePolygon.cachedValidPolygon = new Cached<DGeometry>(dSinglePolygon));
				}
			}
		}
		return cachedValidPolygon.Value;
	}

	public override DGeometry GetFixed(List<ProblemPosition> problems)
	{
		// Repair is delegated to the multipolygon code; a result with one polygon is unwrapped,
		// while null or several parts are returned as they are.
		DMultiPolygon dMultiPolygon = new DMultiPolygon(this).GetFixedMultiPolygon(problems);
		if (dMultiPolygon != null && dMultiPolygon.Polygons.Length == 1)
		{
			return dMultiPolygon.Polygons[0];
		}
		return dMultiPolygon;
	}

	private static DRing getCleanedRing(DRing ring, bool inner, bool unmodifiedIsValid, ref bool needsReconstruct, List<ProblemPosition> problems, List<ProblemPosition> possibleProblems)
	{
		DRing validRing = ring.GetValidRing(problems);
		// With unmodifiedIsValid, a ring that GetValidRing leaves untouched skips sliver removal,
		// the self-intersection test and the winding check.
		if (unmodifiedIsValid && ReferenceEquals(validRing, ring))
		{
			return ring;
		}
		if (validRing == null)
		{
			return null;
		}
		ImmutableArray<DVector2> immutableArray = ring.Precision.RemoveSliversFromRing(validRing.Points, validRing.PointHeights, out var pointHeights, problems);
		// ImmutableArray equality compares the underlying arrays by reference, so the ring is only
		// recreated when sliver removal produced a new point array.
		if (immutableArray != validRing.Points)
		{
			validRing = DRing.Create(immutableArray, pointHeights, validRing.SpatRef);
		}
		// DRing.Create can return null when too few points remain after slivers are removed; the
		// ring is then reported as degenerated and dropped.
		if (validRing == null)
		{
			problems?.Add(new ProblemPosition(GeometryProblem.Degenerated, ring.StartPoint));
			return null;
		}
		// A self-intersecting ring will be repaired by the rebuild step. When no problems are
		// collected the winding check is skipped, because the rebuild replaces the ring anyway.
		if (SplitInfo.HasSelfIntersections(validRing, possibleProblems, GeometryProblem.SelfIntersection))
		{
			needsReconstruct = true;
			if (problems == null)
			{
				return validRing;
			}
		}
		// Runs last so that it checks the orientation of the final, cleaned point sequence.
		validRing = getWindingOrderCheckedRing(validRing, inner, problems);
		return validRing;
	}

	public double TotalLength
	{
		get
		{
			double totalLength = 0.0;
			totalLength += ExRing.Length;
			ImmutableArray<DRing> inRings = InRings;
			foreach (DRing dRing in inRings)
			{
				totalLength += dRing.Length;
			}
			return totalLength;
		}
	}

	public double Area
	{
		get
		{
			// When the rings follow the winding that getWindingOrderCheckedRing enforces, holes
			// have negative area and adding them subtracts them. For example, an exterior of 100
			// with a hole of -20 gives 80.
			double area = ExRing.Area;
			ImmutableArray<DRing> inRings = InRings;
			foreach (DRing dRing in inRings)
			{
				area += dRing.Area;
			}
			return area;
		}
	}

	public override double MinZ
	{
		get
		{
			double value = ExRing.MinZ;
			ImmutableArray<DRing> inRings = InRings;
			foreach (DRing dRing in inRings)
			{
				value = Math.Min(value, dRing.MinZ);
			}
			return value;
		}
	}

	public override double MaxZ
	{
		get
		{
			double value = ExRing.MaxZ;
			ImmutableArray<DRing> inRings = InRings;
			foreach (DRing dRing in inRings)
			{
				value = Math.Max(value, dRing.MaxZ);
			}
			return value;
		}
	}

	public override double MinHeight
	{
		get
		{
			if (IsZAware)
			{
				return MinZ;
			}
			// A polygon without heights returns the largest double here, which no real height can
			// exceed, so it never becomes the smaller value in a minimum.
			return double.MaxValue;
		}
	}

	public override double MaxHeight
	{
		get
		{
			if (IsZAware)
			{
				return MaxZ;
			}
			// The mirror sentinel of MinHeight: the smallest double never becomes the larger value
			// in a maximum.
			return double.MinValue;
		}
	}

	public override DBoundingBox GetBoundingBox()
	{
		Extent extent = Extent;
		return new DBoundingBox(in extent, MinZ, MaxZ);
	}

	public override Extent Extent => ExRing.Extent;

	public (DVector2 points, DVector2 extremeCorner) LabelPoint
	{
		get
		{
			// Without holes the exterior ring's own label point is used. Holes can cover that
			// point, so polygons with holes compute a position that considers the whole shape.
			if (InRings.Length == 0)
			{
				return ExRing.LabelPoint;
			}
			if (CachedLabelPoint == null)
			{
				// The computation runs at most once per instance; later reads return the cached
				// tuple.
				CachedLabelPoint = (Cached<(DVector2, DVector2)>)ComputeLabelPosition.GetLabelPosition(this);
			}
			return CachedLabelPoint.Value;
		}
	}

	public (DVector2 fixPoint, float deviation, DVector2 points) RotatedLabelPoint
	{
		get
		{
			// Computed on the first read and kept for the lifetime of the instance.
			if (cachedRotatedLabelPoint == null)
			{
				cachedRotatedLabelPoint = ComputeLabelPosition.GetRotatedLabelPosition(this);
			}
			return cachedRotatedLabelPoint.Value;
		}
	}

	public override IEnumerable<DVector2> LabelPoints
	{
		get
		{
			yield return LabelPoint.points;
		}
	}

	public override IEnumerable<(DVector2, DSinglePolygon, DVector2)> EnumerateLabelPoints(bool onlyOne, double minExtentDiagLenSq)
	{
		// The label is skipped only when a positive threshold is given and the squared diagonal of
		// the extent is below it. For example, with threshold 100 a diagonal of (6,8) gives 100,
		// which is not below, so a label is yielded; (3,4) gives 25 and yields nothing. A
		// threshold of 0 or less always yields.
		if (!(minExtentDiagLenSq > 0.0) || !(Extent.Diag.LengthSq() < minExtentDiagLenSq))
		{
			(DVector2, DVector2) labelPoint = LabelPoint;
			yield return (points: labelPoint.Item1, shape: this, extremeCorner: labelPoint.Item2);
		}
	}

	public override IEnumerable<(DVector2, float, DSinglePolygon, DVector2)> EnumerateRotatedLabelPoints(bool onlyOne, double minExtentDiagLenSq)
	{
		// Same size filter as EnumerateLabelPoints, applied to the rotated label position.
		if (!(minExtentDiagLenSq > 0.0) || !(Extent.Diag.LengthSq() < minExtentDiagLenSq))
		{
			(DVector2, float, DVector2) rotatedLabelPoint = RotatedLabelPoint;
			yield return (fixPoint: rotatedLabelPoint.Item1, deviation: rotatedLabelPoint.Item2, shape: this, points: rotatedLabelPoint.Item3);
		}
	}

	public override void AddLabelParts(List<LabelGeometryPart> parts, bool onlyOneLabel)
	{
		parts.Add(new LabelGeometryPart(this, GeometryType.Polygon, true));
	}

	public override int PointCount
	{
		get
		{
			int pointCount = ExRing.Points.Length;
			ImmutableArray<DRing> inRings = InRings;
			foreach (DRing dRing in inRings)
			{
				pointCount += dRing.Points.Length;
			}
			return pointCount;
		}
	}

	/// <summary>
	/// The polygon counts as one part, whatever number of holes it has.
	/// </summary>
	public override int GeometryCount => 1;

	public int getPointCnt(bool includeInRings)
	{
		int pointCount = ExRing.Points.Length;
		if (includeInRings)
		{
			ImmutableArray<DRing> inRings = InRings;
			foreach (DRing dRing in inRings)
			{
				pointCount += dRing.Points.Length;
			}
		}
		return pointCount;
	}

	public int getSegmentCnt(bool includeInRings)
	{
		// Counts Points.Length - 1 segments per ring, so a ring storing 5 points adds 4.
		int segmentCount = ExRing.Points.Length - 1;
		if (includeInRings)
		{
			ImmutableArray<DRing> inRings = InRings;
			foreach (DRing dRing in inRings)
			{
				segmentCount += dRing.Points.Length - 1;
			}
		}
		return segmentCount;
	}

	public override IEnumerable<DVector2> OnePointPerPart
	{
		get
		{
			// The first point of the exterior ring stands for the whole polygon, because a polygon
			// has exactly one part.
			yield return ExRing.Points[0];
		}
	}

	public override IEnumerable<DVector2> AllPoints
	{
		get
		{
			// The exterior ring's points come first, then those of each hole in InRings order.
			foreach (DVector2 exRingPoint in ExRing.AllPoints)
			{
				yield return exRingPoint;
			}
			ImmutableArray<DRing> inRings = InRings;
			foreach (DRing dRing in inRings)
			{
				foreach (DVector2 inRingPoint in dRing.AllPoints)
				{
					yield return inRingPoint;
				}
			}
		}
	}

	public override IEnumerable<DVector3> AllPoints3D
	{
		get
		{
			foreach (DVector3 exRingPoint in ExRing.AllPoints3D)
			{
				yield return exRingPoint;
			}
			ImmutableArray<DRing> inRings = InRings;
			foreach (DRing dRing in inRings)
			{
				foreach (DVector3 inRingPoint in dRing.AllPoints3D)
				{
					yield return inRingPoint;
				}
			}
		}
	}

	public override IEnumerable<DPath> EnumeratePaths()
	{
		// The exterior comes first, followed by the holes in their stored order.
		yield return ExRing;
		ImmutableArray<DRing> inRings = InRings;
		foreach (DRing dRing in inRings)
		{
			yield return dRing;
		}
	}

	public override GeometryType GeoType => GeometryType.SinglePolygon;

	public double getArea(bool ignoreHoles)
	{
		if (ignoreHoles)
		{
			// ignoreHoles returns the exterior ring's area alone, so holes are not subtracted.
			return ExRing.Area;
		}
		return Area;
	}

	public bool IsInsideSimple(DVector2 test)
	{
		// A point is inside only if it lies in the exterior ring and in none of the holes. For
		// points exactly on a border, the result depends on the ring's simple test.
		if (!ExRing.IsInsideSimple(test))
		{
			return false;
		}
		ImmutableArray<DRing>.Enumerator enumerator = InRings.GetEnumerator();
		while (enumerator.MoveNext())
		{
			DRing inRing = enumerator.Current;
			if (inRing.IsInsideSimple(test))
			{
				return false;
			}
		}
		return true;
	}

	public bool IsInside(DVector2 test, bool includeBorders)
	{
		// With borders included, points within PointsIdenticalTol of any segment count as inside.
		// Without them, such points are excluded first so that a border point is never reported as
		// inside.
		if (includeBorders)
		{
			if (IsInsideSimple(test))
			{
				return true;
			}
			return IsSegmentNear(test, Precision.PointsIdenticalTol);
		}
		if (IsSegmentNear(test, Precision.PointsIdenticalTol))
		{
			return false;
		}
		return IsInsideSimple(test);
	}

	public override bool IsPointInsideSimple(DVector2 point)
	{
		return IsInsideSimple(point);
	}

	public override bool HitTest(DVector2 point, double tolerance)
	{
		if (IsInsideSimple(point))
		{
			return true;
		}
		// The tolerance is never allowed below PointsIdenticalTol, so a hit on the outline is
		// found even with a tolerance of zero.
		if (tolerance < Precision.PointsIdenticalTol)
		{
			tolerance = Precision.PointsIdenticalTol;
		}
		return IsSegmentNear(point, tolerance);
	}

	public int getCutsAtX(ref List<double> cuts, double testx)
	{
		int cutCount = ExRing.getCutsAtX(ref cuts, testx);
		// Holes are only queried when the line cuts the exterior. In a valid polygon the holes lie
		// within the exterior, so a line that misses it misses them too. All cuts are appended to
		// the same list.
		if (cutCount > 0)
		{
			ImmutableArray<DRing> inRings = InRings;
			foreach (DRing dRing in inRings)
			{
				cutCount += dRing.getCutsAtX(ref cuts, testx);
			}
		}
		return cutCount;
	}

	public int getCutsAtY(ref List<double> cuts, double testy)
	{
		int cutCount = ExRing.getCutsAtY(ref cuts, testy);
		if (cutCount > 0)
		{
			ImmutableArray<DRing> inRings = InRings;
			foreach (DRing dRing in inRings)
			{
				cutCount += dRing.getCutsAtY(ref cuts, testy);
			}
		}
		return cutCount;
	}

	public bool HasLoops(List<ProblemPosition> problems)
	{
		bool hasLoops = false;
		hasLoops |= SplitInfo.HasSelfIntersections(ExRing, problems, GeometryProblem.SelfIntersection);
		// Without a problem list the first crossing found is enough, so the method returns at
		// once. With a list, every check runs so that all positions are recorded.
		if (hasLoops && problems == null)
		{
			return true;
		}
		for (int i = 0; i < InRings.Length; i++)
		{
			hasLoops |= SplitInfo.HasSelfIntersections(InRings[i], problems, GeometryProblem.SelfIntersection);
			if (hasLoops && problems == null)
			{
				return true;
			}
			// Each hole is tested against the exterior, and each pair of holes is tested once (j >
			// i).
			hasLoops |= SplitInfo.HasIntersections(ExRing, InRings[i], problems, GeometryProblem.RingIntersection);
			if (hasLoops && problems == null)
			{
				return true;
			}
			for (int j = i + 1; j < InRings.Length; j++)
			{
				hasLoops |= SplitInfo.HasIntersections(InRings[i], InRings[j], problems, GeometryProblem.RingIntersection);
				if (hasLoops && problems == null)
				{
					return true;
				}
			}
		}
		return hasLoops;
	}

	public override DGeometry CreateAdjusted(ISpatRef spatRef, bool zAware)
	{
		return CreateAdjustedSinglePolygon(spatRef, zAware);
	}

	public DSinglePolygon CreateAdjustedSinglePolygon(ISpatRef spatRef, bool zAware)
	{
		// The polygon is reused only if the reference and Z setting already match and every ring's
		// CreateAdjustedRing returned the same object.
		bool unchanged = ReferenceEquals(spatRef, SpatRef) && zAware == IsZAware;
		ImmutableArray<DRing> inRings;
		if (InRings.Length > 0)
		{
			ImmutableArrayFixedSizeBuilder<DRing> inRingsBuilder = new ImmutableArrayFixedSizeBuilder<DRing>(InRings.Length);
			for (int i = 0; i < InRings.Length; i++)
			{
				inRingsBuilder[i] = InRings[i].CreateAdjustedRing(spatRef, zAware);
				unchanged &= ReferenceEquals(inRingsBuilder[i], InRings[i]);
			}
			inRings = inRingsBuilder.MoveToImmutable();
		}
		else
		{
			inRings = ImmutableArray<DRing>.Empty;
		}
		DRing newExRing = ExRing.CreateAdjustedRing(spatRef, zAware);
		unchanged &= ReferenceEquals(newExRing, ExRing);
		if (unchanged)
		{
			return this;
		}
		// The label cache is passed on, because adjusting the reference or the Z flag keeps the 2D
		// coordinates.
		return new DSinglePolygon(newExRing, inRings, CachedLabelPoint);
	}

	public override DGeometry CreateTransformed(ICoordTransform transform)
	{
		return CreateTransformedSinglePolygon(transform);
	}

	public DSinglePolygon CreateTransformedSinglePolygon(ICoordTransform transform, double refX = double.NaN)
	{
		if (transform == null)
		{
			return this;
		}
		_ = SpatRef;
		if (transform.SetSpatRef)
		{
			// For a geographic target, one reference X is computed from the transformed centre of
			// the exterior extent and passed to every ring, so all rings are handled with the same
			// reference value.
			if (double.IsNaN(refX) && transform.TargetSpatRef != null && transform.TargetSpatRef.IsGeographic())
			{
				refX = transform.Transform(ExRing.Extent.Center).X;
			}
			_ = transform.TargetSpatRef;
		}
		ImmutableArray<DRing> inRings;
		if (InRings.Length > 0)
		{
			ImmutableArrayFixedSizeBuilder<DRing> inRingsBuilder = new ImmutableArrayFixedSizeBuilder<DRing>(InRings.Length);
			for (int i = 0; i < InRings.Length; i++)
			{
				inRingsBuilder[i] = InRings[i].CreateTransformedRing(transform, refX);
			}
			inRings = inRingsBuilder.MoveToImmutable();
		}
		else
		{
			inRings = ImmutableArray<DRing>.Empty;
		}
		// A new polygon is always built here, even if the transform left the rings the same; the
		// label cache is not kept because the coordinates moved.
		return new DSinglePolygon(ExRing.CreateTransformedRing(transform, refX), inRings);
	}

	public override DGeometry CreateTransformed3D(ICoordTransform3D transform)
	{
		return CreateTransformed3DSinglePolygon(transform);
	}

	public DSinglePolygon CreateTransformed3DSinglePolygon(ICoordTransform3D transform, double refX = double.NaN)
	{
		if (transform == null)
		{
			return this;
		}
		_ = SpatRef;
		ImmutableArray<DRing> inRings;
		if (transform.SetSpatRef)
		{
			if (double.IsNaN(refX) && transform.TargetSpatRef != null && transform.TargetSpatRef.IsGeographic())
			{
				DVector2 center = ExRing.Extent.Center;
				// The 2D centre is lifted to Z 0 so that it can go through the 3D transform and
				// give the shared reference X.
				refX = transform.Transform3D(new DVector3(in center, 0.0)).X;
			}
			_ = transform.TargetSpatRef;
		}
		if (InRings.Length > 0)
		{
			ImmutableArrayFixedSizeBuilder<DRing> inRingsBuilder = new ImmutableArrayFixedSizeBuilder<DRing>(InRings.Length);
			for (int i = 0; i < InRings.Length; i++)
			{
				inRingsBuilder[i] = InRings[i].CreateTransformed3DRing(transform, refX);
			}
			inRings = inRingsBuilder.MoveToImmutable();
		}
		else
		{
			inRings = ImmutableArray<DRing>.Empty;
		}
		return new DSinglePolygon(ExRing.CreateTransformed3DRing(transform, refX), inRings);
	}

	public override DGeometry CreateDensified(double maxDist)
	{
		return CreateDensifiedSinglePolygon(maxDist);
	}

	public DSinglePolygon CreateDensifiedSinglePolygon(double maxDist)
	{
		DRing newExRing = ExRing.CreateDensifiedRing(maxDist);
		// A polygon whose exterior densifies to null is dropped entirely; holes that become null
		// are dropped one by one.
		if (newExRing == null)
		{
			return null;
		}
		bool changed = !ReferenceEquals(newExRing, ExRing);
		ImmutableArray<DRing> inRings;
		if (InRings.Length > 0)
		{
			IntelligentArrayList<DRing> newInRings = new IntelligentArrayList<DRing>(InRings.Length);
			ImmutableArray<DRing> inRings2 = InRings;
			foreach (DRing inRing in inRings2)
			{
				DRing newInRing = inRing.CreateDensifiedRing(maxDist);
				if (!ReferenceEquals(newInRing, inRing))
				{
					changed = true;
				}
				if (newInRing != null)
				{
					newInRings.Add(newInRing);
				}
			}
			inRings = newInRings.MoveOrCopyToImmutable();
		}
		else
		{
			inRings = ImmutableArray<DRing>.Empty;
		}
		if (changed)
		{
			// Densifying only adds vertices along existing segments, and the label cache is passed
			// on.
			return new DSinglePolygon(newExRing, inRings, CachedLabelPoint);
		}
		return this;
	}

	public override DGeometry CreateGeneralized(double tolerance, IGeometrySimplifier simplifier)
	{
		DRing newExRing = ExRing.CreateGeneralizedRing(tolerance, simplifier);
		if (newExRing == null)
		{
			return null;
		}
		bool changed = !ReferenceEquals(newExRing, ExRing);
		ImmutableArray<DRing> inRings;
		if (InRings.Length > 0)
		{
			IntelligentArrayList<DRing> newInRings = new IntelligentArrayList<DRing>(InRings.Length);
			ImmutableArray<DRing> inRings2 = InRings;
			foreach (DRing inRing in inRings2)
			{
				DRing newInRing = inRing.CreateGeneralizedRing(tolerance, simplifier);
				if (!ReferenceEquals(newInRing, inRing))
				{
					changed = true;
				}
				if (newInRing != null)
				{
					newInRings.Add(newInRing);
				}
			}
			inRings = newInRings.MoveOrCopyToImmutable();
		}
		else
		{
			inRings = ImmutableArray<DRing>.Empty;
		}
		if (changed)
		{
			// Generalizing can make rings cross or holes slip outside the exterior, so a changed
			// result goes through GetValid and may come back as a multipolygon or null.
			return new DSinglePolygon(newExRing, inRings).GetValid();
		}
		return this;
	}

	public override DGeometry CreateFiltered(IVertexFilter filter, List<ProblemPosition> problems)
	{
		DRing newExRing = ExRing.CreateFilteredRing(filter, problems);
		if (newExRing == null)
		{
			return null;
		}
		bool changed = !ReferenceEquals(newExRing, ExRing);
		ImmutableArray<DRing> inRings;
		if (InRings.Length > 0)
		{
			IntelligentArrayList<DRing> newInRings = new IntelligentArrayList<DRing>(InRings.Length);
			ImmutableArray<DRing> inRings2 = InRings;
			foreach (DRing inRing in inRings2)
			{
				DRing newInRing = inRing.CreateFilteredRing(filter, problems);
				if (!ReferenceEquals(newInRing, inRing))
				{
					changed = true;
				}
				if (newInRing != null)
				{
					newInRings.Add(newInRing);
				}
			}
			inRings = newInRings.MoveOrCopyToImmutable();
		}
		else
		{
			inRings = ImmutableArray<DRing>.Empty;
		}
		if (changed)
		{
			// Unlike the generalized result, the filtered polygon is returned without a validity
			// check.
			return new DSinglePolygon(newExRing, inRings);
		}
		return this;
	}

	public DSinglePolygon AddPointToExteriorRing(DVector3 point, int index)
	{
		// Only the exterior changes; the hole array is shared with this polygon, and the result
		// starts without any cached validity or label.
		return new DSinglePolygon(ExRing.AddPointToRing(point, index), InRings);
	}

	public DSinglePolygon RemovePointFromExteriorRing(int index)
	{
		return new DSinglePolygon(ExRing.RemovePointFromRing(index), InRings);
	}

	public DSinglePolygonBuilder CreateSinglePolygonBuilder()
	{
		return new DSinglePolygonBuilder(this);
	}

	public override DGeometryBuilder CreateBuilder()
	{
		return CreateSinglePolygonBuilder();
	}

	public override IAddMissingVertices PrepareMissingVertices()
	{
		return new SinglePolygonMissingVertices(this);
	}

	public override int GetWkbSize(WkbStyle style, int srid)
	{
		// Besides the header: a 4-byte ring count plus a 4-byte point count per ring makes 4 ×
		// (holes + 2) bytes, then 8 bytes per coordinate. For one hole, 9 points in total and 2D:
		// header + 12 + 16 × 9 = header + 156.
		return GetWkbHeaderSize(style, srid) + 4 * (InRings.Length + 2) + 8 * (IsZAware ? 3 : 2) * PointCount;
	}

	public override void WriteWkbBytes(WriteBuffer writeBuffer, WkbStyle style, int srid)
	{
		WriteWkbHeaderBytes(writeBuffer, style, srid, WkbIdentifier.Polygon);
		// The ring count includes the exterior, which is written before the holes, matching the
		// order GetWkbSize counts.
		writeBuffer.WriteInt32(InRings.Length + 1);
		ExRing.WritePointsToWkb(writeBuffer, IsZAware);
		ImmutableArray<DRing> inRings = InRings;
		foreach (DRing dRing in inRings)
		{
			dRing.WritePointsToWkb(writeBuffer, IsZAware);
		}
	}

	public override bool Snap(DVector2 pos, double maxSnapDist, bool checkLines, out DVector2 snapPos, out double snapDist)
	{
		// checkLines snaps to the nearest point on any segment; otherwise only vertices are
		// candidates.
		if (checkLines)
		{
			double nearestSegmentFactor;
			return getNearestSegment(pos, maxSnapDist, out snapPos, out snapDist, out nearestSegmentFactor).HasValue;
		}
		return getNearestVertex(pos, maxSnapDist, out snapPos, out snapDist).HasValue;
	}

	public override void AddSnapPositions(DVector2 pos, double maxSnapDist, bool allowLineSnaps, bool allowTracing, ISnapInfo snapInfo, List<SnapPosition> snapPositions)
	{
		ExRing.AddSnapPositions(pos, maxSnapDist, allowLineSnaps, allowTracing, snapInfo, snapPositions);
		ImmutableArray<DRing> inRings = InRings;
		foreach (DRing dRing in inRings)
		{
			dRing.AddSnapPositions(pos, maxSnapDist, allowLineSnaps, allowTracing, snapInfo, snapPositions);
		}
	}

	public override DLine TryGetLineFromTo(int fromSegmentId, double fromSegmentFactor, int toSegmentId, double toSegmentFactor, bool handleClosedLineAsRing = false)
	{
		return null;
	}

	public DVector3 getNearestVertex(DVector2 currentPoint)
	{
		VertexId vertexId = getNearestVertex(currentPoint, out var _, out var _);
		return getVertex3(vertexId);
	}

	public DVector3 getVertex3(VertexId vertexId)
	{
		// interiorId -1 marks the exterior ring; any other value indexes InRings.
		if (vertexId.interiorId == -1)
		{
			return ExRing.getV3(vertexId.vertexId);
		}
		return InRings[vertexId.interiorId].getV3(vertexId.vertexId);
	}

	public VertexId getNearestVertex(DVector2 pnt, out DVector2 nearestPnt, out double smallestDist)
	{
		// With no distance limit, .Value throws if no vertex was found.
		return getNearestVertex(pnt, double.MaxValue, out nearestPnt, out smallestDist).Value;
	}

	public VertexId? getNearestVertex(DVector2 pnt, double maxDist, out DVector2 nearestPnt, out double smallestDist)
	{
		nearestPnt = default(DVector2);
		// smallestDist starts at maxDist and shrinks with each closer hit, so later rings must
		// beat the best distance found so far, and their extents are screened against that tighter
		// radius.
		smallestDist = maxDist;
		VertexId? result = null;
		VertexId vertexId = default(VertexId);
		vertexId.exteriorId = -1;
		// If the point is not near the exterior's extent it cannot be near any hole, so the holes
		// are not searched either.
		if (ExRing.Extent.isPointInsideWithTolerance(in pnt, smallestDist))
		{
			vertexId.interiorId = -1;
			int? nearestVertex = ExRing.getNearestVertex(pnt, smallestDist, out var ringNearestPnt, out var ringSmallestDist);
			if (nearestVertex.HasValue && ringSmallestDist < smallestDist)
			{
				vertexId.vertexId = nearestVertex.Value;
				nearestPnt = ringNearestPnt;
				smallestDist = ringSmallestDist;
				result = vertexId;
			}
			ImmutableArray<DRing> inRings = InRings;
			foreach (DRing dRing in inRings)
			{
				// The counter moves forward before the extent check, so interiorId matches the
				// hole's index even when earlier holes were skipped.
				vertexId.interiorId++;
				if (!dRing.Extent.isPointInsideWithTolerance(in pnt, smallestDist))
				{
					continue;
				}
				nearestVertex = dRing.getNearestVertex(pnt, smallestDist, out ringNearestPnt, out ringSmallestDist);
				if (nearestVertex.HasValue && ringSmallestDist < smallestDist)
				{
					vertexId.vertexId = nearestVertex.Value;
					nearestPnt = ringNearestPnt;
					smallestDist = ringSmallestDist;
					result = vertexId;
				}
			}
		}
		return result;
	}

	public double getDistanceToPoint(DVector2 pnt, out DVector2 nearestPnt)
	{
		// Points inside the area have distance 0 and are their own nearest point; only points
		// outside are measured to the nearest edge.
		if (IsInsideSimple(pnt))
		{
			nearestPnt = pnt;
			return 0.0;
		}
		getNearestSegment(pnt, out nearestPnt, out var smallestDist, out var _);
		return smallestDist;
	}

	public PathSegment getSegment(SegmentId lineId)
	{
		if (lineId.interiorId == -1)
		{
			return ExRing.getSegment(lineId.segmentId);
		}
		return InRings[lineId.interiorId].getSegment(lineId.segmentId);
	}

	public bool IsSegmentNear(DVector2 pos, double maxDist)
	{
		// A quick extent test with maxDist as margin rules out far points before any segment is
		// checked.
		if (Extent.isPointInsideWithTolerance(in pos, maxDist))
		{
			if (ExRing.IsSegmentNear(pos, maxDist))
			{
				return true;
			}
			ImmutableArray<DRing> inRings = InRings;
			foreach (DRing dRing in inRings)
			{
				if (dRing.IsSegmentNear(pos, maxDist))
				{
					return true;
				}
			}
		}
		return false;
	}

	public SegmentId getNearestSegment(DVector2 pnt, out DVector2 nearestPnt, out double smallestDist, out double nearestSegmentFactor)
	{
		// With no distance limit, .Value throws if no segment was found.
		return getNearestSegment(pnt, double.MaxValue, out nearestPnt, out smallestDist, out nearestSegmentFactor).Value;
	}

	public SegmentId? getNearestSegment(DVector2 pnt, double maxDist, out DVector2 nearestPnt, out double smallestDist, out double nearestSegmentFactor)
	{
		nearestPnt = default(DVector2);
		smallestDist = maxDist;
		// A factor of -1 marks that no segment was found; it is replaced only together with a
		// closer hit.
		nearestSegmentFactor = -1.0;
		SegmentId? result = null;
		SegmentId segmentId = default(SegmentId);
		segmentId.exteriorId = -1;
		if (ExRing.Extent.isPointInsideWithTolerance(in pnt, smallestDist))
		{
			segmentId.interiorId = -1;
			int? nearestSegment = ExRing.getNearestSegment(pnt, smallestDist, out var ringNearestPnt, out var ringSmallestDist, out var ringSegmentFactor);
			if (nearestSegment.HasValue && ringSmallestDist < smallestDist)
			{
				segmentId.segmentId = nearestSegment.Value;
				nearestPnt = ringNearestPnt;
				smallestDist = ringSmallestDist;
				nearestSegmentFactor = ringSegmentFactor;
				result = segmentId;
			}
			ImmutableArray<DRing> inRings = InRings;
			foreach (DRing dRing in inRings)
			{
				// As in getNearestVertex, the index is advanced before the extent test, so it
				// stays aligned with InRings.
				segmentId.interiorId++;
				if (!dRing.Extent.isPointInsideWithTolerance(in pnt, smallestDist))
				{
					continue;
				}
				nearestSegment = dRing.getNearestSegment(pnt, smallestDist, out ringNearestPnt, out ringSmallestDist, out ringSegmentFactor);
				if (nearestSegment.HasValue && ringSmallestDist < smallestDist)
				{
					segmentId.segmentId = nearestSegment.Value;
					nearestPnt = ringNearestPnt;
					smallestDist = ringSmallestDist;
					nearestSegmentFactor = ringSegmentFactor;
					result = segmentId;
				}
			}
		}
		return result;
	}

	public override DPoint ToPoint(bool multiSingleOnly, bool throwException)
	{
		if (throwException)
		{
			throw new Exception("Cannot convert SinglePolygon to Point.");
		}
		return null;
	}

	public override DMultiPoint ToMultiPoint(bool multiSingleOnly, bool throwException)
	{
		if (multiSingleOnly)
		{
			if (throwException)
			{
				throw new Exception("Cannot convert SinglePolygon to MultiPoint (Only MultiSingle Conversion was allowed).");
			}
			return null;
		}
		// Without holes the exterior ring is turned into points directly; otherwise the points of
		// all rings are joined, exterior first.
		if (InRings.Length == 0)
		{
			return new DMultiPoint(ExRing);
		}
		IntelligentArrayList<DVector2> pointList = new IntelligentArrayList<DVector2>(PointCount);
		pointList.AddRange(ExRing.Points);
		ImmutableArray<DRing>.Enumerator enumerator = InRings.GetEnumerator();
		while (enumerator.MoveNext())
		{
			DRing inRing = enumerator.Current;
			pointList.AddRange(inRing.Points);
		}
		ImmutableArray<DVector2> points = pointList.MoveOrCopyToImmutable();
		ImmutableArray<double> pointHeights;
		// Heights are gathered in the same ring order so that each height stays with its point;
		// without Z the height array is left default.
		if (IsZAware)
		{
			IntelligentArrayList<double> heightList = new IntelligentArrayList<double>(pointList.Count);
			heightList.AddRange(ExRing.PointHeights);
			enumerator = InRings.GetEnumerator();
			while (enumerator.MoveNext())
			{
				DRing inRing = enumerator.Current;
				heightList.AddRange(inRing.PointHeights);
			}
			pointHeights = heightList.MoveOrCopyToImmutable();
		}
		else
		{
			pointHeights = default(ImmutableArray<double>);
		}
		return new DMultiPoint(points, pointHeights, SpatRef);
	}

	public override DLine ToLine(bool multiSingleOnly, bool throwException)
	{
		if (multiSingleOnly)
		{
			if (throwException)
			{
				throw new Exception("Cannot convert SinglePolygon to Line (Only MultiSingle Conversion was allowed).");
			}
			return null;
		}
		// Only a polygon without holes maps to a single line; holes would need several parts.
		if (InRings.Length == 0)
		{
			return new DLine(ExRing);
		}
		if (throwException)
		{
			throw new Exception("Cannot convert Polygon with holes to Line.");
		}
		return null;
	}

	public override DPolyline ToPolyline(bool multiSingleOnly, bool throwException)
	{
		if (multiSingleOnly)
		{
			if (throwException)
			{
				throw new Exception("Cannot convert SinglePolygon to Polyline (Only MultiSingle Conversion was allowed).");
			}
			return null;
		}
		// Each ring, exterior first, becomes its own line in the polyline.
		IntelligentArrayList<DLine> intelligentArrayList = new IntelligentArrayList<DLine>(InRings.Length + 1);
		intelligentArrayList.Add(new DLine(ExRing));
		ImmutableArray<DRing> inRings = InRings;
		foreach (DRing path in inRings)
		{
			intelligentArrayList.Add(new DLine(path));
		}
		return new DPolyline(intelligentArrayList.MoveOrCopyToImmutable(), SpatRef, IsZAware);
	}

	public override DRing ToRing(bool multiSingleOnly, bool throwException)
	{
		if (multiSingleOnly)
		{
			if (throwException)
			{
				throw new Exception("Cannot convert SinglePolygon to Ring (Only MultiSingle Conversion was allowed).");
			}
			return null;
		}
		// A hole-free polygon converts to its exterior ring itself, returned without copying.
		if (InRings.Length == 0)
		{
			return ExRing;
		}
		if (throwException)
		{
			throw new Exception("Cannot convert Polygon with holes to Ring.");
		}
		return null;
	}

	public override DSinglePolygon ToSinglePolygon(bool multiSingleOnly, bool throwException)
	{
		return this;
	}

	public override DMultiPolygon ToMultiPolygon(bool multiSingleOnly, bool throwException)
	{
		return new DMultiPolygon(this);
	}

	public override DEnvelope ToEnvelope(bool multiSingleOnly, bool throwException)
	{
		if (multiSingleOnly)
		{
			if (throwException)
			{
				throw new Exception("Cannot convert SinglePolygon to Envelope (Only MultiSingle Conversion was allowed).");
			}
			return null;
		}
		return GetEnvelope();
	}

	public override DMultiPatch ToMultiPatch(bool multiSingleOnly, bool throwException)
	{
		if (throwException)
		{
			throw new Exception("Cannot convert SinglePolygon to MultiPatch.");
		}
		return null;
	}

	public override DGeometryCollection ToGeometryCollection(bool multiSingleOnly, bool throwException)
	{
		return new DGeometryCollection(this);
	}

	public override DMultiPolygon GetPolygonComponents()
	{
		return new DMultiPolygon(this);
	}

	public override bool IsSame(DGeometry other)
	{
		return IsSameSinglePolygon(other as DSinglePolygon);
	}

	public bool IsSameSinglePolygon(DSinglePolygon other)
	{
		if (ReferenceEquals(other, this))
		{
			return true;
		}
		if (other == null)
		{
			return false;
		}
		// Cheap length checks on the exterior and on every hole come before the point-by-point
		// ring comparisons. Holes must match in the same order; the same holes stored in a
		// different order compare as different.
		if (ExRing.Points.Length != other.ExRing.Points.Length)
		{
			return false;
		}
		if (InRings.Length != other.InRings.Length)
		{
			return false;
		}
		for (int i = 0; i < InRings.Length; i++)
		{
			if (InRings[i].Points.Length != other.InRings[i].Points.Length)
			{
				return false;
			}
		}
		if (!ExRing.IsSameRing(other.ExRing))
		{
			return false;
		}
		for (int j = 0; j < InRings.Length; j++)
		{
			if (!InRings[j].IsSameRing(other.InRings[j]))
			{
				return false;
			}
		}
		return true;
	}
}
