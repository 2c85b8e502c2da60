/*
 * Base for cached blocks holding one rectangle of pixels of a single type, with optional stats and
 * a usage counter for its data array. Memory size is TotalWidth times TotalHeight times the pixel
 * type's byte size. Subclasses can widen the buffer by overriding TotalWidth and TotalHeight.
 */
using System;
using System.Collections.Concurrent;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster.RasterBandData;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Data.Raster
{
    /// <summary>
    /// Abstract class for reader/writers over different pixel types
    /// </summary>
    /// <typeparam name="TPixelType">pixel type</typeparam>
    public abstract class ReaderWriterBlock<TPixelType> : BaseCacheBlock where TPixelType: unmanaged, IConvertible, IComparable<TPixelType>
    {
        #region reusability fields/properties
        /// <summary>
        /// byte.MaxValue marks the block as not reusable, and increment and decrement leave that
        /// value alone. Only CreateDataArray or SetData reset it.
        /// </summary>
        protected byte blockUsage;

        public byte BlockUsage => blockUsage;

        public void SetNotReUsable()
        {
            blockUsage = byte.MaxValue;
        }

        public void IncrementUsage()
        {
            if (blockUsage != byte.MaxValue)
                blockUsage++;
        }

        public void DecrementUsage()
        {
            // The count stops at zero rather than wrapping to 255, which would read as the
            // not-reusable mark.
            if (blockUsage != byte.MaxValue && blockUsage > 0)
                blockUsage--;
        }
        #endregion

        public override int SizeInBytes => TotalWidth * TotalHeight * NumericConverters.NumericConverter<TPixelType>.BytesPerPixel;

        /// <summary>
        /// May exceed w and h in subclasses; only allocation and SizeInBytes use these totals.
        /// </summary>
        public virtual int TotalWidth => w;
        public virtual int TotalHeight => h;

        #region fields and properties
        //fields
        public TPixelType[] data;
        public BandStats    stats;

        public readonly int startX;
        public readonly int startY;
        public readonly int w;
        public readonly int h;

        public bool hasData;
        #endregion

        #region constructors
        protected ReaderWriterBlock(int startX, int startY, int bW, int bH, bool hasData)
        {
            this.startX = startX;
            this.startY = startY;
            w           = bW;
            h           = bH;
            this.hasData = hasData;
        }
        #endregion

        #region public methods
        /// <summary>
        /// Inclusive bounds: startX 10 with w 256 gives columns 10 through 265.
        /// </summary>
        public IndexExtent getIndexExtent()
        {
            return new IndexExtent(startX, startY, startX + w - 1, startY + h - 1);
        }

        /// <summary>
        /// Allocates the full TotalWidth by TotalHeight buffer and starts the usage count at zero.
        /// </summary>
        public virtual TPixelType[] CreateDataArray()
        {
            data = new TPixelType[TotalWidth * TotalHeight];
            blockUsage = 0;
            return data;
        }

        /// <summary>
        /// Adopts the caller's array reference as is, together with its usage count.
        /// </summary>
        public void SetData(TPixelType[] dataArray, byte blockUsage)
        {
            data = dataArray;
            this.blockUsage = blockUsage;
        }
        #endregion
    }
}
