/*
 * Wraps an EcefTransformation as a 3D coordinate transform that turns geodetic longitude and
 * latitude in degrees plus height into Earth-centred cartesian points, through ToEcef. SetSpatRef
 * and TargetSpatRef are only stored here and are not read by this class.
 */
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.CoordinateSystems
{
    public sealed class EllipsoidToEcefTransform3D : ICoordTransform3D
    {
        public readonly EcefTransformation EcefTransformation;

        public bool SetSpatRef { get; private set; }
        public ISpatRef? TargetSpatRef { get; private set; }

        public EllipsoidToEcefTransform3D(EcefTransformation ecefTransformation, bool setSpatRef = false, ISpatRef? targetSpatRef = null)
        {
            EcefTransformation = ecefTransformation;
            SetSpatRef = setSpatRef;
            TargetSpatRef = targetSpatRef;
        }

        public DVector3 Transform3D(DVector3 vec)
        {
            return EcefTransformation.ToEcef(vec);
        }

        public bool TryTransform3D(DVector3 inVec, out DVector3 outVec)
        {
            // The conversion has no failure path, so the Try form always reports success.
            outVec = Transform3D(inVec);
            return true;
        }

        public void Dispose()
        {
            //do nothing
        }
    }
}
