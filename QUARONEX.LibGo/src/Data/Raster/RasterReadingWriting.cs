using QUARONEX.LibGo.Helpers;
using System;

namespace QUARONEX.LibGo.Data.Raster
{
  /// <summary>
  /// Facacde to control the default format and creation options. By going via this class the underlying codecs don't need to be dependent on other codecs being present in LibGoSharp.dll.
  /// </summary>
  public static class RasterReadingWriting
  {
    public static bool AlwaysCreateFullStats = false;

    public static PyramidResampleType DefaultPyramidResampleType  = PyramidResampleType.NEAREST;

    private static bool skipFirstPyramidLevel  = false;

    /// <summary>
    /// It should be possible to view the image until where Pyramid levels are available.
    /// Since we cannot guarantee that for the first level (may be too has few samples or too slow to create or other reasons), 
    /// this setting can turn off the first Pyramid level if it would be a problem.
    /// </summary>
    public static bool SkipFirstPyramidLevel
    {
      get => skipFirstPyramidLevel;
      set
      {
        skipFirstPyramidLevel = value;
        // The level chooser is rebuilt on every set, so it always follows this flag.
        defaultDeterminePyramidLevels = IDeterminePyramidLevels.Get(skipFirstPyramidLevel);
      }
    }

    private static IDeterminePyramidLevels defaultDeterminePyramidLevels = IDeterminePyramidLevels.All;
    /// <summary>
    /// Acording to SkipFirstPyramidLevel, per default all or all but the first pyramid levels will be used.
    /// </summary>
    public static IDeterminePyramidLevels DefaultDeterminePyramidLevels => defaultDeterminePyramidLevels;

    public static bool CompressPyramids = false;

    public static bool CompressPyramidsPreferDeflateOverLZW = false;

    public static bool CreateTiledGeoTiffs
    {
      get
      {
        return RasterCreationOptions.Default.Tiled;
      }
      set
      {
        // Options are immutable, so a new Default replaces the old one and keeps the other field.
        RasterCreationOptions.Default = new RasterCreationOptions(RasterCreationOptions.Default.Compression, value);
      }
    }

    public static string GeoTiffCompression
    {
      get
      {
        return RasterCreationOptions.Default.Compression;
      }
      set
      {
        // Null becomes no compression.
        RasterCreationOptions.Default = new RasterCreationOptions(value ?? "", RasterCreationOptions.Default.Tiled);
			}
		}

    public static string DefaultCompression
    {
      get
      {
        // Without pyramid compression this returns the empty no-compression string; otherwise
        // "AUTO".
        if (!CompressPyramids)
          return RasterCreationOptions.NoCompression;
        
        return "AUTO";
      }
    }

    public static PyramidResampleType[] NormalPyramidResampleTypes
    {
      get
      {
        // A new array on each call, so a caller changing it cannot alter later results.
        PyramidResampleType[] rv = { PyramidResampleType.NEAREST, PyramidResampleType.AVERAGE, PyramidResampleType.GAUSS, PyramidResampleType.CUBIC, PyramidResampleType.LANCZOS };
        return rv;
      }
    }

    public static bool ShouldContinueOnReadWriteError = false;

    public delegate void ReadWriteErrorHandler(RasterReadWriteErrorEventArgs args);

    /// <summary>
    /// Is triggered on ReadWrite error. Can be used to collect exceptions from ContinueOnReadWriteErrors mode, for example.
    /// </summary>
    public static event ReadWriteErrorHandler? ReadWriteErrorEvent;

    /// <summary>
    /// Returns whether the caller should continue past the error. The warning is logged only in
    /// continue mode, but listeners are told in both modes.
    /// </summary>
    public static bool ContinueOnReadWriteError(IRasterReaderWriter readerWriter, int x, int y, bool writing, Exception? exc)
    {
      bool rv = ShouldContinueOnReadWriteError;

      if (rv)
      {
        var txt = String.Format("Could not {1} Raster: '{0}'", readerWriter != null ? readerWriter.Name : "unknown", writing ? "write" : "read");

        GlobalLog.LogWarning(exc, txt); //custom exceptions cannot be passed as the value for objOrEx in the below function because LibGoSharp.Common is below that level and would need a direct dependency to access LibGoSharp.Data. Hence passing exc as a parameter. 
      }

      if (ReadWriteErrorEvent != null)
      {
        RasterReadWriteErrorEventArgs args = new RasterReadWriteErrorEventArgs(readerWriter, x, y, writing, exc);
        // Handlers run synchronously on the calling thread, and an exception from a handler goes
        // to the caller.
        ReadWriteErrorEvent(args);
      }

      return rv;
    }
  }
}
