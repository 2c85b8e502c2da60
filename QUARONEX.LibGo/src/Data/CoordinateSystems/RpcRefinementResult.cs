/*
 * Holds plain public result fields: a completion flag, m0aposteriori, six coefficients, and a
 * STDDEV_ field for each coefficient. Nothing is computed here.
 */
namespace QUARONEX.LibGo.Data.CoordinateSystems;

public class RpcRefinementResult
{
    public bool blockAdjustmentCompleted;
    public double m0aposteriori;
    public double AL;
    public double AS;
    public double A0;
    public double BL;
    public double BS;
    public double B0;
    public double STDDEV_AL;
    public double STDDEV_AS;
    public double STDDEV_A0;
    public double STDDEV_BL;
    public double STDDEV_BS;
    public double STDDEV_B0;

    public RpcRefinementResult()
    {
    }
}
