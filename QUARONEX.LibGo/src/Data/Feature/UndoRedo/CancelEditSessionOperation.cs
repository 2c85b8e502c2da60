/*
 * Records the cancellation of a table's edit session as an undo step. It always reports itself as
 * undo-critical, with a resource message, and displays as the table name followed by a label.
 */
namespace QUARONEX.LibGo.Data.Feature.UndoRedo;

public class CancelEditSessionOperation : FeatureUndoRedoOperation
{
  public CancelEditSessionOperation(FeatureTable relatedObj) : base(null, relatedObj) { }

  public override bool IsUndoCritical(out string message)
  {
    message = ResLibGoDataStrings.All_redo_steps_will_be_lost__Continue__;
    return true;
  }

  public override string ToString() => RelatedObj + ": " + ResLibGoDataStrings.Cancel_Edit_Session;
}
