using System;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.SqlGeometry.SqlServerTypes;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;
using Microsoft.SqlServer.Types;

namespace QUARONEX.LibGo.Data.SqlGeometry
{
    /// <summary>
    /// Provides methods to convert between <see cref="DGeometry"/> and <see cref="SqlGeography"/>
    /// via the WKB format.
    /// </summary>
    public class SqlGeographyConverter : IGeometryConverter<object>
    {
        /// <summary>
        /// Convert a <see cref="DGeometry"/> to a <see cref="SqlGeography"/> object.
        /// </summary>
        /// <param name="geo">The <see cref="DGeometry"/> to convert.</param>
        /// <param name="spatRef">Optional spatial reference. Otherwise uses the spatial reference 
        /// of original object.</param>
        /// <returns></returns>
        internal static SqlGeography ToSqlGeography(DGeometry geo, ISpatRef spatRef)
        {
            // convert geometry to source object.
            if (geo == null) return null;
            // The WKB is written without a spatial reference and in the machine's byte order; the
            // SRID is passed separately here. A null spatRef takes the geometry's own reference
            // (SRID 0 when it has none).
            return SqlGeography.STGeomFromWKB(
                new System.Data.SqlTypes.SqlBytes(GeometryConverter.WkbConverter.ToSource(geo, null, default(WkbStyle), BitConverter.IsLittleEndian)),
                (spatRef ?? geo.SpatRef)?.GetEPSG() ?? 0);
        }

        /// <summary>
        /// Converts a <see cref="SqlGeography"/> object to a <see cref="DGeometry"/> 
        /// geometry provided the object has a spatial reference defined.
        /// </summary>
        /// <param name="sqlGeography">The <see cref="SqlGeography"/> to convert.</param>
        /// <param name="spatRef">Optional spatial reference. Otherwise uses the spatial
        /// reference of the source object.</param>
        /// <returns></returns>
        internal static DGeometry FromSqlGeography(SqlGeography sqlGeography, ISpatRef spatRef)
        {
            // The same reference serves as source and target, so no reprojection is implied; type
            // and transform are left for the WKB reader to derive.
            return FromSqlGeography(sqlGeography, spatRef, spatRef, null, null);
        }

        /// <summary>
        /// Converts a <see cref="SqlGeography"/> object to a <see cref="DGeometry"/> 
        /// geometry provided the object has a spatial reference defined.
        /// </summary>
        /// <param name="sqlGeography">The <see cref="SqlGeography"/> to convert.</param>
        /// <param name="sourceSpatRef">Optional override for sourceSpatRef.
        /// Otherwise uses the spatial reference of the source object.</param>
        /// <param name="targetSpatRef">Optional override for targetSpatRef. 
        /// Otherwise uses the spatial reference of the source object.</param>
        /// <param name="geometryType">Optional override for geometry type. 
        /// Otherwise derived from WKB geometry type.</param>
        /// <param name="transform">Optional override for coordinate transformation.
        /// Otherwise uses the spatial references of the source object to derive a transform.</param>
        /// <returns></returns>
        internal static DGeometry FromSqlGeography(SqlGeography sqlGeography, 
            ISpatRef sourceSpatRef, ISpatRef targetSpatRef, GeometryType? geometryType, ICoordTransform transform)
        {
            // Null input yields null rather than an empty geometry.
            if(sqlGeography == null) return null;

            // convert SqlGeography to DGeometry.
            byte[] wkb = sqlGeography.AsBinaryZM().Buffer;

            // AsBinaryZM keeps Z and M values, so the reader must accept ZM WKB. The SRID held by
            // the SqlGeography is not part of this buffer, so only the references passed in reach
            // the result.
            return GeometryConverter.WkbConverter.FromSource(new ReadOnlySpan<byte>(wkb), 
                sourceSpatRef, targetSpatRef, geometryType, transform);
        }

        /// <summary>
        /// Default priority is the lowest of all available IGeometryConverters.
        /// </summary>
        public int Priority { get; }

        /// <summary>
        /// Priority is stored before the native libraries load, so it is set even when that load
        /// throws and the constructor fails.
        /// </summary>
        public SqlGeographyConverter(int priority = 1000)
        {
            // The default of 1000 applies only when the caller passes none.
            Priority = priority;

            // Load native assemblies on demand.
            NativeLibraryLoader.LoadNativeAssemblies();
        }

        /// <summary>
        /// IGeometryConverter interface method.
        /// </summary>
        /// <param name="type"></param>
        /// <returns>true if converter is applicable to the supplied type.</returns>
        public bool IsPossibleSourceType(Type type)
        {
            // The check runs from the requested type toward SqlGeography, so it holds for
            // SqlGeography itself, object, and any base type or interface SqlGeography implements.
            return type.IsAssignableFrom(typeof(SqlGeography));
        }

        /// <summary>
        /// IGeometryConverter interface method.
        /// </summary>
        /// <param name="geo"></param>
        /// <param name="spatRef"></param>
        /// <returns>Converts a DGeometry to a native object type.</returns>
        public object ToSource(DGeometry geo, ISpatRef spatRef)
        {
            // The result is boxed as object to fit the interface; callers cast it back to
            // SqlGeography.
            return ToSqlGeography(geo, spatRef);
        }

        /// <summary>
        /// IGeometryConverter interface method.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="spatRef"></param>
        /// <returns>Converts a native object type to a DGeometry.</returns>
        public DGeometry FromSource(object obj, ISpatRef spatRef)
        {
            // Any object that is not a SqlGeography turns into null through the as cast and so
            // returns null instead of throwing.
            return FromSqlGeography(obj as SqlGeography, spatRef, spatRef, null, null);
        }

        /// <summary>
        /// IGeometryConverter interface method.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="sourceSpatRef"></param>
        /// <param name="targetSpatRef"></param>
        /// <param name="geometryType"></param>
        /// <param name="transform"></param>
        /// <returns>Converts a native object type to a DGeometry.</returns>
        public DGeometry FromSource(object obj, ISpatRef sourceSpatRef, ISpatRef targetSpatRef,
            GeometryType? geometryType, ICoordTransform? transform)
        {
            // A non-SqlGeography object returns null here as well; the overrides pass through
            // unchanged.
            return FromSqlGeography(obj as SqlGeography, sourceSpatRef, targetSpatRef, geometryType, transform);
        }
    }
}
