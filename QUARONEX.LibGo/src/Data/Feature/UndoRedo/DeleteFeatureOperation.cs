/*
 * Undo/redo record for deleting a feature row; its label reads the row's text at the time ToString
 * is called.
 */
namespace QUARONEX.LibGo.Data.Feature.UndoRedo;

public class DeleteFeatureOperation : FeatureUndoRedoOperation
{
  public DeleteFeatureOperation(FeatureTable relatedObj, FeatureRow deleteFeature) : base(deleteFeature, relatedObj)
  {
  }

  public override string ToString()
  {
    return RelatedObj?.ToString() + ": " + ResLibGoStrings.Delete_Feature + ": " + Feature;
  }
}
