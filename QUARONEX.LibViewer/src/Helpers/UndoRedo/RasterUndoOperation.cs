/*
 * Undo step for a pixel edit on a raster layer. It holds the number of changed pixels, used in its
 * label, and the path of the file kept for undoing the edit.
 */
using System.IO;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Helpers.UndoRedo;

public class RasterUndoOperation : SimpleUndoRedoOperation
{
    public readonly long AdjustedPixelsCount;
    public readonly string UndoFilePath;

    public RasterUndoOperation(RasterLayer layer, long adjustedPixelsCount, string undoFilePath) : base(layer)
    {
        AdjustedPixelsCount = adjustedPixelsCount;
        UndoFilePath = undoFilePath;
    }

    /// <summary>
    /// Deletes that file when the object is collected and ignores any error so that finalization
    /// does not throw.
    /// </summary>
    ~RasterUndoOperation()
    {
        try
        {
            if (File.Exists(UndoFilePath))
            {
                File.Delete(UndoFilePath);
            }
        }
        catch
        {
        }
    }

    public override string ToString()
    {
        return RelatedObj?.ToString() + ": " + string.Format(ResLibViewerStrings.Adjust__0__pixels, AdjustedPixelsCount);
    }
}
