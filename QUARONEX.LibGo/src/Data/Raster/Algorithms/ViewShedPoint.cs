/*
 * Describes a viewshed observer as an immutable value: a position, an angular range whose wrap by
 * 360 shows it is in degrees, and a maximum view distance. Equality compares the position's X, Y
 * and Z, both angles and the distance, one field at a time.
 */
namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    using QUARONEX.LibGo.Vector;
    using System;

    public readonly partial struct ViewShedPoint : IEquatable<ViewShedPoint>
    {
        public readonly DPoint pos;
        public readonly double minAngle;
        public readonly double maxAngle;
        public readonly double maxViewDistance;
        public ViewShedPoint(DPoint pos, double minAngle, double maxAngle, double maxViewDistance = double.MaxValue)
        {
            this.pos = pos;
            this.minAngle = minAngle;
            this.maxAngle = maxAngle;
            this.maxViewDistance = maxViewDistance;
            // Equal min and max angles mean a full circle, stored as a 360-degree span.
            if (this.minAngle == this.maxAngle)
            {
                // E.g. 45 and 45 become 45 and 405. Unequal angles are stored as given, even when
                // minAngle is greater than maxAngle.
                this.maxAngle += 360.0;
            }
        }

        /// <summary>
        /// Compares fields with ==, so NaN fields make a point unequal to itself.
        /// </summary>
        public static bool operator ==(in ViewShedPoint left, in ViewShedPoint right)
        {
            return
                left.pos.X == right.pos.X &&
                left.pos.Y == right.pos.Y &&
                left.pos.Z == right.pos.Z &&
                left.minAngle == right.minAngle &&
                left.maxAngle == right.maxAngle &&
                left.maxViewDistance == right.maxViewDistance;
        }

        /// <summary>
        /// Written as the field-wise negation of ==, so for any pair, NaN fields included, exactly
        /// one of the two operators returns true.
        /// </summary>
        public static bool operator !=(in ViewShedPoint left, in ViewShedPoint right)
        {
            return
                left.pos.X != right.pos.X ||
                    left.pos.Y != right.pos.Y ||
                    left.pos.Z != right.pos.Z ||
                    left.minAngle != right.minAngle ||
                    left.maxAngle != right.maxAngle ||
                    left.maxViewDistance != right.maxViewDistance;
        }
        public bool Equals(ViewShedPoint other) => this == other;

        /// <summary>
        /// The multiplications wrap on overflow in C#'s default unchecked context rather than
        /// throwing.
        /// </summary>
        public override int GetHashCode()
        {
            // Combines all fields with multiplier 397 so points with equal fields hash alike.
            return ((((this.pos.GetHashCode() * 0x18d) ^ this.minAngle.GetHashCode()) * 0x18d) ^ this.maxAngle.GetHashCode()) * 0x18d ^ this.maxViewDistance.GetHashCode();
        }
    }
}
