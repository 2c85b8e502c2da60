using QUARONEX.LibViewer.View3D.Enums;

namespace QUARONEX.LibViewer.View3D.Helpers.Rendering;

/// <summary>
/// A saved view: the cameras of the four viewports (X, Y, Z, 3D) and the viewport layout.
/// </summary>
public sealed class ViewParams
{
    public readonly ViewSettingsData[] viewData;
    public readonly ViewportMode viewportMode;

    public ViewParams(ViewSettingsData[] viewData, ViewportMode viewportMode)
    {
        this.viewData = viewData;
        this.viewportMode = viewportMode;
    }
}
