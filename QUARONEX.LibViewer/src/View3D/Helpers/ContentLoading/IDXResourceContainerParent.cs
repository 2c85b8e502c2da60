using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.View3D.Helpers.ContentLoading;

/// <summary>
/// A layer whose sub layers may hold streamed resources.
/// </summary>
public interface IDXResourceContainerParent
{
    IList<BaseLayer> SubNodes { get; }
}
