/*
 * Base type for CPU mip generators, where ComputeLevel fills one level from the level above it and
 * GetGenerator picks a subclass by pixel format, returning null for any other format. The public
 * mutable statics hold parallelism settings: at least one worker and at most one fewer than the
 * processor count, plus a start height of 32 when there are more than two processors and
 * int.MaxValue otherwise.
 */
using System;
using System.Threading.Tasks;
using DirectXTexNet;

namespace QUARONEX.LibGo.Data.DirectXTex;

public abstract class MipMapGenerator
{
    public static ParallelOptions ParallelOptions = new()
    {
        MaxDegreeOfParallelism = Math.Max(1, Environment.ProcessorCount - 1)
    };

    public static int UseParallelStartHeight = Environment.ProcessorCount > 2 ? 32 : int.MaxValue;

    public abstract void ComputeLevel(Image level, Image prevLevel);

    /// <summary>
    /// Groups formats by element layout: four 8-bit channels, one 8-bit channel, 16-bit, 32-bit
    /// unsigned and 32-bit float. Callers must handle null, as GenerateMipMapsIfPossible does.
    /// </summary>
    public static MipMapGenerator GetGenerator(DXGI_FORMAT format)
    {
        switch(format)
        {
            case DXGI_FORMAT.R8G8B8A8_UNORM:
            case DXGI_FORMAT.R8G8B8A8_UNORM_SRGB:
            case DXGI_FORMAT.R8G8B8A8_UINT:
            case DXGI_FORMAT.B8G8R8A8_UNORM:
            case DXGI_FORMAT.B8G8R8X8_UNORM:
            case DXGI_FORMAT.B8G8R8A8_UNORM_SRGB:
            case DXGI_FORMAT.B8G8R8X8_UNORM_SRGB:
                return new Byte4MipMapGenerator();

            case DXGI_FORMAT.R8_UINT:
            case DXGI_FORMAT.R8_UNORM:
            case DXGI_FORMAT.A8_UNORM:
                return new ByteMipMapGenerator();

            case DXGI_FORMAT.R16_UINT:
            case DXGI_FORMAT.R16_UNORM:
            case DXGI_FORMAT.D16_UNORM:
                return new UShortMipMapGenerator();

            case DXGI_FORMAT.R32_UINT:
                return new UIntMipMapGenerator();

            case DXGI_FORMAT.R32_FLOAT:
            case DXGI_FORMAT.D32_FLOAT:
                return new FloatMipMapGenerator();
        }

        return null;
    }
}
