using System;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.Text;
using System.Runtime.InteropServices;
using QUARONEX.LibGo.Data.GDAL.Helpers;
using Utf8Encoder = QUARONEX.LibGo.Helpers.StringEncoding.UnsafeUtf8Encoder;

namespace OSGeo.GDAL
{
    /// <summary>
    /// Wrapper for functions in cpl_*.h.
    /// </summary>
    public static class Cpl
    {
        #region Constants

        /// <summary>
        /// Message used when the native error text pointer is null, so a failure always carries
        /// some text.
        /// </summary>
        private const string UnknownError = "Unspecified GDAL Error";

        /// <summary>
        /// Exact messages, compared without regard to case, that are only logged as warnings
        /// instead of thrown. A partial match still throws.
        /// </summary>
        private static readonly string[] ignoreErrors = new[]
        {
            "HFARasterAttributeTable::ValuesIO : Cannot read values",
            "Incorrectly quoted string literal",
            "EPSG PCS/GCS code 0 not found in EPSG support files.  Is this a valid EPSG coordinate system?",
            "PROJ: proj_create_from_database: crs not found",
        };

        /// <summary>
        /// Warning texts that are only worth a debug entry. The whole message must match, ignoring
        /// case.
        /// </summary>
        private static readonly string[] downgradeWarnings = new[]
        {
            //Example: Warning 1: Bad BAND_ID value : PAN2 -> There is no bad to fix, do not warn about it
            "Bad BAND_ID value : PAN2",
        };

        #endregion

        #region Methods


        /// <summary>
        /// Turns whatever error the native library last recorded into a log entry or an exception.
        /// Call ResetLastError before the native call, or an older error may surface here.
        /// </summary>
        public static void CheckLastError()
        {
            var err = CplApi.CPLGetLastErrorType(); 
            if (err != CPLErr.CE_None)
                HandleError(err);
        }

        /// <summary>
        /// CE_Log goes to debug, CE_Warning to warning (or debug for known noise), and anything
        /// worse throws, unless the text is in ignoreErrors.
        /// </summary>
        private static unsafe void HandleError(CPLErr error)
        {
            // The native message is read at once, because the next native call may overwrite it.
            var message = Utf8Encoder.Utf8PointerToString(CplApi.CPLGetLastErrorMsg(), int.MaxValue) ?? UnknownError;

            if (error == CPLErr.CE_Log)
            {
                QUARONEX.LibGo.Helpers.GlobalLog.LogDebug(QUARONEX.LibGo.Helpers.LoggingStackTrace.Create(), message);

                return;
            }

            // Warnings never throw. They return here, before the ignore list and the cancel check
            // are reached.
            if (error == CPLErr.CE_Warning)
            {
                foreach (var warning in downgradeWarnings)
                {
                    if (warning.Equals(message, StringComparison.InvariantCultureIgnoreCase))
                    {
                        QUARONEX.LibGo.Helpers.GlobalLog.LogDebug(QUARONEX.LibGo.Helpers.LoggingStackTrace.Create(), message);
                        return;
                    }
                }

                QUARONEX.LibGo.Helpers.GlobalLog.LogWarning(QUARONEX.LibGo.Helpers.LoggingStackTrace.Create(), message);
                return;
            }

            // Only errors above warning level get this far. A listed message is logged and the
            // caller goes on as if it succeeded.
            foreach (var ignoredError in ignoreErrors)
            {
                if (ignoredError.Equals(message, StringComparison.InvariantCultureIgnoreCase))
                {
                    QUARONEX.LibGo.Helpers.GlobalLog.LogWarning(QUARONEX.LibGo.Helpers.LoggingStackTrace.Create(), message);
                    return;
                }
            }

            // Text containing "User terminated" (any case) becomes OperationCanceledException, so
            // callers can tell a stop from a progress callback apart from a real failure.
            if (message.Contains("User terminated", StringComparison.OrdinalIgnoreCase))
                throw new OperationCanceledException(message);

            throw new Exception(message);
        }

