using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;

#nullable enable

namespace QUARONEX.LibGo.Data.Raster;

public sealed partial class Band<TPixelType, TBandData>
{
    /// <summary>
    /// Copies sourceIndexExtent of source into this band with its first pixel at targetStart,
    /// converting each value; the part outside this band is left out. Source no-data pixels
    /// become this band's no-data value when insertNoData is set and are skipped otherwise.
    /// </summary>
    public void InsertData<TConverter, TSourcePixelType, TSourceBandData>(ProcessInfo processInfo, TConverter converter,
        Band<TSourcePixelType, TSourceBandData> source, bool insertNoData, Index2 targetStart, IndexExtent sourceIndexExtent,
        bool requestImmediateWrite)
        where TConverter : struct, IPixelConverter<TSourcePixelType, TPixelType>
        where TSourcePixelType : unmanaged, System.Numerics.IBinaryNumber<TSourcePixelType>
        where TSourceBandData : struct, IBandData<TSourcePixelType>
    {
        if (!getInsertTargetExtent(source.getFullIndexExtent(), targetStart, sourceIndexExtent, out var targetExtent, out var shift))
            return;
        var noDataValue = NoDataInfo.NoDataValue;
        var blockParts = GetRelevantBlocks(targetExtent, processInfo.WorkerThreadCount > 1 ? SplitBlockMode.FromThreadCount : SplitBlockMode.None);
        blockParts.RunForBlocks(processInfo, part =>
        {
            using var targetBlock = GetBlockPixels(part.Index);
            using var sourcePixels = source.GetPixels();
            for (int y = part.IndexExtent.Start.Y; y <= part.IndexExtent.End.Y; y++)
            {
                for (int x = part.IndexExtent.Start.X; x <= part.IndexExtent.End.X; x++)
                {
                    var val = sourcePixels.GetValueUnsafe(x + shift.X, y + shift.Y);
                    if (Generic.IsValid(val, source.NoDataInfo))
                        targetBlock.SetValueUnsafe(x, y, converter.ToPixelType(val));
                    else if (insertNoData)
                        targetBlock.SetValueUnsafe(x, y, noDataValue);
                }
            }
            targetBlock.RequestWriteOnDispose(requestImmediateWrite);
        });
    }

    /// <summary>
    /// InsertData for a source of this band's pixel type: valid values are copied unchanged.
    /// </summary>
    public void InsertDataSamePixelType<TSourceBandData>(ProcessInfo processInfo, Band<TPixelType, TSourceBandData> source,
        bool insertNoData, Index2 targetStart, IndexExtent sourceIndexExtent, bool requestImmediateWrite)
        where TSourceBandData : struct, IBandData<TPixelType>
    {
        if (!getInsertTargetExtent(source.getFullIndexExtent(), targetStart, sourceIndexExtent, out var targetExtent, out var shift))
            return;
        var noDataValue = NoDataInfo.NoDataValue;
        var blockParts = GetRelevantBlocks(targetExtent, processInfo.WorkerThreadCount > 1 ? SplitBlockMode.FromThreadCount : SplitBlockMode.None);
        blockParts.RunForBlocks(processInfo, part =>
        {
            using var targetBlock = GetBlockPixels(part.Index);
            using var sourcePixels = source.GetPixels();
            for (int y = part.IndexExtent.Start.Y; y <= part.IndexExtent.End.Y; y++)
            {
                for (int x = part.IndexExtent.Start.X; x <= part.IndexExtent.End.X; x++)
                {
                    var val = sourcePixels.GetValueUnsafe(x + shift.X, y + shift.Y);
                    if (Generic.IsValid(val, source.NoDataInfo))
                        targetBlock.SetValueUnsafe(x, y, val);
                    else if (insertNoData)
                        targetBlock.SetValueUnsafe(x, y, noDataValue);
                }
            }
            targetBlock.RequestWriteOnDispose(requestImmediateWrite);
        });
    }

    /// <summary>
    /// The pixels of this band that receive sourceIndexExtent (cut to the source) placed at
    /// targetStart, and the shift from a target index to its source index.
    /// </summary>
    private bool getInsertTargetExtent(IndexExtent sourceFullExtent, Index2 targetStart, IndexExtent sourceIndexExtent,
        out IndexExtent targetExtent, out Index2 shift)
    {
        shift = new Index2(sourceIndexExtent.Start.X - targetStart.X, sourceIndexExtent.Start.Y - targetStart.Y);
        targetExtent = default;
        if (!IndexExtent.Intersects(sourceIndexExtent, sourceFullExtent))
            return false;
        var sourcePart = IndexExtent.Intersect(sourceIndexExtent, sourceFullExtent);
        var shifted = new IndexExtent(sourcePart.Start.X - shift.X, sourcePart.Start.Y - shift.Y, sourcePart.End.X - shift.X, sourcePart.End.Y - shift.Y);
        if (!IndexExtent.Intersects(shifted, getFullIndexExtent()))
            return false;
        targetExtent = IndexExtent.Intersect(shifted, getFullIndexExtent());
        return true;
    }
}
