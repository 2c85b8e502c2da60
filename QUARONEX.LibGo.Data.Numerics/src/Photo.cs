/*
 * Holds one image of an adjustment: its RPC model, its tie and reference point observations and
 * six refinement terms, A0, AL, AS, B0, BL and BS. Each constructor that takes an RpcParameters
 * resets those six terms on it to 0 or 1e-10. It then builds a fresh RpcRefinementParameter,
 * copies the reset terms in as start values and sets a-priori standard deviations. The accessor
 * properties read and write the adjusted terms on RPC and the start, a-priori, a-posteriori and NV
 * values on RPC_REF, and RefinementMethod decides whether the four linear terms are exposed or
 * returned as null. A second set of properties converts the A0 and B0 values between meters and
 * the stored value by multiplying or dividing by pixelSize, so pixelSize must be set before they
 * are used.
 */
using System;
using System.Collections.Generic;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.CoordinateSystems;

namespace QUARONEX.LibGo.Data.Numerics
{
    public class Photo
    {
        // Basic info
        public DateTime PhotoDATE { get; }
        /// <summary>
        /// Both lists start empty rather than null, so observations can be added at once; the
        /// setters may replace them with other lists.
        /// </summary>
        public List<TiePoint> ListTiePoints { get; set; } = new List<TiePoint>();
        public List<ReferencePoint> ListReferencePoints { get; set; } = new List<ReferencePoint>();
        /// <summary>
        /// Every meter conversion below and the A0/B0 prior standard deviation set in the
        /// constructors use this value as multiplier or divisor.
        /// </summary>
        public double pixelSize;
        /// <summary>
        /// The constructors fill these from doubles by an int cast, which truncates toward zero, so
        /// 4000.7 becomes 4000.
        /// </summary>
        public int nLines, nColumns;
        public string Sensor { get; } = "";

        /// <summary>
        /// Azimuth and Elevation read these back; the fields themselves stay directly writable.
        /// </summary>
        public double az, el;
        public DMultiPolygon polygon;

        /// <summary>
        /// Nothing in this class assigns these, so they stay null until set from outside.
        /// </summary>
        public Ellipse ellipse90, ellipseError;

        /// <summary>
        /// Only the eleven-argument constructor sets this; every other constructor leaves it at 0.
        /// </summary>
        public int isNadir;

        /// <summary>
        /// Leaves RPC and RPC_REF null, so both must be assigned before any refinement accessor
        /// below is used, since every one of them dereferences them. The get-only Sensor, PhotoID
        /// and PhotoDATE keep their initial values.
        /// </summary>
        public Photo()
        {

        }

        /// <summary>
        /// Stores the image geometry and size, then prepares the refinement terms and their priors.
        /// </summary>
        public Photo(string name, string sensor, RpcParameters rpc, double az, double el, double nCols, double nRows, double pixSize, DMultiPolygon poly)
        {
            this.PhotoID = name;
            this.Sensor = sensor;
            this.RPC = rpc;
            this.az = az;
            this.el = el;
            this.nColumns = (int)nCols;
            this.nLines = (int)nRows;
            this.pixelSize = pixSize;
            this.polygon = poly;

            // These writes go onto the supplied rpc object itself, replacing whatever terms it
            // carried: the shifts start at 0 and the four linear terms at 1e-10 rather than
            // exactly zero.
            this.RPC.A0 = 0;
            this.RPC.AL = 1e-10;
            this.RPC.AS = 1e-10;
            this.RPC.B0 = 0;
            this.RPC.BL = 1e-10;
            this.RPC.BS = 1e-10;

            // Each photo built this way gets its own RpcRefinementParameter, so start values,
            // priors and results are not shared between photos.
            this.RPC_REF = new RpcRefinementParameter();

            // Set the start values of refinement Adjustment
            this.RPC_REF.A0_START = this.RPC.A0;
            this.RPC_REF.AL_START = this.RPC.AL;
            this.RPC_REF.AS_START = this.RPC.AS;
            this.RPC_REF.B0_START = this.RPC.B0;
            this.RPC_REF.BL_START = this.RPC.BL;
            this.RPC_REF.BS_START = this.RPC.BS;

            // The shift priors are divided by pixelSize: with pixelSize 0.5 the stored A0_STDDEV
            // is 4, and A0_STDDEV_In_Meter reads back 4 × 0.5 = 2. The linear-term priors are
            // fixed at 10000.
            this.RPC_REF.A0_STDDEV = 2 /this.pixelSize;
            this.RPC_REF.AL_STDDEV = 10000;
            this.RPC_REF.AS_STDDEV = 10000;
            this.RPC_REF.B0_STDDEV = 2/ this.pixelSize;
            this.RPC_REF.BL_STDDEV = 10000;
            this.RPC_REF.BS_STDDEV = 10000;

            // The a-posteriori deviations stay 0 until results are written, so
            // A0_STDDEV_APOST_IN_METER and CE_90_APOST_IN_METER read from zeros before that.
            this.RPC_REF.A0_STDDEV_APOST = 0;
            this.RPC_REF.AL_STDDEV_APOST = 0;
            this.RPC_REF.AS_STDDEV_APOST = 0;
            this.RPC_REF.B0_STDDEV_APOST = 0;
            this.RPC_REF.BL_STDDEV_APOST = 0;
            this.RPC_REF.BS_STDDEV_APOST = 0;
        }

