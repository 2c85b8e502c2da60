/*
 * Wraps an Npgsql large object manager over a given connection to create, open for reading and
 * unlink PostgreSQL large objects by numeric object id.
 */
using QUARONEX.LibGo.Data.Helpers;
using Npgsql;
using System.Data;
using System.IO;

namespace QUARONEX.LibGo.Data.PgSQL;

// Currently obsolete upstream, but still usable and useful...
#pragma warning disable CS0618
[Obsolete("Large Object support is deprecated in npgsql and will be removed in future versions.")]
public class PgLargeObjectManager : ILargeObjectManager
{
	private readonly NpgsqlLargeObjectManager manager;

	public PgLargeObjectManager(IDbConnection connection)
	{
		// The cast throws at runtime if the connection is not an NpgsqlConnection.
		this.manager = new NpgsqlLargeObjectManager((NpgsqlConnection)connection);
	}

	public Stream Create(out uint loid)
	{
		// Passing 0 lets the server pick the new object id, which goes out through loid before the
		// read-write stream is opened.
		loid = manager.Create(0);
		return manager.OpenReadWrite(loid);
	}

	public Stream OpenRead(uint loid)
	{
		return manager.OpenRead(loid);
	}

	public void Delete(uint loid)
	{
		manager.Unlink(loid);
	}
}
#pragma warning restore CS0618
