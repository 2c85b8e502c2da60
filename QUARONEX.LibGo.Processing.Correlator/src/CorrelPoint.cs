/*
 * Holds one correlation point with its position, neighbour distance and optAllocV value; deltaH
 * starts at zero.
 */
using QUARONEX.LibGo.Vector;


namespace QUARONEX.LibGo.Processing.Correlator
{
	public class CorrelPoint
	{
		public DVector2 point;
		public double optAllocV;
		public double deltaH;
		public int neighborDist;

		public CorrelPoint(DVector2 point, int neighborDist, double optAllocV)
		{
			this.point = point;
			this.neighborDist = neighborDist;
			this.optAllocV = optAllocV;
		}
	}
}
