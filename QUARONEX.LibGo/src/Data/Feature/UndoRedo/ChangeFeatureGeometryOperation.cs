/*
 * Undo/redo record for a geometry change of a feature row, holding a geometry and a last-update
 * value.
 */
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Feature.UndoRedo;

public class ChangeFeatureGeometryOperation : FeatureUndoRedoOperation
{
  public readonly DGeometry Geometry;
  public readonly object LastUpdateValue;

  public ChangeFeatureGeometryOperation(FeatureRow feature, DGeometry geometry, object lastUpdateValue, FeatureTable relatedObj) : base(feature, relatedObj)
  {
    Geometry = geometry;
    LastUpdateValue = lastUpdateValue;
  }

  /// <summary>
  /// The label is the table, the action text and the row's current text.
  /// </summary>
  public override string ToString()
  {
    return RelatedObj?.ToString() + ": " + ResLibGoStrings.Change_Geometry_of_Feature + ": " + Feature;
  }
}
