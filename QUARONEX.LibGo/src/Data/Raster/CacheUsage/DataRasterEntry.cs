/*
 * Presents a DataRaster as a summary row for cache usage. Most properties read through to the
 * raster on each access, while CachedMB is captured once at construction.
 */
using QUARONEX.LibGo.Raster;
using System;

namespace QUARONEX.LibGo.Data.Raster.CacheUsage
{
    public class DataRasterEntry
    {
        public readonly DataRaster entry;

        public DataRasterEntry(DataRaster entry)
        {
            this.entry = entry;
            // Converts bytes to megabytes, rounded to two decimals, so 3,145,728 bytes gives 3.0;
            // the value does not follow later cache changes.
            this.CachedMB = Math.Round(this.entry.GetCachedBytes() / 1024.0 / 1024.0,2);
        }

        

        public string Name => this.entry.Name;

        public RasterReaderType ReaderType => this.entry.ReaderType;

        public string RasterDriverName => this.entry.DriverName;

        public double CachedMB { get; }
        public double SizeMB => this.entry.TotalSizeInMB;
        public int Width => this.entry.Width;
        public int Height => this.entry.Height;
        public int BandCount => this.entry.BandCount;
        public RasterPixelType PixelType => this.entry.PixelType;
    }
}
