/*
 * Implements the RPC transform helpers: corners and extent each come from a new
 * EstimateRpcTransformExtentInstance built for the given transform, so nothing is cached between
 * calls.
 */
using System.Collections.Generic;
using System.IO;
using QUARONEX.LibGo.Data.CoordinateSystems;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Numerics
{
    public class NumericsRpcTransformHelpers : IRpcTransformHelpers
    {
        public int Priority { get; }

        public NumericsRpcTransformHelpers(int priority = 100)
        {
            Priority = priority;
        }

        public DVector2[] GetCorners(RpcTransform rpcTransform)
        {
            var extentHelper = new EstimateRpcTransformExtentInstance(rpcTransform);
            return extentHelper.GetCorners();
        }

        public Extent GetExtent(RpcTransform rpcTransform)
        {
            var extentHelper = new EstimateRpcTransformExtentInstance(rpcTransform);
            return extentHelper.GetExtent();
        }

        /// <summary>
        /// Builds an RpcRefinement from the transform, pixel size, both standard deviations,
        /// correction type and log. It then runs SetAffTrsParameters with the control points, NV
        /// threshold, iteration cap and max-delta threshold and returns that result.
        /// </summary>
        public RpcRefinementResult ComputeRefinement(RpcTransform rpcTransform, double pixelSize,
            double stddevA0, double stddevB0, RpcRefinementCorrectionType correctionType,
            List<GroundControlPoint> groundControlPoints, double thresholdMaxNV,
            int maxIterations, double thresholdMaxDeltaX, TextWriter log)
        {
            var affRefinement = new RpcRefinement(rpcTransform,
                pixelSize, stddevA0, stddevB0, correctionType, log);
            return affRefinement.SetAffTrsParameters(groundControlPoints, thresholdMaxNV, maxIterations, thresholdMaxDeltaX);
        }
    }
}
