/*
 * Records frames to a video file through a Media Foundation sink writer driven by direct COM
 * vtable calls. The constructor starts Media Foundation, creates the writer, describes the encoded
 * output and the RGB32 input, optionally attaches quality-mode encoder settings, and starts
 * writing. AppendNewFrame then copies each frame into a fresh buffer inside a timed sample and
 * hands it to the writer, and Close ends the file. The writer pointer and the started Media
 * Foundation are the shared state: a successful start is balanced by one shutdown, either in the
 * constructor's failure path or in Close.
 */
using System;
using System.Runtime.InteropServices;

namespace QUARONEX.LibGo.Video.VideoRecording
{
    /// <summary>
    /// Writes H.264 video through the Media Foundation sink writer, in the container the file's
    /// extension names (.mp4). Frames are handed over as RGB32, top row first; the sink writer
    /// converts them for the encoder. With vbr the encoder keeps the quality (0..100), else it
    /// keeps the given bit rate (bit/s), or without one a bit rate that grows with size, frame rate
    /// and quality.
    /// </summary>
    public unsafe class MFVideoRecorder : IVideoRecorder
    {
        /// <summary>
        /// Attribute keys and type values set on the media types and encoder attributes; the two
        /// protected subtypes let derived classes pick the output codec.
        /// </summary>
        private static readonly Guid MF_MT_MAJOR_TYPE = new("48eba18e-f8c9-4687-bf11-0a74c9f96a8f");
        private static readonly Guid MF_MT_SUBTYPE = new("f7e34c9a-42e8-4714-b74b-cb29d72c35e5");
        private static readonly Guid MF_MT_AVG_BITRATE = new("20332624-fb0d-4d9e-bd0d-cbf6786c102e");
        private static readonly Guid MF_MT_INTERLACE_MODE = new("e2724bb8-e676-4806-b4b2-a8d6efb44ccd");
        private static readonly Guid MF_MT_FRAME_SIZE = new("1652c33d-d6b2-4012-b834-72030849a37d");
        private static readonly Guid MF_MT_FRAME_RATE = new("c459a2e8-3d2c-4e44-b132-fee5156c7bb0");
        private static readonly Guid MF_MT_PIXEL_ASPECT_RATIO = new("c6376a1e-8d0a-4027-be45-6d9a0ad39bb6");
        private static readonly Guid MF_MT_DEFAULT_STRIDE = new("644b4e48-1e02-4516-b0eb-c01ca9d49ac6");
        private static readonly Guid CODECAPI_AVEncCommonRateControlMode = new("1c0608e9-370c-4710-8a58-cb6181c42423");
        private static readonly Guid CODECAPI_AVEncCommonQuality = new("fcbf57a3-7ea5-4b0c-9644-69b40c39c391");
        private static readonly Guid MFMediaType_Video = new("73646976-0000-0010-8000-00aa00389b71");
        private static readonly Guid MFVideoFormat_RGB32 = new("00000016-0000-0010-8000-00aa00389b71");
        protected static readonly Guid MFVideoFormat_H264 = new("34363248-0000-0010-8000-00aa00389b71");
        protected static readonly Guid MFVideoFormat_WMV3 = new("33564d57-0000-0010-8000-00aa00389b71");

        private const uint MF_VERSION = 0x20070;
        private const uint MFVideoInterlace_Progressive = 2;
        private const uint eAVEncCommonRateControlMode_Quality = 3;

        private readonly int width;
        private readonly int height;
        /// <summary>
        /// Owned reference to the sink writer; it is zero once released, which is how Close knows
        /// it already ran.
        /// </summary>
        private IntPtr sinkWriter;
        /// <summary>
        /// Stream index the writer returned when given the output type; the input type and every
        /// sample go to this stream.
        /// </summary>
        private uint streamIndex;

        public MFVideoRecorder(string fileName, int width, int height, VideoInputPixelFormat pixelFormat, int frameRate, bool vbr, int quality, int bitrate = 0)
            : this(fileName, width, height, pixelFormat, frameRate, vbr, quality, MFVideoFormat_H264, bitrate)
        {
        }

