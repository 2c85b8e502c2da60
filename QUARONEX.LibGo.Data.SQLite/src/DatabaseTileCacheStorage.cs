using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using System;
using System.Buffers;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace QUARONEX.LibGo.Data.SQLite;

public sealed class DatabaseTileCacheStorage : ITileCacheStorage, IDisposable
{
	/// <summary>
	/// Path without extension; the database file is this path plus ".db".
	/// </summary>
	private string basePath;

	private readonly SQLiteConnection connection;

	private readonly SQLiteCommand existsCommand;

	private readonly SQLiteCommand getCommand;

	private readonly SQLiteCommand saveCommand;

	/// <summary>
	/// Guards the shared connection and command objects, so concurrent callers cannot overwrite
	/// each other's parameter values between setting them and executing.
	/// </summary>
	private readonly object lockObject = new object();

	public string BasePath => basePath;

	public bool SupportsTileInfo => false;

	public DatabaseTileCacheStorage(string basePath)
	{
		this.basePath = basePath;
		string text = basePath + ".db";
		// A missing database is created by copying the bytes of the embedded tiles resource into a
		// new file, which supplies the tiles table the commands query.
		if (!File.Exists(text))
		{
			if (!Directory.Exists(Path.GetDirectoryName(text)))
			{
				Directory.CreateDirectory(Path.GetDirectoryName(text));
			}
			using FileStream fileStream = File.Open(text, FileMode.CreateNew, FileAccess.Write, FileShare.None);
			fileStream.Write(ResLibGoDataSQLite.tiles, 0, ResLibGoDataSQLite.tiles.Length);
		}
		// All three commands are created on this connection and live as long as the instance.
		connection = new SQLiteConnection("Data Source=" + text + ";", parseViaFramework: true);
		connection.Open();
		existsCommand = connection.CreateCommand();
		existsCommand.CommandText = "SELECT 1 FROM tiles WHERE X = @X AND Y = @Y AND Z = @Z";
		existsCommand.Parameters.Add("@X", DbType.Int32);
		existsCommand.Parameters.Add("@Y", DbType.Int32);
		existsCommand.Parameters.Add("@Z", DbType.Int32);
		getCommand = connection.CreateCommand();
		getCommand.CommandText = "SELECT image FROM tiles WHERE X = @X AND Y = @Y AND Z = @Z";
		getCommand.Parameters.Add("@X", DbType.Int32);
		getCommand.Parameters.Add("@Y", DbType.Int32);
		getCommand.Parameters.Add("@Z", DbType.Int32);
		saveCommand = connection.CreateCommand();
		saveCommand.CommandText = "INSERT INTO tiles (X, Y, Z, image) VALUES (@X, @Y, @Z, @image)";
		saveCommand.Parameters.Add("@X", DbType.Int32);
		saveCommand.Parameters.Add("@Y", DbType.Int32);
		saveCommand.Parameters.Add("@Z", DbType.Int32);
		saveCommand.Parameters.Add("@image", DbType.Binary);
	}

	public bool HasTileCached(int level, int x, int y)
	{
		lock (lockObject)
		{
			existsCommand.Parameters["@X"].Value = x;
			existsCommand.Parameters["@Y"].Value = y;
			existsCommand.Parameters["@Z"].Value = level;
			// ExecuteScalar returns null when no row matches, so any matching row, whatever its
			// image, counts as cached.
			return existsCommand.ExecuteScalar() != null;
		}
	}

	public bool GetTile(int level, int x, int y, BufferHandler<byte> bufferHandler)
	{
		lock (lockObject)
		{
			getCommand.Parameters["@X"].Value = x;
			getCommand.Parameters["@Y"].Value = y;
			getCommand.Parameters["@Z"].Value = level;
			// A missing row gives null and a NULL image gives DBNull; neither is a byte array, so
			// both fall through to Reset and a false result.
			if (getCommand.ExecuteScalar() is byte[] array)
			{
				bufferHandler.ReplaceMemoryOwner(ArrayMemoryOwner.Create(array), array.Length);
				return true;
			}
			bufferHandler.Reset();
		}
		return false;
	}

	public void SaveTile(int level, int x, int y, IMemoryOwner<byte> image)
	{
		// The caller hands over ownership of the image; it is disposed here even if the insert
		// throws.
		using (image)
		{
			lock (lockObject)
			{
				saveCommand.Parameters["@X"].Value = x;
				saveCommand.Parameters["@Y"].Value = y;
				saveCommand.Parameters["@Z"].Value = level;
				// ToArray copies the bytes out of the pooled memory, so the parameter value stays
				// valid after the owner is disposed.
				saveCommand.Parameters["@image"].Value = image.Memory.ToArray();
				saveCommand.ExecuteNonQuery();
			}
		}
	}

	public void Dispose()
	{
		// Taking the lock makes disposal wait for any query already in progress.
		lock (lockObject)
		{
			connection.Close();
			existsCommand.Dispose();
			getCommand.Dispose();
			saveCommand.Dispose();
			connection.Dispose();
		}
	}

	public void SaveTileInfo(int level, int x, int y, string[] copyrights, int startDate, int endDate)
	{
	}

	public bool GetTileInfo(int level, int x, int y, CopyrightsHelper copyrightsHelper, CaptureDateRangeHelper dateRangesHelper)
	{
		return false;
	}
}
