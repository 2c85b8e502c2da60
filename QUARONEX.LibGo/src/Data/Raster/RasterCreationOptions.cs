using System;

namespace QUARONEX.LibGo.Data.Raster
{
  public sealed class RasterCreationOptions
  {
    public const string NoCompression = "";

    public readonly string Compression;
    public readonly bool Tiled;

    public object[] Extras;

    public static readonly RasterCreationOptions Optimal = new RasterCreationOptions(NoCompression, true);

    /// <summary>
    /// Both null and the empty NoCompression value count as uncompressed.
    /// </summary>
    public static bool HasCompression(string compression) => !string.IsNullOrEmpty(compression);

    public RasterCreationOptions(string compression = NoCompression, bool tiled = true, params object[] extras)
    {
      this.Compression = compression;
      this.Tiled = tiled;
      // A null extras array is replaced with an empty one, so Extras is never null after
      // construction.
      this.Extras = extras ?? Array.Empty<object>();
    }

    public static RasterCreationOptions Default { get; internal set; } = RasterCreationOptions.Optimal;
  }
}
