namespace QUARONEX.LibGo.Video.VideoRecording
{
    /// <summary>
    /// Writes Windows Media Video 9 (.wmv) through the Media Foundation sink writer; the frame rate
    /// may be fractional.
    /// </summary>
    public class WmvVideoRecorder : MFVideoRecorder
    {
        private WmvVideoRecorder(string fileName, int width, int height, VideoInputPixelFormat pixelFormat, double frameRate, bool vbr, int quality, int bitrate)
            : base(fileName, width, height, pixelFormat, frameRate, vbr, quality, MFVideoFormat_WMV3, bitrate)
        {
        }

        public static WmvVideoRecorder Create(string fileName, int width, int height, VideoInputPixelFormat pixelFormat, double frameRate, bool vbr, int quality, int bitrate = 0)
        {
            return new WmvVideoRecorder(fileName, width, height, pixelFormat, frameRate, vbr, quality, bitrate);
        }
    }
}
