using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace QUARONEX.LibGo.Video.VideoRecording
{
    /// <summary>
    /// Writes an animated GIF: each frame is encoded by the GDI+ GIF encoder (256 colours) and its
    /// image block is copied into one GIF89a stream with the frame's colour table as local table
    /// and its duration as delay.
    /// </summary>
    public class GifWriter : IVideoRecorder
    {
        private readonly FileStream stream;
        private readonly int width;
        private readonly int height;
        private readonly PixelFormat pixelFormat;
        private readonly int defaultDelay;
        private readonly int repeat;
        private bool headerWritten;

        /// <summary>
        /// defaultDelay (milliseconds) is used for frames appended without a duration; repeat is
        /// the number of loops, 0 for endless.
        /// </summary>
        public GifWriter(string fileName, int width, int height, PixelFormat pixelFormat, int defaultDelay, int repeat)
        {
            this.width = width;
            this.height = height;
            this.pixelFormat = pixelFormat;
            this.defaultDelay = defaultDelay;
            this.repeat = repeat;
            stream = File.Create(fileName);
        }

        public void AppendNewFrame(long timeStamp, int duration, IntPtr data, int stride)
        {
            byte[] gif;
            // The frame is reduced to 8-bit indexed colour first: GDI+ on Windows does so itself, Wine's GIF encoder
            // writes an image without data for any other pixel format.
            using (Bitmap frame = new Bitmap(width, height, stride, pixelFormat, data))
            using (Bitmap indexed = frame.Clone(new Rectangle(0, 0, width, height), PixelFormat.Format8bppIndexed))
            using (MemoryStream ms = new MemoryStream())
            {
                indexed.Save(ms, ImageFormat.Gif);
                gif = ms.ToArray();
            }
            int flags = gif[10];
            int colorTableLength = (flags & 0x80) != 0 ? 3 * (2 << (flags & 7)) : 0;
            if (!headerWritten)
            {
                // Header and screen descriptor of the first frame, without its global colour table.
                stream.Write(Encoding.ASCII.GetBytes("GIF89a"));
                stream.Write(new[] { (byte)width, (byte)(width >> 8), (byte)height, (byte)(height >> 8), (byte)0, gif[11], gif[12] });
                stream.Write(new byte[] { 0x21, 0xFF, 11 });
                stream.Write(Encoding.ASCII.GetBytes("NETSCAPE2.0"));
                stream.Write(new byte[] { 3, 1, (byte)repeat, (byte)(repeat >> 8), 0 });
                headerWritten = true;
            }
            int delay = (duration > 0 ? duration : defaultDelay) / 10;
            stream.Write(new byte[] { 0x21, 0xF9, 4, 0x04, (byte)delay, (byte)(delay >> 8), 0, 0 });

            int pos = 13 + colorTableLength;
            while (pos < gif.Length && gif[pos] == 0x21)
            {
                // Extensions of the single frame (e.g. its own control extension) are left out.
                pos += 2;
                while (gif[pos] != 0)
                    pos += gif[pos] + 1;
                pos++;
            }
            if (pos >= gif.Length || gif[pos] != 0x2C)
                throw new InvalidDataException("The GIF encoder wrote no image.");
            byte[] descriptor = new byte[10];
            Array.Copy(gif, pos, descriptor, 0, 10);
            pos += 10;
            if ((descriptor[9] & 0x80) == 0)
            {
                descriptor[9] = (byte)(0x80 | (flags & 7));
                stream.Write(descriptor);
                stream.Write(gif, 13, colorTableLength);
            }
            else
            {
                stream.Write(descriptor);
            }
            // Own local colour table (if any), LZW code size and data sub-blocks up to the terminator.
            int start = pos;
            if ((gif[start - 1] & 0x80) != 0)
                pos += 3 * (2 << (gif[start - 1] & 7));
            pos++;
            while (gif[pos] != 0)
                pos += gif[pos] + 1;
            pos++;
            stream.Write(gif, start, pos - start);
        }

        public void Close()
        {
            stream.WriteByte(0x3B);
            stream.Dispose();
        }
    }
}
