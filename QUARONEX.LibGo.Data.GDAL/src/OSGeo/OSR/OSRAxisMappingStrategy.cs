/*
 * Values passed to and returned by the OSR axis mapping strategy calls.
 */
namespace OSGeo.OSR
{
    public enum OSRAxisMappingStrategy
    {
        OAMS_TRADITIONAL_GIS_ORDER = 0,
        OAMS_AUTHORITY_COMPLIANT = 1,
        OAMS_CUSTOM = 2
    }
}
