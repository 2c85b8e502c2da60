using QUARONEX.LibViewer.View3D.Effects;
using System.Numerics;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Helpers.Symbols
{
    /// <summary>
    /// Per-instance results of drawing or hit-testing a point symbol, filled by the symbol
    /// resources and read back by the caller (distance test, bounding box) or reused in the same call.
    /// </summary>
    public struct SymbolRenderData
    {
        /// <summary>The symbol passed its visible-distance test (labels follow it).</summary>
        public bool IsInDistanceRange;

        public Vector3 TempResultingScale;
        public float TempExaggeration;
        public InstanceMatrix TempFinalMatrix;
        public Matrix4x4 TempFinalMatrixInv;

        /// <summary>The symbol's box in local coordinates, when DetermineBBox was requested.</summary>
        public BoundingBox TempBoundingBox;
    }
}
