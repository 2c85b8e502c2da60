/*
 * Implements the file-system interface on top of GDAL's VSI layer, so S3 buckets, zip archives and
 * other VSI paths can be listed, read, written and deleted like ordinary files. The provider hands
 * out a handler for VSI-style paths and, for S3 paths, first runs the credential setup once per
 * bucket name. That setup turns open options into an authentication lookup plus GDAL config
 * options. Options prefixed with 'PSO:' are written as a path-specific credentials file and loaded
 * from an in-memory VSI file. Directory listings walk VSI directory handles and pass entry and
 * parent paths to CollectDirectoriesHelper to produce the directory entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.StringEncoding;
using QUARONEX.LibGo.Data.GDAL.Feature;
using OSGeo.GDAL;

namespace QUARONEX.LibGo.Data.GDAL.Helpers
{
	public class VsiFileSystemHandlerProvider : IFileSystemHandlerProvider
	{
		public int Priority => 50;

		public IFileSystemHandler TryGetHandler(string path, PathStyle pathStyle)
		{
			if (pathStyle == PathStyle.VsiPath)
			{
				// Credentials are set up before the handler is returned, so the first access to a
				// bucket triggers authentication.
				if (VsiFileSystemHandler.IsVsiS3Path(path, out var bucketName))
					VsiFileSystemHandler.CheckVsiS3Credentials(bucketName);

				return new VsiFileSystemHandler();
			}

			return null;
		}
	}

	public class VsiFileSystemHandler : IFileSystemHandler
	{
		/// <summary>
		/// This is the directory bit of the POSIX st_mode value, tested against each entry's mode.
		/// </summary>
		private const int S_IFDIR = 0x4000;

		/// <summary>
		/// Holds the bucket names whose credentials were already processed. The set is shared by
		/// all handlers and guarded by a lock on itself.
		/// </summary>
		private static UniqueList<string> checkedBucketCredentials = new UniqueList<string>();

		public static void CheckVsiS3Credentials(string bucketName)
		{
			lock (checkedBucketCredentials)
			{
				if (checkedBucketCredentials.Contains(bucketName))
					return;

				string path = "/vsis3/" + bucketName;

				// The rewritten path and the leftover options are discarded here. Only the side
				// effects matter, such as config options being loaded for the bucket.
				ProcessOpenOptions(ref path, null, out var otherOpenOptions);
				// The name is added only after processing returns normally, so an exception lets a
				// later call try again.
				checkedBucketCredentials.Add(bucketName);
			}
		}

		/// <summary>
		/// The id is 'S3_' followed by the bucket name cleaned for use as a file name. The method
		/// returns 'typeName:id'.
		/// </summary>
		public static string CreateVsiS3AuthenticationTypeAndId(string bucketName, out string typeName, out string id)
		{
			typeName = BaseCredentialStore.GetTypeName(typeof(AWSS3Authentication));
			id = "S3_" + FileHelpers.CleanFileName(bucketName, true);
			return typeName + ":" + id;
		}

		/// <summary>
		/// '/vsis3/b/dir/f' and '/vsis3/b' both yield 'b'. '/vsis3/' and '/vsis3//x' return false
		/// because the bucket name is empty.
		/// </summary>
		public static bool IsVsiS3Path(string path, out string bucketName)
		{
			if (path.StartsWith("/vsis3/"))
			{
				var pos = "/vsis3/".Length;
				var nextSepPos = path.IndexOf('/', pos);
				if (nextSepPos == -1)
					nextSepPos = path.Length;
				var len = nextSepPos - pos;
				if (len > 0)
				{
					bucketName = path.Substring(pos, len);
					return true;
				}
			}
			bucketName = null;
			return false;
		}

		/// <summary>
		/// Parses the strings as 'key=value' pairs and then replaces openOptions with the options
		/// left over, which may be null. An entry with no '=' or with '=' at index 0 becomes a key
		/// with a null value. Empty entries are skipped, and duplicate keys keep the first value.
		/// </summary>
		public static void ProcessOpenOptions(ref string path, ref string[] openOptions)
		{
			Dictionary<string, string> openOptionsDict = null;

			if (openOptions != null && openOptions.Length != 0)
			{
				openOptionsDict = new Dictionary<string, string>(openOptions.Length);

				foreach (var x in openOptions)
				{
					if (!string.IsNullOrEmpty(x))
					{
						var pos = x.IndexOf('=');
						if (pos > 0)
							openOptionsDict.TryAdd(x.Substring(0, pos), x.Substring(pos + 1));
						else
							openOptionsDict.TryAdd(x, null);
					}
				}
			}

			ProcessOpenOptions(ref path, openOptionsDict, out openOptions);
		}

		/// <summary>
		/// Resolves authentication and then splits the options. 'PSO:' options become GDAL config
		/// lines scoped to the path; all others come back in otherOpenOptions as 'key=value' or as
		/// bare keys.
		/// </summary>
		public static void ProcessOpenOptions(ref string path, Dictionary<string, string> openOptionsDict, out string[] otherOpenOptions)
		{
			otherOpenOptions = null;

			// An explicit Authentication option is used as given. Otherwise an S3 path gets one
			// derived from its bucket name.
			if (openOptionsDict == null || !openOptionsDict.ContainsKey("Authentication"))
			{
				if (IsVsiS3Path(path, out var bucketName))
				{
					string typeAndId = CreateVsiS3AuthenticationTypeAndId(bucketName, out var typeName, out var id);
					bool insertAuthentication = true;
					// If no credential is stored under the id, the bucket is probed instead. A
					// successful listing means no authentication is inserted, while any exception
					// from the probe keeps the default of inserting it.
					if (!CredentialStore.Instance.ContainsId(id))
					{
						try
						{
							if (new VsiFileSystemHandler().DirectoryExists("/vsis3/" + bucketName + "/"))
								insertAuthentication = false;
						}
						catch
						{ //connecting to aws timed out or server error etc.
						}
					}

					if (insertAuthentication)
					{
						if (openOptionsDict == null)
							openOptionsDict = new Dictionary<string, string>();

						// Add cannot collide here, because this branch runs only when the key is
						// absent.
						openOptionsDict.Add("Authentication", typeAndId);
					}
				}
			}

			if (openOptionsDict != null)
			{
				//If an authentication exists in openOptionsDict then edit "path"
				CredentialStore.Instance.ApplyAuthentication(ProcessInfo.NoDialog, ref path, openOptionsDict);

				List<string> remainingOpenOptions = null;
				List<string> configOptionLines = null;

				foreach (var x in openOptionsDict)
				{
					if (x.Key != "Authentication")
					{
						if (x.Key.StartsWith("PSO:", StringComparison.OrdinalIgnoreCase))
						{
							if (configOptionLines == null)
								configOptionLines = new List<string>(openOptionsDict.Count);

							var name = x.Key.Substring("PSO:".Length);
							// The prefix is matched case-insensitively and removed. For example,
							// 'PSO:NAME' with value 'v' becomes 'NAME=v', and a null value gives
							// 'NAME='.
							configOptionLines.Add(name + "=" + x.Value);
						}
						else
						{
							if (remainingOpenOptions == null)
								remainingOpenOptions = new List<string>();

							if (x.Value != null)
								remainingOpenOptions.Add(x.Key + "=" + x.Value);
							else
								remainingOpenOptions.Add(x.Key);
						}
					}
				}

				if (configOptionLines != null)
				{
					// Config options are scoped to the bucket root, so '/vsis3/b/dir/f.tif' is
					// written as section '/vsis3/b'.
					string bucketPath = path;
					if (IsVsiS3Path(path, out var bucketName))
						bucketPath = "/vsis3/" + bucketName;

					// The text is written as UTF-8 with no byte-order mark. The writer is disposed
					// before the buffer is taken so that all of its buffered text has reached the
					// stream.
					using (var ms = new MemoryStream())
					{
						using (StreamWriter sw = new StreamWriter(ms, new UTF8Encoding(false)))
						{
							sw.WriteLine("[credentials]");
							sw.WriteLine();
							sw.WriteLine("[." + bucketPath + "]");
							sw.WriteLine("path=" + bucketPath);
							foreach (var x in configOptionLines)
								sw.WriteLine(x);
						}

						var seg = ms.GetBufferForced();
						using (var vsiFile = new VsiMemFileHelper(seg.AsMemory(), null))
							Cpl.LoadConfigOptionsFromFile(vsiFile.VsiFilePath, true);
					}
				}

				if (remainingOpenOptions != null)
					otherOpenOptions = remainingOpenOptions.ToArray();
			}
		}

		/// <summary>
		/// A path ending in a separator is tested only once. Any other path also gets a second try
		/// with '/' appended.
		/// </summary>
		public bool DirectoryExists(string path)
		{
			if (Cpl.CheckDirectoryExists(path))
				return true;

			//S3 buckets may only be found if the path ends with a separator char.
			if (!string.IsNullOrEmpty(path) && path.Length > 0 && !PathEx.IsSeparatorChar(path[path.Length - 1]) && Cpl.CheckDirectoryExists(path + "/"))
				return true;

			return false;
		}

		public bool FileExists(string path)
		{
			return Cpl.CheckFileExists(path);
		}

		public unsafe (string path, bool isDirectory)[] GetEntries(string path, RecursiveMode recursive, bool skipHidden = false)
		{
			// A recursion depth of -1 lets GDAL descend without limit, while 0 lists only direct
			// entries.
			var dir = Cpl.VSIOpenDir(path, recursive.HasFlag(RecursiveMode.Recursive) ? -1 : 0, null);
			if (dir.Pointer == IntPtr.Zero)
				throw new DirectoryNotFoundException("Directory '" + path + "' could not be opened.");

			try
			{
				// The path is normalized after the open succeeds. The entry paths are built from
				// the normalized form, and its length marks the root for the helper.
				path = PathEx.Normalize(path);

				var ret = new List<(string Path, bool IsDirectory)>();

				var cdh = new CollectDirectoriesHelper(path.Length);

				for (; ; )
				{
					VSIDIREntry* ent = CplApi.VSIGetNextDirEntry(dir);
					if ((IntPtr)ent == IntPtr.Zero)
						break;

					var name = UnsafeUtf8Encoder.Utf8PointerToString(ent->pszName);
					var entryPath = PathEx.Combine(path, name);

					// Each entry's parent also goes to the helper, so directories reach the result
					// even when the listing gives no separate entry for them.
					cdh.Collect(PathEx.GetParentPath(entryPath), dirName => ret.Add((dirName, true)));

					if ((ent->mode & S_IFDIR) != 0)
					{
						cdh.Collect(entryPath, dirName => ret.Add((dirName, true)));
					}
					else
					{
						ret.Add((entryPath, false));

						// Zip files are listed again through '/vsizip/' with the same flags, so
						// nested zips expand as well. A zip that cannot be read is logged and
						// skipped instead of failing the listing.
						if (recursive.HasFlag(RecursiveMode.ExpandZips))
						{
							if (entryPath.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
							{
								try
								{
									var zipEntries = GetEntries("/vsizip/" + entryPath, recursive, skipHidden);
									ret.AddRange(zipEntries);
								}
								catch (Exception e)
								{
									GlobalLog.LogWarning(e, "Could not GetEntries for zip: " + entryPath);
								}
							}
						}
					}
				}

				return ret.ToArray();
			}
			finally
			{
				// The handle is closed even when the listing throws.
				Cpl.VSICloseDir(dir);
			}
		}

		public unsafe string[] GetFiles(string path, bool skipHidden = false)
		{
			var dir = Cpl.VSIOpenDir(path, 0, null);
			if (dir.Pointer == IntPtr.Zero)
				throw new DirectoryNotFoundException("Directory '" + path + "' could not be opened.");

			try
			{
				path = PathEx.Normalize(path);

				var ret = new List<string>();

				for (; ; )
				{
					VSIDIREntry* ent = CplApi.VSIGetNextDirEntry(dir);
					if ((IntPtr)ent == IntPtr.Zero)
						break;

					// Only entries without the directory bit are returned, and the listing is not
					// recursive.
					if ((ent->mode & S_IFDIR) == 0)
					{
						var name = UnsafeUtf8Encoder.Utf8PointerToString(ent->pszName);
						ret.Add(PathEx.Combine(path, name));
					}
				}

				return ret.ToArray();
			}
			finally
			{
				Cpl.VSICloseDir(dir);
			}
		}

		public unsafe string[] GetDirectories(string path, bool skipHidden = false)
		{
			var dir = Cpl.VSIOpenDir(path, 0, null);
			if (dir.Pointer == IntPtr.Zero)
				throw new DirectoryNotFoundException("Directory '" + path + "' could not be opened.");

			try
			{
				path = PathEx.Normalize(path);

				var ret = new List<string>();

				var cdh = new CollectDirectoriesHelper(path.Length);

				for (; ; )
				{
					VSIDIREntry* ent = CplApi.VSIGetNextDirEntry(dir);
					if ((IntPtr)ent == IntPtr.Zero)
						break;

					var name = UnsafeUtf8Encoder.Utf8PointerToString(ent->pszName);
					var entryPath = PathEx.Combine(path, name);

					cdh.Collect(PathEx.GetParentPath(entryPath), dirName => ret.Add(dirName));

					if ((ent->mode & S_IFDIR) != 0)
					{
						cdh.Collect(entryPath, dirName => ret.Add(dirName));
					}
				}

				return ret.ToArray();
			}
			finally
			{
				Cpl.VSICloseDir(dir);
			}
		}

		/// <summary>
		/// Throws both for a missing path and for a directory.
		/// </summary>
		public long GetFileSize(string path)
		{
			if (Cpl.TryGetInfo(path, out var isDir, out var length))
			{
				if (!isDir)
					return length;
			}
			throw new FileNotFoundException("Could not get FileInfo for '" + path + "'.", path);
		}

		public IStreamHandler OpenFile(string path)
		{
			return new VsiReadStreamHandler(path);
		}

		public IStreamHandler CreateFile(string path)
		{
			var filename = UnsafeUtf8Encoder.StringToUtf8Bytes(path);
			var mode = UnsafeUtf8Encoder.StringToUtf8Bytes("w");
			// Mode 'w' creates the file or truncates an existing one. Bytes are buffered by
			// VsiWriteStreamHandler and written to this handle on dispose.
			var hFile = CplApi.VSIFOpenL(filename, mode);
			if (hFile.Pointer == IntPtr.Zero)
				throw new Exception("Could not create file '" + path + "'");

			return new VsiWriteStreamHandler(hFile);
		}

		public void DeleteFile(string path)
		{
			// VSI calls return 0 on success, so any other value is treated as failure.
			if (Cpl.VSIUnlink(path) != 0)
				throw new Exception("Could not delete file '" + path + "'");
		}

		public void DeleteFileIfExists(string path)
		{
			if (Cpl.CheckFileExists(path))
			{
				if (Cpl.VSIUnlink(path) != 0)
					throw new Exception("Could not delete file '" + path + "'");
			}
		}

		/// <summary>
		/// Missing ancestors are created first by recursing on the parent path. The recursion stops
		/// at an existing directory or an empty parent.
		/// </summary>
		public void CreateDirectory(string path)
		{
			if (!DirectoryExists(path))
			{
				var parentPath = PathEx.GetParentPath(path);
				if (!string.IsNullOrEmpty(parentPath))
					CreateDirectory(parentPath);

				if (Cpl.VSIMkdir(path) != 0)
					throw new Exception("Could not create Directory '" + path + "'");
			}
		}

		public void DeleteDirectory(string path, bool recursive)
		{
			int ret;
			if (recursive)
				ret = Cpl.VSIRmdirRecursive(path);
			else
				ret = Cpl.VSIRmdir(path);

			if (ret != 0)
				throw new Exception("Could not delete directory '" + path + "'");
		}

		public void CopyDirectory(string foreignSourcePath, string targetPath)
		{
			if (FS.IsExistingNormalDirectory(foreignSourcePath))
			{
				//Only use VSISync if the source directory is a "real" directory (not S3 bucket, not zip, etc.)
				foreignSourcePath = PathEx.NormalizeRooted(foreignSourcePath);
				targetPath = PathEx.NormalizeRooted(targetPath);

				CreateDirectory(targetPath);

				// The trailing '/' makes VSISync copy the source's contents into targetPath rather
				// than nesting the directory. A return value other than 1 counts as failure.
				if (Cpl.VSISync(foreignSourcePath + "/", targetPath, null, null, IntPtr.Zero) != 1)
					throw new Exception("VSISync failed.");
			}
			else
			{
				// Buckets, archives and other non-local sources go through the generic fallback
				// copy.
				FS.CopyDirectoryFallback(foreignSourcePath, targetPath);
			}
		}
	}
}
