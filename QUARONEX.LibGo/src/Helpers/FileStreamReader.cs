/*
 * Abstract source of a readable stream for a path, with static resolvers that pick a concrete
 * reader. Absolute non-file URIs go to WebRequestStreamReader and existing local files to
 * NormalFileStreamReader. Everything else goes to the registered providers in ascending Priority
 * order, and the first non-null reader wins. GetApproxStreamSize follows the same order to find
 * lengths. Each reader opens its stream lazily and returns the same stream until DisposeStream,
 * which the caller must call to release it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.Helpers
{
    public abstract class FileStreamReader
    {
        public readonly string FilePath;

        public abstract Stream OpenStream();
        public abstract void DisposeStream();

        static int CompareProviderPriority(IFileStreamReaderProvider a, IFileStreamReaderProvider b)
        {
            return a.Priority.CompareTo(b.Priority);
        }

        /// <summary>
        /// The whole array is replaced on each AddProvider call, so a loop already running over the
        /// old array is unaffected.
        /// </summary>
        static IFileStreamReaderProvider[] additionalProviders = new IFileStreamReaderProvider[0];

        /// <summary>
        /// A provider of the same runtime type replaces the existing one instead of being added
        /// twice. The list is then re-sorted by Priority, lowest first; List.Sort does not keep the
        /// order of equal priorities. Null is ignored.
        /// </summary>
        public static void AddProvider(IFileStreamReaderProvider provider)
        {
            if (provider != null)
            {
                var type = provider.GetType();
                var providerList = new List<IFileStreamReaderProvider>(additionalProviders);
                bool updated = false;
                for (int i = 0; i < providerList.Count; i++)
                {
                    if (providerList[i].GetType() == type)
                    {
                        providerList[i] = provider;
                        updated = true;
                        break;
                    }
                }
                if (!updated)
                    providerList.Add(provider);
                providerList.Sort(CompareProviderPriority);
                additionalProviders = providerList.ToArray();
            }
        }

        public static long GetApproxStreamSize(string filePath)
        {
            // Relative paths and file: URIs fail this test and fall through to the local-file
            // lookup.
            if (Uri.TryCreate(filePath, UriKind.Absolute, out var uri) && !uri.IsFile)
            {
                using (var res = WebRequestHelper.CreateWebRequest(uri).GetResponse())
                {
                    long cl;
                    try
                    {
                        cl = res.ContentLength; //usually -1 for dynamically generated data
                    }
                    catch { cl = -1; }

                    // Only a positive Content-Length is used. Otherwise the whole body is
                    // downloaded into memory just to count its bytes.
                    if (cl > 0) return cl;

                    using (var stream = res.GetResponseStream())
                    using (var mem = new MemoryStream())
                    {
                        stream.CopyTo(mem);
                        return mem.Length; //we can't know since we are downloading it our selves
                    }
                }
            }

            // GetFullPath makes the path absolute and normalizes its separators, which the
            // providers' prefix walks depend on.
            filePath = Path.GetFullPath(filePath);

            if (File.Exists(filePath))
                return new FileInfo(filePath).Length;

            // A provider that throws ends the search; only a false return moves on to the next
            // provider.
            foreach (var provider in additionalProviders)
            {
                if (provider.TryGetStreamLength(filePath, out var size))
                    return size;
            }

            throw new FileNotFoundException("File Not Found: " + filePath, filePath);
        }

        public static FileStreamReader GetFileStreamReader(string filePath)
        {
            if (Uri.TryCreate(filePath, UriKind.Absolute, out var uri) && !uri.IsFile)
                return new WebRequestStreamReader(uri, filePath);

            filePath = Path.GetFullPath(filePath);

            if (File.Exists(filePath))
                return new NormalFileStreamReader(filePath);

            foreach (var provider in additionalProviders)
            {
                var reader = provider.GetFileStreamReader(filePath);
                if (reader != null)
                    return reader;
            }

            throw new FileNotFoundException("File Not Found: " + filePath, filePath);
        }

        protected FileStreamReader(string filePath)
        {
            FilePath = filePath;
        }
    }

    public class NormalFileStreamReader : FileStreamReader
    {
        private Stream stream;

        /// <summary>
        /// The constructor is internal, so outside this assembly these readers come from
        /// GetFileStreamReader.
        /// </summary>
        internal NormalFileStreamReader(string filePath)
            : base(filePath)
        {
        }

        /// <summary>
        /// If File.OpenRead throws, stream stays null and the next call tries again.
        /// </summary>
        public override Stream OpenStream()
        {
            if (stream == null)
                stream = File.OpenRead(FilePath);
            return stream;
        }

        public override void DisposeStream()
        {
            if (stream != null)
            {
                stream.Dispose();
                stream = null;
            }
        }
    }

    public class WebRequestStreamReader : FileStreamReader
    {
        private readonly Uri uri;
        private Stream stream;

        internal WebRequestStreamReader(Uri uri, string filePath)
            : base(filePath)
        {
            this.uri = uri;
        }

        /// <summary>
        /// The request is sent on the first call only. Later calls return the same stream,
        /// positioned wherever earlier reads left it.
        /// </summary>
        public override Stream OpenStream()
        {
            if (stream != null)
                return stream;

            var res = WebRequestHelper.CreateWebRequest(uri).GetResponse();

            stream = res.GetResponseStream();

            return stream;
        }

        public override void DisposeStream()
        {
            if (stream != null)
            {
                stream.Dispose();
                stream = null;
            }
        }
    }
}
