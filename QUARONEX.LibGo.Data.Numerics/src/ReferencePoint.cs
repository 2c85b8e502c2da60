/*
 * Binds a MeasuringPoint to the ImagePoint where it is observed, with all three properties
 * get-only and fixed at construction.
 */
using QUARONEX.LibGo.CoordinateSystems;

namespace QUARONEX.LibGo.Data.Numerics
{
    public class ReferencePoint
    {

        public ReferencePoint(MeasuringPoint measuringPointRef, ImagePoint imagePointRef)
        {
            
            // PointID is taken from the measuring point's Point_ID, so passing a null measuring
            // point throws here.
            this.PointID = measuringPointRef.Point_ID;
            this.MeasuringPoint = measuringPointRef;
            this.ImagePoint = imagePointRef;
        }

        public string PointID { get; }

        public MeasuringPoint MeasuringPoint { get; }

        public ImagePoint ImagePoint { get; }
    }

}
