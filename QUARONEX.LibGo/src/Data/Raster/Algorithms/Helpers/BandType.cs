/*
 * Lists band kinds from CoastalAerosol = 0 upward through SWIR2, each one higher than the last.
 */
namespace QUARONEX.LibGo.Data.Raster.Algorithms.Helpers
{
    public enum BandType
    {
        CoastalAerosol = 0,
        Blue,
        Green,
        Red,
        RedEdge,
        NIR,
        Cirrus,
        SWIR,
        SWIR2,
    }
}
