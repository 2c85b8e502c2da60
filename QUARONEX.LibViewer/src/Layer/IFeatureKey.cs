namespace QUARONEX.LibViewer.Layer;

/// <summary>
/// Identifies one feature of a layer, whatever the layer's own key type is.
/// </summary>
public interface IFeatureKey
{
}
