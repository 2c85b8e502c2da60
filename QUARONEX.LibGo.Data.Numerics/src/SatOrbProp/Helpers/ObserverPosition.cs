/*
 * Holds one observer location in three forms, all computed in the constructor. These are the given
 * degree values, a copy with the first two components converted to radians and the third left
 * unchanged, and the rectangular coordinates transformed from that copy.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using System;

namespace QUARONEX.LibGo.Data.Numerics.SatOrbProp.Helpers;

public class ObserverPosition
{
    public readonly DVector3 GeographicPosition;
    public readonly DVector3 GeodeticPosition;
    public readonly DVector3 RectangularPosition;

    public ObserverPosition(DVector3 ddPosition)
    {
        GeographicPosition = ddPosition;
        GeodeticPosition = new DVector3(GeographicPosition.X * (Math.PI / 180.0),
            GeographicPosition.Y * (Math.PI / 180.0), GeographicPosition.Z);
        RectangularPosition = SatOrbPropTransformations.TransformFromGeodeticToRectangularCoord(GeodeticPosition);
    }
}
