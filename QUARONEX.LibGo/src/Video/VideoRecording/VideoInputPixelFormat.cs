namespace QUARONEX.LibGo.Video.VideoRecording
{
    /// <summary>
    /// The layout of the frames handed to a recorder.
    /// </summary>
    public enum VideoInputPixelFormat
    {
        /// <summary>32 bits per pixel, blue, green, red, alpha in byte order.</summary>
        Format32bppArgb
    }
}
