/*
 * Presents a ManagedRasterLevels instance as a summary row for cache usage. Size, band count and
 * pixel type come from its full-resolution raster information, and the used levels are formatted
 * into text on each access. The rasters in use are copied into a new list at construction.
 */
using System;
using System.Linq;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster.CacheUsage
{
    public class ManagedRasterLevelsEntry
    {
        public readonly ManagedRasterLevels entryLevels;

        private readonly RasterInformation entry;

        public readonly UniqueList<object> usedRasters;

        public ManagedRasterLevelsEntry(ManagedRasterLevels entryLevels)
        {
            this.entryLevels = entryLevels;
            this.entry = entryLevels.FullRasterInfo;
            var rastersUsed = entryLevels.GetUsedRasters();
            // The list is sized to the current count, and the entries are copied now, so later
            // changes in the levels do not show here.
            this.usedRasters = new UniqueList<object>(rastersUsed.Count);
            foreach (var raster in rastersUsed)
            {
                this.usedRasters.Add(raster);
            }
        }

        

        public string Name => this.entryLevels.Name;
        /// <summary>
        /// Formatted anew on each access from the levels currently reported.
        /// </summary>
        public string UsedLevels => MiscHelpers.GetListString(this.entryLevels.GetUsedLevels());
        public int Width =>this.entry.Width;
        public int Height => this.entry.Height;

        public int BandCount => this.entry.BandCount;
        public RasterPixelType PixelType => this.entry.PixelType;

        public bool FileBased => this.entryLevels.IsRealRawFile;
    }
}
