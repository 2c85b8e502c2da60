/*
 * Builds raster calculator inputs for one target raster description, from bands or from a list of
 * calculator parameters. Each path settles on a band index and passes it, with a parameter, to a
 * shared per-parameter creation step. Temporary input raster levels are tracked as shared usages,
 * and disposing the creator releases each of them.
 */
using System.Collections.Generic;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    public sealed partial class RasterCalculatorInputCreator : System.IDisposable
    {
        public readonly RasterInformation TargetInfo;

        /// <summary>
        /// Each entry pairs a parameter with its shared usage of temporary raster levels; Dispose
        /// walks this list.
        /// </summary>
        private readonly List<CreatedTmpInputRaster> createdTmpInputRastersList = new List<CreatedTmpInputRaster>();

        public RasterCalculatorInputCreator(RasterInformation targetInfo)
        {
            TargetInfo = targetInfo;
        }

        public RasterCalculatorInput CreateInput(IBand band, ResamplingTypes resamplingType)
        {
            RasterCalculatorParameter parameter = new RasterCalculatorParameter(
                band.Raster,
                band.BandIndex,
                resamplingType);

            // The band's own index goes through unchanged, so each input reads the same band of
            // the band's raster.
            return CreateInput(parameter, band.BandIndex);
        }

        public RasterCalculatorInputs CreateInputs(IEnumerable<IBand> bands, ResamplingTypes resamplingType)
        {
            List<RasterCalculatorInput> inputs = new List<RasterCalculatorInput>();
            foreach (var band in bands)
            {
                inputs.Add(CreateInput(band, resamplingType));
            }

            // Inputs keep the order in which the bands are enumerated; an empty sequence gives an
            // empty input set.
            return new RasterCalculatorInputs(inputs.ToArray());
        }

        public RasterCalculatorInputs CreateInputs(
            List<RasterCalculatorParameter> list,
            int defaultBandIndex,
            bool bandSpecificExpressions)
        {
            RasterCalculatorInput[] inputs = new RasterCalculatorInput[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                var parameter = list[i];

                int bandIndex = defaultBandIndex;
                // A non-negative index on the parameter always wins; a negative one means no band
                // was named.
                if (parameter.BandIndex >= 0)
                {
                    bandIndex = parameter.BandIndex;
                }
                else
                {
                    // Only single-band rasters fall back to band 0, and only when expressions
                    // aren't band specific: BandIndex -1, BandCount 1 and defaultBandIndex 2 give
                    // 0, but give 2 if bandSpecificExpressions is true.
                    if (!bandSpecificExpressions && parameter.RasterInfo.BandCount == 1)
                    {
                        bandIndex = 0;
                    }
                }

                inputs[i] = CreateInput(parameter, bandIndex);
            }

            return new RasterCalculatorInputs(inputs);
        }

        public void Dispose()
        {
            foreach (var c in createdTmpInputRastersList)
            {
                // Releases only this creator's usage of the levels; the list is not cleared.
                c.TmpInputRasterLevelsUsage.Dispose();
            }
        }

        private class CreatedTmpInputRaster
        {
            internal readonly RasterCalculatorParameter Parameter;
            internal readonly SharedUsage<ManagedRasterLevels> TmpInputRasterLevelsUsage;


            internal CreatedTmpInputRaster(
                RasterCalculatorParameter parameter,
                SharedUsage<ManagedRasterLevels> tmpInputRasterLevelsUsage)
            {
                Parameter = parameter;
                TmpInputRasterLevelsUsage = tmpInputRasterLevelsUsage;
            }
        }
    }
}
