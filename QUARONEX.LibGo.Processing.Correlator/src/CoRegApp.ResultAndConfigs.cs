using System;
using System.Linq;
using System.Drawing;
using System.ComponentModel;
using System.Xml.Serialization;
using CommandLine;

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
    /// Result of a CoRegApp call.
    /// </summary>
    public class CoRegAppResult : AppResult
    {
        /// <summary>
        /// The co - registered Raster.
        /// Can be null if there is only a tiefile as output
        /// </summary>
        public SplitAndTileAppResult Rasters { get; set; }
        /// <summary>
        /// The Valid count
        /// </summary>
        public int ValidCount { get; set; }
        /// <summary>
        /// The R MSE
        /// </summary>
        public double RMSER { get; set; }

        /// <summary>
        /// disposes this class
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected override void Dispose(bool disposing)
        {
            // Releases the tiled output only; this may be null when the run produced just a tie
            // file, hence the null-conditional call.
            this.Rasters?.Dispose();
        }
    }
    /// <summary>
    /// Config for CoRegistration
    /// </summary>
    public class CoRegConfig
    {
        /// <summary>
        /// The Reference RMS error threshold, if the reference's sqrt(E²σ²x²+N²σ²y) is over the threshold the app will be cancelled
        /// </summary>
        /// <value> The reference RMSE threshold. </value>
        [XmlElement]
        [Description("The Reference RMS error threshold. Not used for RPC refinement.")]
        public double RefRMSEThresh { get; set; }
        /// <summary>
        /// Whether to reproject to reference if RMSE is below threshold
        /// </summary>
        /// <value> <c>true</c> if [reproj to reference below threshold]; otherwise, <c>false</c>. </value>
        [XmlElement]
        [Description("Whether to reproject to reference if RMSE is below threshold. Not used for RPC refinement.")]
        public bool ReprojToRefBelowThresh { get; set; } = true;
        /// <summary>
        /// The type of the point transformation. When using RPC transformation then affine is always used. <see cref="PointCoordTansformType" />.
        /// </summary>
        /// <value>
        /// The type of the transformation.
        /// </value>
        [XmlElement]
        [Description("The type of the point transformation. When using RPC transformation then affine is always used.")]
        public PointCoordTansformType TransformationType { get; set; } = PointCoordTansformType.Affine;
        /// <summary>
        /// The amount of outliers, in percent. Not used for RPC refinement.
        /// </summary>
        /// <value>
        /// The outlier.
        /// </value>
        [XmlElement]
        [Description("The amount of outliers, in percent. Not used for RPC refinement.")]
        public double Outlier { get; set; } = 10;
        /// <summary>
        /// The amount of check outliers, in percent. 
        /// </summary>
        /// <value>
        /// The outlier.
        /// </value>
        [XmlElement]
        [Description("The amount of check outliers, in percent.")]
        public double CheckOutlier { get; set; } = 0;

        /// <summary>
        /// The Check RMS error threshold
        /// </summary>
        /// <value> The maximum RMSER. </value>
        [XmlElement]
        [Description("The Check RMS error threshold")]
        public double MaxCheckRMSER { get; set; } = Int16.MaxValue;

        /// <summary>
        /// The Minimum number of GCPs
        /// </summary>
        /// <value>The minimum gcp.</value>
        [XmlElement]
        [Description("The Minimum number of GCPs")]
        public int MinGcp { get; set; } = 4;

        /// <summary>
        /// The Minimum number of GCPs used
        /// </summary>
        /// <value> The minimum gcp. </value>
        [XmlElement]
        [Description("The Minimum number of GCPs used")]
        public int MinGcpUsed { get; set; } = 3;

        /// <summary>
        /// The Minimum number of checks
        /// </summary>
        /// <value>The minimum checks.</value>
        [XmlElement]
        [Description(" The Minimum number of checks")]
        public int MinChecks { get; set; } = 3;

        /// <summary>
        /// Whether to use the reference cellsize for the correlation. Otherwise the values from the Correlator Configs are used.
        /// </summary>
        /// <value><c>true</c> if [use reference cellsize for all correlations]; otherwise, <c>false</c>.</value>
        [XmlElement]
        [Description("Whether to use the reference cellsize for the correlation. Otherwise the values from the Correlator Configs are used.")]
        public bool UseReferenceCellsize { get; set; } = true;
    }

    /// <summary>
    /// Config for RPC refinement
    /// </summary>
    public class RPCRefinenemtConfig
    {
        /// <summary>
        /// The Check RMS error threshold
        /// </summary>
        /// <value> The maximum RMSER. </value>
        [XmlElement]
        [Description("The Check RMS error threshold")]
        public double MaxCheckRMSER { get; set; } = Int16.MaxValue;

        /// <summary>
        /// The Minimum number of TPs
        /// </summary>
        /// <value>The minimum gcp.</value>
        [XmlElement]
        [Description("The Minimum number of TPs")]
        public int MinTp { get; set; } = 4;

        /// <summary>
        /// The Minimum number of TPs used
        /// </summary>
        /// <value> The minimum gcp. </value>
        [XmlElement]
        [Description("The Minimum number of TPs used")]
        public int MinTpUsed { get; set; } = 3;

        /// <summary>
        /// The Minimum number of checks
        /// </summary>
        /// <value>The minimum checks.</value>
        [XmlElement]
        [Description(" The Minimum number of checks")]
        public int MinChecks { get; set; } = 6;
    }

    /// <summary>
    /// Config for stabilized CoRegistration
    /// </summary>
    public class StabilizeCoRegConfig
    {
        /// <summary>
        /// The Check RMS error threshold
        /// </summary>
        /// <value> The maximum RMSER. </value>
        [XmlElement]
        [Description("The Check RMS error threshold")]
        public double MaxCheckRMSER { get; set; } = Int16.MaxValue;

        /// <summary>
        /// The Check RMS error threshold for the nadir image(s).
        /// </summary>
        /// <value> The maximum RMSER. </value>
        [XmlElement]
        [Description("The Check RMS error threshold for the nadir image(s).")]
        public double MaxNadirRMSER { get; set; } = Int16.MaxValue;

        /// <summary>
        /// The Minimum number of TPs
        /// </summary>
        /// <value>The minimum gcp.</value>
        [XmlElement]
        [Description("The Minimum number of TPs")]
        public int MinTp { get; set; } = 4;

        /// <summary>
        /// The Minimum number of TPs for the nadir image(s).
        /// </summary>
        /// <value>The minimum gcp.</value>
        [XmlElement]
        [Description("The Minimum number of TPs for the nadir image(s).")]
        public int MinNadirTp { get; set; } = 4;

        /// <summary>
        /// The Minimum number of TPs used
        /// </summary>
        /// <value> The minimum gcp. </value>
        [XmlElement]
        [Description("The Minimum number of TPs used")]
        public int MinTpUsed { get; set; } = 3;

        /// <summary>
        /// The Minimum number of checks
        /// </summary>
        /// <value>The minimum checks.</value>
        [XmlElement]
        [Description("The Minimum number of checks")]
        public int MinChecks { get; set; } = 6;

        /// <summary>
        /// The Minimum number of checks for the nadir image(s).
        /// </summary>
        /// <value>The minimum checks.</value>
        [XmlElement]
        [Description("The Minimum number of checks for the nadir image(s).")]
        public int MinNadirChecks { get; set; } = 3;

        /// <summary>
        /// Whether to filter the DEM.
        /// </summary>
        [XmlElement]
        [Description("Whether to filter the DEM.")]
        public bool FilterDEM { get; set; } = true;
        /// <summary>
        /// The Pixel Size, the raster gets resampled to, when resampled from DD into UTM
        /// </summary>
        /// <value> The pixel size. </value>
        [XmlElement]
        [Description("The Pixel Size, the raster gets resampled to, when resampled from DD into UTM")]
        public int FirstResamplingStep { get; set; } = 12;

        /// <summary>
        /// The Pixel Size, the raster gets resampled to, before the final filtering step is executed.
        /// </summary>
        /// <value> The pixel size. </value>
        [XmlElement]
        [Description("The Pixel Size, the raster gets resampled to, before the final filtering step is executed.")]
        public int SecondResamplingStep { get; set; } = 24;
        /// <summary>
        /// First Filterexpression, this Filterstep is the one after the DEM was resampled to UTM
        /// </summary>
        /// <value> The expression. </value>
        [XmlElement]
        [Description("First Filterexpression, this Filterstep is the one after the DEM was resampled to UTM")]
        public string FirstExpression { get; set; } = "output = WindowMedian(a, 5);";
        /// <summary>
        /// Second Filterexpression, this Filterstep is the one after the DEM was resampled to the final pixel size
        /// </summary>
        /// <value> The expression. </value>
        [XmlElement]
        [Description("Second Filterexpression, this Filterstep is the one after the DEM was resampled to the final pixel size")]
        public string SecondExpression { get; set; } = "DEF Filter filter = CreateGaussianFilter(5); \\n output = Filtered(a, filter);";

        /// <summary>
        /// Exit App if DEM has NoData pixels within extent of the nadir images.
        /// </summary>
        [XmlElement]
        [Description("Exit App if DEM has NoData pixels within extent of the nadir images.")]
        public bool CancelIfDEMNoData { get; set; } = true;
        
    }
}
