using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Helpers;

/// <summary>
/// The point pairs and fit type a georeferencing form edits; builds the layer's transformation
/// from them. Entered from-points are in the layer's own coordinates (raster pixels or the
/// features' source system), to-points in map coordinates.
/// </summary>
public class CustomTransformationSettings {
    public readonly List<DVector2> EnteredFromPoints = [];
    public readonly List<DVector2> EnteredToPoints = [];
    public PointCoordTansformType PointCoordTansformType = PointCoordTansformType.Automatic;

    private CustomTransformation? transformation;

    /// <summary>
    /// Takes the pairs and type of a transformation, its target points in spatRef.
    /// </summary>
    public void Load(ISpatRef spatRef, CustomTransformation? customTransformation) {
        Clear();
        if (customTransformation != null) {
            customTransformation = customTransformation.CreateCustomTransformationWithTransformedToPoints(spatRef);
            if (customTransformation.EnteredFromPoints != null && customTransformation.EnteredToPoints != null) {
                EnteredFromPoints.AddRange(customTransformation.EnteredFromPoints);
                EnteredToPoints.AddRange(customTransformation.EnteredToPoints);
            }
            PointCoordTansformType = customTransformation.PointCoordTansformType;
        }
        Changed();
    }

    public void Clear() {
        EnteredFromPoints.Clear();
        EnteredToPoints.Clear();
        Changed();
    }

    /// <summary>
    /// The pairs or the type were edited: the next GetTransformation builds anew.
    /// </summary>
    public void Changed() {
        transformation = null;
    }

    /// <summary>
    /// Raster pixels to the map of the layer; null without points.
    /// </summary>
    public CustomTransformation? GetTransformation(RasterLayer layer) {
        return transformation ??= create(false, layer.Main.SpatialReference);
    }

    /// <summary>
    /// Feature source coordinates to the target system of transToDest; null without points.
    /// </summary>
    public CustomTransformation? GetTransformation(ICoordTransform transToDest) {
        return transformation ??= create(true, transToDest?.TargetSpatRef);
    }

    private CustomTransformation? create(bool preferForward, ISpatRef spatRef) {
        if (EnteredFromPoints.Count == 0) return null;
        DVector2[] from = EnteredFromPoints.ToArray(), to = EnteredToPoints.ToArray();
        return new CustomTransformation(from, to, from, to, preferForward, spatRef, PointCoordTansformType);
    }
}
