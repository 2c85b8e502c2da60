namespace OSGeo.OGR
{
    /// <summary>
    /// Geometry types of ogr_core.h. The 2.5D variants carry the high bit (wkb25DBit, 0x80000000),
    /// so the enum is unsigned.
    /// </summary>
    public enum OGRwkbGeometryType : uint
    {
        wkbUnknown = 0,
        wkbPoint = 1,
        wkbLineString = 2,
        wkbPolygon = 3,
        wkbMultiPoint = 4,
        wkbMultiLineString = 5,
        wkbMultiPolygon = 6,
        wkbGeometryCollection = 7,
        wkbCircularString = 8,
        wkbCompoundCurve = 9,
        wkbCurvePolygon = 10,
        wkbMultiCurve = 11,
        wkbMultiSurface = 12,
        wkbCurve = 13,
        wkbSurface = 14,
        wkbPolyhedralSurface = 15,
        wkbTIN = 16,
        wkbTriangle = 17,
        wkbNone = 100,
        wkbLinearRing = 101,
        wkbGeometryCollection25D = 0x80000007
    }
}
