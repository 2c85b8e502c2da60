/*
 * Undo/redo record for one attribute change of a feature row, holding the column, a field value
 * and a last-update value.
 */
using System.Data;

namespace QUARONEX.LibGo.Data.Feature.UndoRedo;

public class ChangeFeatureAttributeOperation : FeatureUndoRedoOperation
{
  public readonly DataColumn Column;
  public readonly object FieldValue;
  public readonly object LastUpdateValue;

  public ChangeFeatureAttributeOperation(FeatureRow feature, DataColumn column, object fieldValue, object lastUpdateValue, FeatureTable relatedObj) : base(feature, relatedObj)
  {
    Column = column;
    FieldValue = fieldValue;
    LastUpdateValue = lastUpdateValue;
  }

  /// <summary>
  /// With no related table, the label starts at the colon.
  /// </summary>
  public override string ToString()
  {
    return RelatedObj?.ToString() + ": " + ResLibGoStrings.Change_Fieldvalue_of_Feature + ": " + Feature;
  }
}
