/*
 * Base for geometries built from a list of 2D points, with an optional parallel list of heights,
 * and every constructor rejects an empty point list. The extent, the extent parts and the height
 * range are computed on first access and kept in Cached properties. The copy constructor and the
 * constructor that takes caches carry those values over, so a derived instance need not compute
 * them again. computeExtents splits the points into consecutive index runs, and the overall Extent
 * is taken from the resulting ExtentPartLevels. WritePointsToWkb writes the point count followed
 * by the coordinates.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Vector;

public abstract partial class DPointCollection : DGeometry {
	/// <summary>
	/// Upper bound on the number of extent parts computeExtents creates.
	/// </summary>
	public const int MAX_BOX_CNT = 1000 * 1000;

	/// <summary>
	/// Target number of points per extent part; a collection with this many points or fewer gets a
	/// single part.
	/// </summary>
	public const int MIN_PNTS_PER_BOX = 50;

	public readonly ImmutableArray<DVector2> Points;
	/// <summary>
	/// Holds one height per point, at the same index as in Points; it stays default when the
	/// collection is not Z-aware.
	/// </summary>
	public readonly ImmutableArray<double> PointHeights;

	public Cached<Extent>? CachedExtent { get; private set; } = null;

	public Cached<ExtentPartLevels>? CachedExtentParts { get; private set; } = null;

	public Cached<MinMax>? CachedZMinMax { get; private set; } = null;

	protected DPointCollection(ImmutableArray<DVector2> _verts, ISpatRef _spatRef)
		: base(_spatRef, false) {
		Points = _verts;
		if (Points.Length == 0) {
			throw new Exception("Cannot create empty PointCollection.");
		}
	}

	/// <summary>
	/// Shares the other collection's immutable arrays and caches instead of recomputing them.
	/// </summary>
	protected DPointCollection(DPointCollection pointCollection)
		: base(pointCollection.SpatRef, pointCollection.IsZAware) {
		Points = pointCollection.Points;
		PointHeights = pointCollection.PointHeights;
		CachedExtent = pointCollection.CachedExtent;
		CachedExtentParts = pointCollection.CachedExtentParts;
		CachedZMinMax = pointCollection.CachedZMinMax;
	}

	protected DPointCollection
	(ImmutableArray<DVector2> _verts, ImmutableArray<double> heights, ISpatRef _spatRef)
		: base(_spatRef, heights.IsNotDefault()) {
		if (_verts.IsNotDefault() && _verts.Length > 0) {
			Points = _verts;
			if (heights.IsNotDefault()) {
				// A height array of any other length would break the shared index between Points
				// and PointHeights.
				if (heights.Length != Points.Length) {
					throw new Exception("Number of specified heights does not match number of points");
				}
				PointHeights = heights;
			}
		} else {
			throw new Exception("Cannot create empty PointCollection.");
		}
	}

	protected DPointCollection
	(ImmutableArray<DVector2> _verts, ImmutableArray<double> heights, ISpatRef _spatRef
		, Cached<Extent>? cachedExtent, Cached<ExtentPartLevels>? cachedExtentParts, Cached<MinMax>? cachedZMinMax)
		: this(_verts, heights, _spatRef) {
		CachedExtent = cachedExtent;
		CachedExtentParts = cachedExtentParts;
		CachedZMinMax = cachedZMinMax;
	}

	/// <summary>
	/// Splits each 3D vertex into a 2D point and, only when zAware, a height at the same index; a
	/// null or empty collection throws.
	/// </summary>
	protected DPointCollection(ICollection<DVector3> verts, ISpatRef spatRef, bool zAware)
		: base(spatRef, zAware) {
		if (verts is not null && verts.Count > 0) {
			var arrayBuilder = new ImmutableArrayFixedSizeBuilder<DVector2>(verts.Count);
			var i = 0;
			if (IsZAware) {
				var heightBuilder = new ImmutableArrayFixedSizeBuilder<double>(arrayBuilder.Length);
				foreach (var p in verts) {
					arrayBuilder[i] = new DVector2(p.X, p.Y);
					heightBuilder[i++] = p.Z;
				}
				PointHeights = heightBuilder.MoveToImmutable();
			} else {
				foreach (var p in verts) {
					arrayBuilder[i++] = new DVector2(p.X, p.Y);
				}
			}
			Points = arrayBuilder.MoveToImmutable();
		} else {
			throw new Exception("Cannot create empty PointCollection.");
		}
	}

	public sealed override int PointCount => Points.Length;

	public sealed override Extent Extent {
		get {
			if (CachedExtent == null) {
				computeExtents();
			}
			return CachedExtent!.Value;
		}
	}

	/// <summary>
	/// When not Z-aware these return an inverted range (MaxValue as the minimum, MinValue as the
	/// maximum) instead of the 0 that MinZ and MaxZ give.
	/// </summary>
	public sealed override double MinHeight => IsZAware ? MinZ : double.MaxValue;
	public sealed override double MaxHeight => IsZAware ? MaxZ : double.MinValue;

	[Obsolete("Use ExtentPartLevels instead.")]
	public ExtentPart[]? ExtentParts {
		get { return ExtentPartLevels.extentPartsAll[0]; }
	}

	public ExtentPartLevels ExtentPartLevels {
		get {
			if (CachedExtentParts == null) {
				computeExtents();
			}
			return CachedExtentParts!.Value;
		}
	}

	public sealed override IEnumerable<DVector2> AllPoints => Points;

	public sealed override IEnumerable<DVector3> AllPoints3D {
		get {
			if (!IsZAware) {
				foreach (var p in Points) {
					yield return new DVector3(p, 0);
				}
			} else {
				for (var i = 0; i < Points.Length; i++) {
					var p = Points[i];

					yield return new DVector3(p, PointHeights[i]);
				}
			}
		}
	}

	/// <summary>
	/// Returns 0 without Z; otherwise the value is computed once and then read from CachedZMinMax.
	/// </summary>
	public override double MaxZ {
		get {
			if (!IsZAware) {
				return 0;
			}
			if (CachedZMinMax == null) {
				computeHeightsMinMax();
			}
			return CachedZMinMax!.Value.Max;
		}
	}

	public override double MinZ {
		get {
			if (!IsZAware) {
				return 0;
			}
			if (CachedZMinMax == null) {
				computeHeightsMinMax();
			}
			return CachedZMinMax!.Value.Min;
		}
	}

	/// <summary>
	/// Finds both bounds in a single pass; the constructors guarantee at least one height whenever
	/// the collection is Z-aware.
	/// </summary>
	private void computeHeightsMinMax() {
		var   minZ = double.MaxValue;
		var   maxZ = double.MinValue;
		var n = PointHeights.Length;
		for (var fn = 0; fn < n; fn++) {
			var fz = PointHeights[fn];
			if (fz < minZ) {
				minZ = fz;
			}
			if (fz > maxZ) {
				maxZ = fz;
			}
		}
		CachedZMinMax = new Cached<MinMax>(new MinMax(minZ, maxZ));
	}

	/// <summary>
	/// For collections that are not Z-aware, both Z bounds here are 0.
	/// </summary>
	public sealed override DBoundingBox GetBoundingBox() => new DBoundingBox(Extent, MinZ, MaxZ);

	public int getNearestVertex(DVector2 p, out DVector2 nearestPnt, out double smallestDist) =>
		getNearestVertex(p, double.MaxValue, out nearestPnt, out smallestDist)!.Value;

	public DVector3 getV3(int i) {
		DVector2 p = Points[i];
		var  // yeah, yeah, i know, should be double.NaN instead of 0 but that breaks the searching
		z = 0d;
		if (PointHeights.IsNotDefault()) {
			z = PointHeights[i];
		}
		return new DVector3(p.X, p.Y, z);
	}

	/// <summary>
	/// Example with 120 points: boxCnt becomes 3, perBox is 40, and the parts are 0..40, 40..80 and
	/// 80..119. Because toIdx is inclusive, neighbouring parts share one boundary point, and the
	/// last part takes any remainder.
	/// </summary>
	private void computeExtents() {
		int boxCnt, perBox;
		if (Points.Length <= MIN_PNTS_PER_BOX) {
			perBox = Points.Length;
			boxCnt = 1;
		} else {
			boxCnt = Math.Min(MiscHelpers.DivRoundUp(Points.Length, MIN_PNTS_PER_BOX), MAX_BOX_CNT);
			perBox = (int)Math.Round((double)Points.Length / boxCnt);
			// Recomputes the part count from the rounded part size. With 130 points, perBox is 43
			// and boxCnt stays 3, so the last part covers 86..129.
			boxCnt = (int)Math.Round((double)Points.Length / perBox);
		}

		var extentsArr = new ExtentPart[boxCnt];

		var lastBoxIdx = boxCnt - 1;
		for (var ei = 0; ei <= lastBoxIdx; ei++) {
			var fromIdx = ei * perBox;
			var toIdx = ei == lastBoxIdx ? Points.Length - 1 : (ei + 1) * perBox;
			// Seeds the extent with the part's first point so the bounds start from a real
			// coordinate.
			var extent = new Extent(Points[fromIdx], Points[fromIdx]);
			for (var pi = fromIdx; pi <= toIdx; pi++) {
				extent.Include(Points[pi]);
			}
			extentsArr[ei] = new ExtentPart(fromIdx, toIdx, extent);
		}
		var extenPartLevel = new ExtentPartLevels(extentsArr);
		CachedExtentParts = new Cached<ExtentPartLevels>(extenPartLevel);
		CachedExtent = new Cached<Extent>(extenPartLevel.Extent);
	}

	/// <summary>
	/// The zAware parameter selects the output layout and is independent of IsZAware. When Z is
	/// requested but the collection has none, 0 is written as each height.
	/// </summary>
	public void WritePointsToWkb(WriteBuffer writeBuffer, bool zAware) {
		writeBuffer.WriteInt32(Points.Length);
		if (zAware) {
			if (IsZAware) {
				for (var i = 0; i < Points.Length; i++) {
					var p = Points[i];
					writeBuffer.WriteDouble(p.X);
					writeBuffer.WriteDouble(p.Y);
					writeBuffer.WriteDouble(PointHeights[i]);
				}
				return;
			}
			foreach (var p in Points) {
				writeBuffer.WriteDouble(p.X);
				writeBuffer.WriteDouble(p.Y);
				if (zAware) {
					writeBuffer.WriteDouble(0);
				}
			}
			return;
		}
		// With KeepByteOrder the whole point array is written in one call; otherwise each X and Y
		// is written through WriteDouble.
		if (writeBuffer.KeepByteOrder) {
			writeBuffer.WriteData(Points);
		} else {
			foreach (var p in Points) {
				writeBuffer.WriteDouble(p.X);
				writeBuffer.WriteDouble(p.Y);
			}
		}
	}
}
