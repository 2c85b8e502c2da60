/*
 * A readonly struct holding one native pointer, typed so handle kinds can't mix.
 */
namespace OSGeo.GDAL
{
    public readonly struct GeosPreparedGeometryHandle
    {
        public readonly nint Ptr;
    }
}
