/*
 * Stores a named 3D point together with a start coordinate, standard deviations, the vectors V,
 * NV, R, GF and GRZW, two index slots, a-posteriori standard deviations and an Ellipse. Each
 * vector lives in a DVector3 and is exposed through Lambda (X), Phi (Y) and Height (Z) properties,
 * so most property groups read and write one axis of their own vector. Backing fields and the
 * Phi/Lambda views carry [JsonIgnore], so Newtonsoft.Json writes the point through its public
 * properties and the public ellipse90 field. The meter-based a-posteriori values and the CE/LE
 * figures are recomputed on every read from the current Phi of Coord. Base3DPointSettings is a
 * separate flat record with an ID, a type and three standard deviations.
 */
using System;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using Newtonsoft.Json;

namespace QUARONEX.LibGo.Data.Numerics
{
    /// <summary>
    /// Holds only public fields and no logic, so Newtonsoft.Json reads and writes it without
    /// attributes.
    /// </summary>
    public class Base3DPointSettings
    {
        public string PointID;
        public string Type;
        public double Stddev_X;
        public double Stddev_Y;
        public double Stddev_Z;
    }


    public abstract class Base3DPoint
    {
        [JsonIgnore] protected string pointID;

        /// <summary>
        /// ID des Punktes
        /// </summary>
        public string Point_ID
        {
            // There is no setter, so pointID can be assigned only by this class or a subclass
            // through the protected field.
            get => pointID;
        }

        [JsonIgnore] protected string type;

        public string TYPE
        {
            get => type;
            set => type = value;
        }

        [JsonIgnore] protected DVector3 coord;

        /// <summary>
        /// Coord is serialized whole, and Phi and Lambda are ignored views of its Y and X; Height
        /// is not ignored, so Z appears twice in the JSON.
        /// </summary>
        public DVector3 Coord
        {
            get => coord;
            set => coord = value;
        }

        /// <summary>
        /// geodätischer "Hoch-Wert" des Punktes
        /// Gauß-Krüger:   Hochwert ("Northing")
        /// Geographic:    Latitude Phi      (Nord-Süd)
        /// Geozentrisch:  Y (ECF)
        /// </summary>
        [JsonIgnore]
        public double Phi
        {
            get => coord.Y;
            set => coord.Y = value;
        }

        /// <summary>
        /// geodätischer "Rechts-Wert" des Punktes
        /// Gauß-Krüger:   Rechtswert ("Easting")
        /// Geographic:    Longitude Lambda   (Ost-West)
        /// Geozentrisch:  X (ECF)
        /// </summary>
        [JsonIgnore]
        public double Lambda
        {
            get => coord.X;
            set => coord.X = value;
        }

        /// <summary>
        /// Höhe des Punktes
        /// </summary>
        public double Height
        {
            get => coord.Z;
            set => coord.Z = value;
        }

        [JsonIgnore] protected DVector3 coordStart;

        public double Phi_Start
        {
            get => coordStart.Y;
            set => coordStart.Y = value;
        }

        public double Lambda_Start
        {
            get => coordStart.X;
            set => coordStart.X = value;
        }

        public double Height_Start
        {
            get => coordStart.Z;
            set => coordStart.Z = value;
        }


        /// <summary>
        /// The stddev properties below are abstract; Height_Stddev is a plain double while the
        /// Lambda and Phi ones are nullable, so a subclass can return null for them.
        /// </summary>
        [JsonIgnore] protected DVector3 coordStddev;
        public abstract double? Lambda_Stddev { get; set; }

        public abstract double? Phi_Stddev { get; set; }

        public abstract double Height_Stddev { get; set; }

        /// <summary>
        /// Lambda Stddev in Meter
        /// </summary>
        public abstract double? Lambda_Stddev_In_Meter { get; set; }

        /// <summary>
        /// Phi Stddev in Meter
        /// </summary>
        public abstract double? Phi_Stddev_In_Meter { get; set; }

        private DVector3 v;
        /// <summary>
        /// Lage-Verbesserung in ECF
        /// </summary>
        public double PHI_V
        {
            get => v.Y;
            set => v.Y = value;
        }
        /// <summary>
        /// Lage-Verbesserung in ECF
        /// </summary>
        public double LAMBDA_V
        {
            get => v.X;
            set => v.X = value;
        }
        public double HEIGHT_V
        {
            get => v.Z;
            set => v.Z = value;
        }
        public abstract double? PHI_V_METER { get; set; }
        public abstract double? LAMBDA_V_METER { get; set; }

