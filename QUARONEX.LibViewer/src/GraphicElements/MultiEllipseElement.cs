using QUARONEX.LibGo.CoordinateSystems;

namespace QUARONEX.LibViewer.GraphicElements;

public partial class MultiEllipseElement
{
    /// <summary>
    /// Reprojects the center as the other elements do; skipped when the references are equal or no
    /// transform exists. A failed transform drops the center, so nothing is drawn.
    /// </summary>
    public override void OnSpatRefChanged(ISpatRef oldSpatRef, ISpatRef newSpatRef)
    {
        if (Center != null && !SpatRefHelpers.IsEqualOrCannotTransform(oldSpatRef, newSpatRef))
        {
            using var t = SpatRefHelpers.GetReprojectionTransform(oldSpatRef, newSpatRef);
            try
            {
                Center = Center.CreateTransformedPoint(t);
            }
            catch
            {
                Center = null;
            }
        }
    }
}