        protected MFVideoRecorder(string fileName, int width, int height, VideoInputPixelFormat pixelFormat, double frameRate, bool vbr, int quality, Guid outputSubtype, int bitrate = 0)
        {
            this.width = width;
            this.height = height;
            // Called before the try, so a failed start throws without a matching shutdown.
            check(MFStartup(MF_VERSION, 0));
            IntPtr outputType = IntPtr.Zero, inputType = IntPtr.Zero, encoding = IntPtr.Zero;
            try
            {
                check(MFCreateSinkWriterFromURL(fileName, IntPtr.Zero, IntPtr.Zero, out sinkWriter));
                // Frame size packs width into the high 32 bits and height into the low ones:
                // 640x480 becomes (640 << 32) | 480.
                ulong size = ((ulong)(uint)width << 32) | (uint)height;
                // Frame rate as a ratio over 1000, so fractional rates survive: 29.97 gives
                // 29970/1000, and a rate rounding to 0 becomes 1/1000.
                ulong rate = ((ulong)Math.Max(1, (uint)Math.Round(frameRate * 1000)) << 32) | 1000;

                check(MFCreateMediaType(out outputType));
                setGuid(outputType, MF_MT_MAJOR_TYPE, MFMediaType_Video);
                setGuid(outputType, MF_MT_SUBTYPE, outputSubtype);
                // An explicit bit rate wins; otherwise 0.25 bit per pixel per frame scaled by
                // quality, at least 100000: 1920x1080 at 30 fps with quality 50 gives 7776000
                // bit/s.
                setUInt32(outputType, MF_MT_AVG_BITRATE, bitrate > 0 ? (uint)bitrate : (uint)Math.Max(100000, width * (double)height * frameRate * 0.25 * Math.Clamp(quality, 1, 100) / 100));
                setUInt32(outputType, MF_MT_INTERLACE_MODE, MFVideoInterlace_Progressive);
                setUInt64(outputType, MF_MT_FRAME_SIZE, size);
                setUInt64(outputType, MF_MT_FRAME_RATE, rate);
                setUInt64(outputType, MF_MT_PIXEL_ASPECT_RATIO, (1UL << 32) | 1);
                uint index;
                // The output type goes to the writer first, and the index it hands back is used by
                // all later calls.
                check(((delegate* unmanaged[Stdcall]<IntPtr, IntPtr, uint*, int>)slot(sinkWriter, 3))(sinkWriter, outputType, &index));
                streamIndex = index;

                check(MFCreateMediaType(out inputType));
                setGuid(inputType, MF_MT_MAJOR_TYPE, MFMediaType_Video);
                setGuid(inputType, MF_MT_SUBTYPE, MFVideoFormat_RGB32);
                setUInt32(inputType, MF_MT_INTERLACE_MODE, MFVideoInterlace_Progressive);
                // Input rows are tightly packed 4-byte pixels, matching the buffers AppendNewFrame
                // fills; a positive stride means top row first.
                setUInt32(inputType, MF_MT_DEFAULT_STRIDE, (uint)(width * 4));
                setUInt64(inputType, MF_MT_FRAME_SIZE, size);
                setUInt64(inputType, MF_MT_FRAME_RATE, rate);
                setUInt64(inputType, MF_MT_PIXEL_ASPECT_RATIO, (1UL << 32) | 1);
                // Without vbr, encoding stays zero and the input type is passed with no encoder
                // attributes.
                if (vbr)
                {
                    check(MFCreateAttributes(out encoding, 2));
                    setUInt32(encoding, CODECAPI_AVEncCommonRateControlMode, eAVEncCommonRateControlMode_Quality);
                    setUInt32(encoding, CODECAPI_AVEncCommonQuality, (uint)Math.Clamp(quality, 0, 100));
                }
                // Input type and encoder attributes are set for the same stream, then the writer
                // is started; frames may be appended only after both.
                check(((delegate* unmanaged[Stdcall]<IntPtr, uint, IntPtr, IntPtr, int>)slot(sinkWriter, 4))(sinkWriter, streamIndex, inputType, encoding));
                check(((delegate* unmanaged[Stdcall]<IntPtr, int>)slot(sinkWriter, 5))(sinkWriter));
            }
            catch
            {
                // On failure, the writer is dropped and MFStartup balanced here, since Close never
                // runs for an object whose construction threw.
                release(ref sinkWriter);
                MFShutdown();
                throw;
            }
            finally
            {
                release(ref outputType);
                release(ref inputType);
                release(ref encoding);
            }
        }