        /// <summary>
        /// Does the same setup as the nine-argument constructor, and also sets isNadir and
        /// PhotoDATE, which no other constructor sets.
        /// </summary>
        public Photo(string name, string sensor, RpcParameters rpc, double az, double el, double nCols, double nRows, double pixSize, DMultiPolygon poly, int isNadir, DateTime date)
        {
            this.PhotoID = name;
            this.Sensor = sensor;
            this.RPC = rpc;
            this.az = az;
            this.el = el;
            this.nColumns = (int)nCols;
            this.nLines = (int)nRows;
            this.pixelSize = pixSize;
            this.polygon = poly;
            this.isNadir = isNadir;
            this.PhotoDATE = date;

            this.RPC.A0 = 0;
            this.RPC.AL = 1e-10;
            this.RPC.AS = 1e-10;
            this.RPC.B0 = 0;
            this.RPC.BL = 1e-10;
            this.RPC.BS = 1e-10;

            this.RPC_REF = new RpcRefinementParameter();

            // Set the start values of refinement Adjustment
            this.RPC_REF.A0_START = this.RPC.A0;
            this.RPC_REF.AL_START = this.RPC.AL;
            this.RPC_REF.AS_START = this.RPC.AS;
            this.RPC_REF.B0_START = this.RPC.B0;
            this.RPC_REF.BL_START = this.RPC.BL;
            this.RPC_REF.BS_START = this.RPC.BS;

            this.RPC_REF.A0_STDDEV = 2 / this.pixelSize;
            this.RPC_REF.AL_STDDEV = 10000;
            this.RPC_REF.AS_STDDEV = 10000;
            this.RPC_REF.B0_STDDEV = 2 / this.pixelSize;
            this.RPC_REF.BL_STDDEV = 10000;
            this.RPC_REF.BS_STDDEV = 10000;

            this.RPC_REF.A0_STDDEV_APOST = 0;
            this.RPC_REF.AL_STDDEV_APOST = 0;
            this.RPC_REF.AS_STDDEV_APOST = 0;
            this.RPC_REF.B0_STDDEV_APOST = 0;
            this.RPC_REF.BL_STDDEV_APOST = 0;
            this.RPC_REF.BS_STDDEV_APOST = 0;
        }

