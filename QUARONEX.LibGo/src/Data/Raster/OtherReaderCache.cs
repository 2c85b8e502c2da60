/*
 * A cache manager limited to maxCount items that also holds a shared pool of pixel readers, which
 * cached items draw from.
 */
using System.Numerics;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster;

public class OtherReaderCache<TPixelType> : CachedItemManager
  where TPixelType : unmanaged, IBinaryNumber<TPixelType>
{
  public readonly SharedResourcePool<IOtherRasterReaderWriter<TPixelType>> Pool = new();

  public OtherReaderCache(int maxCount) : base(maxCount)
  {

  }
}
