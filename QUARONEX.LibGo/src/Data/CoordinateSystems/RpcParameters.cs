/*
 * GroundControlPoint pairs an image position with a ground position and their standard deviations.
 * The ground position is held as longitude X, latitude Y and height Z. A copy of the starting
 * ground position is kept, so that after ObjectCoords has been changed the shift can be reported
 * in metres. SharedRpcDemsPool gives each thread its own lazily created pool for sharing
 * RpcTransformDem instances.
 */
using System;
using System.Xml.Serialization;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Data.CoordinateSystems
{
    public class GroundControlPoint
    {
        public int PointID;

        public DVector2 ImageCoords;
        public DVector3 ObjectCoords;
        public DVector3 ObjectCoordsStart;
        public bool Used = true;

        public DVector2 ImageCoordsStddev;
        public DVector3 ObjectCoordsStddev;


        public GroundControlPoint(int pointID, DVector2 imageCoords, DVector3 objectCoords,
            double errImagePointX = 0.1, double errImagePointY = 0.1, double errPhi = 1.0, double errLambda = 1.0,
            double errH = 1.0)
        {
            // Converts a metric error to degrees by dividing by the WGS84 equatorial radius.
            errPhi = errPhi / 6378137.0 * 180.0 / Math.PI;
            // Same conversion as the latitude error: 1 m gives 1 / 6378137 * 180 / π ≈ 8.98e-6
            // degrees.
            errLambda = errLambda / 6378137.0 * 180.0 / Math.PI;

            PointID = pointID;
            ImageCoords = new DVector2(imageCoords.X, imageCoords.Y);
            ObjectCoords = new DVector3(objectCoords.X, objectCoords.Y, objectCoords.Z);
            // ObjectCoordsStart is the reference that GetResiduenObjectCoordInMeter subtracts from
            // ObjectCoords, so it must hold the input position.
            ObjectCoordsStart = new DVector3(objectCoords.X, objectCoords.Y, objectCoords.Z);
            ImageCoordsStddev = new DVector2(errImagePointX, errImagePointY);
            // The order is longitude, latitude, height, matching the X, Y, Z layout of
            // ObjectCoords.
            ObjectCoordsStddev = new DVector3(errLambda, errPhi, errH);
        }

        public DVector3 GetResiduenObjectCoordInMeter()
        {
            // The degree-to-metre scale is taken at the current latitude; its X part scales
            // longitude and its Y part scales latitude.
            double sx = (ObjectCoords.X - ObjectCoordsStart.X) * SpatRefHelpers.GetMeterDegreeScale(ObjectCoords.Y).X;
            double sy = (ObjectCoords.Y - ObjectCoordsStart.Y) * SpatRefHelpers.GetMeterDegreeScale(ObjectCoords.Y).Y;
            // Height is already metric, so it needs no scaling.
            double sz = (ObjectCoords.Z - ObjectCoordsStart.Z);
            return new DVector3(sx, sy, sz);
        }
    }


    public class SharedRpcDemsPool : SharedResourcePool<RpcTransformDem>
    {
        /// <summary>
        /// Because the field is ThreadStatic it starts as null on every thread, so Default creates
        /// one pool per thread on first access.
        /// </summary>
        [ThreadStatic] private static SharedRpcDemsPool threadPool;

        // To be thread safe, we make a ThreadStatic exception based on a new instance per thread.
        // Alternatively threadsafety could be achieved by locks     
        public static SharedRpcDemsPool Default
        {
            get
            {
                if (threadPool == null)
                    threadPool = new SharedRpcDemsPool();

                return threadPool;
            }
        }
    }
}