        public void AppendNewFrame(long timeStamp, int duration, IntPtr data, int stride)
        {
            // Each frame gets a new buffer and sample, sized for tightly packed 4-byte rows as the
            // input type's stride states.
            int rowLength = width * 4;
            IntPtr buffer = IntPtr.Zero, sample = IntPtr.Zero;
            try
            {
                check(MFCreateMemoryBuffer((uint)(rowLength * height), out buffer));
                byte* target;
                // The first buffer call hands back a pointer to its memory, which is written only
                // between it and the next call.
                check(((delegate* unmanaged[Stdcall]<IntPtr, byte**, uint*, uint*, int>)slot(buffer, 3))(buffer, &target, null, null));
                // Copies height rows of rowLength bytes from the caller's stride into packed rows,
                // dropping any row padding and keeping top row first.
                check(MFCopyImage((IntPtr)target, rowLength, data, stride, (uint)rowLength, (uint)height));
                check(((delegate* unmanaged[Stdcall]<IntPtr, int>)slot(buffer, 4))(buffer));
                // The buffer's valid length is then set to the full frame, so the writer sees all
                // the copied data.
                check(((delegate* unmanaged[Stdcall]<IntPtr, uint, int>)slot(buffer, 6))(buffer, (uint)(rowLength * height)));

                // Media Foundation counts time in 100 ns units.
                check(MFCreateSample(out sample));
                check(((delegate* unmanaged[Stdcall]<IntPtr, IntPtr, int>)slot(sample, 42))(sample, buffer));
                // Times arrive in milliseconds: a timeStamp of 40 becomes 400000 units, and the
                // duration is widened to long before multiplying.
                check(((delegate* unmanaged[Stdcall]<IntPtr, long, int>)slot(sample, 36))(sample, timeStamp * 10000));
                check(((delegate* unmanaged[Stdcall]<IntPtr, long, int>)slot(sample, 38))(sample, duration * 10000L));
                check(((delegate* unmanaged[Stdcall]<IntPtr, uint, IntPtr, int>)slot(sinkWriter, 6))(sinkWriter, streamIndex, sample));
            }
            finally
            {
                // This method holds one reference to the sample and one to the buffer from their
                // create calls, so both are released whether writing succeeded or not.
                release(ref sample);
                release(ref buffer);
            }
        }

        /// <summary>
        /// Finishes the file and releases the writer; a second call does nothing.
        /// </summary>
        public void Close()
        {
            if (sinkWriter == IntPtr.Zero)
                return;
            try
            {
                // Finishes the file; even if this throws, the writer is released and Media
                // Foundation shut down.
                check(((delegate* unmanaged[Stdcall]<IntPtr, int>)slot(sinkWriter, 11))(sinkWriter));
            }
            finally
            {
                release(ref sinkWriter);
                MFShutdown();
            }
        }

        /// <summary>
        /// Reads the vtable pointer at the start of a COM object and returns the function pointer
        /// at index; entries 0 to 2 are the IUnknown methods.
        /// </summary>
        private static void* slot(IntPtr comObject, int index) => (*(void***)comObject)[index];

        /// <summary>
        /// Negative HRESULTs are failures and become exceptions; success codes, including positive
        /// ones, pass.
        /// </summary>
        private static void check(int hr)
        {
            if (hr < 0)
                Marshal.ThrowExceptionForHR(hr);
        }

        /// <summary>
        /// Zeroes the pointer after releasing, so a second release of the same field does nothing.
        /// </summary>
        private static void release(ref IntPtr comObject)
        {
            if (comObject != IntPtr.Zero)
                Marshal.Release(comObject);
            comObject = IntPtr.Zero;
        }

        // IMFAttributes::SetUINT32, SetUINT64 and SetGUID
        private static void setUInt32(IntPtr attributes, Guid key, uint value) =>
            check(((delegate* unmanaged[Stdcall]<IntPtr, Guid*, uint, int>)slot(attributes, 21))(attributes, &key, value));

        private static void setUInt64(IntPtr attributes, Guid key, ulong value) =>
            check(((delegate* unmanaged[Stdcall]<IntPtr, Guid*, ulong, int>)slot(attributes, 22))(attributes, &key, value));

        private static void setGuid(IntPtr attributes, Guid key, Guid value) =>
            check(((delegate* unmanaged[Stdcall]<IntPtr, Guid*, Guid*, int>)slot(attributes, 24))(attributes, &key, &value));

        [DllImport("mfplat.dll")]
        private static extern int MFStartup(uint version, uint flags);

        [DllImport("mfplat.dll")]
        private static extern int MFShutdown();

        [DllImport("mfplat.dll")]
        private static extern int MFCreateMediaType(out IntPtr mediaType);

        [DllImport("mfplat.dll")]
        private static extern int MFCreateAttributes(out IntPtr attributes, uint initialSize);

        [DllImport("mfplat.dll")]
        private static extern int MFCreateMemoryBuffer(uint maxLength, out IntPtr buffer);

        [DllImport("mfplat.dll")]
        private static extern int MFCreateSample(out IntPtr sample);

        [DllImport("mfplat.dll")]
        private static extern int MFCopyImage(IntPtr dest, int destStride, IntPtr src, int srcStride, uint widthInBytes, uint lines);

        [DllImport("mfreadwrite.dll", CharSet = CharSet.Unicode)]
        private static extern int MFCreateSinkWriterFromURL(string outputUrl, IntPtr byteStream, IntPtr attributes, out IntPtr sinkWriter);
    }
}
