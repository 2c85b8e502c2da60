namespace QUARONEX.LibViewer.View3D
{
    /// <summary>
    /// Video recording of an animation in the 3D viewer.
    /// </summary>
    public static class VideoRecording
    {
        /// <summary>The container and encoder a video is written with.</summary>
        public enum VideoFormat
        {
            MP4,
            AVI,
            /// <summary>Windows Media (.wmv).</summary>
            WMF,
        }
    }
}
