/*
 * Plain data record with public fields and no behaviour of its own. It holds point, multi-point
 * and sector indices, correlation and shift figures, master and slave coordinates and values,
 * raster identifiers, the source CorrelPoint and the band used on each side. Callers fill and read
 * the fields directly.
 */
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Processing.Correlator
{
	/// <summary>
	/// Result record for one correlation point between a master and a slave raster.
	/// </summary>
	public partial class CorrelInfo
	{
		public CorrelResultType correlResult;

		public int pointIx;
		public int multiPointIx;
		public int sectorIx;

		public double bestk;
		public double meanCC;
		public double shiftdiff;
		public double xshift;
		public double yshift;
		public double schwerpunktX;
		public double schwerpunktY;
		public double RMSEr;
		public double stddev;

		public double m_value;
		public double s_value;
		public double residual;

		public DVector2 masterMapCoord;
		public DVector2 masterFileCoord;
		public DPoint slaveMapCoord;
		public double slaveHeight;
		public DVector2 slaveFileCoord;

		public string master;
		public string slave;
		public string m_uniqueN;
		public string s_uniqueN;

		public CorrelPoint correlPoint;
		public int m_band;
		public int s_band;
	}
}
