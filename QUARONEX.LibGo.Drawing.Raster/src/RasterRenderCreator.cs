/*
 * Builds the BaseRasterRender that fits a display setup. The untyped CreateRasterRender reads the
 * raster's runtime pixel type and band data type. Call then runs createRasterRenderGenHelper with
 * those types as type arguments, and the helper casts the raster and forwards every setting to the
 * generic CreateRasterRender. That last overload picks the concrete renderer class from the
 * renderer type and, for the value and colour-ramp renderers, from the stretch type. Nothing is
 * cached, so each call builds a new renderer and, for stretches that need them, computes
 * statistics again.
 */
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.NumericConverters;
using QUARONEX.LibGo.Indices;
using static QUARONEX.LibGo.Helpers.Generics;
using static QUARONEX.LibGo.ResLibGoStrings;

namespace QUARONEX.LibGo.Drawing.Raster;

public static class RasterRenderCreator
{
    /// <summary>
    /// Takes the settings for every renderer type together. Each renderer uses only the ones it
    /// needs, such as colorRamp for ColorRamp, uniqueValueColors for UniqueValue and
    /// classBreakColors for the classified kinds. The result of Call is cast back to
    /// BaseRasterRender.
    /// </summary>
    public static BaseRasterRender CreateRasterRender(ManagedRasterLevels rasterLevels, DataRaster dataRaster, IndexExtent fullIndexExtent,
        Helpers.RendererType rendererType, StretchType stretchType, RasterTransferFunctions stretchFunctions, double stdDevFactor, double gamma, Helpers.StretchStatsType stretchStatsType,
        AdjustedStatsHelper adjustedStatsHelper, ColorRamp? colorRamp, int[] bandmapping, UniqueValueColors? uniqueValueColors, ClassBreakColors? classBreakColors,
        double alphaFac, double backgroundValue, double backgroundTolerance, ColorValue noDataColor)
    {
        // Dispatches, based on the raster's runtime pixel type and band data type, to the generic
        // overload with the matching type arguments. Dummy types only stand in for the generic
        // method definition. Tuples bundle the arguments so the parameter count stays within what
        // Call accepts.
        return (BaseRasterRender)Call(
            createRasterRenderGenHelper<DummyNumber, DummyBandData<DummyNumber>>,
            rasterLevels, dataRaster, fullIndexExtent, rendererType, (stretchType, stretchFunctions, stdDevFactor, gamma, stretchStatsType), adjustedStatsHelper, colorRamp, bandmapping, uniqueValueColors, classBreakColors,
            (alphaFac, backgroundValue, backgroundTolerance, noDataColor),
            dataRaster.GetPixelType(), dataRaster.GetBandDataType());
    }
    /// <summary>
    /// Casts the untyped raster to its concrete generic type. The cast fails if the raster does not
    /// match the type arguments that Call picked.
    /// </summary>
    private static BaseRasterRender createRasterRenderGenHelper<TPixelType, TBandData>(ManagedRasterLevels rasterLevels, DataRaster dataRasterG, 
        IndexExtent fullIndexExtent,
        Helpers.RendererType rendererType,
        (StretchType stretchType, RasterTransferFunctions stretchFunctions, double stdDevFactor, double gamma, Helpers.StretchStatsType stretchStatsType) stretchTuple, 
        AdjustedStatsHelper adjustedStatsHelper, ColorRamp? colorRamp, int[] bandmapping, UniqueValueColors? uniqueValueColors, ClassBreakColors? classBreakColors,
        (double alphaFac, double backgroundValue, double backgroundTolerance, ColorValue noDataColor) bgTuple)
        where TPixelType : unmanaged, System.Numerics.IBinaryNumber<TPixelType>
        where TBandData : struct, IBandData<TPixelType> =>
        CreateRasterRender(rasterLevels, (DataRaster<TPixelType, TBandData>)dataRasterG, fullIndexExtent,
            rendererType, stretchTuple.stretchType, stretchTuple.stretchFunctions, stretchTuple.stdDevFactor, stretchTuple.gamma, stretchTuple.stretchStatsType,
            adjustedStatsHelper, colorRamp, bandmapping, uniqueValueColors, classBreakColors,
            bgTuple.alphaFac, bgTuple.backgroundValue, bgTuple.backgroundTolerance, bgTuple.noDataColor);

