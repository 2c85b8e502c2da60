using System;
using System.Xml.Serialization;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.AppRunner;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Processing.Correlator
{
    /// <summary>
    /// Base config for all Rpc refinements
    /// </summary>
    public class BaseRpcRefinementConfig
    {
        /// <summary>
        /// The Threshold maximum N/V value. This is needed to prevent a matrix singularity.
        /// </summary>
        /// <value>The threshold maximum n v.</value>
        [XmlElement]
        public double ThresholdMaxNV { get; set; } = 4;
        /// <summary>
        /// The maximum iterations. <see cref="RPC_Refinement" />.
        /// </summary>
        /// <value> The maximum iterations. </value>
        [XmlElement]
        public int MaxIterations { get; set; } = 10;
        /// <summary>
        /// The Threshold maximum Δx value, for the iterative process.
        /// </summary>
        /// <value>The threshold maximum delta x.</value>
        [XmlElement]
        public double ThresholdMaxDeltaX { get; set; } = 0.001;
        /// <summary>
        /// The Error In image point x location
        /// </summary>
        /// <value> The error image point x. </value>
        /// <seealso cref="QUARONEX.LibGo.GroundControlPoint.err_ImagePt_x" />
        /// <seealso cref="QUARONEX.LibGo.GroundControlPoint.err_ImagePt_y" />
        [XmlElement]
        public double ErrImagePointX { get; set; } = 0.2;
        /// <summary>
        /// The Error In image point y location.
        /// </summary>
        /// <value> The error image point y. </value>
        /// <seealso cref="QUARONEX.LibGo.GroundControlPoint.err_ImagePt_x" />
        /// <seealso cref="QUARONEX.LibGo.GroundControlPoint.err_ImagePt_y" />
        [XmlElement]
        public double ErrImagePointY { get; set; } = 0.2;
        /// <summary>
        /// The Height error. This does not influence the RPC Refinement. It is only used for publishing the tiepoints.
        /// </summary>
        /// <value> The error h. </value>
        [XmlElement]
        public double ErrH { get; set; } = 4;
    }

    /// <summary>
    /// Config for the automatic RPC Refinement
    /// </summary>
    public class AutoRpcRefinementConfig: BaseRpcRefinementConfig
    {
        /// <summary>
        /// The Threshold minimum M0aposteriori.
        /// </summary>
        /// <value> The threshold minimum m0aposteriori. </value>
        /// <seealso cref="QUARONEX.LibGo.Data.CoordinateSystems.IRpcRefinementResult.M0aposteriori" />
        [XmlElement]
        public double ThresholdMinM0aposteriori { get; set; } = 0.7;

        /// <summary>
        /// The Threshold maximum M0aposteriori.
        /// </summary>
        /// <value> The threshold maximum m0aposteriori. </value>
        /// <seealso cref="QUARONEX.LibGo.Data.CoordinateSystems.IRpcRefinementResult.M0aposteriori" />
        [XmlElement]
        public double ThresholdMaxM0aposteriori { get; set; } = 1.3;

        /// <summary>
        /// The Threshold minimum EV
        /// </summary>
        /// <value> The threshold minimum EV. </value>
        [XmlElement]
        public double ThresholdMinEV{ get; set; } = 1;
        /// <summary>
        /// The Threshold maximum |E<sub>k</sub>|
        /// </summary>
        /// <value> The threshold maximum e kabs. </value>
        /// <seealso cref="QUARONEX.LibGo.Data.CoordinateSystems.IRpcRefinementResult.EkAbs" />
        [XmlElement]
        public double ThresholdMaxEkAbs { get; set; } = 2;
        /// <summary>
        /// The Threshold maximum |E<sub>gk</sub>|
        /// </summary>
        /// <value> The threshold maximum e gk </value>
        /// <seealso cref="QUARONEX.LibGo.Data.CoordinateSystems.IRpcRefinementResult.EgkAbs" />
        [XmlElement]
        public double ThresholdMaxEgkAbs { get; set; } = 2.5;
        /// <summary>
        /// The Threshold maximum CE90, of the control points, that only contain height information.
        /// </summary>
        /// <value> The threshold maximum ce90nadir. </value>
        [XmlElement]
        public double ThresholdMaxCE90nadir { get; set; } = 2.5;
        /// <summary>
        /// The Threshold maximum RPC correction shift  in pixel.
        /// </summary>
        /// <value> The threshold maximum rpc shift  in pixel. </value>
        [XmlElement]
        public double ThresholdMeanShiftRpc { get; set; } = 0.5;
        /// <summary>
        /// The Threshold maximum Tie Point shift, due to the correlation, when the height is changed.
        /// </summary>
        /// <value> The threshold maximum tp shift  in pixel. </value>
        [XmlElement]
        public double ThresholdMeanTpHeightCorr { get; set; } = 2.5;
    }

    /// <summary>
    /// Config for RPC refinement
    /// </summary>
    public class RpcRefinementConfig : BaseRpcRefinementConfig
    {
        /// <summary>
        /// The Type of RPC corrections that are applied.
        /// </summary>
        /// <value> The type of the correction. </value>
        [XmlElement]
        public RpcRefinementCorrectionType CorrectionType { get; set; }
        /// <summary>
        /// The standard deviation of the A0 term. Set negative to ignore
        /// </summary>
        /// <value>The a0.</value>
        [XmlElement]
        public double StdDevA0 { get; set; } = -1;

        /// <summary>
        /// The standard deviation of the B0 term. Set negative to ignore
        /// </summary>
        /// <value>The B0.</value>
        [XmlElement]
        public double StdDevB0 { get; set; } = -1;

        /// <summary>
        /// The Error Of the latitude coordinate for the object coordinates of the points to refine with..
        /// </summary>
        /// <value> The error phi. </value>
        [XmlElement]
        public double ErrPhi { get; set; } = 1.0;

        /// <summary>
        /// The Error of the longitude coordinate for the object coordinates of the points to refine with
        /// </summary>
        /// <value> The error lambda. </value>
        [XmlElement]
        public double ErrLambda { get; set; } = 1.0;

    }
}
