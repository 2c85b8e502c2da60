/*
 * Mutable record of one correlation outcome: status, shift, best K, quality, and filter mean and
 * deviation.
 */
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Processing.Correlator
{
	public class CorrelResult
	{
		public CorrelResultType Status { get; set; }
		public DVector2 SubShift { get; set; }
		public double BestK { get; set; }
		public double Quality { get; set; }
		public double FilterMean { get; set; }
		public double FilterStdDev { get; set; }
	}
}