        /// <summary>
        /// Sets only name, sensor and RPC before the same refinement setup, so pixelSize, nColumns,
        /// nLines, az, el and polygon keep their defaults; PixelSize has to be set before the meter
        /// properties are used.
        /// </summary>
        public Photo(string name, string sensor, RpcParameters rpc)
        {
            this.PhotoID = name;
            this.Sensor = sensor;
            this.RPC = rpc;

            this.RPC.A0 = 0;
            this.RPC.AL = 1e-10;
            this.RPC.AS = 1e-10;
            this.RPC.B0 = 0;
            this.RPC.BL = 1e-10;
            this.RPC.BS = 1e-10;

            this.RPC_REF = new RpcRefinementParameter();

            // Set the start values of refinement Adjustment
            this.RPC_REF.A0_START = this.RPC.A0;
            this.RPC_REF.AL_START = this.RPC.AL;
            this.RPC_REF.AS_START = this.RPC.AS;
            this.RPC_REF.B0_START = this.RPC.B0;
            this.RPC_REF.BL_START = this.RPC.BL;
            this.RPC_REF.BS_START = this.RPC.BS;

            this.RPC_REF.A0_STDDEV = 2 / this.pixelSize;
            this.RPC_REF.AL_STDDEV = 10000;
            this.RPC_REF.AS_STDDEV = 10000;
            this.RPC_REF.B0_STDDEV = 2 / this.pixelSize;
            this.RPC_REF.BL_STDDEV = 10000;
            this.RPC_REF.BS_STDDEV = 10000;

            this.RPC_REF.A0_STDDEV_APOST = 0;
            this.RPC_REF.AL_STDDEV_APOST = 0;
            this.RPC_REF.AS_STDDEV_APOST = 0;
            this.RPC_REF.B0_STDDEV_APOST = 0;
            this.RPC_REF.BL_STDDEV_APOST = 0;
            this.RPC_REF.BS_STDDEV_APOST = 0;
        }

        /// <summary>
        /// Add Tie Point
        /// </summary>
        public void addTiePoint(TiePoint tp)
        {
            // Appends with no null or duplicate check, so the same tie point can be added twice.
            // ListReferencePoints has no matching method and is filled through the list itself.
            this.ListTiePoints.Add(tp);
        }

        /// <summary>
        /// Indices to build the observation matrix P and the Design matrix A_X, A_Y
        /// </summary>
        public int INDEX_IN_L { get; set; } = -1;

        /// <summary>
        /// Like INDEX_IN_L, this starts at -1 until a position is assigned.
        /// </summary>
        public int INDEX_IN_X { get; set; } = -1;

        /// <summary>
        /// Get-only, so only the constructors that take a name set it; the parameterless
        /// constructor leaves it null.
        /// </summary>
        public string PhotoID { get; }

        /// <summary>
        /// Wraps the public pixelSize field, so a write through either one is seen by the other and
        /// by every meter conversion.
        /// </summary>
        public double PixelSize
        {
            get => this.pixelSize;
            set => this.pixelSize = value;
        }

        // normal Values

        public RpcParameters RPC { get; set; }

        /// <summary>
        /// Holds the start values, the a-priori and a-posteriori standard deviations and the NV
        /// values, while the adjusted terms themselves live on RPC.
        /// </summary>
        public RpcRefinementParameter RPC_REF { get; set; }

        /// <summary>
        /// Controls the linear-term accessors: with 0 their getters return null, with 1 their
        /// setters need a value, and with any other number they are exposed and null writes are
        /// ignored. It is 0 until set.
        /// </summary>
        public int RefinementMethod { get; set; }

        // Adjusted Values

        public double A0
        {
            // A0 and B0 are not nullable and ignore RefinementMethod, so the shift terms are
            // always exposed.
            get => this.RPC.A0;
            set => this.RPC.A0 = value;
        }