        /// <summary>
        /// Handles a CPLErr returned directly by a native call. That code may differ from the last
        /// recorded error, so the stored message is only used when both agree.
        /// </summary>
        internal static void CheckErrorCode(CPLErr error)
        {
            if (error != CPLErr.CE_None)
            {
                // Check if lastError is even about what just happened
                if (CplApi.CPLGetLastErrorType() == error)
                {
                    HandleError(error);
                    return;
                }

                // The stored message belongs to some other event, so it is not reused. The generic
                // text is used instead, at the same severity.
                var message = UnknownError;
                if (error == CPLErr.CE_Log)
                    QUARONEX.LibGo.Helpers.GlobalLog.LogDebug(QUARONEX.LibGo.Helpers.LoggingStackTrace.Create(), message);

                else if (error == CPLErr.CE_Warning)
                    QUARONEX.LibGo.Helpers.GlobalLog.LogWarning(QUARONEX.LibGo.Helpers.LoggingStackTrace.Create(), message);

                else
                    throw new Exception(message);
            }
        }

        #endregion

        #region GDAL API

        /// <summary>
        /// Compiled away, calls included, unless ENABLE_DEBUG_CHECKS is defined, so the check costs
        /// nothing in normal builds.
        /// </summary>
        [Conditional("ENABLE_DEBUG_CHECKS")]
        public static void CheckLastErrorDebug()
        {
            CheckLastError();
        }

        /// <summary>
        /// Get the value of a configuration option.
        /// </summary>
        /// <param name="pszKey"></param>
        /// <param name="pszDefault"></param>
        /// <returns></returns>
        public static unsafe string GetConfigOption(string pszKey, string pszDefault)
        {
            // Key and default are encoded with the ANSI encoding, not UTF-8, so characters outside
            // it may not round-trip. The result, however, is decoded as UTF-8.
            var utf8_key = QUARONEX.LibGo.Helpers.AdditionalEncodings.GetDefaultAnsiEncoding().GetBytes(pszKey);
            var utf8_default = pszDefault == null ? null : QUARONEX.LibGo.Helpers.AdditionalEncodings.GetDefaultAnsiEncoding().GetBytes(pszDefault);
            var result = CplApi.CPLGetConfigOption(utf8_key, utf8_default);
            return Utf8Encoder.Utf8PointerToString(result, int.MaxValue);
        }

        /// <summary>
        /// Load a configuration options from file.
        /// </summary>
        /// <param name="pszFilename"></param>
        /// <param name="bOverrideEnvVars"></param>
        public static void LoadConfigOptionsFromFile(string pszFilename, bool bOverrideEnvVars)
        {
            // Clearing first means CheckLastError reports only errors raised while loading this
            // file.
            ResetLastError();

            CplApi.CPLLoadConfigOptionsFromFile(Utf8Encoder.StringToUtf8Bytes(pszFilename), bOverrideEnvVars ? 1 : 0);

            CheckLastError();
        }

        /// <summary>
        /// Clear the CPL error stack.
        /// </summary>
        public static void ResetLastError()
        {
            CplApi.CPLErrorReset();
        }

        /// <summary>
        /// Compiled away, calls included, unless ENABLE_DEBUG_CHECKS is defined.
        /// </summary>
        [Conditional("ENABLE_DEBUG_CHECKS")]
        public static void ResetLastErrorDebug()
        {
            ResetLastError();
        }

        /// <summary>
        /// Set a configuration option for GDAL/OGR use.
        /// </summary>
        /// <param name="pszKey"></param>
        /// <param name="pszValue"></param>
        public static void SetConfigOption(string pszKey, string pszValue)
        {
            var key = QUARONEX.LibGo.Helpers.AdditionalEncodings.GetDefaultAnsiEncoding().GetBytes(pszKey);
            // A null value is passed as an empty string, not as a null pointer.
            var value = QUARONEX.LibGo.Helpers.AdditionalEncodings.GetDefaultAnsiEncoding().GetBytes(pszValue ?? string.Empty);
            CplApi.CPLSetConfigOption(key, value);
        }

        /// <summary>
        /// Set the path to *all* PROJ resource files.
        /// 
        /// This function sets the path(s) to PROJ resource files likely to be more molded
        /// to the need of the library or application (such as grid files)
        /// The PROJ_LIB configuration option or PROJ_LIB environment variable can
        /// also be used (It is also possible for the PROJ library to be compiled to
        /// use a fixed folder. In which case this function should generally not be
        /// used)
        /// </summary>
        /// <param name="papszPaths"></param>
        public static unsafe void SetPROJSearchPaths(string[] papszPaths)
        {
            // The native list is built from the managed array and freed right after the call. The
            // native side must therefore copy the paths rather than keep the pointers.
            var unmanagedStrings = new UnmanagedStringList(papszPaths);
            OSGeo.OSR.OgrSrsApi.OSRSetPROJSearchPaths(unmanagedStrings.paList);
            // Not in a finally block, so the list stays allocated if the native call throws.
            unmanagedStrings.FreeMemory();
        }

