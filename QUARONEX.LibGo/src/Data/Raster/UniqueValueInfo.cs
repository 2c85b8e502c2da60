/*
 * Holds a double value together with a long count, both settable.
 */
namespace QUARONEX.LibGo.Data.Raster;

public class UniqueValueInfo
{
    public double Value { get; set; }
    public long Count { get; set; }
}
