/*
 * Holds two raw native string pointers; their declaration order sets their byte offsets.
 */
namespace OSGeo.GDAL
{
    public struct OGRCodedValue
    {
        public nint pszCode;
        public nint pszValue;
    }
}
