using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Processing.Correlator
{
    public partial class CorrelInfoGroundControlPoint
    {
        /// <summary>
        /// Distance between the master map coordinate and the slave map coordinate carried over by the
        /// transform (slave to master); without a transform the untransformed distance.
        /// </summary>
        public double GetResidual(ICoordTransform coordTransform)
        {
            DVector2 slave = this.CorrelInfo.slaveMapCoord.Vec2;
            if (coordTransform != null)
                slave = coordTransform.Transform(slave);
            return (slave - this.CorrelInfo.masterMapCoord).Length();
        }
    }
}
