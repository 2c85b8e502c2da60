/*
 * Defines a ground control point in geographic coordinates, with X as longitude, Y as latitude and
 * Z as height. Its horizontal standard deviations are stored in degrees, and properties convert
 * them to and from metres. A factory hands out one point per ID, so repeated IDs return the first
 * point created. Only newly created points are appended to the caller's list.
 */
using System.Collections.Generic;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using MathNet.Numerics.LinearAlgebra.Double;

namespace QUARONEX.LibGo.Data.Numerics
{
    public class MeasuringPoint : Base3DPoint
    {

        public MeasuringPoint(string measuringPointID,
                    double latitude, double longitude, double height)
            : base()
        {

            // coord and coordStart get the same values, so the point starts at its given position.
            pointID = measuringPointID;

            this.coord.X = longitude;
            this.coord.Y = latitude;
            this.coord.Z = height;

            this.coordStart.X = longitude;
            this.coordStart.Y = latitude;
            this.coordStart.Z = height;

            this.coordStddev.X = 8.983152841195214E-06;  // equals 1 [m] horizontal
            this.coordStddev.Y = 8.983152841195214E-06;
            this.coordStddev.Z = 2;

            this.type = "GCP";
        }

        /// <summary>
        /// The nullable standard-deviation and NV setters read value.Value, so assigning null
        /// throws InvalidOperationException.
        /// </summary>
        public override double? Lambda_Stddev
        {
            get
            {
                return this.coordStddev.X;
            }
            set
            {
                this.coordStddev.X = value.Value;
            }
        }

        public override double? Phi_Stddev
        {
            get
            {
                return this.coordStddev.Y;
            }
            set
            {
                this.coordStddev.Y = value.Value;
            }
        }

        public override double Height_Stddev
        {
            get
            {
                return this.coordStddev.Z;
            }
            set
            {
                this.coordStddev.Z = value;
            }
        }

        /// <summary>
        /// Converts with a fixed 6378137 m radius (metres = degrees × 6378137 × π / 180), so the
        /// default 8.983152841195214E-06 degrees reads as 1 m.
        /// </summary>
        public override double? Phi_Stddev_In_Meter
        {
            get
            {
                // from degree to meter
                return this.coordStddev.Y * 6378137 * System.Math.PI / 180;
            }
            // Clamps to at least 0.001 m before converting, so 0.0005 m is stored as about
            // 8.98E-09 degrees.
            set
            {
                coordStddev.Y = value.Value;

                if (coordStddev.Y <= 0.001)
                {
                    coordStddev.Y = 0.001;
                }

                // from meter to degree 
                coordStddev.Y = coordStddev.Y / 6378137 * 180 / System.Math.PI;

            }
        }

        /// <summary>
        /// Uses the same fixed factor as latitude, unlike LAMBDA_V_METER, which takes its scale
        /// from GetMeterDegreeScale at Phi.
        /// </summary>
        public override double? Lambda_Stddev_In_Meter
        {
            get
            {
                // from degree to meter  
                return this.coordStddev.X * 6378137 * System.Math.PI / 180;

            }
            set
            {
                coordStddev.X = value.Value;

                if (coordStddev.X <= 0.001)
                {
                    coordStddev.X = 0.001;
                }

                // from meter to degree 
                this.coordStddev.X = coordStddev.X / 6378137 * 180 / System.Math.PI;
            }
        }

        /// <summary>
        /// The residual is scaled by the factors GetMeterDegreeScale returns for the point's
        /// latitude: the Y factor here and the X factor for LAMBDA_V.
        /// </summary>
        public override double? PHI_V_METER
        {
            get
            {
                var pm = SpatRefHelpers.GetMeterDegreeScale(Phi);

                return PHI_V * pm.Y;
            }
            set
            {

            }
        }

        public override double? LAMBDA_V_METER
        {
            get
            {
                var pm = SpatRefHelpers.GetMeterDegreeScale(Phi);

                return LAMBDA_V * pm.X;
            }
            set
            {

            }
        }

        public override double? PHI_NV
        {
            get
            {
                return this.nv.Y;
            }
            set
            {
                nv.Y = value.Value;
            }
        }

        public override double? LAMBDA_NV
        {
            get
            {
                return this.nv.X;
            }
            set
            {
                nv.X = value.Value;
            }
        }
    }


    public class MeasuringPointFactory
    {
        private readonly Dictionary<string, MeasuringPoint> CREATED_MEASURING_POINTS = new Dictionary<string, MeasuringPoint>();

        /// <summary>
        /// Returns the cached point if the ID was requested since the last Clear, ignoring the new
        /// coordinates and mpList. Otherwise it creates the point, caches it and appends it to
        /// mpList. A null ID throws from the dictionary lookup.
        /// </summary>
        public MeasuringPoint createMeasuringPoint(
            string measuringPointID, double phi, double lambda, double height, List<MeasuringPoint> mpList)
        {

            MeasuringPoint createdMeasuringPoint = null;
            if (!CREATED_MEASURING_POINTS.TryGetValue(measuringPointID, out createdMeasuringPoint))
            {
                // measurement point not created yet
                MeasuringPoint newMeasuringPoint = new MeasuringPoint(measuringPointID, phi, lambda, height);
                CREATED_MEASURING_POINTS.Add(measuringPointID, newMeasuringPoint);
                mpList.Add(newMeasuringPoint);
                return newMeasuringPoint;
            }
            else
            {
                // measuring point was already created
                return createdMeasuringPoint;
            }
        }

        /// <summary>
        /// Only the cache is emptied: lists filled earlier keep their points, and the next request
        /// for an old ID creates a fresh point.
        /// </summary>
        public void Clear()
        {
            CREATED_MEASURING_POINTS.Clear();
        }
    }
}
