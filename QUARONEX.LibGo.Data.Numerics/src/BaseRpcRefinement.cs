using System.Xml.Serialization;
using CommandLine;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Numerics
{
    /// <summary>
    /// Shared settings for the iterative RPC adjustment; each property is both an XML element and a
    /// command-line option, so renaming a property changes both the file format and the option
    /// name.
    /// </summary>
    public class BaseRpcRefinementConfig
    {
        [XmlElement]
        [Option]
        /// <summary>
        /// Threshold für max Norm des Verbesserungsvektors
        /// </summary>
        public double ThresholdMaxNV { get; set; } = 4;
        /// <summary>
        /// The adjustment stops after this many iterations even if the thresholds below have not
        /// been reached.
        /// </summary>
        [XmlElement]
        [Option]
        /// <summary>
        /// max Anzahl der Iterationen der Ausgleichung
        /// </summary>
        public int MaxIterations { get; set; } = 10;
        [XmlElement]
        [Option]
        /// <summary>
        /// Threshold für max delta X Änderung
        /// </summary>
        public double ThresholdMaxDeltaX { get; set; } = 0.001;
        [XmlElement]
        [Option]
        /// <summary>
        /// Fehler Max für Passpunkt in X-Richtung
        /// </summary>
        public double ErrImagePointX { get; set; } = 0.2;
        [XmlElement]
        [Option]
        /// <summary>
        /// Fehler Max für Passpunkt in Y-Richtung
        /// </summary>
        public double ErrImagePointY { get; set; } = 0.2;
        [XmlElement]
        [Option]
        /// <summary>
        /// Max Höhe für Abweichung DGM-Kalibrierpunkt r.H. - projizierter Passpunkt
        /// </summary>
        public double ErrH { get; set; } = 4;
    }

    /// <summary>
    /// Adds acceptance thresholds for automatic refinement; ToString reports only three of the
    /// settings.
    /// </summary>
    public class AutoRpcRefinementConfig : BaseRpcRefinementConfig
    {
        public override string ToString()
        {
            return $"ThresholdMaxNV:{ThresholdMaxNV} MaxIterations:{MaxIterations} ErrH:{ErrH}";
        }

        /// <summary>
        /// The a-posteriori variance of the first iteration is expected to fall between this
        /// minimum and the maximum below, for example 0.7 to 1.3 around an ideal of 1.
        /// </summary>
        [XmlElement]
        [Option]
        /// <summary>
        /// Grenzwert min m0 a posteriori (s0*s0) für m0 der ersten Iteration
        /// </summary>
        public double ThresholdMinM0aposteriori { get; set; } = 0.7;
        [XmlElement]
        [Option]
        /// <summary>
        /// Grenzwert max m0 a posteriori (s0*s0) für m0 der ersten Iteration
        /// </summary>
        public double ThresholdMaxM0aposteriori { get; set; } = 1.3;
        [XmlElement]
        [Option]
        /// <summary>
        /// Minimale stochastische Abschätzung
        /// </summary>
        public double ThresholdMinEV { get; set; } = 1;
        [XmlElement]
        [Option]
        public double ThresholdMaxEkAbs { get; set; } = 2;
        [XmlElement]
        [Option]
        public double ThresholdMaxEgkAbs { get; set; } = 2.5;
        [XmlElement]
        [Option]
        public double ThresholdMaxCE90nadir { get; set; } = 2.5;
        [XmlElement]
        [Option]
        /// <summary>
        /// Grenzwert Delta-Punkte für RPCs
        /// </summary>
        public double ThresholdMeanShiftRpc { get; set; } = 0.5;
        [XmlElement]
        [Option]
        /// <summary>
        /// Grenzwert Delta-Höhen für TPs
        /// </summary>
        public double ThresholdMeanTpHeightCorr { get; set; } = 2.5;
    }

    /// <summary>
    /// Settings for manual refinement; unlike the other configs these properties carry no Option
    /// attribute, so they can only be set through XML.
    /// </summary>
    public class RpcRefinementConfig : BaseRpcRefinementConfig
    {
        [XmlElement]
        /// <summary>
        /// s. LibGo.Data.CoordinateSystems.RpcRefinementCorrectionType
        /// </summary>
        public CoordinateSystems.RpcRefinementCorrectionType CorrectionType { get; set; }

        /// <summary>
        /// The default of -1 is a marker value, not a real standard deviation, so consumers must
        /// test for it before using it as a weight.
        /// </summary>
        [XmlElement]
        /// <summary>
        /// Standardabweichung Starwertes a0 in Bildkoordinaten in [Pixeln]
        /// </summary>
        public double StdDevA0 { get; set; } = -1;
        [XmlElement]
        /// <summary>
        /// Standardabweichung Starwertes b0 in Bildkoordinaten in [Pixeln]
        /// </summary>
        public double StdDevB0 { get; set; } = -1;
        [XmlElement]
        /// <summary>
        /// Bodenfehler in Phi-Richtung in Bildkoordinaten [Pixeln]
        /// </summary>
        public double ErrPhi { get; set; } = 1;
        [XmlElement]
        /// <summary>
        /// Bodenfehler in Lambda-Richtung in Bildkoordinaten [Pixeln]
        /// </summary>
        public double ErrLambda { get; set; } = 1;
    }

    /// <summary>
    /// Holds six parameters (AL, AS, A0, BL, BS, B0), each with its start value, standard
    /// deviation, result, normalized residual, gross-error and limit fields, and a-posteriori
    /// standard deviation.
    /// </summary>
    public class RpcRefinementParameter
    {
        public double AL_START   ;
        public double AS_START   ;
        public double A0_START   ;
        public double BL_START   ;
        public double BS_START   ;
        public double B0_START   ;
                
        public double AL_STDDEV  ;
        public double AS_STDDEV  ;
        public double A0_STDDEV  ;
        public double BL_STDDEV  ;
        public double BS_STDDEV  ;
        public double B0_STDDEV;
                
        public double AL_R       ;
        public double AS_R       ;
        public double A0_R       ;
        public double BL_R       ;
        public double BS_R       ;
        public double B0_R;
                
        public double AL_NV      ;
        public double AS_NV      ;
        public double A0_NV      ;
        public double BL_NV      ;
        public double BS_NV      ;
        public double B0_NV;
                
        public double AL_GF      ;
        public double AS_GF      ;
        public double A0_GF      ;
        public double BL_GF      ;
        public double BS_GF      ;
        public double B0_GF;
                
        public double AL_GRZW    ;
        public double AS_GRZW    ;
        public double A0_GRZW    ;
        public double BL_GRZW    ;
        public double BS_GRZW    ;
        public double B0_GRZW;
                
        public double AL_STDDEV_APOST;
        public double AS_STDDEV_APOST;
        public double A0_STDDEV_APOST;
        public double BL_STDDEV_APOST;
        public double BS_STDDEV_APOST;
        public double B0_STDDEV_APOST;
    }
}
