using System;

namespace QUARONEX.LibGo.Data.Raster
{
  public class RasterReadWriteErrorEventArgs :EventArgs
  {
    public readonly IRasterReaderWriter ReaderWriter;

    /// <summary>
    /// Position of the failing read or write, as passed by the reporting reader or writer.
    /// </summary>
    public readonly int X;

    public readonly int Y;

    public readonly bool Writing;

    public readonly Exception? Exception;

    public RasterReadWriteErrorEventArgs(IRasterReaderWriter readerWriter, int x, int y, bool writing, Exception? exc)
    {
      ReaderWriter = readerWriter;
      X = x;
      Y = y;
      Writing = writing;
      Exception = exc;
    }
  }
}
