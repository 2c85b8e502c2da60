/*
 * Base class that gives each GDAL object the same metadata access through a native handle supplied
 * by its subclass. The readers clear GDAL's error state, call the native function, copy the
 * returned UTF-8 strings into managed strings, and run the error check in a finally block, so an
 * error GDAL recorded can still throw after a value was produced. The setter checks the returned
 * error code instead.
 */
using System.Collections.Generic;
using Utf8Encoder = QUARONEX.LibGo.Helpers.StringEncoding.UnsafeUtf8Encoder;

namespace OSGeo.GDAL
{
    /// <summary>
    /// C++ base class which all objects with virtual methods shall inherit from.
    /// </summary>
    public abstract class MajorObject
    {
        /// <summary>
        /// Native handle that every method here passes to GDAL; each subclass decides which of its
        /// handles it exposes.
        /// </summary>
        internal abstract GDALMajorObjectH BasePointer { get; }

        #region Metadata

        /// <summary>
        /// Fetch list of metadata domains.
        /// </summary>
        public unsafe string[] GetMetadataDomainList()
        {
            Cpl.ResetLastError();

            try
            {
                var metadataDomainList = GdalApi.GDALGetMetadataDomainList(BasePointer);

                // A null native list gives null rather than an empty array, so callers must check
                // for it.
                if (metadataDomainList == null)
                    return null;

                var result = new List<string>();

                // The native list ends at its first null entry, so a list holding two domain names
                // and then null yields a two-item array.
                for (int i = 0; metadataDomainList[i] != null; i++)
                {
                    result.Add(Utf8Encoder.Utf8PointerToString(metadataDomainList[i], int.MaxValue));
                }

                return result.ToArray();
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Fetch metadata.
        /// </summary>
        public unsafe string[] GetMetadata(string pszDomain)
        {
            Cpl.ResetLastError();

            try
            {
                var utf8_pszDomain = Utf8Encoder.StringToUtf8Bytes(pszDomain);

                var metadata = GdalApi.GDALGetMetadata(BasePointer, utf8_pszDomain);

                if (metadata == null)
                    return null;

                var results = new List<string>();

                // Uses the same null-terminated walk as the domain list, and the entries are
                // returned unsplit.
                for (int i = 0; metadata[i] != null; i++)
                {
                    results.Add(Utf8Encoder.Utf8PointerToString(metadata[i], int.MaxValue));
                }

                return results.ToArray();
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Fetch single metadata item.
        /// </summary>
        public unsafe string GetMetadataItem(string pszName, string pszDomain)
        {
            Cpl.ResetLastError();

            try
            {
                var utf8_pszName = Utf8Encoder.StringToUtf8Bytes(pszName);
                var utf8_pszDomain = Utf8Encoder.StringToUtf8Bytes(pszDomain);
                return Utf8Encoder.Utf8PointerToString(GdalApi.GDALGetMetadataItem(BasePointer, utf8_pszName, utf8_pszDomain), int.MaxValue);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Set single metadata item.
        /// </summary>
        public CPLErr SetMetadataItem(string pszName, string pszValue, string pszDomain = null)
        {
            Cpl.ResetLastError();

            var utf8_pszName = Utf8Encoder.StringToUtf8Bytes(pszName);
            var utf8_pszValue = Utf8Encoder.StringToUtf8Bytes(pszValue);
            var utf8_pszDomain = Utf8Encoder.StringToUtf8Bytes(pszDomain);

            var err = GdalApi.GDALSetMetadataItem(BasePointer, utf8_pszName, utf8_pszValue, utf8_pszDomain);
            // A failure code throws unless its message is on Cpl's ignore list, while a warning or
            // log code is only logged, and the code is returned either way.
            Cpl.CheckErrorCode(err);
            return err;
        }

        #endregion
    }
}
