using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.CoordinateSystems;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Processing.Correlator
{
    /// <summary>
    /// CorrelInfoGroundControlPoint
    /// </summary>
    public partial class CorrelInfoGroundControlPoint : GroundControlPoint
    {
        /// <summary>
        /// The coresponding correlinfo.
        /// </summary>
        public readonly CorrelInfo CorrelInfo;
        /// <summary>
        /// Creates an instance of CorrelInfoGroundControlPoint
        /// </summary>
        /// <param name="correlInfo">The Correlinfo</param>
        /// <param name="toWgs84Transform">The transformation from the map coordinates to WGS84 coordinates</param>
        /// <param name="errImagePointX">Error in the x direction</param>
        /// <param name="errImagePointY">Error in the y direction</param>
        /// <param name="errPhi">Error of the latitude</param>
        /// <param name="errLambda">Error of the longitude</param>
        /// <param name="errH">Error of the height</param>
        /// <returns>The created instance</returns>
        public static CorrelInfoGroundControlPoint Create(CorrelInfo correlInfo, ICoordTransform toWgs84Transform,
            double errImagePointX = 0.1, double errImagePointY = 0.1, double errPhi = 1.0, double errLambda = 1.0, double errH = 1.0)
        {
            // The ground point is the slave's map position paired below with the master's file
            // coordinate, so each point links master pixels to the slave's georeference.
            DVector2 mapCoord = correlInfo.slaveMapCoord.Vec2;
            // Height comes from the slave side; when no transform is given the object coordinate
            // stays in map units rather than latitude and longitude.
            DVector3 objectCoord = new DVector3(mapCoord, correlInfo.slaveHeight);
            if (toWgs84Transform != null)
            {
                // Only the planar part is transformed; the height keeps the value taken from the
                // slave and is not converted.
                DVector2 phiLambda = toWgs84Transform.Transform(mapCoord);
                objectCoord = new DVector3(phiLambda, objectCoord.Z);
            }
            // The default error values mirror the constructor defaults, so a caller that omits
            // them gets the same weights either way.
            return new CorrelInfoGroundControlPoint(correlInfo, correlInfo.masterFileCoord, objectCoord,
                errImagePointX, errImagePointY, errPhi, errLambda, errH);
        }
        /// <summary>
        /// Creates an instance of CorrelInfoGroundControlPoint
        /// </summary>
        /// <param name="correlInfo">The Correlinfo</param>
        /// <param name="imageCoords">The image coordinates</param>
        /// <param name="objectCoords">The object coords</param>
        /// <param name="errImagePointX">Error in the x direction</param>
        /// <param name="errImagePointY">Error in the y direction</param>
        /// <param name="errPhi">Error of the latitude</param>
        /// <param name="errLambda">Error of the longitude</param>
        /// <param name="errH">Error of the height</param>
        /// <returns>The created instance</returns>
        public CorrelInfoGroundControlPoint(CorrelInfo correlInfo, DVector2 imageCoords, DVector3 objectCoords,
            double errImagePointX = 0.1, double errImagePointY = 0.1, double errPhi = 1.0, double errLambda = 1.0, double errH = 1.0)
            : base(correlInfo.pointIx, imageCoords, objectCoords, errImagePointX, errImagePointY, errPhi, errLambda, errH)
        {
            // Kept so callers can reach the correlation source of the point, such as its slave map
            // coordinate used in GetString.
            this.CorrelInfo = correlInfo;
        }

        /// <summary>
        /// Gets the string, containing infos about this and the given CoordTransform
        /// </summary>
        /// <param name="coordTransform" >The Coordtransform</param>
        /// <returns>Information text about this instance</returns>
        public string GetString(ICoordTransform coordTransform)
        {
            // The residual is computed against the transform passed in, not a stored one, so the
            // same point can be reported against several candidate transforms.
            return this.PointID + "  " + this.CorrelInfo.slaveMapCoord.Vec2.ToString() + "  Res:" + this.GetResidual(coordTransform).ToString();
        }
    }
}