        public double? AL
        {
            get
            {
                // Only method 0 hides the term; every other method, including 1 and any unlisted
                // number, returns the stored value.
                switch (this.RefinementMethod)
                {
                    case 0:
                        return null;
                    default:
                        return this.RPC.AL;
                }
            }
            set
            {
                // Under method 1 a null value throws from value.Value. Under any other method, 0
                // included, null leaves the term unchanged and a number is still written, even
                // though method 0 then reads it back as null.
                switch (this.RefinementMethod)
                {
                    case 1:
                        this.RPC.AL = value.Value;
                        break;
                    default:
                        if (value != null)
                        {
                            this.RPC.AL = value.Value;
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Follows the same RefinementMethod rules as AL, applied to RPC.AS.
        /// </summary>
        public double? AS
        {
            get
            {
                switch (this.RefinementMethod)
                {
                    case 0:
                        return null;
                    default:
                        return this.RPC.AS;
                }
            }
            set
            {
                switch (this.RefinementMethod)
                {
                    case 1:
                        this.RPC.AS = value.Value;
                        break;
                    default:
                        if (value != null)
                        {
                            this.RPC.AS = value.Value;
                        }

                        break;
                }
            }
        }

        public double B0
        {
            get => this.RPC.B0;
            set => this.RPC.B0 = value;
        }

        /// <summary>
        /// Follows the same RefinementMethod rules as AL, applied to RPC.BL.
        /// </summary>
        public double? BL
        {
            get
            {
                switch (this.RefinementMethod)
                {
                    case 0:
                        return null;
                    default:
                        return this.RPC.BL;
                }
            }
            set
            {
                switch (this.RefinementMethod)
                {
                    case 1:
                        this.RPC.BL = value.Value;
                        break;
                    default:
                        if (value != null)
                        {
                            this.RPC.BL = value.Value;
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Follows the same RefinementMethod rules as AL, applied to RPC.BS.
        /// </summary>
        public double? BS
        {
            get
            {
                switch (this.RefinementMethod)
                {
                    case 0:
                        return null;
                    default:
                        return this.RPC.BS;
                }
            }
            set
            {
                switch (this.RefinementMethod)
                {
                    case 1:
                        this.RPC.BS = value.Value;
                        break;
                    default:
                        if (value != null)
                        {
                            this.RPC.BS = value.Value;
                        }

                        break;
                }
            }
        }

        // Initial Values - these are the entries in RPC_REF.

        public double A0_START
        {
            // Reads and writes the same RPC_REF.A0_START that A0_START_IN_METER converts, with no
            // clamp on this path.
            get => this.RPC_REF.A0_START;
            set => this.RPC_REF.A0_START = value;
        }

        /// <summary>
        /// Follows the same RefinementMethod rules as AL, applied to the start value in RPC_REF.
        /// </summary>
        public double? AL_START
        {
            get
            {
                switch (this.RefinementMethod)
                {
                    case 0:
                        return null;
                    default:
                        return this.RPC_REF.AL_START;
                }
            }
            set
            {
                switch (this.RefinementMethod)
                {
                    case 1:
                        this.RPC_REF.AL_START = value.Value;
                        break;
                    default:
                        if (value != null)
                        {
                            this.RPC_REF.AL_START = value.Value;
                        }

                        break;
                }
            }
        }

        public double? AS_START
        {
            get
            {
                switch (this.RefinementMethod)
                {
                    case 0:
                        return null;
                    default:
                        return this.RPC_REF.AS_START;
                }
            }
            set
            {
                switch (this.RefinementMethod)
                {
                    case 1:
                        this.RPC_REF.AS_START = value.Value;
                        break;
                    default:
                        if (value != null)
                        {
                            this.RPC_REF.AS_START = value.Value;
                        }

                        break;
                }
            }
        }

        public double B0_START
        {
            get => this.RPC_REF.B0_START;
            set => this.RPC_REF.B0_START = value;
        }

        public double? BL_START
        {
            get
            {
                switch (this.RefinementMethod)
                {
                    case 0:
                        return null;
                    default:
                        return this.RPC_REF.BL_START;
                }
            }
            set
            {
                switch (this.RefinementMethod)
                {
                    case 1:
                        this.RPC_REF.BL_START = value.Value;
                        break;
                    default:
                        if (value != null)
                        {
                            this.RPC_REF.BL_START = value.Value;
                        }

                        break;
                }
            }
        }

        public double? BS_START
        {
            get
            {
                switch (this.RefinementMethod)
                {
                    case 0:
                        return null;
                    default:
                        return this.RPC_REF.BS_START;
                }
            }
            set
            {
                switch (this.RefinementMethod)
                {
                    case 1:
                        this.RPC_REF.BS_START = value.Value;
                        break;
                    default:
                        if (value != null)
                        {
                            this.RPC_REF.BS_START = value.Value;
                        }

                        break;
                }
            }
        }

        // A-Priori Values

        public double A0_STDDEV
        {
            get => this.RPC_REF.A0_STDDEV;
            // Any value at or below 1e-10, zero and negatives included, is raised to 1e-10, so
            // this setter never stores a zero or negative deviation.
            set
            {
                this.RPC_REF.A0_STDDEV = value;
                if (this.RPC_REF.A0_STDDEV <= 1e-10) { this.RPC_REF.A0_STDDEV = 1e-10; }
            }
        }

        public double? AL_STDDEV
        {
            get
            {
                switch (this.RefinementMethod)
                {
                    case 0:
                        return null;
                    default:
                        return this.RPC_REF.AL_STDDEV;
                }
            }
            set
            {
                switch (this.RefinementMethod)
                {
                    case 1:
                        this.RPC_REF.AL_STDDEV = value.Value;
                        break;
                    default:
                        if (value != null)
                        {
                            this.RPC_REF.AL_STDDEV = value.Value;
                        }

                        break;
                }

                // The clamp runs after the switch on every path, so even a null write that is
                // ignored still raises a stored value below 1e-10 to 1e-10.
                if (this.RPC_REF.AL_STDDEV <= 1e-10) { this.RPC_REF.AL_STDDEV = 1e-10; }
            }
        }

        public double? AS_STDDEV
        {
            get
            {
                switch (this.RefinementMethod)
                {
                    case 0:
                        return null;
                    default:
                        return this.RPC_REF.AS_STDDEV;
                }
            }
            set
            {
                switch (this.RefinementMethod)
                {
                    case 1:
                        this.RPC_REF.AS_STDDEV = value.Value;
                        break;
                    default:
                        if (value != null)
                        {
                            this.RPC_REF.AS_STDDEV = value.Value;
                        }

                        break;
                }

                if (this.RPC_REF.AS_STDDEV <= 1e-10) { this.RPC_REF.AS_STDDEV = 1e-10; }
            }
        }

        /// <summary>
        /// Uses the same 1e-10 floor as A0_STDDEV, applied to the B0 prior.
        /// </summary>
        public double B0_STDDEV
        {
            get => this.RPC_REF.B0_STDDEV;
            set
            {
                this.RPC_REF.B0_STDDEV = value;
                if (this.RPC_REF.B0_STDDEV <= 1e-10) { this.RPC_REF.B0_STDDEV = 1e-10; }
            }
        }

        public double? BL_STDDEV
        {
            get
            {
                switch (this.RefinementMethod)
                {
                    case 0:
                        return null;
                    default:
                        return this.RPC_REF.BL_STDDEV;
                }
            }
            set
            {
                switch (this.RefinementMethod)
                {
                    case 1:
                        this.RPC_REF.BL_STDDEV = value.Value;
                        break;
                    default:
                        if (value != null)
                        {
                            this.RPC_REF.BL_STDDEV = value.Value;
                        }

                        break;
                }

                if (this.RPC_REF.BL_STDDEV <= 1e-10) { this.RPC_REF.BL_STDDEV = 1e-10; }
            }
        }

        public double? BS_STDDEV
        {
            get
            {
                switch (this.RefinementMethod)
                {
                    case 0:
                        return null;
                    default:
                        return this.RPC_REF.BS_STDDEV;
                }
            }
            set
            {
                switch (this.RefinementMethod)
                {
                    case 1:
                        this.RPC_REF.BS_STDDEV = value.Value;
                        break;
                    default:
                        if (value != null)
                        {
                            this.RPC_REF.BS_STDDEV = value.Value;
                        }

                        break;
                }

                if (this.RPC_REF.BS_STDDEV <= 1e-10) { this.RPC_REF.BS_STDDEV = 1e-10; }
            }
        }

        // Meter Units, for external use.

        // Initial Values - these are the entries in RPC_REF, only for A0 and B0.

        public double A0_START_IN_METER
        {
            // Multiplies the stored value by pixelSize: with pixelSize 0.5, a stored 6 reads back
            // as 3 meters.
            get => this.RPC_REF.A0_START * pixelSize;
            set
            {
                // The clamp works on the meter value before conversion: with pixelSize 0.5, 3 m is
                // stored as 6, while -200000 m is first raised to -99999 and then stored as
                // -199998.
                this.RPC_REF.A0_START = value;
                if (this.RPC_REF.A0_START <= -99999) { this.RPC_REF.A0_START = -99999; }
                this.RPC_REF.A0_START = this.RPC_REF.A0_START / pixelSize;
            }
        }

        /// <summary>
        /// Uses the same conversion and -99999 floor as A0_START_IN_METER, applied to B0.
        /// </summary>
        public double B0_START_IN_METER
        {
            get => this.RPC_REF.B0_START * this.pixelSize;
            set
            {
                this.RPC_REF.B0_START = value;
                if (this.RPC_REF.B0_START <= -99999) { this.RPC_REF.B0_START = -99999; }
                this.RPC_REF.B0_START = this.RPC_REF.B0_START / pixelSize;
            }
        }

        // A-Priori Values

        public double A0_STDDEV_In_Meter
        {
            get => this.RPC_REF.A0_STDDEV * this.pixelSize;
            set
            {
                // The 1e-10 floor applies to the meter value before the division by pixelSize, so
                // 1 m with pixelSize 0.5 is stored as 2.
                this.RPC_REF.A0_STDDEV = value;
                if (this.RPC_REF.A0_STDDEV <= 1e-10) { this.RPC_REF.A0_STDDEV = 1e-10; }
                this.RPC_REF.A0_STDDEV = this.RPC_REF.A0_STDDEV / this.pixelSize;
            }
        }

        /// <summary>
        /// Uses the same floor-then-divide conversion as A0_STDDEV_In_Meter, applied to B0.
        /// </summary>
        public double B0_STDDEV_In_Meter
        {
            get => this.RPC_REF.B0_STDDEV * this.pixelSize;
            set
            {
                this.RPC_REF.B0_STDDEV = value;
                if (this.RPC_REF.B0_STDDEV <= 1e-10) { this.RPC_REF.B0_STDDEV = 1e-10; }
                this.RPC_REF.B0_STDDEV = this.RPC_REF.B0_STDDEV / this.pixelSize;
            }
        }

        // A-Posterior Values

        //
        // Adjusted residuals
        //

        public double A0_NV => this.RPC_REF.A0_NV;

        /// <summary>
        /// These are read-only views of the RPC_REF NV values; the linear terms follow the method-0
        /// null rule, while A0_NV and B0_NV are always returned.
        /// </summary>
        public double? AL_NV
        {
            get
            {
                switch (this.RefinementMethod)
                {
                    case 0:
                        return null;
                    default:
                        return this.RPC_REF.AL_NV;
                }
            }
        }

        public double? AS_NV
        {
            get
            {
                switch (this.RefinementMethod)
                {
                    case 0:
                        return null;
                    default:
                        return this.RPC_REF.AS_NV;
                }
            }
        }

        public double B0_NV => this.RPC_REF.B0_NV;

        public double? BL_NV
        {
            get
            {
                switch (this.RefinementMethod)
                {
                    case 0:
                        return null;
                    default:
                        return this.RPC_REF.BL_NV;
                }
            }
        }

        public double? BS_NV
        {
            get
            {
                switch (this.RefinementMethod)
                {
                    case 0:
                        return null;
                    default:
                        return this.RPC_REF.BS_NV;
                }
            }
        }

        //
        // Adjusted standard deviations
        //

        public double A0_STDDEV_APOST_IN_METER => this.RPC_REF.A0_STDDEV_APOST * this.pixelSize;

        /// <summary>
        /// Converted like the other meter values, by multiplying the stored deviation by pixelSize.
        /// </summary>
        public double B0_STDDEV_APOST_IN_METER => this.RPC_REF.B0_STDDEV_APOST * this.pixelSize;

        /// <summary>
        /// Passes the two meter-valued a-posteriori shift deviations to
        /// AdjustmentHelpers.CircularError90, so the result depends on pixelSize and on results
        /// having been written to RPC_REF.
        /// </summary>
        public double CE_90_APOST_IN_METER => AdjustmentHelpers.CircularError90(this.A0_STDDEV_APOST_IN_METER, this.B0_STDDEV_APOST_IN_METER);


        /// <summary>
        /// Read-only views of az and el; after construction, only the public fields can change
        /// them.
        /// </summary>
        public double Azimuth { get => az; }
        public double Elevation { get => el; }
    }
}
