/*
 * Reads one entry of a binary storage file as an in-memory stream. OpenStream opens the storage
 * from a shared pool, reads the single-blob entry into a pooled buffer and wraps it in a read-only
 * MemoryStream. DisposeStream releases the stream, then the buffer, then the storage, and it also
 * runs when opening fails.
 */
using System;
using System.IO;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Helpers
{
    public class BinStorageFileStreamReader : FileStreamReader
    {
        public string StoragePath { get; }
        public string InnerPath { get; private set; }

        private SharedUsage<BinaryStorage> storage;

        private Stream stream = null;

        private byte[] buffer = null;

        public BinStorageFileStreamReader(string filePath, string storagePath, string innerPath)
            : base(filePath)
        {
            StoragePath = storagePath;
            InnerPath = innerPath;
        }

        public override Stream OpenStream()
        {
            // Repeated calls return the same stream until DisposeStream is called.
            if (stream != null)
                return stream;
            storage = BinStoragePool.Default.OpenStorage(StoragePath, false, 8, 0);
            try
            {
                // Entry paths inside the storage use backslashes, so forward slashes are
                // converted.
                var file = storage.Resource.Get(InnerPath.Replace('/', '\\'));

                if (file == null)
                    throw new Exception("Could not find stored object entry with '" + InnerPath + "'");

                if (file is SingleBlob sb)
                {
                    sb.Read(true, ref buffer, out int length);
                    // Only the first length bytes are exposed, because the buffer may be larger
                    // than the blob.
                    stream = new MemoryStream(buffer, 0, length, false);
                }
                else
                    throw new Exception("The stored object entry '" + InnerPath + "' is not a single blob.");

                return stream;
            }
            catch
            {
                DisposeStream();
                throw;
            }
        }

        public override void DisposeStream()
        {
            if (stream != null)
            {
                stream.Dispose();
                stream = null;
            }
            if (buffer != null)
            {
                // The buffer goes back to TempBufferManager, which is why the stream over it is
                // disposed first.
                TempBufferManager.ReturnBuffer(buffer);
                buffer = null;
            }
            if (storage != null)
            {
                storage.Dispose();
                storage = null;
            }
        }
    }
}
