/*
 * Lets Npgsql move PostGIS geometry values as opaque EWKB byte arrays wrapped in
 * PostgisRawGeometry, without decoding them. Registration shares one factory between geometry and
 * geography. The handler copies incoming field bytes into a new array in bounded chunks. On write
 * it sends the wrapped EWkb bytes unchanged and reports their array length as the value length.
 */
using QUARONEX.LibGo.CoordinateSystems;
using Npgsql;
using NpgsqlTypes;
using System;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using Npgsql.BackendMessages;
using Npgsql.TypeMapping;
using Npgsql.TypeHandling;
using Npgsql.PostgresTypes;

namespace QUARONEX.LibGo.Data.PgSQL
{
    public static class NpgsqlPostgisRawGeometryExtensions
    {
        /// <summary>
        /// Only PostgisRawGeometry infers the geometry type. The geography mapping has no CLR
        /// types, so it applies to geography columns and to parameters that set
        /// NpgsqlDbType.Geography explicitly.
        /// </summary>
        public static INpgsqlTypeMapper UsePostgisRawGeometry(this INpgsqlTypeMapper mapper)
        {
            var factory = new PostgisRawGeometryHandlerFactory();
            return mapper.AddMapping(new NpgsqlTypeMappingBuilder
            {
                PgTypeName = "geometry",
                NpgsqlDbType = NpgsqlDbType.Geometry,
                ClrTypes = new[] { typeof(PostgisRawGeometry) },
                InferredDbType = DbType.Object,
                TypeHandlerFactory = factory
            }.Build()).AddMapping(new NpgsqlTypeMappingBuilder
            {
                PgTypeName = "geography",
                NpgsqlDbType = NpgsqlDbType.Geography,
                ClrTypes = System.Type.EmptyTypes,
                InferredDbType = DbType.Object,
                TypeHandlerFactory = factory
            }.Build());
        }
    }

    public class PostgisRawGeometryHandlerFactory : NpgsqlTypeHandlerFactory<PostgisRawGeometry>
    {
        public override NpgsqlTypeHandler<PostgisRawGeometry> Create(
            PostgresType type,
            NpgsqlConnection conn)
        {
            return new PostgisRawGeometryHandler(type);
        }
    }

    internal class PostgisRawGeometryHandler : NpgsqlTypeHandler<PostgisRawGeometry>
    {
        public const int MinBufferSize = 4096;

        /// <summary>
        /// Copies len bytes in chunks of at most MinBufferSize, calling Ensure before each
        /// ReadBytes so the buffered data covers the chunk. For example, len 10000 is read as 4096,
        /// 4096 and 1808 bytes. Bounding each chunk means a large geometry never asks Ensure for
        /// more than MinBufferSize bytes at once.
        /// </summary>
        public override async ValueTask<PostgisRawGeometry> Read(
            NpgsqlReadBuffer buf,
            int len,
            bool async,
            FieldDescription? fieldDescription = null
        )
        {
            var bytes = new byte[len];
            int pos = 0;
            while (pos < len)
            {
                int readCount = Math.Min(len - pos, MinBufferSize);
                await buf.Ensure(readCount, async);
                buf.ReadBytes(bytes, pos, readCount);
                pos += readCount;
            }
            return new PostgisRawGeometry(bytes);
        }

        public override int ValidateAndGetLength(PostgisRawGeometry value,
            ref NpgsqlLengthCache? lengthCache,
            NpgsqlParameter? parameter
        )
        {
            // This must match what Write sends, and it does, because Write sends this same array.
            return value.EWkb.Length;
        }

        public override Task Write(PostgisRawGeometry value,
            NpgsqlWriteBuffer buf,
            NpgsqlLengthCache? lengthCache,
            NpgsqlParameter? parameter,
            bool async,
            CancellationToken cancellationToken = default
        )
        {
            return buf.WriteBytesRaw(value.EWkb, async, cancellationToken);
        }

        public PostgisRawGeometryHandler(PostgresType postgresType)
            : base(postgresType)
        { }

    }
}
