/*
 * Reads and writes one band of a tiled raster file in which pixels of a single numeric type are
 * stored as fixed-size blocks. Each band object shares a FileStream with its parent
 * RaLeRasterReaderWriter. It finds block (bx, by) at 8192 + band index * bpb + (bx + by *
 * blockCntW) * bpbTotal, so the bands' slices of one block sit next to each other in the file.
 * readBlock and writeBlock split a requested rectangle into the blocks it overlaps, move each
 * whole slice through a pooled byte buffer, and hand the in-block rectangle to the type-specific
 * subclass to copy. A request that is exactly one aligned block skips that buffer and uses
 * readBlockFromStream or writeBlockToStream. Statistics and edit mode are passed on to the parent
 * along with this band's index.
 */
using System;
using System.IO;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster {
    /// <summary>
    /// Groups the shared block logic with one sealed subclass per pixel type; the subclasses differ
    /// only in the pointer type used to reinterpret the block bytes.
    /// </summary>
    public static class RaLeBandReaderWriter {
        /// <summary>
        /// Holds the block geometry for one band and drives the block loops, while subclasses
        /// supply only the four copies between the file and a typed pixel array. The unmanaged
        /// constraint lets subclasses pin TPixelType arrays and view them through pointers.
        /// </summary>
        public abstract class BaseBandReaderWriter<TPixelType> : IBandReaderWriter<TPixelType>
            where TPixelType : unmanaged, IConvertible, IComparable<TPixelType> {
            /// <summary>
            /// Parent reader/writer that supplies the raster-wide Info, holds the statistics cache
            /// and creates the file on demand.
            /// </summary>
            private readonly RaLeRasterReaderWriter<TPixelType> rasterReader;
            /// <summary>
            /// Zero-based band index; it selects this band's slice inside every block record and
            /// its entry in the parent's statistics cache.
            /// </summary>
            private readonly int idx;
            /// <summary>
            /// May be null until the first seek, which then creates the file through the parent;
            /// protected so subclasses read and write at the position seekToBlockStart leaves.
            /// </summary>
            protected FileStream fs;
            /// <summary>
            /// Distance in the file between the same band's slices of two consecutive blocks,
            /// because each block record holds one slice per band.
            /// </summary>
            private readonly int bpbTotal; // bytes per block (total); i.e., for bytes per pixel for all bands
            /// <summary>
            /// Also the size of every pooled buffer taken and every stream read or write made in
            /// this file.
            /// </summary>
            protected readonly int bpb; // bytes per block (single band)
            /// <summary>
            /// Byte offset of this band's slice in block 0: data begins 8192 bytes into the file
            /// and the bands of a block follow each other, so band 2 starts 2 * bpb further on than
            /// band 0.
            /// </summary>
            private readonly long startPos;
            /// <summary>
            /// Number of block columns, rounded up so a partial block at the right edge counts; it
            /// is the row length when (bx, by) becomes a linear block index.
            /// </summary>
            private readonly int blockCntW;
            /// <summary>
            /// Number of block rows, rounded up the same way for a partial block at the bottom.
            /// </summary>
            private readonly int blockCntH;
            /// <summary>
            /// Reads one whole slice of bpb bytes from the current position into a full-block
            /// array; readBlock calls it only after seekToBlockStart, in the aligned fast path.
            /// </summary>
            protected abstract void readBlockFromStream(TPixelType[] dataObj);

            /// <summary>
            /// Mirror of readBlockFromStream: writes a whole block array as bpb bytes at the
            /// current position.
            /// </summary>
            protected abstract void writeBlockToStream(TPixelType[] dataObj);

            /// <summary>
            /// Copies the block-local rectangle bStartX..bEndX by bStartY..bEndY (bounds inclusive)
            /// out of a raw slice into dataObj, putting block pixel (i, j) at index (i + offsetX) +
            /// (j + offsetY) * stride.
            /// </summary>
            protected abstract void readBlockPartFromBuffer(byte[] buffer, TPixelType[] dataObj, int stride,
                int offsetX, int offsetY, int bx, int by, int bStartX, int bStartY, int bEndX, int bEndY);

            /// <summary>
            /// Inverse of readBlockPartFromBuffer: copies the same rectangle from dataObj into the
            /// slice buffer and leaves the rest of the buffer untouched.
            /// </summary>
            protected abstract void writeBlockPartToBuffer(byte[] buffer, TPixelType[] dataObj, int stride,
                int offsetX, int offsetY, int bx, int by, int bStartX, int bStartY, int bEndX, int bEndY);

            public IRasterReaderWriter ReaderWriter => rasterReader;
            /// <summary>
            /// Set once in the constructor from the parent's Info; its Width, Height and
            /// BytesPerPixel drive all the block geometry here.
            /// </summary>
            public RasterInformation Info { get; }

            /// <summary>
            /// The statistics calls go to the parent keyed by idx; this object keeps no statistics
            /// of its own.
            /// </summary>
            public void ClearCachedStats() {
                rasterReader.ClearCachedStats(idx);
            }

            public void SetCachedStats(BandStats stats) {
                rasterReader.SetCachedStats(idx, stats);
            }

            /// <summary>
            /// Virtual, so a subclass may replace it; the base version just forwards with the band
            /// index.
            /// </summary>
            public virtual BandStats TryGetBandStats(bool forceStatsComputation, bool forceHistComputation,
                GetStatsMode statsMode) {
                return rasterReader.TryGetBandStats(idx, forceStatsComputation, forceHistComputation, statsMode);
            }

            /// <summary>
            /// Derives the block geometry once. Example with a shift of 8, so blocks are 256 pixels
            /// wide, and Width 1000: 1000 &gt;&gt; 8 = 3 full columns and 1000 - 768 = 232 pixels
            /// left over, so blockCntW becomes 4. A width of exactly 768 leaves nothing over and
            /// stays at 3.
            /// </summary>
            protected BaseBandReaderWriter(int idx, FileStream fs, RaLeRasterReaderWriter<TPixelType> rasterReader) {
                this.rasterReader = rasterReader;
                this.idx = idx;

                Info = new RasterInformation(rasterReader.Info, 1);
                this.fs = fs;
                // bpb uses this band's BytesPerPixel while bpbTotal multiplies by the parent's
                // BandCount, so the layout holds only when every band has the same pixel size.
                this.bpb = Info.BytesPerPixel * Blocks<TPixelType>.QSIZE;
                this.bpbTotal = rasterReader.Info.BandCount * this.bpb;
                startPos = 8192L + idx * this.bpb;
                blockCntW = Info.Width >> Blocks<TPixelType>.XSHIFT;
                blockCntH = Info.Height >> Blocks<TPixelType>.YSHIFT;
                // Despite its name, totalWidth is the remainder past the last full block column;
                // any nonzero value means a partial column at the right edge.
                int totalWidth = Info.Width - (blockCntW << Blocks<TPixelType>.XSHIFT);
                int totalHeight = Info.Height - (blockCntH << Blocks<TPixelType>.YSHIFT);
                if (totalWidth > 0) {
                    blockCntW += 1;
                }

                if (totalHeight > 0) {
                    blockCntH += 1;
                }
            }

            public bool EditMode => rasterReader.EditMode;

            /// <summary>
            /// Dispose(bool) does nothing in this class and none of the subclasses here override
            /// it, so disposing a band does not close fs.
            /// </summary>
            public void Dispose() {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            protected virtual void Dispose(bool disposing) {
            }

            public void ClearCache() {

            }


            /// <summary>
            /// Positions fs at this band's slice of block (bx, by). Example: 3 bands, bpb 4096 (so
            /// bpbTotal 12288), blockCntW 4, idx 1 and block (2, 1) give bidx = 2 + 1 * 4 = 6 and q
            /// = 8192 + 4096 + 6 * 12288 = 86016.
            /// </summary>
            protected void seekToBlockStart(int bx, int by) {
                // When the band was built with a null stream, the file is created through the
                // parent on the first block access.
                if (fs == null) {
                    fs = rasterReader.createFile();
                }

                // bidx is long, so bidx * bpbTotal is multiplied in 64 bits and the byte offset
                // can pass the int range.
                long bidx = bx + by * blockCntW;
                long q = startPos + bidx * bpbTotal;
                // Skips the Seek call when the stream already sits at the slice start.
                if (fs.Position != q) {
                    fs.Seek(q, SeekOrigin.Begin);
                }
            }

            /// <summary>
            /// Fills the array from dataBlock.CreateDataArray() with the w by h rectangle starting
            /// at (startX, startY), using TotalWidth as the row stride of the array.
            /// </summary>
            public void readBlock(ReaderWriterBlock<TPixelType> dataBlock) {
                int startX = dataBlock.startX;
                int startY = dataBlock.startY;
                int blockTotalWidth = dataBlock.TotalWidth;
                TPixelType[]? dataObj = dataBlock.CreateDataArray();
                // bx1 and by1 are the block coordinates of the first requested pixel, and modX1
                // and modY1 its offset inside that block, taken with the masks on the bits the
                // shifts drop.
                int bx1 = startX >> Blocks<TPixelType>.XSHIFT;
                int by1 = startY >> Blocks<TPixelType>.YSHIFT;
                int modX1 = startX & Blocks<TPixelType>.XMASK;
                int modY1 = startY & Blocks<TPixelType>.YMASK;

                // Fast path: the request starts on a block corner and its array is exactly one
                // block in size, so the slice goes straight into the array with no per-pixel copy.
                // The test checks TotalWidth and TotalHeight, the array size, not w and h.
                if (modX1 == 0 && modY1 == 0 && blockTotalWidth == Blocks<TPixelType>.XSIZE &&
                    dataBlock.TotalHeight == Blocks<TPixelType>.YSIZE) {
                    // we can just load this single block into the array!
                    seekToBlockStart(bx1, by1);
                    readBlockFromStream(dataObj);
                    return;
                }

                // The general path takes the extent from w and h; endX and endY are the inclusive
                // last pixel.
                int blockWidth = dataBlock.w;
                int blockHeight = dataBlock.h;
                int endX = startX + blockWidth - 1;
                int endY = startY + blockHeight - 1;
                // Example with a shift of 8: startX 300 and w 600 give bx1 1, modX1 44, endX 899,
                // bx2 3 and modX2 131. The three block columns then copy in-block columns 44..255,
                // 0..255 and 0..131, which is 212 + 256 + 132 = 600 pixels.
                int bx2 = endX >> Blocks<TPixelType>.XSHIFT;
                int by2 = endY >> Blocks<TPixelType>.YSHIFT;

                int modX2 = endX & Blocks<TPixelType>.XMASK;
                int modY2 = endY & Blocks<TPixelType>.YMASK;
                int bStartX, bEndX, bStartY, bEndY, offsetX, offsetY;
                // One pooled buffer of bpb bytes is reused for every block in the loop, and the
                // finally returns it even if a read throws.
                byte[] blockData = TempBufferManager.AcquireBuffer(bpb, false);
                try {
                    // Block rows are the outer loop and block columns the inner one, so blocks are
                    // visited in increasing block index, which is file order for this band.
                    for (int by = by1; by <= by2; by++) {
                        // Interior blocks are copied in full; only the first and last block row
                        // are clipped, and when by1 equals by2 both clips apply to the same row.
                        bStartY = 0;
                        bEndY = Blocks<TPixelType>.YSIZE - 1;
                        if (by == by1) {
                            bStartY = modY1;
                        }

                        if (by == by2) {
                            bEndY = modY2;
                        }

                        for (int bx = bx1; bx <= bx2; bx++) {
                            bStartX = 0;
                            bEndX = Blocks<TPixelType>.XSIZE - 1;
                            if (bx == bx1) {
                                bStartX = modX1;
                            }

                            if (bx == bx2) {
                                bEndX = modX2;
                            }

                            // adjustment to move from cell indices to block ones
                            offsetY = (by << Blocks<TPixelType>.YSHIFT) - startY;
                            offsetX = (bx << Blocks<TPixelType>.XSHIFT) - startX;

                            seekToBlockStart(bx, by);
                            // The whole slice is read even when only a corner is needed, because
                            // the subclass addresses the buffer with block-local (i, j).
                            fs.ForceRead(blockData, 0, bpb);
                            // stride is TotalWidth, so the target array may be wider than the
                            // requested w.
                            readBlockPartFromBuffer(blockData, dataObj, blockTotalWidth, offsetX, offsetY, bx, by,
                                bStartX, bStartY, bEndX, bEndY);
                        }
                    }
                }
                finally {
                    TempBufferManager.ReturnBuffer(blockData);
                }
            }

            /// <summary>
            /// Writes dataBlock.data for the w by h rectangle at (startX, startY) into the file;
            /// the array must hold every pixel of that rectangle at stride TotalWidth.
            /// </summary>
            public void writeBlock(ReaderWriterBlock<TPixelType> dataBlock) {
                int startX = dataBlock.startX;
                int startY = dataBlock.startY;
                int blockTotalWidth = dataBlock.TotalWidth;
                TPixelType[]? dataObj = dataBlock.data; // assume  complete data!!!
                int bx1 = startX >> Blocks<TPixelType>.XSHIFT;
                int by1 = startY >> Blocks<TPixelType>.YSHIFT;
                int modX1 = startX & Blocks<TPixelType>.XMASK;
                int modY1 = startY & Blocks<TPixelType>.YMASK;

                // Same aligned single-block test as in readBlock; since the whole slice is
                // replaced, nothing has to be read first.
                if (modX1 == 0 && modY1 == 0 && blockTotalWidth == Blocks<TPixelType>.XSIZE &&
                    dataBlock.TotalHeight == Blocks<TPixelType>.YSIZE) {
                    // we can just write this single block from the array!
                    seekToBlockStart(bx1, by1);
                    writeBlockToStream(dataObj);
                    return;
                }

                // The loop below uses the same block ranges, clips and offsets as readBlock, so
                // the two methods' index arithmetic must stay identical.
                int blockWidth = dataBlock.w;
                int blockHeight = dataBlock.h;
                int endX = startX + blockWidth - 1;
                int endY = startY + blockHeight - 1;
                int bx2 = endX >> Blocks<TPixelType>.XSHIFT;
                int by2 = endY >> Blocks<TPixelType>.YSHIFT;

                int modX2 = endX & Blocks<TPixelType>.XMASK;
                int modY2 = endY & Blocks<TPixelType>.YMASK;
                int bStartX, bEndX, bStartY, bEndY, offsetX, offsetY;
                // A single pooled buffer serves both the optional read-back and the write of every
                // block, and it is returned in the finally.
                byte[] blockData = TempBufferManager.AcquireBuffer(bpb, false);
                try {
                    for (int by = by1; by <= by2; by++) {
                        bStartY = 0;
                        bEndY = Blocks<TPixelType>.YSIZE - 1;
                        if (by == by1) {
                            bStartY = modY1;
                        }

                        if (by == by2) {
                            bEndY = modY2;
                        }

                        for (int bx = bx1; bx <= bx2; bx++) {
                            bStartX = 0;
                            bEndX = Blocks<TPixelType>.XSIZE - 1;
                            if (bx == bx1) {
                                bStartX = modX1;
                            }

                            if (bx == bx2) {
                                bEndX = modX2;
                            }

                            // adjustment to move from cell indices to block ones
                            offsetY = (by << Blocks<TPixelType>.YSHIFT) - startY;
                            offsetX = (bx << Blocks<TPixelType>.XSHIFT) - startX;

                            // Read-modify-write: if the part does not reach all four edges of the
                            // block's valid area, the existing slice is read first so pixels
                            // outside the part survive the full-slice write below. The right and
                            // bottom limits are clipped to the raster size. Example with a shift
                            // of 8 and Width 1000: for bx 3 the limit is min(1024, 1000) - 1 - 768
                            // = 231, so bStartX 0 with bEndX 231 needs no read.
                            if (bStartX > 0 || bStartY > 0 ||
                                bEndX < Math.Min(((bx + 1) << Blocks<TPixelType>.XSHIFT), Info.Width) - 1 -
                                (bx << Blocks<TPixelType>.XSHIFT)
                                ||
                                bEndY < Math.Min(((by + 1) << Blocks<TPixelType>.YSHIFT), Info.Height) - 1 -
                                (by << Blocks<TPixelType>.YSHIFT)) {
                                // we need to read the existing block being partially overwritten!
                                seekToBlockStart(bx, by);
                                fs.ForceRead(blockData, 0, bpb);
                            }

                            // This copies only the requested pixels into the buffer; the rest of
                            // the slice is whatever the buffer held before this call.
                            writeBlockPartToBuffer(blockData, dataObj, blockTotalWidth, offsetX, offsetY, bx, by,
                                bStartX, bStartY, bEndX,
                                bEndY);
                            // Seeks again because the optional read moved the stream bpb bytes
                            // past the slice start; the whole bpb-byte slice is then rewritten.
                            seekToBlockStart(bx, by);
                            fs.Write(blockData, 0, bpb);
                        }
                    }
                }
                finally {
                    TempBufferManager.ReturnBuffer(blockData);
                }
            }
        }

        /// <summary>
        /// Band of 8-byte doubles. Block bytes are reinterpreted through pointers, so values are
        /// stored in the machine's native byte order.
        /// </summary>
        public sealed class DoubleBandReaderWriter : BaseBandReaderWriter<double> {
            public DoubleBandReaderWriter(int idx, FileStream fs, RaLeRasterReaderWriter<double> rasterReader) : base(
                idx, fs, rasterReader) {
            }

            /// <summary>
            /// Reads the slice into a pooled buffer, then copies bpb bytes into dataObj while both
            /// arrays are pinned; dataObj must have room for bpb bytes, one full block of doubles.
            /// </summary>
            protected override unsafe void readBlockFromStream(double[] dataObj) {
                var blockData = TempBufferManager.AcquireBuffer(bpb, false);
                try {
                    fs.ForceRead(blockData, 0, bpb);
                    fixed (void* ptr1 = blockData) {
                        fixed (void* ptr2 = dataObj) {
                            // The array pointer is passed first here and the buffer pointer first
                            // in writeBlockToStream; the two calls must stay mirrored so each copy
                            // runs in its own direction.
                            UnsafeDataCopier.CopyBytes(ptr2, ptr1, bpb);
                        }
                    }
                } finally {
                    TempBufferManager.ReturnBuffer(blockData);
                }
            }

            /// <summary>
            /// Copies bpb bytes of the pinned array into a pooled buffer and writes that buffer at
            /// the current position, which seekToBlockStart has set.
            /// </summary>
            protected override unsafe void writeBlockToStream(double[] dataObj) {
                var blockData = TempBufferManager.AcquireBuffer(bpb, false);
                try {
                    fixed (void* ptr1 = blockData) {
                        fixed (void* ptr2 = dataObj) {
                            UnsafeDataCopier.CopyBytes(ptr1, ptr2, bpb);
                        }
                    }

                    fs.Write(blockData, 0, bpb);
                } finally {
                    TempBufferManager.ReturnBuffer(blockData);
                }
            }

            /// <summary>
            /// Casts the pinned byte buffer to double*, so block pixel (i, j) is element i + j *
            /// 2^XSHIFT. Example with a shift of 8: pixel (3, 2) is element 515, which is buffer
            /// bytes 4120 to 4127.
            /// </summary>
            protected override unsafe void readBlockPartFromBuffer(byte[] buffer, double[] dataObj, int stride, int offsetX,
                int offsetY, int bx, int by, int bStartX, int bStartY, int bEndX, int bEndY) {
                fixed (byte* dbytesPtr = buffer) {
                    double* dptr = (double*)dbytesPtr;
                    for (int j = bStartY; j <= bEndY; j++) {
                        for (int i = bStartX; i <= bEndX; i++) {
                            // Pointer reads have no bounds check, so bEndX and bEndY must stay
                            // inside the block; only the dataObj index is checked by the runtime.
                            dataObj[i + offsetX + ((j + offsetY) * stride)] = dptr[i + (j << Blocks<double>.XSHIFT)];
                        }
                    }
                }
            }

            /// <summary>
            /// Fills only the given rectangle of the slice buffer, so writeBlock's earlier read
            /// decides what the remaining pixels hold.
            /// </summary>
            protected override unsafe void writeBlockPartToBuffer(byte[] buffer, double[] dataObj, int stride, int offsetX,
                int offsetY, int bx, int by, int bStartX, int bStartY, int bEndX, int bEndY) {
                fixed (byte* dbytesPtr = buffer) {
                    double* dptr = (double*)dbytesPtr;
                    for (int j = bStartY; j <= bEndY; j++) {
                        for (int i = bStartX; i <= bEndX; i++) {
                            dptr[i + (j << Blocks<double>.XSHIFT)] = dataObj[i + offsetX + ((j + offsetY) * stride)];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Band of 4-byte floats, with the same buffer-and-pin structure as the double variant.
        /// </summary>
        public sealed class FloatBandReaderWriter : BaseBandReaderWriter<float> {
            public FloatBandReaderWriter(int idx, FileStream fs, RaLeRasterReaderWriter<float> rasterReader) : base(idx,
                fs, rasterReader) {
            }

            /// <summary>
            /// The pooled buffer is needed because the stream reads into a byte[] and dataObj is a
            /// float[]; the pinned byte copy bridges the two.
            /// </summary>
            protected override unsafe void readBlockFromStream(float[] dataObj) {
                var blockData = TempBufferManager.AcquireBuffer(bpb, false);
                try {
                    fs.ForceRead(blockData, 0, bpb);
                    fixed (void* ptr1 = blockData) {
                        fixed (void* ptr2 = dataObj) {
                            UnsafeDataCopier.CopyBytes(ptr2, ptr1, bpb);
                        }
                    }
                } finally {
                    TempBufferManager.ReturnBuffer(blockData);
                }
            }

            /// <summary>
            /// dataObj must hold at least bpb bytes, that is one full block of floats, or the copy
            /// reads past the array.
            /// </summary>
            protected override unsafe void writeBlockToStream(float[] dataObj) {
                var blockData = TempBufferManager.AcquireBuffer(bpb, false);
                try {
                    fixed (void* ptr1 = blockData) {
                        fixed (void* ptr2 = dataObj) {
                            UnsafeDataCopier.CopyBytes(ptr1, ptr2, bpb);
                        }
                    }

                    fs.Write(blockData, 0, bpb);
                } finally {
                    TempBufferManager.ReturnBuffer(blockData);
                }
            }

            /// <summary>
            /// Example with a shift of 8: block pixel (3, 2) is float element 515, which is buffer
            /// bytes 2060 to 2063.
            /// </summary>
            protected override unsafe void readBlockPartFromBuffer(byte[] buffer, float[] dataObj, int stride, int offsetX,
                int offsetY, int bx, int by, int bStartX, int bStartY, int bEndX, int bEndY) {
                fixed (byte* fbytesPtr = buffer) {
                    float* dptr = (float*)fbytesPtr;
                    for (int j = bStartY; j <= bEndY; j++) {
                        for (int i = bStartX; i <= bEndX; i++) {
                            dataObj[i + offsetX + ((j + offsetY) * stride)] = dptr[i + (j << Blocks<float>.XSHIFT)];
                        }
                    }
                }
            }

            /// <summary>
            /// Rows of the buffer are 2^XSHIFT floats apart whatever the raster width is, while
            /// rows of dataObj are stride elements apart.
            /// </summary>
            protected override unsafe void writeBlockPartToBuffer(byte[] buffer, float[] dataObj, int stride, int offsetX,
                int offsetY, int bx, int by, int bStartX, int bStartY, int bEndX, int bEndY) {
                fixed (byte* fbytesPtr = buffer) {
                    float* dptr = (float*)fbytesPtr;
                    for (int j = bStartY; j <= bEndY; j++) {
                        for (int i = bStartX; i <= bEndX; i++) {
                            dptr[i + (j << Blocks<float>.XSHIFT)] = dataObj[i + offsetX + ((j + offsetY) * stride)];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Band of 4-byte signed integers, with the same layout as the float variant but
        /// reinterpreted as int.
        /// </summary>
        public sealed class IntBandReaderWriter : BaseBandReaderWriter<int> {
            public IntBandReaderWriter(int idx, FileStream fs, RaLeRasterReaderWriter<int> rasterReader) : base(idx, fs,
                rasterReader) {
            }

            /// <summary>
            /// Whole-slice read for the aligned fast path: pooled buffer, then a pinned byte copy
            /// into the int array.
            /// </summary>
            protected override unsafe void readBlockFromStream(int[] dataObj) {
                var blockData = TempBufferManager.AcquireBuffer(bpb, false);
                try {
                    fs.ForceRead(blockData, 0, bpb);
                    fixed (void* ptr1 = blockData) {
                        fixed (void* ptr2 = dataObj) {
                            UnsafeDataCopier.CopyBytes(ptr2, ptr1, bpb);
                        }
                    }
                } finally {
                    TempBufferManager.ReturnBuffer(blockData);
                }
            }

            /// <summary>
            /// Whole-slice write for the aligned fast path: pinned byte copy from the int array,
            /// then one bpb-byte write.
            /// </summary>
            protected override unsafe void writeBlockToStream(int[] dataObj) {
                var blockData = TempBufferManager.AcquireBuffer(bpb, false);
                try {
                    fixed (void* ptr1 = blockData) {
                        fixed (void* ptr2 = dataObj) {
                            UnsafeDataCopier.CopyBytes(ptr1, ptr2, bpb);
                        }
                    }

                    fs.Write(blockData, 0, bpb);
                } finally {
                    TempBufferManager.ReturnBuffer(blockData);
                }
            }

            /// <summary>
            /// iptr reads are unchecked, so the inclusive bounds given by readBlock must stay
            /// within the block's 2^XSHIFT columns.
            /// </summary>
            protected override unsafe void readBlockPartFromBuffer(byte[] buffer, int[] dataObj, int stride, int offsetX,
                int offsetY, int bx, int by, int bStartX, int bStartY, int bEndX, int bEndY) {
                fixed (byte* ibytesPtr = buffer) {
                    int* iptr = (int*)ibytesPtr;
                    for (int j = bStartY; j <= bEndY; j++) {
                        for (int i = bStartX; i <= bEndX; i++) {
                            dataObj[i + offsetX + ((j + offsetY) * stride)] = iptr[i + (j << Blocks<int>.XSHIFT)];
                        }
                    }
                }
            }

            /// <summary>
            /// Only the rectangle bStartX..bEndX by bStartY..bEndY of the buffer changes; every
            /// other int in it keeps its earlier value.
            /// </summary>
            protected override unsafe void writeBlockPartToBuffer(byte[] buffer, int[] dataObj, int stride, int offsetX,
                int offsetY, int bx, int by, int bStartX, int bStartY, int bEndX, int bEndY) {
                fixed (byte* ibytesPtr = buffer) {
                    int* iptr = (int*)ibytesPtr;
                    for (int j = bStartY; j <= bEndY; j++) {
                        for (int i = bStartX; i <= bEndX; i++) {
                            iptr[i + (j << Blocks<int>.XSHIFT)] = dataObj[i + offsetX + ((j + offsetY) * stride)];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Band of 4-byte unsigned integers, stored in native byte order like the other variants.
        /// </summary>
        public sealed class UIntBandReaderWriter : BaseBandReaderWriter<uint> {
            public UIntBandReaderWriter(int idx, FileStream fs, RaLeRasterReaderWriter<uint> rasterReader) : base(idx,
                fs, rasterReader) {
            }

            /// <summary>
            /// Reads the slice into a pooled buffer and copies bpb bytes into the pinned uint
            /// array.
            /// </summary>
            protected override unsafe void readBlockFromStream(uint[] dataObj) {
                var blockData = TempBufferManager.AcquireBuffer(bpb, false);
                try {
                    fs.ForceRead(blockData, 0, bpb);
                    fixed (void* ptr1 = blockData) {
                        fixed (void* ptr2 = dataObj) {
                            UnsafeDataCopier.CopyBytes(ptr2, ptr1, bpb);
                        }
                    }
                } finally {
                    TempBufferManager.ReturnBuffer(blockData);
                }
            }

            /// <summary>
            /// Copies the pinned uint array into a pooled buffer and writes bpb bytes at the
            /// current position.
            /// </summary>
            protected override unsafe void writeBlockToStream(uint[] dataObj) {
                var blockData = TempBufferManager.AcquireBuffer(bpb, false);
                try {
                    fixed (void* ptr1 = blockData) {
                        fixed (void* ptr2 = dataObj) {
                            UnsafeDataCopier.CopyBytes(ptr1, ptr2, bpb);
                        }
                    }

                    fs.Write(blockData, 0, bpb);
                } finally {
                    TempBufferManager.ReturnBuffer(blockData);
                }
            }

            /// <summary>
            /// Casting to uint* makes block pixel (i, j) element i + j * 2^XSHIFT of the buffer.
            /// </summary>
            protected override unsafe void readBlockPartFromBuffer(byte[] buffer, uint[] dataObj, int stride, int offsetX,
                int offsetY, int bx, int by, int bStartX, int bStartY, int bEndX, int bEndY) {
                fixed (byte* uibytesPtr = buffer) {
                    uint* ptr = (uint*)uibytesPtr;
                    for (int j = bStartY; j <= bEndY; j++) {
                        for (int i = bStartX; i <= bEndX; i++) {
                            dataObj[i + offsetX + ((j + offsetY) * stride)] = ptr[i + (j << Blocks<uint>.XSHIFT)];
                        }
                    }
                }
            }

            /// <summary>
            /// Writes the rectangle back into the buffer at the same block-local indices
            /// readBlockPartFromBuffer reads from.
            /// </summary>
            protected override unsafe void writeBlockPartToBuffer(byte[] buffer, uint[] dataObj, int stride, int offsetX,
                int offsetY, int bx, int by, int bStartX, int bStartY, int bEndX, int bEndY) {
                fixed (byte* uibytesPtr = buffer) {
                    uint* ptr = (uint*)uibytesPtr;
                    for (int j = bStartY; j <= bEndY; j++) {
                        for (int i = bStartX; i <= bEndX; i++) {
                            ptr[i + (j << Blocks<uint>.XSHIFT)] = dataObj[i + offsetX + ((j + offsetY) * stride)];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Band of 8-byte signed integers; a slice holds half as many pixels per kilobyte as the
        /// 4-byte variants.
        /// </summary>
        public sealed class LongBandReaderWriter : BaseBandReaderWriter<long> {
            public LongBandReaderWriter(int idx, FileStream fs, RaLeRasterReaderWriter<long> rasterReader) : base(idx,
                fs, rasterReader) {
            }

            /// <summary>
            /// dataObj must have room for bpb bytes, one full block of longs, because the copy
            /// length is bpb and not the array length.
            /// </summary>
            protected override unsafe void readBlockFromStream(long[] dataObj) {
                var blockData = TempBufferManager.AcquireBuffer(bpb, false);
                try {
                    fs.ForceRead(blockData, 0, bpb);
                    fixed (void* ptr1 = blockData) {
                        fixed (void* ptr2 = dataObj) {
                            UnsafeDataCopier.CopyBytes(ptr2, ptr1, bpb);
                        }
                    }
                } finally {
                    TempBufferManager.ReturnBuffer(blockData);
                }
            }

            /// <summary>
            /// Mirror of readBlockFromStream with the copy running from the array into the buffer.
            /// </summary>
            protected override unsafe void writeBlockToStream(long[] dataObj) {
                var blockData = TempBufferManager.AcquireBuffer(bpb, false);
                try {
                    fixed (void* ptr1 = blockData) {
                        fixed (void* ptr2 = dataObj) {
                            UnsafeDataCopier.CopyBytes(ptr1, ptr2, bpb);
                        }
                    }

                    fs.Write(blockData, 0, bpb);
                } finally {
                    TempBufferManager.ReturnBuffer(blockData);
                }
            }

            /// <summary>
            /// Example with a shift of 8: block pixel (3, 2) is long element 515, which is buffer
            /// bytes 4120 to 4127, as with doubles.
            /// </summary>
            protected override unsafe void readBlockPartFromBuffer(byte[] buffer, long[] dataObj, int stride, int offsetX,
                int offsetY, int bx, int by, int bStartX, int bStartY, int bEndX, int bEndY) {
                fixed (byte* lbytesPtr = buffer) {
                    long* ptr = (long*)lbytesPtr;
                    for (int j = bStartY; j <= bEndY; j++) {
                        for (int i = bStartX; i <= bEndX; i++) {
                            dataObj[i + offsetX + ((j + offsetY) * stride)] = ptr[i + (j << Blocks<long>.XSHIFT)];
                        }
                    }
                }
            }

            /// <summary>
            /// The rest of the buffer is left as it was, so writeBlock's optional read decides
            /// whether the other pixels in the slice hold file data.
            /// </summary>
            protected override unsafe void writeBlockPartToBuffer(byte[] buffer, long[] dataObj, int stride, int offsetX,
                int offsetY, int bx, int by, int bStartX, int bStartY, int bEndX, int bEndY) {
                fixed (byte* lbytesPtr = buffer) {
                    long* ptr = (long*)lbytesPtr;
                    for (int j = bStartY; j <= bEndY; j++) {
                        for (int i = bStartX; i <= bEndX; i++) {
                            ptr[i + (j << Blocks<long>.XSHIFT)] = dataObj[i + offsetX + ((j + offsetY) * stride)];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Band of 8-byte unsigned integers, stored in native byte order.
        /// </summary>
        public sealed class ULongBandReaderWriter : BaseBandReaderWriter<ulong> {
            public ULongBandReaderWriter(int idx, FileStream fs, RaLeRasterReaderWriter<ulong> rasterReader) : base(idx,
                fs, rasterReader) {
            }

            /// <summary>
            /// Pooled-buffer read followed by a pinned copy of bpb bytes into the ulong array.
            /// </summary>
            protected override unsafe void readBlockFromStream(ulong[] dataObj) {
                var blockData = TempBufferManager.AcquireBuffer(bpb, false);
                try {
                    fs.ForceRead(blockData, 0, bpb);
                    fixed (void* ptr1 = blockData) {
                        fixed (void* ptr2 = dataObj) {
                            UnsafeDataCopier.CopyBytes(ptr2, ptr1, bpb);
                        }
                    }
                } finally {
                    TempBufferManager.ReturnBuffer(blockData);
                }
            }

            /// <summary>
            /// Pinned copy of bpb bytes from the ulong array into a pooled buffer, followed by one
            /// stream write.
            /// </summary>
            protected override unsafe void writeBlockToStream(ulong[] dataObj) {
                var blockData = TempBufferManager.AcquireBuffer(bpb, false);
                try {
                    fixed (void* ptr1 = blockData) {
                        fixed (void* ptr2 = dataObj) {
                            UnsafeDataCopier.CopyBytes(ptr1, ptr2, bpb);
                        }
                    }

                    fs.Write(blockData, 0, bpb);
                } finally {
                    TempBufferManager.ReturnBuffer(blockData);
                }
            }

            /// <summary>
            /// Copies only the inclusive in-block rectangle; offsetX and offsetY can be negative
            /// for the first block column and row of a request.
            /// </summary>
            protected override unsafe void readBlockPartFromBuffer(byte[] buffer, ulong[] dataObj, int stride,
                int offsetX, int offsetY, int bx, int by, int bStartX, int bStartY, int bEndX, int bEndY) {
                fixed (byte* ulbytesPtr = buffer) {
                    ulong* ptr = (ulong*)ulbytesPtr;
                    for (int j = bStartY; j <= bEndY; j++) {
                        for (int i = bStartX; i <= bEndX; i++) {
                            dataObj[i + offsetX + ((j + offsetY) * stride)] = ptr[i + (j << Blocks<ulong>.XSHIFT)];
                        }
                    }
                }
            }

            /// <summary>
            /// Inverse of the read copy, with the same indexing on both sides.
            /// </summary>
            protected override unsafe void writeBlockPartToBuffer(byte[] buffer, ulong[] dataObj, int stride, int offsetX,
                int offsetY, int bx, int by, int bStartX, int bStartY, int bEndX, int bEndY) {
                fixed (byte* ulbytesPtr = buffer) {
                    ulong* ptr = (ulong*)ulbytesPtr;
                    for (int j = bStartY; j <= bEndY; j++) {
                        for (int i = bStartX; i <= bEndX; i++) {
                            ptr[i + (j << Blocks<ulong>.XSHIFT)] = dataObj[i + offsetX + ((j + offsetY) * stride)];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Band of 2-byte signed integers.
        /// </summary>
        public sealed class ShortBandReaderWriter : BaseBandReaderWriter<short> {
            public ShortBandReaderWriter(int idx, FileStream fs, RaLeRasterReaderWriter<short> rasterReader) : base(idx,
                fs, rasterReader) {
            }

            /// <summary>
            /// Reads the slice into a pooled buffer, then copies it byte for byte into the pinned
            /// short array.
            /// </summary>
            protected override unsafe void readBlockFromStream(short[] dataObj) {
                var blockData = TempBufferManager.AcquireBuffer(bpb, false);
                try {
                    fs.ForceRead(blockData, 0, bpb);
                    fixed (void* ptr1 = blockData) {
                        fixed (void* ptr2 = dataObj) {
                            UnsafeDataCopier.CopyBytes(ptr2, ptr1, bpb);
                        }
                    }
                } finally {
                    TempBufferManager.ReturnBuffer(blockData);
                }
            }

            /// <summary>
            /// Copies the pinned short array into a pooled buffer, then writes bpb bytes.
            /// </summary>
            protected override unsafe void writeBlockToStream(short[] dataObj) {
                var blockData = TempBufferManager.AcquireBuffer(bpb, false);
                try {
                    fixed (void* ptr1 = blockData) {
                        fixed (void* ptr2 = dataObj) {
                            UnsafeDataCopier.CopyBytes(ptr1, ptr2, bpb);
                        }
                    }

                    fs.Write(blockData, 0, bpb);
                } finally {
                    TempBufferManager.ReturnBuffer(blockData);
                }
            }

            /// <summary>
            /// Example with a shift of 8: block pixel (3, 2) is short element 515, which is buffer
            /// bytes 1030 to 1031.
            /// </summary>
            protected override unsafe void readBlockPartFromBuffer(byte[] buffer, short[] dataObj, int stride, int offsetX,
                int offsetY, int bx, int by, int bStartX, int bStartY, int bEndX, int bEndY) {
                fixed (byte* sbytesPtr = buffer) {
                    short* ptr = (short*)sbytesPtr;
                    for (int j = bStartY; j <= bEndY; j++) {
                        for (int i = bStartX; i <= bEndX; i++) {
                            dataObj[i + offsetX + ((j + offsetY) * stride)] = ptr[i + (j << Blocks<short>.XSHIFT)];
                        }
                    }
                }
            }

            /// <summary>
            /// Touches only the given rectangle of the buffer.
            /// </summary>
            protected override unsafe void writeBlockPartToBuffer(byte[] buffer, short[] dataObj, int stride, int offsetX,
                int offsetY, int bx, int by, int bStartX, int bStartY, int bEndX, int bEndY) {
                fixed (byte* sbytesPtr = buffer) {
                    short* ptr = (short*)sbytesPtr;
                    for (int j = bStartY; j <= bEndY; j++) {
                        for (int i = bStartX; i <= bEndX; i++) {
                            ptr[i + (j << Blocks<short>.XSHIFT)] = dataObj[i + offsetX + ((j + offsetY) * stride)];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Band of 2-byte unsigned integers, with the same structure as the short variant.
        /// </summary>
        public sealed class UShortBandReaderWriter : BaseBandReaderWriter<ushort> {
            public UShortBandReaderWriter(int idx, FileStream fs, RaLeRasterReaderWriter<ushort> rasterReader) : base(
                idx, fs, rasterReader) {
            }

            /// <summary>
            /// Pooled-buffer read followed by a pinned bpb-byte copy into the ushort array.
            /// </summary>
            protected override unsafe void readBlockFromStream(ushort[] dataObj) {
                var blockData = TempBufferManager.AcquireBuffer(bpb, false);
                try {
                    fs.ForceRead(blockData, 0, bpb);
                    fixed (void* ptr1 = blockData) {
                        fixed (void* ptr2 = dataObj) {
                            UnsafeDataCopier.CopyBytes(ptr2, ptr1, bpb);
                        }
                    }
                } finally {
                    TempBufferManager.ReturnBuffer(blockData);
                }
            }

            /// <summary>
            /// Pinned bpb-byte copy from the ushort array into a pooled buffer, followed by one
            /// write.
            /// </summary>
            protected override unsafe void writeBlockToStream(ushort[] dataObj) {
                var blockData = TempBufferManager.AcquireBuffer(bpb, false);
                try {
                    fixed (void* ptr1 = blockData) {
                        fixed (void* ptr2 = dataObj) {
                            UnsafeDataCopier.CopyBytes(ptr1, ptr2, bpb);
                        }
                    }

                    fs.Write(blockData, 0, bpb);
                } finally {
                    TempBufferManager.ReturnBuffer(blockData);
                }
            }

            /// <summary>
            /// Reinterprets the slice as ushort; with a shift of 8, pixel (3, 2) is buffer bytes
            /// 1030 to 1031.
            /// </summary>
            protected override unsafe void readBlockPartFromBuffer(byte[] buffer, ushort[] dataObj, int stride,
                int offsetX, int offsetY, int bx, int by, int bStartX, int bStartY, int bEndX, int bEndY) {
                fixed (byte* usbytesPtr = buffer) {
                    ushort* ptr = (ushort*)usbytesPtr;
                    for (int j = bStartY; j <= bEndY; j++) {
                        for (int i = bStartX; i <= bEndX; i++) {
                            dataObj[i + offsetX + ((j + offsetY) * stride)] = ptr[i + (j << Blocks<ushort>.XSHIFT)];
                        }
                    }
                }
            }

            /// <summary>
            /// Writes the rectangle into the buffer at the block-local indices the read copy uses.
            /// </summary>
            protected override unsafe void writeBlockPartToBuffer(byte[] buffer, ushort[] dataObj, int stride,
                int offsetX, int offsetY, int bx, int by, int bStartX, int bStartY, int bEndX, int bEndY) {
                fixed (byte* usbytesPtr = buffer) {
                    ushort* ptr = (ushort*)usbytesPtr;
                    for (int j = bStartY; j <= bEndY; j++) {
                        for (int i = bStartX; i <= bEndX; i++) {
                            ptr[i + (j << Blocks<ushort>.XSHIFT)] = dataObj[i + offsetX + ((j + offsetY) * stride)];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The only variant whose pixel array is already a byte[], so the whole-block paths read
        /// and write dataObj directly, with no pooled buffer and no copy.
        /// </summary>
        public sealed class ByteBandReaderWriter : BaseBandReaderWriter<byte> {
            public ByteBandReaderWriter(int idx, FileStream fs, RaLeRasterReaderWriter<byte> rasterReader) : base(idx,
                fs, rasterReader) {
            }

            /// <summary>
            /// dataObj must hold at least bpb bytes for the aligned fast path.
            /// </summary>
            protected override void readBlockFromStream(byte[] dataObj) {
                fs.ForceRead(dataObj, 0, bpb);
            }

            protected override void writeBlockToStream(byte[] dataObj) {
                fs.Write(dataObj, 0, bpb);
            }

            /// <summary>
            /// No cast is needed: the pinned byte pointer indexes pixels directly, one byte each.
            /// </summary>
            protected override unsafe void readBlockPartFromBuffer(byte[] buffer, byte[] dataObj, int stride, int offsetX,
                int offsetY, int bx, int by, int bStartX, int bStartY, int bEndX, int bEndY) {
                fixed (byte* bbytesPtr = buffer) {
                    for (int j = bStartY; j <= bEndY; j++) {
                        for (int i = bStartX; i <= bEndX; i++) {
                            dataObj[i + offsetX + ((j + offsetY) * stride)] = bbytesPtr[i + (j << Blocks<byte>.XSHIFT)];
                        }
                    }
                }
            }

            /// <summary>
            /// Writes only the given rectangle into the slice buffer.
            /// </summary>
            protected override unsafe void writeBlockPartToBuffer(byte[] buffer, byte[] dataObj, int stride, int offsetX,
                int offsetY, int bx, int by, int bStartX, int bStartY, int bEndX, int bEndY) {
                fixed (byte* bbytesPtr = buffer) {
                    for (int j = bStartY; j <= bEndY; j++) {
                        for (int i = bStartX; i <= bEndX; i++) {
                            bbytesPtr[i + (j << Blocks<byte>.XSHIFT)] = dataObj[i + offsetX + ((j + offsetY) * stride)];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each pixel is one byte, but an sbyte[] can't be handed to the stream as a byte[], so
        /// this variant goes through the pooled buffer and a pinned copy like the wider types.
        /// </summary>
        public sealed class SByteBandReaderWriter : BaseBandReaderWriter<sbyte> {
            public SByteBandReaderWriter(int idx, FileStream fs, RaLeRasterReaderWriter<sbyte> rasterReader) : base(idx,
                fs, rasterReader) {
            }

            /// <summary>
            /// Reads bpb bytes into a pooled buffer and copies them into the pinned sbyte array.
            /// </summary>
            protected override unsafe void readBlockFromStream(sbyte[] dataObj) {
                var blockData = TempBufferManager.AcquireBuffer(bpb, false);
                try {
                    fs.ForceRead(blockData, 0, bpb);
                    fixed (void* ptr1 = blockData) {
                        fixed (void* ptr2 = dataObj) {
                            UnsafeDataCopier.CopyBytes(ptr2, ptr1, bpb);
                        }
                    }
                } finally {
                    TempBufferManager.ReturnBuffer(blockData);
                }
            }

            /// <summary>
            /// Copies the pinned sbyte array into a pooled buffer and writes bpb bytes.
            /// </summary>
            protected override unsafe void writeBlockToStream(sbyte[] dataObj) {
                var blockData = TempBufferManager.AcquireBuffer(bpb, false);
                try {
                    fixed (void* ptr1 = blockData) {
                        fixed (void* ptr2 = dataObj) {
                            UnsafeDataCopier.CopyBytes(ptr1, ptr2, bpb);
                        }
                    }

                    fs.Write(blockData, 0, bpb);
                } finally {
                    TempBufferManager.ReturnBuffer(blockData);
                }
            }

            /// <summary>
            /// Reinterpreting as sbyte turns stored byte values 128 to 255 into -128 to -1 in
            /// dataObj.
            /// </summary>
            protected override unsafe void readBlockPartFromBuffer(byte[] buffer, sbyte[] dataObj, int stride, int offsetX,
                int offsetY, int bx, int by, int bStartX, int bStartY, int bEndX, int bEndY) {
                fixed (byte* sbytesPtr = buffer) {
                    sbyte* ptr = (sbyte*)sbytesPtr;
                    for (int j = bStartY; j <= bEndY; j++) {
                        for (int i = bStartX; i <= bEndX; i++) {
                            dataObj[i + offsetX + ((j + offsetY) * stride)] = ptr[i + (j << Blocks<sbyte>.XSHIFT)];
                        }
                    }
                }
            }

            /// <summary>
            /// Mirror of the read copy; negative values are stored as their two's-complement bytes.
            /// </summary>
            protected override unsafe void writeBlockPartToBuffer(byte[] buffer, sbyte[] dataObj, int stride, int offsetX,
                int offsetY, int bx, int by, int bStartX, int bStartY, int bEndX, int bEndY) {
                fixed (byte* sbytesPtr = buffer) {
                    sbyte* ptr = (sbyte*)sbytesPtr;
                    for (int j = bStartY; j <= bEndY; j++) {
                        for (int i = bStartX; i <= bEndX; i++) {
                            ptr[i + (j << Blocks<sbyte>.XSHIFT)] = dataObj[i + offsetX + ((j + offsetY) * stride)];
                        }
                    }
                }
            }
        }
    }
}
