/*
 * Builds the AVI file in one forward pass. The constructor writes the RIFF header and the header
 * list with main and stream headers, opens the movie list, and records where the placeholder sizes
 * and counts sit. Each AppendNewFrame writes one chunk and remembers its offset and size. Close
 * appends the index and seeks back to fill the placeholders, so a file that is never closed keeps
 * zeros there.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace QUARONEX.LibGo.Video.VideoRecording
{
    /// <summary>
    /// Writes an AVI file with one video stream at a constant frame rate: each appended frame is
    /// one frame of the file, either compressed as Motion JPEG (GDI+ JPEG encoder) or as an
    /// uncompressed 32-bit bitmap. The headers' sizes and frame counts are filled in by Close.
    /// </summary>
    public class AviWriter : IVideoRecorder
    {
        private const int AVIF_HASINDEX = 0x10;
        /// <summary>
        /// Index entry flag; every frame is marked as a key frame, as no JPEG or raw frame depends
        /// on another.
        /// </summary>
        private const int AVIIF_KEYFRAME = 0x10;

        private readonly FileStream stream;
        private readonly BinaryWriter writer;
        private readonly int width;
        private readonly int height;
        private readonly bool compress;
        private readonly string chunkId;
        /// <summary>
        /// One entry per appended frame: offset of its chunk header counted from the "movi" id, and
        /// its unpadded data length.
        /// </summary>
        private readonly List<(int offset, int size)> index = new();
        /// <summary>
        /// Positions of placeholder zeros that Close overwrites; moviStart is where the "movi" id
        /// sits, the base for index offsets and for the movie list size.
        /// </summary>
        private readonly long totalFramesPosition, lengthPosition, moviSizePosition, moviStart;

        public AviWriter(string fileName, int width, int height, int frameRate, bool compress)
        {
            this.width = width;
            this.height = height;
            this.compress = compress;
            chunkId = compress ? "00dc" : "00db";
            stream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
            writer = new BinaryWriter(stream, Encoding.ASCII);

            // Close patches this size with the file length minus the 8 bytes of the id and size.
            writeFourCC("RIFF");
            writer.Write(0);
            writeFourCC("AVI ");
            writeFourCC("LIST");
            // Header list size: 4 for "hdrl", avih 8+56, strl list header 12, strh 8+56, strf
            // 8+40, which is 192 in total.
            writer.Write(4 + 8 + 56 + 12 + 8 + 56 + 8 + 40);
            writeFourCC("hdrl");

            writeFourCC("avih");
            writer.Write(56);
            // Microseconds per frame: 25 fps gives 40000, and a frame rate of 0 or less is treated
            // as 1.
            writer.Write(1000000 / Math.Max(1, frameRate));
            writer.Write(0);
            writer.Write(0);
            writer.Write(AVIF_HASINDEX);
            totalFramesPosition = stream.Position;
            writer.Write(0);
            writer.Write(0);
            writer.Write(1);
            writer.Write(width * height * 4);
            writer.Write(width);
            writer.Write(height);
            writer.Write(new byte[16]);

            writeFourCC("LIST");
            writer.Write(4 + 8 + 56 + 8 + 40);
            writeFourCC("strl");
            writeFourCC("strh");
            writer.Write(56);
            writeFourCC("vids");
            if (compress)
                writeFourCC("MJPG");
            else
                writer.Write(0);
            writer.Write(0);
            writer.Write((short)0);
            writer.Write((short)0);
            writer.Write(0);
            writer.Write(1);
            writer.Write(Math.Max(1, frameRate));
            writer.Write(0);
            lengthPosition = stream.Position;
            writer.Write(0);
            writer.Write(width * height * 4);
            writer.Write(-1);
            writer.Write(0);
            writer.Write((short)0);
            writer.Write((short)0);
            writer.Write((short)width);
            writer.Write((short)height);

            // Bitmap format header; a positive height marks bottom-up rows, which is why raw
            // frames are flipped when appended.
            writeFourCC("strf");
            writer.Write(40);
            writer.Write(40);
            writer.Write(width);
            writer.Write(height);
            writer.Write((short)1);
            writer.Write((short)(compress ? 24 : 32));
            if (compress)
                writeFourCC("MJPG");
            else
                writer.Write(0);
            writer.Write(compress ? width * height * 3 : width * height * 4);
            writer.Write(new byte[16]);

            writeFourCC("LIST");
            moviSizePosition = stream.Position;
            writer.Write(0);
            moviStart = stream.Position;
            writeFourCC("movi");
        }

        /// <summary>
        /// Appends one frame; timeStamp and duration are not needed, as every frame lasts one
        /// frame period of the file.
        /// </summary>
        public unsafe void AppendNewFrame(long timeStamp, int duration, IntPtr data, int stride)
        {
            byte[] frame;
            if (compress)
            {
                // Wraps the caller's memory as a 32-bit ARGB bitmap with its stride; the memory
                // must stay valid until Save returns.
                using var bitmap = new Bitmap(width, height, stride, PixelFormat.Format32bppArgb, data);
                using var jpeg = new MemoryStream();
                bitmap.Save(jpeg, ImageFormat.Jpeg);
                frame = jpeg.ToArray();
            }
            else
            {
                // Uncompressed bitmaps are stored bottom row first.
                int rowLength = width * 4;
                frame = new byte[rowLength * height];
                // Rows are copied tightly without the source's padding and in reverse order: with
                // height 480, source row 0 lands in frame row 479. The long cast keeps y * stride
                // from overflowing int.
                for (int y = 0; y < height; y++)
                    new ReadOnlySpan<byte>((byte*)data + (long)y * stride, rowLength).CopyTo(frame.AsSpan((height - 1 - y) * rowLength, rowLength));
            }
            // Offset is taken before the chunk header is written, so the first frame gets 4, right
            // after the "movi" id.
            index.Add(((int)(stream.Position - moviStart), frame.Length));
            writeFourCC(chunkId);
            writer.Write(frame.Length);
            writer.Write(frame);
            // RIFF chunks start on even offsets, so an odd-length frame gets one pad byte that its
            // size field and index entry leave out.
            if ((frame.Length & 1) != 0)
                writer.Write((byte)0);
        }

        /// <summary>
        /// Writes the index and the sizes and closes the file; a second call does nothing.
        /// </summary>
        public void Close()
        {
            // Disposing the writer also closes the stream, so CanWrite turns false and a second
            // call returns here.
            if (!stream.CanWrite)
                return;
            long moviEnd = stream.Position;
            writeFourCC("idx1");
            writer.Write(index.Count * 16);
            foreach (var (offset, size) in index)
            {
                writeFourCC(chunkId);
                writer.Write(AVIIF_KEYFRAME);
                writer.Write(offset);
                writer.Write(size);
            }
            long end = stream.Position;
            patch(4, (int)(end - 8));
            patch(moviSizePosition, (int)(moviEnd - moviStart));
            patch(totalFramesPosition, index.Count);
            patch(lengthPosition, index.Count);
            writer.Dispose();
        }

        /// <summary>
        /// Overwrites a 4-byte little-endian value at position, leaving the stream just after it.
        /// </summary>
        private void patch(long position, int value)
        {
            stream.Position = position;
            writer.Write(value);
        }

        /// <summary>
        /// Writes the id's raw ASCII bytes with no length prefix, unlike
        /// BinaryWriter.Write(string); the layout needs ids of exactly four characters.
        /// </summary>
        private void writeFourCC(string fourCC) => writer.Write(Encoding.ASCII.GetBytes(fourCC));
    }
}
