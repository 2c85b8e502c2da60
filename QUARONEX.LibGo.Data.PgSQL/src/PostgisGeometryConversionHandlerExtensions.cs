/*
 * Lets Npgsql read and write PostGIS geometry and geography columns as the library's DGeometry
 * types by converting through extended WKB. The extension method registers one shared factory for
 * both PostgreSQL types, and Npgsql asks that factory for a handler for each type it resolves. On
 * read, the handler copies the field's bytes into an array and hands them to the EWKB converter.
 * The typed interface methods then cast the result to the requested subtype. On write, Npgsql
 * first calls ValidateAndGetLength, which sizes the NDR WKB with the geometry's EPSG code, and
 * then calls Write, which serialises through the same converter and sends the bytes unchanged.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;
using Npgsql;
using Npgsql.BackendMessages;
using Npgsql.PostgresTypes;
using Npgsql.TypeHandling;
using Npgsql.TypeMapping;
using NpgsqlTypes;
using System;
using System.Data;
using System.Threading;
using System.Threading.Tasks;

namespace QUARONEX.LibGo.Data.PgSQL
{
    public static class PostgisGeometryConversionHandlerExtensions
    {
        /// <summary>
        /// Adds two mappings that share one factory instance and returns the mapper so calls can be
        /// chained. The geometry mapping lists DGeometry and each subtype, so parameters of those
        /// CLR types infer the geometry type. The geography mapping lists no CLR types or DbTypes,
        /// so it is used only for geography columns and for parameters that set
        /// NpgsqlDbType.Geography explicitly.
        /// </summary>
        public static INpgsqlTypeMapper UsePostgisGeometryConversion(this INpgsqlTypeMapper mapper)
        {
            var factory = new PostgisGeometryConversionHandlerFactory();
            return mapper
                .AddMapping(new NpgsqlTypeMappingBuilder
                {
                    PgTypeName = "geometry",
                    NpgsqlDbType = NpgsqlDbType.Geometry,
                    ClrTypes = new[] { typeof(DGeometry), typeof(DPoint), typeof(DMultiPoint), typeof(DLine), typeof(DPolyline), typeof(DSinglePolygon), typeof(DMultiPolygon), typeof(DGeometryCollection) },
                    TypeHandlerFactory = factory
                }.Build()).AddMapping(new NpgsqlTypeMappingBuilder
                {
                    PgTypeName = "geography",
                    NpgsqlDbType = NpgsqlDbType.Geography,
                    DbTypes = new DbType[0],
                    ClrTypes = new Type[0],
                    InferredDbType = DbType.Object,
                    TypeHandlerFactory = factory,
                }.Build());
        }
    }

    /// <summary>
    /// Builds a new handler for whichever PostgresType Npgsql resolves, geometry or geography; the
    /// connection argument is not used.
    /// </summary>
    public class PostgisGeometryConversionHandlerFactory : NpgsqlTypeHandlerFactory<DGeometry>
    {
        public override NpgsqlTypeHandler<DGeometry> Create(
            PostgresType type,
            NpgsqlConnection conn)
        {
            return new PostgisGeometryConversionHandler(type);
        }
    }

    /// <summary>
    /// Implements the generic Npgsql interface for each geometry subtype, so typed reads such as
    /// GetFieldValue&lt;DPoint&gt;() and typed parameters all go through the one EWKB-based Read
    /// and Write below.
    /// </summary>
    internal class PostgisGeometryConversionHandler : NpgsqlTypeHandler<DGeometry>,
        INpgsqlTypeHandler<DPoint>,
        INpgsqlTypeHandler<DMultiPoint>,
        INpgsqlTypeHandler<DLine>,
        INpgsqlTypeHandler<DPolyline>,
        INpgsqlTypeHandler<DSinglePolygon>,
        INpgsqlTypeHandler<DMultiPolygon>,
        INpgsqlTypeHandler<DGeometryCollection>
    {
        public PostgisGeometryConversionHandler(PostgresType postgresType)
            : base(postgresType)
        { }

        /// <summary>
        /// Each typed Read delegates to the DGeometry Read and casts the result. If the stored
        /// value decodes to a different subtype, for example a polygon read as DPoint, the cast
        /// throws InvalidCastException.
        /// </summary>
        async ValueTask<DPoint> INpgsqlTypeHandler<DPoint>.Read(NpgsqlReadBuffer buf,
            int len,
            bool async,
            FieldDescription? fieldDescription
        )
            => (DPoint)await Read(buf, len, async, fieldDescription);

        async ValueTask<DMultiPoint> INpgsqlTypeHandler<DMultiPoint>.Read(NpgsqlReadBuffer buf,
            int len,
            bool async,
            FieldDescription? fieldDescription
        )
            => (DMultiPoint)await Read(buf, len, async, fieldDescription);

        async ValueTask<DLine> INpgsqlTypeHandler<DLine>.Read(
            NpgsqlReadBuffer buf,
            int len,
            bool async,
            FieldDescription? fieldDescription
        )
            => (DLine)await Read(buf, len, async, fieldDescription);

        async ValueTask<DPolyline> INpgsqlTypeHandler<DPolyline>.Read(
            NpgsqlReadBuffer buf,
            int len,
            bool async,
            FieldDescription? fieldDescription
        )
            => (DPolyline)await Read(buf, len, async, fieldDescription);

        async ValueTask<DSinglePolygon> INpgsqlTypeHandler<DSinglePolygon>.Read(
            NpgsqlReadBuffer buf,
            int len,
            bool async,
            FieldDescription? fieldDescription
        )
            => (DSinglePolygon)await Read(buf, len, async, fieldDescription);

        async ValueTask<DMultiPolygon> INpgsqlTypeHandler<DMultiPolygon>.Read(
            NpgsqlReadBuffer buf,
            int len,
            bool async,
            FieldDescription? fieldDescription
        )
            => (DMultiPolygon)await Read(buf, len, async, fieldDescription);

        async ValueTask<DGeometryCollection> INpgsqlTypeHandler<DGeometryCollection>.Read(
            NpgsqlReadBuffer buf,
            int len,
            bool async,
            FieldDescription? fieldDescription
        )
            => (DGeometryCollection)await Read(buf, len, async, fieldDescription);

        /// <summary>
        /// Reads exactly len bytes of the field into a new array, then decodes them as EWKB. In
        /// async mode ReadAsync may return fewer bytes than requested, so the loop advances offset
        /// by each returned count until the array is full. For example, with len 120 read as 64
        /// then 56, offset ends at 120. The sync path relies on ReadBytes filling the whole range
        /// in one call. bytesRead starts at zero and is passed to the converter by reference.
        /// </summary>
        public override async ValueTask<DGeometry> Read(
            NpgsqlReadBuffer buf,
            int len,
            bool async,
            FieldDescription? fieldDescription = null
        )
        {
            int bytesRead = 0;
            byte[] bytes = new byte[len];
            if (async)
            {
                int offset = 0;
                while (offset < len)
                    offset += await buf.ReadAsync(new Memory<byte>(bytes, offset, len - offset));
            }
            else
                buf.ReadBytes(bytes, 0, len);
            return GeometryConverter.EWkbConverter.FromSource(bytes, null, null, null, null, ref bytesRead);
        }

        /// <summary>
        /// Computes the serialised size for the write path as NDR (little-endian) WKB. It uses the
        /// EPSG code of SpatRef, or 0 when the geometry has no spatial reference.
        /// </summary>
        private static int GetLen(DGeometry geom)
        {
            var epsg = geom.SpatRef?.GetEPSG() ?? 0;
            return geom.GetWkbSize(WkbStyle.Ndr, epsg);
        }

        /// <summary>
        /// Npgsql writes this value as the length prefix before calling Write, so it must equal the
        /// number of bytes EWkbConverter.ToSource produces for the same geometry. lengthCache and
        /// parameter are not used because the size is computed directly from the value.
        /// </summary>
        public override int ValidateAndGetLength(DGeometry value,
            ref NpgsqlLengthCache lengthCache,
            NpgsqlParameter parameter
        )
        {
            return GetLen(value);
        }

        /// <summary>
        /// The typed overloads pass the subtype straight to GetLen as a DGeometry, so every subtype
        /// is sized by the same rule.
        /// </summary>
        public int ValidateAndGetLength(DPoint value,
            ref NpgsqlLengthCache lengthCache,
            NpgsqlParameter parameter
        )
        {
            return GetLen(value);
        }

        public int ValidateAndGetLength(DMultiPoint value,
            ref NpgsqlLengthCache lengthCache,
            NpgsqlParameter parameter
        )
        {
            return GetLen(value);
        }

        public int ValidateAndGetLength(DSinglePolygon value,
            ref NpgsqlLengthCache lengthCache,
            NpgsqlParameter parameter
        )
        {
            return GetLen(value);
        }

        public int ValidateAndGetLength(DMultiPolygon value,
            ref NpgsqlLengthCache lengthCache,
            NpgsqlParameter parameter
        )
        {
            return GetLen(value);
        }

        public int ValidateAndGetLength(DLine value,
            ref NpgsqlLengthCache lengthCache,
            NpgsqlParameter parameter
        )
        {
            return GetLen(value);
        }

        public int ValidateAndGetLength(DPolyline value,
            ref NpgsqlLengthCache lengthCache,
            NpgsqlParameter parameter
        )
        {
            return GetLen(value);
        }

        public int ValidateAndGetLength(DGeometryCollection value,
            ref NpgsqlLengthCache lengthCache,
            NpgsqlParameter parameter
        )
        {
            return GetLen(value);
        }

        /// <summary>
        /// For a byte array, the length is the array's Length, with no conversion.
        /// </summary>
        public int ValidateAndGetLength(byte[] value,
            ref NpgsqlLengthCache lengthCache,
            NpgsqlParameter parameter
        )
        {
            return value.Length;
        }

        /// <summary>
        /// Converts with the same EWKB converter that Read uses, passing the geometry's own
        /// SpatRef, which is also the reference GetLen takes its EPSG code from. The bytes are
        /// written raw because Npgsql has already sent the length returned by ValidateAndGetLength.
        /// </summary>
        public override Task Write(DGeometry value,
            NpgsqlWriteBuffer buf,
            NpgsqlLengthCache lengthCache,
            NpgsqlParameter parameter,
            bool async,
            CancellationToken cancellationToken = default(CancellationToken)
        )
        {
            IGeometryConverter<byte[]> converter = GeometryConverter.EWkbConverter;
            byte[] bytes = converter.ToSource(value, value.SpatRef);
            return buf.WriteBytesRaw(bytes, async, cancellationToken);
        }

        /// <summary>
        /// Each typed Write casts to DGeometry so that overload resolution picks the override
        /// above. Without the cast, the call would bind to this same overload and recurse
        /// endlessly.
        /// </summary>
        public Task Write(DPoint value,
            NpgsqlWriteBuffer buf,
            NpgsqlLengthCache lengthCache,
            NpgsqlParameter parameter,
            bool async,
            CancellationToken cancellationToken = default(CancellationToken)
        )
        {
            return Write((DGeometry)value, buf, lengthCache, parameter, async, cancellationToken);
        }

        public Task Write(DMultiPoint value,
            NpgsqlWriteBuffer buf,
            NpgsqlLengthCache lengthCache,
            NpgsqlParameter parameter,
            bool async,
            CancellationToken cancellationToken = default(CancellationToken)
        )
        {
            return Write((DGeometry)value, buf, lengthCache, parameter, async, cancellationToken);
        }

        public Task Write(DSinglePolygon value,
            NpgsqlWriteBuffer buf,
            NpgsqlLengthCache lengthCache,
            NpgsqlParameter parameter,
            bool async,
            CancellationToken cancellationToken = default(CancellationToken)
        )
        {
            return Write((DGeometry)value, buf, lengthCache, parameter, async, cancellationToken);
        }

        public Task Write(DMultiPolygon value,
            NpgsqlWriteBuffer buf,
            NpgsqlLengthCache lengthCache,
            NpgsqlParameter parameter,
            bool async,
            CancellationToken cancellationToken = default(CancellationToken)
        )
        {
            return Write((DGeometry)value, buf, lengthCache, parameter, async, cancellationToken);
        }

        public Task Write(DLine value,
            NpgsqlWriteBuffer buf,
            NpgsqlLengthCache lengthCache,
            NpgsqlParameter parameter,
            bool async,
            CancellationToken cancellationToken = default(CancellationToken)
        )
        {
            return Write((DGeometry)value, buf, lengthCache, parameter, async, cancellationToken);
        }

        public Task Write(DPolyline value,
            NpgsqlWriteBuffer buf,
            NpgsqlLengthCache lengthCache,
            NpgsqlParameter parameter,
            bool async,
            CancellationToken cancellationToken = default(CancellationToken)
        )
        {
            return Write((DGeometry)value, buf, lengthCache, parameter, async, cancellationToken);
        }

        public Task Write(DGeometryCollection value,
            NpgsqlWriteBuffer buf,
            NpgsqlLengthCache lengthCache,
            NpgsqlParameter parameter,
            bool async,
            CancellationToken cancellationToken = default(CancellationToken)
        )
        {
            return Write((DGeometry)value, buf, lengthCache, parameter, async, cancellationToken);
        }
    }
}