        /// <summary>
        /// Only the Z component has a concrete property here; PHI_NV and LAMBDA_NV are abstract and
        /// nullable.
        /// </summary>
        protected DVector3 nv;
        public double HEIGHT_NV
        {
            get => nv.Z;
            set => nv.Z = value;
        }
        public abstract double? PHI_NV { get; set; }
        public abstract double? LAMBDA_NV { get; set; }

        private DVector3 r;
        public double PHI_R
        {
            get => r.Y;
            set => r.Y = value;
        }
        public double LAMBDA_R
        {
            get => r.X;
            set => r.X = value;
        }
        public double HEIGHT_R
        {
            get => r.Z;
            set => r.Z = value;
        }

        private DVector3 gf;
        public double PHI_GF
        {
            get => gf.Y;
            set => gf.Y = value;
        }
        public double LAMBDA_GF
        {
            get => gf.X;
            set => gf.X = value;
        }
        public double HEIGHT_GF
        {
            get => gf.Z;
            set => gf.Z = value;
        }

        private DVector3 grzw;
        public double PHI_GRZW
        {
            get => grzw.Y;
            set => grzw.Y = value;
        }
        public double LAMBDA_GRZW
        {
            get => grzw.X;
            set => grzw.X = value;
        }
        public double HEIGHT_GRZW
        {
            get => grzw.Z;
            set => grzw.Z = value;
        }

        /// <summary>
        /// Both slots start at -1, which lies outside any zero-based position.
        /// </summary>
        public int INDEX_IN_L { get; set; } = -1;
        public int INDEX_IN_X { get; set; } = -1;

        private DVector3 coordStddevApost;
        public double PHI_STDDEV_APOST
        {
            get => coordStddevApost.Y;
            set => coordStddevApost.Y = value;
        }
        public double LAMBDA_STDDEV_APOST
        {
            get => coordStddevApost.X;
            set => coordStddevApost.X = value;
        }
        public double HEIGHT_STDDEV_APOST
        {
            get => coordStddevApost.Z;
            set => coordStddevApost.Z = value;
        }

        /// <summary>
        /// Computed on every read: the degree value is multiplied by the Y component of the scale
        /// that SpatRefHelpers.GetMeterDegreeScale returns for the current latitude coord.Y.
        /// </summary>
        [JsonIgnore]
        public double PHI_STDDEV_APOST_METER => PHI_STDDEV_APOST * SpatRefHelpers.GetMeterDegreeScale(coord.Y).Y;

        /// <summary>
        /// The scale is also looked up at coord.Y, not coord.X; only its X component is used here.
        /// </summary>
        [JsonIgnore]
        public double LAMBDA_STDDEV_APOST_METER => LAMBDA_STDDEV_APOST * SpatRefHelpers.GetMeterDegreeScale(coord.Y).X;

        /// <summary>
        /// Reads both meter properties, so each call performs two scale lookups before
        /// AdjustmentHelpers.CircularError90 combines them.
        /// </summary>
        [JsonIgnore]
        public double CE_90_APOST_IN_METER => AdjustmentHelpers.CircularError90(LAMBDA_STDDEV_APOST_METER, PHI_STDDEV_APOST_METER);

        /// <summary>
        /// No degree-to-meter scale is applied to the height value.
        /// </summary>
        [JsonIgnore]
        public double LE_90_APOST => AdjustmentHelpers.LinearError90(HEIGHT_STDDEV_APOST);

        /// <summary>
        /// A public field with no initializer, so it is null until assigned, and it is serialized.
        /// </summary>
        public Ellipse ellipse90;
    }

    /// <summary>
    /// Plain data with an azimuth and two axis lengths; no units or azimuth reference are fixed by
    /// this class.
    /// </summary>
    public class Ellipse
    {
        /// <summary>
        /// Azimuth
        /// </summary>
        public double AzimuthOfSemiMajorAxis { get; set; }

        /// <summary>
        /// Semi-major axis
        /// </summary>
        public double SemiMajorAxis { get; set; }

        /// <summary>
        /// Semi-minor axis
        /// </summary>
        public double SemiMinorAxis { get; set; }
    }
}
