/*
 * Stores heading, attitude and bank as floats, either given directly or derived from a rotation of
 * angle radians about the axis (X, Y, Z).
 */
using QUARONEX.LibGo.Helpers;
using System;

namespace QUARONEX.LibGo.Vector.Helpers
{
    public readonly struct EulerAngles
    {
        public readonly float heading;
        public readonly float attitude;
        public readonly float bank;

        public EulerAngles(float heading, float attitude, float bank)
        {
            this.heading = heading;
            this.attitude = attitude;
            this.bank = bank;
        }

        public EulerAngles(double X, double Y, double Z, double angle)
        {
            double s = Math.Sin(angle);
            double c = Math.Cos(angle);
            double t = 1 - c;

            // When the attitude sine Y*Z*t + X*s passes ±0.998 the rotation is near a pole, where
            // heading and bank cannot be told apart, so bank is fixed at 0 and attitude at ±π/2.
            const double MaxVal = 0.998;

            if (Y * Z * t + X * s > MaxVal)
            { /* North pole */
                heading = (float)(2 * Math.Atan2(Y * Math.Sin(angle / 2), Math.Cos(angle / 2)));
                attitude = (float)(Math.PI / 2);
                bank = 0f;
            }
            else if (Y * Z * t + X * s < -MaxVal)
            { /* South pole */
                heading = (float)(-2 * Math.Atan2(Y * Math.Sin(angle / 2), Math.Cos(angle / 2)));
                attitude = -(float)(Math.PI / 2);
                bank = 0f;
            }
            else
            {
                heading = (float)(Math.Atan2((Z * s - Y * X * t), (1 - (Z * Z + X * X) * t)));
                attitude = (float)MiscHelpers.AsinSafe(Y * Z * t + X * s);
                bank = (float)Math.Atan2((Y * s - Z * X * t), (1 - (Y * Y + X * X) * t));
            }
        }

        public bool HasValue()
        {
            // All-zero angles count as no value, since the sum of squares is then 0.
            return heading * heading + attitude * attitude + bank * bank > 0;
        }
    }
}