        /// <summary>
        /// Returns the path(s) to PROJ resource files that is currently in use.
        /// 
        /// When OSRSetPROJSearchPaths() has been called, the returned value is the
        /// same as the one passed to OSRSetPROJSearchPaths() If not, PROJ internal
        /// logic will look for various locations: in PROJ_LIB or PROJ_DATA environment
        /// variable / configuration option, via the PROJSO environment variable, or
        /// in hardcoded paths like /usr/share/proj. This function will then return
        /// the value built from those non-deterministic sources. This is hardly a
        /// recommended usage.
        /// </summary>
        /// <returns></returns>
        public static unsafe string[] GetPROJSearchPaths()
        {
            byte** results = OSGeo.OSR.OgrSrsApi.OSRGetPROJSearchPaths();

            // The native array is only read into managed strings. This wrapper never frees it.
            var unmanagedStrings = new UnmanagedStringList(results);
            return unmanagedStrings.GetManagedStringList();
        }

        /// <summary>
        /// Fetch the buffer underlying a memory file.
        /// </summary>
        /// <param name="utf8_path">the path to the memory file</param>
        /// <param name="pnDataLength">(out) the length of the filesystem data buffer</param>
        /// <param name="bUnlinkAndSeize">TRUE to unlink the file and take ownership of the buffer</param>
        /// <returns>the filesystem data buffer</returns>
        public static unsafe byte* GetMemFileBuffer(string utf8_path, out long pnDataLength, bool bUnlinkAndSeize)
        {
            // With bUnlinkAndSeize true, the caller owns the returned buffer and must free it.
            // Otherwise the pointer is only valid while the memory file exists.
            var data = CplApi.VSIGetMemFileBuffer(Utf8Encoder.StringToUtf8Bytes(utf8_path), out pnDataLength, bUnlinkAndSeize ? 1 : 0);

            return data;
        }

        /// <summary>
        /// Instantiate a memory file from a memory buffer.
        /// </summary>
        /// <param name="utf8_path"></param>
        /// <param name="pabyData"></param>
        /// <param name="nDataLength"></param>
        /// <param name="bTakeOwnership"></param>
        public static unsafe void FileFromMemBuffer(string utf8_path, byte* pabyData, long nDataLength, bool bTakeOwnership)
        {
            // The handle returned here is closed at once. Only the file's registration at the path
            // is needed, not the open handle.
            var file = CplApi.VSIFileFromMemBuffer(Utf8Encoder.StringToUtf8Bytes(utf8_path), pabyData, nDataLength, bTakeOwnership ? 1 : 0);

            CplApi.VSIFCloseL(file);
        }

        /// <summary>
        /// Deletes a file.
        /// </summary>
        /// <param name="utf8_path"></param>
        /// <returns></returns>
        public static int VSIUnlink(string utf8_path)
        {
            return CplApi.VSIUnlink(Utf8Encoder.StringToUtf8Bytes(utf8_path));
        }

        /// <summary>
        /// Deletes a directory.
        /// </summary>
        /// <param name="utf8_path"></param>
        /// <returns></returns>
        public static int VSIRmdir(string utf8_path)
        {
            return CplApi.VSIRmdir(Utf8Encoder.StringToUtf8Bytes(utf8_path));
        }

        /// <summary>
        /// Deletes a directory recursively.
        /// </summary>
        /// <param name="utf8_path"></param>
        /// <returns></returns>
        public static int VSIRmdirRecursive(string utf8_path)
        {
            return CplApi.VSIRmdirRecursive(Utf8Encoder.StringToUtf8Bytes(utf8_path));
        }

        /// <summary>
        /// Synchronize a source file/directory with a target file/directory.
        /// </summary>
        /// <param name="pszSource">Source file or directory.
        ///                         UTF-8 encoded</param>
        /// <param name="pszTarget">Target file or directory.
        ///                         UTF-8 encoded</param>
        /// <param name="papszOptions">NULL or NULL-terminated array of strings.
        ///                            Recognized values for now are:
        ///                            RECURSIVE=NO,
        ///                            SYNC_STRATEGY=TIMESTAMP/ETAG,
        ///                            NUM_THREADS=integer like 2
        ///                            VALIDATE=YES/NO</param>
        /// <param name="progressFuncDelegate">Progress callback, or NULL.</param>
        /// <param name="progressArg">Progress user data, or NULL.</param>
        /// <returns>FALSE if an error occurred, TRUE otherwise.</returns>
        public static unsafe int VSISync(string pszSource, string pszTarget, string[] papszOptions, Gdal.GDALProgressFuncDelegate progressFuncDelegate, IntPtr progressArg)
        {
            var utf8_pszSource = Utf8Encoder.StringToUtf8Bytes(pszSource);
            var utf8_pszTarget = Utf8Encoder.StringToUtf8Bytes(pszTarget);

            UnmanagedStringList unmanagedStringList = new UnmanagedStringList(papszOptions);

            try
            {
                // The last argument is a null pointer, so nothing is returned through it.
                return CplApi.VSISync(utf8_pszSource,
                                            utf8_pszTarget,
                                            unmanagedStringList.paList,
                                            progressFuncDelegate,
                                            progressArg,
                                            null);
            }
            finally
            {
                unmanagedStringList.FreeMemory();
            }
        }

