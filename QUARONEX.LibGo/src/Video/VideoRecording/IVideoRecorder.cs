using System;

namespace QUARONEX.LibGo.Video.VideoRecording
{
    /// <summary>
    /// Writes frames of one size to a video file; Close finishes the file.
    /// </summary>
    public interface IVideoRecorder
    {
        /// <summary>
        /// Appends a frame shown from timeStamp for duration (both in milliseconds). data points to
        /// the top row of the frame, rows stride bytes apart, in the recorder's input pixel format.
        /// </summary>
        void AppendNewFrame(long timeStamp, int duration, IntPtr data, int stride);

        void Close();
    }
}
