namespace QUARONEX.LibGo.Data.Raster;

/// <summary>
/// The built-in providers listed after RaLe in the provider array, moved here so RasterCreator
/// builds while their readers (tile cache, virtual/mosaic, calculator, satellite, SEG-Y and
/// binary-storage readers) are held out; this file is held out with them.
/// </summary>
public static partial class RasterCreator
{
    static RasterCreator()
    {
        AddProvider(new BinStorageRasterReaderProvider(10));
        AddProvider(new TmsRasterReaderProvider(20));
        AddProvider(new VirtualRasterReaderProvider(20));
        AddProvider(new VirtualCalculatedRasterReaderProvider(19));
        AddProvider(new SatImageReaderProvider(20));
        AddProvider(new SegyRasterReaderProvider(100));
    }
}
