/*
 * Opens an OGR layer whose connection may point to a file inside a .cmp archive. In that case the
 * inner file is read from the archive into a pinned buffer and exposed to GDAL as a /vsimem/ file.
 * The loader's connection is then redirected to that path before the layer is opened. The helper
 * owns the buffer, the pin and the in-memory file name, and Dispose releases them, so it must stay
 * undisposed while the layer is in use.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers;
using OSGeo.GDAL;
using OSGeo.OGR;
using System;
using System.Buffers;
using System.IO;
namespace QUARONEX.LibGo.Data.GDAL.Feature;

public class PackedOgrLayerHelper : IDisposable
{
    private string tempVsiPath;
    private IMemoryOwner<byte>? vsiBuffer;
    private MemoryHandle handle;

    /// <summary>
    /// Opens the layer. If the file is packed in a cmp file, it is loaded into memory first and helper is set in that case.
    /// Hint: Call Dispose on PackedOgrLayerHelper when finished!
    /// </summary>
    public static OgrDataLayer? OpenLayer(FeatureTableLoader gdalCreationInfo, bool tryEditable, out PackedOgrLayerHelper? helper)
    {
        helper = null;

        // cmp, retry, use vsimem for efficient in memory
        if (gdalCreationInfo.Connection.ContainsNoCase(".cmp") && FS.TryDetermineExistingArchivePath(gdalCreationInfo.Connection, out string? containerPath, out string? innerPath) && innerPath != null)
        {
            // The layer reads an in-memory copy of the archived file, so it is opened read-only in
            // this case.
            tryEditable = false;
            helper = new PackedOgrLayerHelper(ref gdalCreationInfo, containerPath, innerPath);
        }

        return OgrDataSource.OpenLayer(gdalCreationInfo, tryEditable);
    }

    private unsafe PackedOgrLayerHelper(ref FeatureTableLoader gdalCreationInfo, string containerPath, string innerPath)
    {
        // The random name keeps the original extension for GDAL to see. For example, a connection
        // ending in .gpkg becomes /vsimem/ plus a random name plus .gpkg.
        this.tempVsiPath = "/vsimem/" + Path.GetRandomFileName() + Path.GetExtension(gdalCreationInfo.Connection);
        // This rewrites the caller's loader through the ref parameter, which makes OpenLayer open
        // the in-memory copy.
        gdalCreationInfo = gdalCreationInfo.GetWithAdjustedConnection(this.tempVsiPath);

        using (var storage = BinStoragePool.Default.OpenStorage(containerPath,false,8))
        {
            SingleBlob blob = (SingleBlob)storage.Resource.Get(innerPath);
            using (var buffer = BufferHandler.CreateTemp<byte>())
            {
                blob.Read(buffer);
                // Takes the memory out of the temporary buffer before the using block disposes
                // that buffer, so the bytes outlive it.
                this.vsiBuffer = buffer.ReleaseMemoryOwner();
                this.handle = this.vsiBuffer.Memory.Pin();
            }
        
            try
            {
                byte* dataPtr = (byte*)this.handle.Pointer;
                // The false flag means GDAL does not take ownership of the bytes, so this class
                // keeps them pinned and frees them itself.
                Cpl.FileFromMemBuffer(this.tempVsiPath, dataPtr, this.vsiBuffer.Memory.Length, false);
            }
            catch
            {
                this.vsiBuffer?.Dispose();
                this.handle.Dispose();
                throw;
            }
        }
    }

    public void Dispose()
    {
        if (this.vsiBuffer != null)
        {
            // The in-memory file is unlinked before the pin and buffer are released, so GDAL never
            // keeps a path to freed memory. Setting vsiBuffer to null makes repeated Dispose calls
            // do nothing.
            Cpl.VSIUnlink(this.tempVsiPath);
            this.handle.Dispose();
            this.vsiBuffer.Dispose();
            this.vsiBuffer = null;
        }
    }
}
