namespace QUARONEX.LibGo.Data.Raster.Algorithms;

/// <summary>
/// The computation settings of one <see cref="ViewshedQuality" /> (see ViewShed.ViewshedQualities):
/// how finely the rays are sampled per DEM cell and per turn, and how many pixels one ray segment
/// covers.
/// </summary>
public readonly struct ViewshedQualitySetting
{
    /// <summary>
    /// Samples per DEM cell along a ray, and rays per degree around the observer.
    /// </summary>
    public readonly float Oversampling;

    /// <summary>
    /// Pixels one ray segment covers.
    /// </summary>
    public readonly int SegmentPixelCount;

    /// <summary>
    /// The third factor of the quality table (1.7 to 3, growing with the quality); no code here
    /// reads it.
    /// </summary>
    public readonly float DetailFactor;

    public ViewshedQualitySetting(float oversampling, int segmentPixelCount, float detailFactor)
    {
        Oversampling = oversampling;
        SegmentPixelCount = segmentPixelCount;
        DetailFactor = detailFactor;
    }
}