    /// <summary>
    /// Builds the renderer for rendererType. FixedUserFunction stretches use the custom-stretch
    /// variants, which need no statistics. Single-band renderers use only bandmapping[0], so
    /// bandmapping must not be empty.
    /// </summary>
    public static BaseRasterRender CreateRasterRender<TPixelType, TBandData>(ManagedRasterLevels rasterLevels, DataRaster<TPixelType, TBandData> dataRaster, IndexExtent fullIndexExtent,
        Helpers.RendererType rendererType, StretchType stretchType, RasterTransferFunctions stretchFunctions, double stdDevFactor, double gamma, Helpers.StretchStatsType stretchStatsType,
        AdjustedStatsHelper adjustedStatsHelper, ColorRamp? colorRamp, int[] bandmapping, UniqueValueColors? uniqueValueColors, ClassBreakColors? classBreakColors,
        double alphaFac, double backgroundValue, double backgroundTolerance, ColorValue noDataColor)
        where TPixelType : unmanaged, System.Numerics.IBinaryNumber<TPixelType>
        where TBandData : struct, IBandData<TPixelType>
    {
        // A ColorRamp renderer without a ramp falls back to a two-stop ramp. The stops are given
        // as eight bytes.
        if (rendererType == QUARONEX.LibGo.Drawing.Raster.Helpers.RendererType.ColorRamp && colorRamp is null)
            colorRamp = new([0, 0, 0, 255, 255, 255, 255, 255]);

        // Undefined gets the per-pixel value renderer, which is handed the whole bandmapping. The
        // other renderers use only its first entry. Classified and ContourLevels share
        // ClassifiedRender. UniqueValue, Classified, ContourLevels and SlopeLevels ignore every
        // stretch setting. UniqueValueRender and ClassifiedRender receive the no-data colour
        // already converted to ARGB, while the ramp and slope renderers take it as a ColorValue.
        // The null-forgiving operators mean the colour table for the chosen type must be passed
        // in. A renderer type not listed here yields null.
        return rendererType switch
        {
            Helpers.RendererType.Undefined => stretchType == StretchType.FixedUserFunction
                ? new PixelValueRenderCustomStretch<TPixelType, TBandData>(dataRaster, bandmapping,
                    stretchFunctions,
                    alphaFac, backgroundValue, backgroundTolerance, noDataColor)
                : new PixelValueRender<TPixelType, TBandData>(dataRaster, fullIndexExtent, bandmapping,
                    rasterLevels,
                    stretchType, stdDevFactor, gamma, stretchStatsType, adjustedStatsHelper,
                    alphaFac, backgroundValue, backgroundTolerance, noDataColor),
            Helpers.RendererType.ColorRamp => stretchType == StretchType.FixedUserFunction
                ? new ColorRampRenderCustomStretch<TPixelType, TBandData>(dataRaster, bandmapping[0],
                    stretchFunctions,
                    colorRamp!, alphaFac, backgroundValue, backgroundTolerance, noDataColor)
                : new ColorRampRender<TPixelType, TBandData>(dataRaster, fullIndexExtent, bandmapping[0],
                    rasterLevels,
                    stretchType, stdDevFactor, gamma, stretchStatsType, adjustedStatsHelper,
                    colorRamp!, alphaFac,
                    backgroundValue, backgroundTolerance, noDataColor),
            Helpers.RendererType.UniqueValue => new UniqueValueRender<TPixelType, TBandData>(dataRaster, fullIndexExtent,
                bandmapping[0],
                uniqueValueColors!, alphaFac, backgroundValue, backgroundTolerance, noDataColor.ToARGB()),
            Helpers.RendererType.Classified or Helpers.RendererType.ContourLevels => new ClassifiedRender<TPixelType, TBandData>(
                dataRaster, fullIndexExtent,
                bandmapping[0],
                classBreakColors!, alphaFac, backgroundValue, backgroundTolerance, noDataColor.ToARGB()),
            Helpers.RendererType.SlopeLevels => new SlopeRender<TPixelType, TBandData>(dataRaster, fullIndexExtent,
                bandmapping[0],
                classBreakColors!, alphaFac, backgroundValue, backgroundTolerance, noDataColor),
            _ => null!
        };
    }
}
