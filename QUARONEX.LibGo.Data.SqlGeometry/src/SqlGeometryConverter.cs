using System;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.SqlGeometry.SqlServerTypes;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;
using Microsoft.SqlServer.Types;

namespace QUARONEX.LibGo.Data.SqlGeometry
{
    using SqlGeometry = Microsoft.SqlServer.Types.SqlGeometry;

    /// <summary>
    /// Provides methods to convert between <see cref="DGeometry"/> and <see cref="SqlGeometry"/>
    /// via the WKB format.
    /// </summary>
    public class SqlGeometryConverter : IGeometryConverter<object>
    {
        /// <summary>
        /// Convert a <see cref="DGeometry"/> to a <see cref="SqlGeometry"/> object.
        /// </summary>
        /// <param name="geo">The <see cref="DGeometry"/> to convert.</param>
        /// <param name="spatRef">Optional spatial reference. Otherwise uses the spatial reference 
        /// of original object.</param>
        /// <returns></returns>
        internal static SqlGeometry ToSqlGeometry(DGeometry geo, ISpatRef spatRef)
        {
            // convert geometry to source object.
            if (geo == null) return null;
            // The SRID is taken only from spatRef, and a null spatRef gives 0. The WKB carries no
            // SRID and uses the host's byte order.
            return SqlGeometry.STGeomFromWKB(
                new System.Data.SqlTypes.SqlBytes(GeometryConverter.WkbConverter.ToSource(geo, null, default(WkbStyle), BitConverter.IsLittleEndian)),
                spatRef == null ? 0 : spatRef.GetEPSG());
        }

        /// <summary>
        /// Converts a <see cref="SqlGeometry"/> object to a <see cref="DGeometry"/> geometry 
        /// provided the object has a spatial reference defined.
        /// </summary>
        /// <param name="sqlGeometry">The <see cref="SqlGeometry"/> to convert.</param>
        /// <param name="spatRef">Optional spatial reference. Otherwise uses the spatial 
        /// reference of the source object.
        /// </param>
        /// <returns></returns>
        internal static DGeometry FromSqlGeometry(SqlGeometry sqlGeometry, ISpatRef spatRef)
        {
            // The one reference is passed as both source and target, so this overload does not
            // reproject unless the reader derives a transform on its own.
            return FromSqlGeometry(sqlGeometry, spatRef, spatRef, null, null);
        }

        /// <summary>
        /// Converts a <see cref="SqlGeometry"/> object to a <see cref="DGeometry"/> 
        /// geometry provided the object has a spatial reference defined.
        /// </summary>
        /// <param name="sqlGeometry">The <see cref="SqlGeometry"/> to convert.</param>
        /// <param name="sourceSpatRef">Optional override for sourceSpatRef.
        /// Otherwise uses the spatial reference of the source object.</param>
        /// <param name="targetSpatRef">Optional override for targetSpatRef. 
        /// Otherwise uses the spatial reference of the source object.</param>
        /// <param name="geometryType">Optional override for geometry type. 
        /// Otherwise derived from WKB geometry type.</param>
        /// <param name="transform">Optional override for coordinate transformation.
        /// Otherwise uses the spatial references of the source object to derive a transform.</param>
        /// <returns></returns>
        internal static DGeometry FromSqlGeometry(SqlGeometry sqlGeometry, 
            ISpatRef sourceSpatRef, ISpatRef targetSpatRef, GeometryType? geometryType, ICoordTransform transform)
        {
            // Null input returns null; an empty SqlGeometry still goes through the WKB reader.
            if(sqlGeometry == null) return null;
            // convert SqlGeometry to DGeometry.
            byte[] wkb = sqlGeometry.AsBinaryZM().Buffer;

            // AsBinaryZM includes Z and M ordinates. The SqlGeometry's own SRID is dropped with
            // the binary form, so the spatial reference comes only from the arguments.
            return GeometryConverter.WkbConverter.FromSource(new ReadOnlySpan<byte>(wkb), 
                sourceSpatRef, targetSpatRef, geometryType, transform);
        }

        /// <summary>
        /// Default priority is the lowest of all available IGeometryConverters.
        /// </summary>
        public int Priority { get; }

        /// <summary>
        /// Priority is assigned before the native load, and a failure in that load still aborts
        /// construction.
        /// </summary>
        public SqlGeometryConverter(int priority = 1000)
        {
            // With no argument the priority is 1000.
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
            // This is true for SqlGeometry and for any type it can be assigned to, object
            // included. Because of that, a request for object also matches the geography
            // converter.
            return type.IsAssignableFrom(typeof(SqlGeometry));
        }

        /// <summary>
        /// IGeometryConverter interface method.
        /// </summary>
        /// <param name="geo"></param>
        /// <param name="spatRef"></param>
        /// <returns>Converts a DGeometry to a native object type.</returns>
        public object ToSource(DGeometry geo, ISpatRef spatRef)
        {
            // The returned SqlGeometry is typed as object for the interface contract.
            return ToSqlGeometry(geo, spatRef);
        }

        /// <summary>
        /// IGeometryConverter interface method.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="spatRef"></param>
        /// <returns>Converts a native object type to a DGeometry.</returns>
        public DGeometry FromSource(object obj, ISpatRef spatRef)
        {
            // The as cast turns wrong types, SqlGeography among them, into null, so they give a
            // null result instead of an exception.
            return FromSqlGeometry(obj as SqlGeometry, spatRef, spatRef, null, null);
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
            // A non-SqlGeometry object returns null here too; the optional type and transform go
            // to the WKB reader as given.
            return FromSqlGeometry(obj as SqlGeometry, sourceSpatRef, targetSpatRef, geometryType, transform);
        }
    }
}
