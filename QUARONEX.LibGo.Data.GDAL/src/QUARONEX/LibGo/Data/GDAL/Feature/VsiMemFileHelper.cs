/*
 * Exposes a caller-supplied byte buffer to GDAL as a /vsimem/ file at VsiFilePath and keeps the
 * buffer pinned while that file exists. Dispose unlinks the file and unpins the buffer, and later
 * Dispose calls do nothing.
 */
using QUARONEX.LibGo.Data.Helpers;
using OSGeo.GDAL;
using System;
using System.Buffers;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace QUARONEX.LibGo.Data.GDAL.Feature;

public class VsiMemFileHelper : IGdalMemFile
{
    public string VsiFilePath { get; }

    private Memory<byte> vsiBuffer;
    private MemoryHandle handle;
    private bool isPinned;

    public unsafe VsiMemFileHelper(Memory<byte> data, string? vsiPath = null)
    {
        // Without a given path, a GUID in N format (32 hex digits, no dashes) gives a unique file
        // name.
        this.VsiFilePath = vsiPath ?? "/vsimem/" + Guid.NewGuid().ToString("N");
        this.vsiBuffer = data;
        this.handle = data.Pin();
        this.isPinned = true;
        try
        {
            byte* dataPtr = (byte*)this.handle.Pointer;
            // GDAL is not given ownership of the bytes, so the caller's memory must stay valid and
            // unchanged until Dispose.
            Cpl.FileFromMemBuffer(this.VsiFilePath, dataPtr, data.Length, false);
        }
        catch
        {
            this.handle.Dispose();
            throw;
        }
    }

    public void Dispose()
    {
        if (this.isPinned)
        {
            this.isPinned = false;
            Cpl.VSIUnlink(this.VsiFilePath);
            this.handle.Dispose();
            this.vsiBuffer = default;
            this.handle = default;
        }
    }
}
