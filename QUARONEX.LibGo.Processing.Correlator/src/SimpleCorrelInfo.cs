/*
 * Holds plain public fields for one correlation result; the shift, schwerpunkt, RMSEr and stdabw
 * values start at zero.
 */
namespace QUARONEX.LibGo.Processing.Correlator
{
    public class SimpleCorrelInfo
    {
        public double bestk;
        public double meanCC;
        public double shiftdiff;

        public double xshift = 0.0;
        public double yshift = 0.0;

        public double schwerpunktX = 0;
        public double schwerpunktY = 0;

       public double RMSEr = 0;
       public double stdabw=0;
    }
}
