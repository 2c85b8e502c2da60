namespace QUARONEX.LibViewer.View3D.Helpers.Rendering
{
    /// <summary>
    /// Which pass a view is drawing: the normal pass, the highlight of the selected objects, or
    /// the sorted transparent objects after both.
    /// </summary>
    public enum ObjectDrawMode
    {
        Normal,
        Selected,
        Transparent,
    }
}
