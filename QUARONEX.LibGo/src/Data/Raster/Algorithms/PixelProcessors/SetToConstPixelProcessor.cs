/*
 * Writes constant values into one or more raster bands at a pixel. Two light processors only
 * forward a pixel to a fixed set of BandValSetter objects, while SetToConstPixelProcessor also
 * reads the old value for an error updater. Create uses a light processor for the target band plus
 * all mask bands when there is no error updater, and the full processor when there is one. The
 * CreateSimple overloads also build the mask writers of the other pixel processors and return null
 * when there is nothing to write.
 */
using System.Collections.Generic;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors
{
    /// <summary>
    /// Applies every setter, in array order, to the same pixel. The array must not be empty, which
    /// CreateSimple guarantees.
    /// </summary>
    public sealed class MultiSetToConstPixelProcessor : IPixelProcessor
    {
        private readonly BandValSetter[] setters;
        internal MultiSetToConstPixelProcessor(BandValSetter[] setters)
        {
            this.setters = setters;
        }
        /// <summary>
        /// Reports the first setter's raster. Create puts the target band's setter first, so this
        /// is the band being processed rather than a mask.
        /// </summary>
        public RasterInformation RasterInfo => setters[0].RasterInfo;

        public void ProcessPixel(int x, int y)
        {
            foreach (var setter in setters)
            {
                setter.SetPixel(x, y);
            }
        }
    }

    public sealed class SingleSetToConstPixelProcessor : IPixelProcessor
    {
        private readonly BandValSetter setter;
        internal SingleSetToConstPixelProcessor(BandValSetter setter)
        {
            this.setter = setter;
        }
        public RasterInformation RasterInfo => setter.RasterInfo;

        public void ProcessPixel(int x, int y)
        {
            setter.SetPixel(x, y);
        }
    }

    public sealed class SetToConstPixelProcessor : IPixelProcessor
    {
        private readonly IBandPixels band;
        private readonly double constVal;

        private readonly PixelErrorUpdater? errorUpdater;
        private readonly IPixelProcessor? maskValSetter;

        /// <summary>
        /// The constructor is private: only Create builds this processor, and only when an error
        /// updater needs the old value.
        /// </summary>
        private SetToConstPixelProcessor(IBandPixels band, double constVal, RasterPixels? mask, int?[]? maskValue,
            PixelErrorUpdater? errorUpdater)
        {
            this.band = band;
            this.RasterInfo = band.Info;
            this.constVal = constVal;

            maskValSetter = CreateSimple(mask, maskValue);
            this.errorUpdater = errorUpdater;
        }

        public RasterInformation RasterInfo { get; }

        public static IPixelProcessor Create(IBandPixels band, double constVal, RasterPixels? mask, int?[]? maskValue,
            PixelErrorUpdater? errorUpdater)
        {
            // Without error tracking the old value is never needed, so the band write and the mask
            // writes become setters applied in one loop.
            if (errorUpdater == null)
            {
                var setters = new List<BandValSetter>
                {
                    band.CreateBandValSetter(constVal)
                };
                BandValSetter.CreateSetToConst(setters, mask, maskValue);
                return CreateSimple(setters);
            }
            else
            {
                return new SetToConstPixelProcessor(band, constVal, mask, maskValue, errorUpdater);
            }
        }

        public static IPixelProcessor? CreateSimple(List<BandValSetter> setters)
        {
            if(setters == null || setters.Count == 0)
            {
                return null;
            }
            else if (setters.Count == 1)
            {
                return new SingleSetToConstPixelProcessor(setters[0]);
            }
            else
            {
                // The list overload copies into a new array, while the params overload below keeps
                // the caller's array.
                return new MultiSetToConstPixelProcessor(setters.ToArray());
            }
        }
        public static IPixelProcessor? CreateSimple(params BandValSetter[] setters)
        {
            if (setters == null || setters.Length == 0)
            {
                return null;
            }
            else if (setters.Length == 1)
            {
                return new SingleSetToConstPixelProcessor(setters[0]);
            }
            else
            {
                return new MultiSetToConstPixelProcessor(setters);
            }
        }

        /// <summary>
        /// The capacity is the band count. A null raster gives null, so callers can skip mask
        /// writing with ?.
        /// </summary>
        public static IPixelProcessor? CreateSimple(RasterPixels? raster, int?[]? constVal)
        {
            if (raster == null)
            {
                return null;
            }
            else
            {
                List<BandValSetter> setters = new List<BandValSetter>(raster.BandCount);
                BandValSetter.CreateSetToConst(setters, raster, constVal);
                return CreateSimple(setters);
            }
        }
        public static IPixelProcessor? CreateSimple(RasterPixels? raster, double?[]? constVal)
        {
            if (raster == null)
            {
                return null;
            }
            else
            {
                List<BandValSetter> setters = new List<BandValSetter>(raster.BandCount);
                BandValSetter.CreateSetToConst(setters, raster, constVal);
                return CreateSimple(setters);
            }
        }

        public void ProcessPixel(int x, int y)
        {
            // The old value is read before the write; otherwise the error update would see the
            // constant on both sides.
            if (errorUpdater != null)
            {
                double val = band.GetDouble(x, y);
                errorUpdater.UpdateError(x, y, val, constVal);
            }

            band.SetDouble(x, y, constVal);
            maskValSetter?.ProcessPixel(x, y);
        }
    }
}
