namespace QUARONEX.LibViewer.View3D.Helpers.HeightReading
{
    /// <summary>
    /// Reads terrain heights at world positions; false where the surface has no height there.
    /// </summary>
    public interface IHeightReader : IDisposable
    {
        bool getWorldHeight(double worldX, double worldY, out float height);
    }
}
