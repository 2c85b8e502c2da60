/*
 * Holds one raster block as a flat pixel array and works out the fixed block geometry for each
 * pixel type. BlockData keeps the array, its row stride, where the block sits in the full raster
 * and its start and end indices inside the block, and records whether any pixel was written.
 * Blocks<TPixelType> turns the shift values looked up for the pixel type into block sizes, masks
 * and a byte size, and builds a block setup that uses them.
 */
using QUARONEX.LibGo.Helpers.NumericConverters;
using QUARONEX.LibGo.Indices;
using System;
using System.Diagnostics;


namespace QUARONEX.LibGo.Data.Raster
{
    /// <summary>
    /// PreblockReadResult
    /// 
    /// stores the precasted byte array for this pixel type
    /// </summary>
    public class BlockData<TPixelType> where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
    {
        #region Constants & Enums

        /// <summary>
        /// Pixels are stored row by row: pixel (x, y) lives at x + y * stride, so with a stride of
        /// 256 the pixel (3, 2) is element 515.
        /// </summary>
        public TPixelType[] InternalData { get; }
        public readonly int stride;

        /// <summary>
        /// offset of this block in the source/dest raster 
        /// </summary>
        public readonly int BlockOffsetX;
        public readonly int BlockOffsetY;
        /// <summary>
        /// lenth of this block in pixels. Can be smaller than BlockSizeX/Y at the right and bottom borders
        /// </summary>
        public readonly int BlockStartX, BlockStartY, BlockEndX, BlockEndY;
        #endregion

        #region Variables

        /// <summary>
        /// The indexer setter flags edits itself; writes made straight into InternalData do not, so
        /// code that writes that way calls this to mark the block.
        /// </summary>
        public void SetEdited()
        {
            this.WasEdited = true;
        }

        public bool WasEdited { get; private set; }
        #endregion

        #region Methods

        public IndexExtent GetBlockIndexExtent()
        {
            return new IndexExtent(BlockStartX, BlockStartY, BlockEndX, BlockEndY);
        }
        /// <summary>
        /// Shifts the block-local extent by the block offset; with start 0, end 255 and offset 512
        /// on both axes, the result spans 512 to 767.
        /// </summary>
        public IndexExtent GetFullRasterIndexExtent()
        {
            return new IndexExtent(BlockStartX + BlockOffsetX, BlockStartY + BlockOffsetY, BlockEndX + BlockOffsetX, BlockEndY + BlockOffsetY);
        }
        #endregion

        public BlockData(TPixelType[] data, int stride, int blockOffsetX, int blockOffsetY, int blockStartX, int blockStartY, int blockEndX, int blockEndY)
        {
            this.InternalData = data;
            this.stride = stride;
            this.BlockOffsetX = blockOffsetX;
            this.BlockOffsetY = blockOffsetY;
            this.BlockStartX = blockStartX;
            this.BlockStartY = blockStartY;
            this.BlockEndX = blockEndX;
            this.BlockEndY = blockEndY;

            this.WasEdited = false;
        }

        public TPixelType this[int x, int y]
        {
            get
            {
                return this.InternalData[x + y * stride];
            }
            set
            {
                this.InternalData[x + y * stride] = value;
                this.WasEdited = true;
            }
        }
        [Conditional("DEBUG")]
        private void testPixelIndex(int x, int y)
        {
            if (x < this.BlockStartX || y < this.BlockStartY || x > this.BlockEndX || y > this.BlockEndY)
                throw new IndexOutOfRangeException("Pixel (" + x + "," + y + ") is out of bounds.");
        }
    }
    public static class Blocks<TPixelType> where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
    {
        public static readonly int XSHIFT = Blocks.GetXSHIFT(NumericConverter<TPixelType>.PixelType);
        public static readonly int YSHIFT = Blocks.GetYSHIFT(NumericConverter<TPixelType>.PixelType);
        /// <summary>
        /// Each size comes from a shift, so it is a power of two: a shift of 8 gives 256 pixels and
        /// a mask of 255, and x &amp; XMASK is the position of x inside its block.
        /// </summary>
        public static readonly int XSIZE = 1 << XSHIFT;
        public static readonly int YSIZE = 1 << YSHIFT;
        public static readonly int QSIZE = XSIZE * YSIZE;
        public static readonly int XMASK = XSIZE - 1;
        public static readonly int YMASK = YSIZE - 1;
        /// <summary>
        /// Shifting by both shifts multiplies the bytes per pixel by XSIZE * YSIZE; 4 bytes with
        /// shifts of 8 give 262144 bytes.
        /// </summary>
        public static readonly int BSIZEINBYTES = NumericConverter<TPixelType>.BytesPerPixel << XSHIFT << YSHIFT;

        /// <summary>
        /// The block size always comes from this pixel type, never from the native setup; only the
        /// channel count and combined channel indices are kept, and without a native setup one
        /// channel is used.
        /// </summary>
        public static RasterBlockSetup GetSuggestedBlockSetup(RasterBlockSetup nativeBlockSetup)
        {
            if (nativeBlockSetup != null) // just retain the native input block setup
            {
                return new RasterBlockSetup(new QUARONEX.LibGo.Indices.Index2(XSIZE, YSIZE), false, false, nativeBlockSetup.DataChannelsPerBlock, nativeBlockSetup.CombinedChannelIndices);
            }
            else
            {
                return new RasterBlockSetup(new QUARONEX.LibGo.Indices.Index2(XSIZE, YSIZE), false, false, 1, default);
            }
        }
    }
}
