/*
 * Wraps a GDAL thin plate spline transformer so it can serve as a 2D or 3D coordinate transform or
 * as a scalar interpolator. Each constructor packs control points into a GDAL_GCP array, with the
 * target values in the first three slots and the source X/Y in the last two. A nested
 * ManagedTransformer owns the native TpsTransformer and keeps a usage count. Reverse and
 * approximate transforms share it, and per-thread or matching copies build a new one from the same
 * GCP list. Dispose or the finalizer releases this instance's share.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using System;
using System.Collections.Generic;
using OSGeo.GDAL;

namespace QUARONEX.LibGo.Data.GDAL.CoordinateSystems
{
	public sealed class GDALThinPlateSplineCoordTransform : IReprojectionTransform, ICoordTransform, ICoordTransformBase, IDisposable, ICoordTransform3D, IInterpolator, IReversibleCoordTransform
	{
		private ManagedTransformer? transformer;
		/// <summary>
		/// Direction flag passed to every native Transform call: 0 runs the spline as built, 1 runs
		/// it from the target side back to the source.
		/// </summary>
		private readonly int bDstToSrc;

		public GDALThinPlateSplineCoordTransform(DVector2[] fromPoints, DVector2[] toPoints, bool reverse = false)
		{
			bDstToSrc = reverse ? 1 : 0;
			var pasGCPList = new GDAL_GCP[fromPoints.Length];
			// Points are paired by index, so toPoints must have at least fromPoints.Length entries
			// or indexing throws.
			for (int i = 0; i < pasGCPList.Length; i++) pasGCPList[i] = new GDAL_GCP(toPoints[i].X, toPoints[i].Y, 0, fromPoints[i].X, fromPoints[i].Y);
			transformer = new ManagedTransformer(pasGCPList);
			transformer.IncrementUsage();
		}

		public GDALThinPlateSplineCoordTransform(DVector2[] fromPoints, DVector3[] toPoints)
		{
			var pasGCPList = new GDAL_GCP[fromPoints.Length];
			for (int i = 0; i < pasGCPList.Length; i++) pasGCPList[i] = new GDAL_GCP(toPoints[i].X, toPoints[i].Y, toPoints[i].Z, fromPoints[i].X, fromPoints[i].Y);
			transformer = new ManagedTransformer(pasGCPList);
			transformer.IncrementUsage();
		}

		public GDALThinPlateSplineCoordTransform(DVector3[] points)
		{
			var pasGCPList = new GDAL_GCP[points.Length];
			for (int i = 0; i < pasGCPList.Length; i++)
			{
				var p = points[i];
				// Z goes into both leading slots, so evaluating the spline at (X, Y) yields the
				// interpolated Z in the x output that TryGetInterpolated reads back.
				pasGCPList[i] = new GDAL_GCP(p.Z, p.Z, 0, p.X, p.Y);
			}
			transformer = new ManagedTransformer(pasGCPList);
			transformer.IncrementUsage();
		}

		/// <summary>
		/// Shares an existing transformer and counts this instance as a user, so the native object
		/// stays alive until every sharing instance releases it.
		/// </summary>
		GDALThinPlateSplineCoordTransform(ManagedTransformer transformer, int bDstToSrc)
		{
			this.transformer = transformer;
			this.transformer.IncrementUsage();
			this.bDstToSrc = bDstToSrc;
		}

		~GDALThinPlateSplineCoordTransform()
		{
			releaseTransformer();
		}

		public unsafe DVector2 Transform(DVector2 vec)
		{
			double z;
			int success = 0;
			// The call overwrites vec's fields in place. A zero from the call or a zero per-point
			// success flag both count as failure. z is scratch output that 2D callers discard.
			if (transformer!.Transform(bDstToSrc, 1, &vec.X, &vec.Y, &z, &success) == 0 || success == 0)
			{
				throw new CoordTransformException("ThinPlateSpline: could not transform point.");
			}
			return vec;
		}

		public unsafe bool TryTransform(DVector2 inVec, out DVector2 outVec)
		{
			double z;
			int success = 0;
			var valid = transformer!.Transform(bDstToSrc, 1, &inVec.X, &inVec.Y, &z, &success);
			// outVec is set even on failure and then holds whatever the call left in the copy.
			outVec = inVec;
			return valid != 0 && success != 0;
		}

		public unsafe DVector3 Transform3D(DVector3 vec)
		{
			int success = 0;
			if (transformer!.Transform(bDstToSrc, 1, &vec.X, &vec.Y, &vec.Z, &success) == 0 || success == 0)
			{
				throw new Exception("ThinPlateSpline: could not transform point.");
			}
			return vec;
		}

		public unsafe bool TryTransform3D(DVector3 inVec, out DVector3 outVec)
		{
			int success = 0;
			int valid = transformer!.Transform(bDstToSrc, 1, &inVec.X, &inVec.Y, &inVec.Z, &success);
			outVec = inVec;
			return valid != 0 && success != 0;
		}

		public unsafe bool TryGetInterpolated(double x, double y, out double interpolated)
		{
			int success = 0;
			double z = 0;
			var valid = transformer!.Transform(bDstToSrc, 1, &x, &y, &z, &success);
			// With points built as (Z, Z, 0, X, Y), evaluating at (x, y) writes the interpolated Z
			// into x.
			interpolated = x;
			return valid != 0 && success != 0;
		}

		public bool SetSpatRef => false;
		public ISpatRef? TargetSpatRef => null;

		public void Dispose()
		{
			releaseTransformer();
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Nulling the field makes a repeated release a no-op, so the shared count is decremented
		/// at most once per instance.
		/// </summary>
		private void releaseTransformer()
		{
			if (transformer is not null)
			{
				transformer.DecrementUsage();
				transformer = null;
			}
		}

		public IEnumerable<ICoordTransform> GetSingleTransforms() { yield return this; }
		/// <summary>
		/// Builds a sibling on the same native transformer with the direction flag flipped (0
		/// becomes 1, 1 becomes 0) and hands it to IterativeCoordTransform together with this
		/// instance.
		/// </summary>
		public ICoordTransform CreateReverse() => new IterativeCoordTransform(new GDALThinPlateSplineCoordTransform(transformer!, bDstToSrc == 1 ? 0 : 1), this, false, 10, CoordinatePrecision.DefaultUnknownPrecision.PointsIdenticalTol, false, null);
		public bool CanCreateFasterApproxTransform => false;
		public ICoordTransform CreateFastApproxTransform(DVector2[] fromPoints, out DVector2[]? toPoints, out bool mustBeUsed)
		{
			mustBeUsed = true;
			toPoints = null;
			return new GDALThinPlateSplineCoordTransform(transformer!, bDstToSrc);
		}
		/// <summary>
		/// A fresh ManagedTransformer gives the copy its own native transformer instead of a shared
		/// one.
		/// </summary>
		public ICoordTransform CreateVersionForOtherThread() => new GDALThinPlateSplineCoordTransform(new ManagedTransformer(transformer!.pasGCPList), bDstToSrc);
		public ICoordTransform CreateMatching(Extent extent, Indices.Index2 size, ISpatRef spatRef) => new GDALThinPlateSplineCoordTransform(new ManagedTransformer(transformer!.pasGCPList), bDstToSrc);

		private class ManagedTransformer
		{
			internal readonly GDAL_GCP[] pasGCPList;
			private TpsTransformer? transformer;
			private int usageCount;

			public ManagedTransformer(GDAL_GCP[] pasGCPList)
			{
				this.pasGCPList = pasGCPList;
				transformer = new TpsTransformer(pasGCPList.Length, pasGCPList, 0);
			}

			public unsafe int Transform(int bDstToSrc, int nPointCount, double* x, double* y, double* z, int* panSuccess) => transformer!.Transform(bDstToSrc, nPointCount, x, y, z, panSuccess);

			public void IncrementUsage() => usageCount++;
			/// <summary>
			/// When the count reaches zero the native transformer is disposed and nulled, and
			/// Transform on this object can no longer run.
			/// </summary>
			public void DecrementUsage()
			{
				usageCount--;
				if (usageCount <= 0 && transformer is not null)
				{
					transformer.Dispose();
					transformer = null;
				}
			}
		}
	}

	public class GDALThinPlateSplineFactory : IThinPlateSplineTransformationFactory, IThinPlateSplineInterpolationFactory
	{
		public int Priority { get; }

		/// <summary>
		/// Priority defaults to 1000 when no value is supplied.
		/// </summary>
		public GDALThinPlateSplineFactory(int priority = 1000) => Priority = priority;

		public ICoordTransform CreateThinPlateSplineTransform(DVector2[] fromPoints, DVector2[] toPoints, bool reverse) => new GDALThinPlateSplineCoordTransform(fromPoints, toPoints, reverse);

		public IInterpolator CreateThinPlateSplineInterpolation(DVector3[] points) => new GDALThinPlateSplineCoordTransform(points);
	}
}
