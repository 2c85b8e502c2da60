using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.Rendering
{
    public partial class LabelManager
    {
        /// <summary>
        /// Labels are placed in mapInfo. shiftStepSize is the label shift step in 96 dpi pixels and
        /// possibleShifts the shift table (see CreatePossibleShifts) tried when a label overlaps.
        /// </summary>
        public LabelManager(SymbolCacheInstance cacheInstance, DrawMapInfo mapInfo, RendererFlags rendererFlags,
            LabelManagerMode mode, int shiftStepSize = 0, Index3[]? possibleShifts = null)
        {
            CacheInstance = cacheInstance;
            MapInfo = mapInfo;
            RendererFlags = rendererFlags;
            Mode = mode;
            useSpatialIndex = (mode & LabelManagerMode.AllowSpatialIndex) != 0 ? 1 : 0;
            // One 96 dpi pixel in map units at the target's resolution.
            dpiScaledCellSize = mapInfo.CellSize * (mapInfo.DPI / 96.0);
            labelExtent = mapInfo.FullExtent;
            labelEnvelope = new DEnvelope(labelExtent, mapInfo.SpatRef);
            shiftStepSizePixel = shiftStepSize;
            possibleLabelPointShifts = possibleShifts ?? System.Array.Empty<Index3>();
        }
    }
}