        /// <summary>
        /// Create a directory.
        /// 
        /// This function is analog to the POSIX mkdir() function.
        /// </summary>
        /// <param name="pszPathname">the path to the directory to create. UTF-8 encoded.</param>
        /// <returns>0 on success or -1 on an error.</returns>
        public static int VSIMkdir(string pszPathname)
        {
            // 0755
            return CplApi.VSIMkdir(Utf8Encoder.StringToUtf8Bytes(pszPathname), 493);
        }

        /// <summary>
        /// Create a directory and all non-existing ancestor directories.
        /// 
        /// This function is analog to the POSIX mkdir() function.
        /// </summary>
        /// <param name="pszPathname">the path to the directory to create. UTF-8 encoded.</param>
        /// <returns>0 on success or -1 on an error.</returns>
        public static int VSIMkdirRecursive(string pszPathname)
        {
            // 0755
            return CplApi.VSIMkdirRecursive(Utf8Encoder.StringToUtf8Bytes(pszPathname), 493);
        }

        /// <summary>
        /// Check for the existence of a file.
        /// </summary>
        /// <param name="pszFilename">the path of the filename being tested. UTF-8 encoded.</param>
        /// <param name="papszSiblingList">a pointer to the sibling list</param>
        /// <returns>TRUE if it exists otherwise FALSE.</returns>
        public static unsafe bool CPLCheckForFile(string pszFilename, string[] papszSiblingList)
        {
            var utf8_pszFilename = Utf8Encoder.StringToUtf8Bytes(pszFilename);

            UnmanagedStringList unmanagedStringList = new UnmanagedStringList(papszSiblingList);

            try
            {
                var rv = CplApi.CPLCheckForFile(utf8_pszFilename, unmanagedStringList.paList);

                // Only a native return of exactly 1 counts as found.
                return rv == 1;
            }
            finally
            {
                unmanagedStringList.FreeMemory();
            }
        }

        /// <summary>
        /// Open a directory to read its entries.
        /// </summary>
        /// <param name="pszPath"></param>
        /// <param name="nRecurseDepth"></param>
        /// <param name="papszOptions"></param>
        /// <returns></returns>
        public static unsafe VSIDIR VSIOpenDir(string pszPath, int nRecurseDepth, string[] papszOptions)
        {
            var utf8_pszPath = Utf8Encoder.StringToUtf8Bytes(pszPath);

            UnmanagedStringList unmanagedStringList = new UnmanagedStringList(papszOptions);

            try
            {
                // The options list is freed once the call returns. The native side must not keep
                // those pointers, and the returned handle must be closed with VSICloseDir.
                return CplApi.VSIOpenDir(utf8_pszPath, nRecurseDepth, unmanagedStringList.paList);
            }
            finally
            {
                unmanagedStringList.FreeMemory();
            }
        }

        /// <summary>
        /// Close a directory.
        /// </summary>
        /// <param name="dir"></param>
        public static void VSICloseDir(VSIDIR dir)
        {
            CplApi.VSICloseDir(dir);
        }

        /// <summary>
        /// Read in full content of a virtual file into a buffer.
        /// </summary>
        /// <param name="pszFilename">the path of the filename to be read. UTF-8 encoded.</param>
        /// <param name="ppabyRet">the pointer to the returned pointer to the buffer</param>
        /// <param name="pnSize">a pointer to a integer in which the size of the allocated buffer should be returned</param>
        /// <param name="nMaxSize">Maximum acceptable size. If file is larger than this CPLE_OutOfMemoryError is returned (or -1 if file cannot be opened)</param>
        /// <returns></returns>
        public static unsafe int VSIIngestFile(string pszFilename, out void* ppabyRet, out long pnSize, long nMaxSize)
        {
            var utf8_pszFilename = Utf8Encoder.StringToUtf8Bytes(pszFilename);

            // A default file handle with a path makes the native side open the file by name. The
            // buffer it returns must be released with VSIFree.
            return CplApi.VSIIngestFile(default(VSILFILE), utf8_pszFilename, out ppabyRet, out pnSize, nMaxSize);
        }
        
