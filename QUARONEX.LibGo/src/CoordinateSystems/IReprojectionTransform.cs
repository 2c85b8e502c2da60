namespace QUARONEX.LibGo.CoordinateSystems;

/// <summary>
/// A transform between two spatial references, in 2D and 3D; the registered IReprojectionFactory creates them.
/// </summary>
public interface IReprojectionTransform : ICoordTransform, ICoordTransform3D, ICoordTransformBase, IDisposable
{
}
