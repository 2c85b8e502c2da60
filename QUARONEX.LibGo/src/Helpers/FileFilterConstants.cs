/*
 * Holds the angle-bracketed tokens for the raster and vector file filters.
 */
namespace QUARONEX.LibGo.Helpers;

public static class FileFilterConstants
{
    public const string Raster = "<RASTER>";
    public const string Vector = "<VECTOR>";
}