        /// <summary>
        /// Read in full content of a virtual file into a buffer.
        /// </summary>
        /// <param name="file">An open virtual file handle</param>
        /// <param name="ppabyRet">the pointer to the returned pointer to the buffer</param>
        /// <param name="pnSize">a pointer to a integer in which the size of the allocated buffer should be returned</param>
        /// <param name="nMaxSize">Maximum acceptable size. If file is larger than this CPLE_OutOfMemoryError is returned (or -1 if file cannot be opened)</param>
        /// <returns></returns>
        public static unsafe int VSIIngestFile(VSILFILE file, out void* ppabyRet, out long pnSize, long nMaxSize)
        {
            // The path is passed as null, so the native side reads from the handle that is already
            // open.
            return CplApi.VSIIngestFile(file, null, out ppabyRet, out pnSize, nMaxSize);
        }

        /// <summary>
        /// Free a buffer allocated by GDAL.
        /// </summary>
        /// <param name="ptr">pointer to buffer to be freed</param>
        public static unsafe void VSIFree(void* ptr)
        {
            CplApi.VSIFree(ptr);
        }

        #endregion

        #region Other Methods
        #region VSIStat

        /// <summary>
        /// The curl cache is cleared first, so a remote path's state is read fresh each time and
        /// not taken from an earlier lookup.
        /// </summary>
        internal static bool TryGetInfo(string path, VsiStatFlag flags, out bool isDirectory, out long sizeInBytes)
        {
            CplApi.VSICurlClearCache();

            var utf8Path = Utf8Encoder.StringToUtf8Bytes(path);

            // The native stat buffer has a different layout on Linux and on Windows, so each
            // platform gets its own struct.
            if (QUARONEX.LibGo.Helpers.EnvironmentHelper.IsLinux)
            {
                if (CplApi.VSIStatExL(utf8Path, out LinuxVSIStatBufL statBuffer, flags) == 0)
                {
                    isDirectory = (statBuffer.Type & FileTypes.S_IFDIR) == FileTypes.S_IFDIR;
                    sizeInBytes = statBuffer.Size;
                    return true;
                }
            }
            else
            {
                if (CplApi.VSIStatExL(utf8Path, out WindowsVSIStatBufL statBuffer, flags) == 0)
                {
                    isDirectory = (statBuffer.Type & FileTypes.S_IFDIR) == FileTypes.S_IFDIR;
                    sizeInBytes = statBuffer.Size;
                    return true;
                }
            }

            // Any non-zero stat result is reported as missing: not a directory and 0 bytes.
            isDirectory = false;
            sizeInBytes = 0;
            return false;
        }

        /// <summary>
        /// Asks for existence, type and size together.
        /// </summary>
        public static bool TryGetInfo(string path, out bool isDirectory, out long sizeInBytes)
        {
            return TryGetInfo(path, VsiStatFlag.VSI_STAT_EXISTS_FLAG | VsiStatFlag.VSI_STAT_NATURE_FLAG | VsiStatFlag.VSI_STAT_SIZE_FLAG, out isDirectory, out sizeInBytes);
        }
        #endregion

        /// <summary>
        /// Checks if GDAL guesses the path is a file, so this may result in false negative results,
        /// but never false positives
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool CheckFileExists(string path)
        {
            // Size is not requested, to keep the query light. A failed stat counts as "not a
            // file".
            return TryGetInfo(path, VsiStatFlag.VSI_STAT_EXISTS_FLAG | VsiStatFlag.VSI_STAT_NATURE_FLAG, out var isDirectory, out _) && !isDirectory;
        }

        /// <summary>
        /// Checks if GDAL guesses the path is a directory, so this may result in false negative results,
        /// but never false positives
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool CheckDirectoryExists(string path)
        {
            // A failed stat counts as "not a directory", so false can also mean the lookup failed.
            return TryGetInfo(path, VsiStatFlag.VSI_STAT_EXISTS_FLAG | VsiStatFlag.VSI_STAT_NATURE_FLAG, out var isDirectory, out _) && isDirectory;
        }
        #endregion
    }
}
