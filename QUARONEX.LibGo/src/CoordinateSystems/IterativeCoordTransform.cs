/*
 * Wraps an approximate forward transform together with a backward transform. Transform raises an
 * exception whenever TryTransform fails. SetSpatRef and TargetSpatRef come from the approximation
 * unless the constructor is given an override. Copies for other threads or extents rebuild both
 * parts and take ownership of the new backward part.
 */
using System;
using System.Collections.Generic;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.CoordinateSystems {
    public sealed partial class IterativeCoordTransform : ICoordTransform
    {
        /// <summary>
        /// True when the approximation itself sets a reference, or when the target differs from the
        /// approximation's target (compared by reference).
        /// </summary>
        public bool SetSpatRef => this.approxFw.SetSpatRef || this.approxFw.TargetSpatRef != this.TargetSpatRef;
        public ISpatRef TargetSpatRef { get; }

        private readonly ICoordTransform approxFw;
        private readonly ICoordTransform bw;

        /// <summary>
        /// When false, Dispose leaves bw alone, because another owner keeps using it.
        /// </summary>
        private readonly bool disposeBw;
        private readonly int maxIterations;
        /// <summary>
        /// Stored squared: a tolerance of 0.01 is kept as 0.0001, and the copy methods below take
        /// Math.Sqrt to get 0.01 back.
        /// </summary>
        private readonly double toleranceSq;
        private readonly bool failOnDegredation;

        public IterativeCoordTransform(ICoordTransform approxFw, ICoordTransform bw, bool disposeBw, int maxIterations, double tolerance, bool failOnDegredation = false, ISpatRef overrideTargetSpatRef = null)
        {
            this.approxFw = approxFw;
            this.bw = bw;
            this.disposeBw = disposeBw;
            this.maxIterations = maxIterations;
            this.toleranceSq = tolerance * tolerance;
            this.failOnDegredation = failOnDegredation;
            this.TargetSpatRef = overrideTargetSpatRef ?? this.approxFw.TargetSpatRef;
        }

        public DVector2 Transform(DVector2 vec)
        {
            DVector2 result;
            // A failed TryTransform becomes a CoordTransformException here instead of an unusable
            // point.
            if (!this.TryTransform(vec, out result)) throw new CoordTransformException("Could not reproject coordinate or iteration is not getting closer.");
            return result;
        }

        public void Dispose()
        {
            approxFw.Dispose();
            if (disposeBw) { bw.Dispose(); }
        }

        public IEnumerable<ICoordTransform> GetSingleTransforms()
        {
            yield return this;
        }

        public bool CanCreateFasterApproxTransform => true;

        /// <summary>
        /// Fast approximations come from approxFw alone; bw plays no part in them.
        /// </summary>
        public ICoordTransform CreateFastApproxTransform(DVector2[] fromPoints, out DVector2[] toPoints, out bool mustBeUsed)
        {
            return approxFw.CreateFastApproxTransform(fromPoints, out toPoints, out mustBeUsed);
        }

        /// <summary>
        /// Each copy wraps fresh copies of both parts, so disposeBw is true and the copy disposes
        /// its own backward transform.
        /// </summary>
        public ICoordTransform CreateVersionForOtherThread() { return new IterativeCoordTransform(this.approxFw.CreateVersionForOtherThread(), this.bw.CreateVersionForOtherThread(), true, this.maxIterations, Math.Sqrt(this.toleranceSq)); }

        public ICoordTransform CreateMatching(Extent extent, Index2 size, ISpatRef spatRef)
        {
            ICoordTransform approctr = approxFw.CreateMatching(extent, size, spatRef);
            ICoordTransform bw1ctr = bw.CreateMatching(extent, size, spatRef);
            return new IterativeCoordTransform(approctr, bw1ctr, true, this.maxIterations, Math.Sqrt(this.toleranceSq));
        }
    }
}
