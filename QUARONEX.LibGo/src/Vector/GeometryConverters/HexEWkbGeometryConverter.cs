/*
 * Wraps an EWKB converter so that geometries travel as hexadecimal strings. Reading decodes the
 * hex text to bytes and passes them to the wrapped converter, and writing hex-encodes the bytes it
 * produces. Null or empty text and a null geometry yield null.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using System;

namespace QUARONEX.LibGo.Vector.GeometryConverters
{
    public class HexEWkbGeometryConverter : IGeometryConverter<string>
    {
        private readonly IEWkbGeometryConverter ewkbConverter;
        public int Priority { get; }
        public HexEWkbGeometryConverter(IEWkbGeometryConverter ewkbConverter, int priority = 1000)
        {
            this.ewkbConverter = ewkbConverter;
            Priority = priority;
        }

        public bool IsPossibleSourceType(Type type)
        {
            return typeof(string) == type;
        }


        public DGeometry? FromSource(string hexEWkb, ISpatRef? spatRef)
        {
            if (string.IsNullOrEmpty(hexEWkb))
                return null;
            // Convert.FromHexString throws FormatException for an odd length or a non-hex
            // character; for example, "0101" becomes the two bytes 0x01 and 0x01.
            byte[] ewkb = Convert.FromHexString(hexEWkb);
            return ewkbConverter.FromSource((ReadOnlySpan<byte>)ewkb, spatRef);
        }

        public DGeometry? FromSource(string hexEWkb, ISpatRef? sourceSpatRef, ISpatRef? targetSpatRef, GeometryType? geometryType, ICoordTransform? transform)
        {
            if (string.IsNullOrEmpty(hexEWkb))
                return null;
            byte[] ewkb = Convert.FromHexString(hexEWkb);
            return ewkbConverter.FromSource((ReadOnlySpan<byte>)ewkb, sourceSpatRef, targetSpatRef, geometryType, transform);
        }


        public string? ToSource(DGeometry? geo, ISpatRef? spatRef)
        {
            if (geo is null)
                return null;
            // Convert.ToHexString writes uppercase hex, two characters per byte.
            return Convert.ToHexString(ewkbConverter.ToSource(geo, spatRef));
        }
    }
}
