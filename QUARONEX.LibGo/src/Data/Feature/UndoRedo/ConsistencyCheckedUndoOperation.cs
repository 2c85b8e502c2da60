/*
 * Undo/redo step that sets a feature table's consistency-checked flag to a stored value. When that
 * changes the flag, it records the opposite value as a new undo step, so repeated steps toggle the
 * flag back and forth.
 */
using QUARONEX.LibGo.UndoRedo;

namespace QUARONEX.LibGo.Data.Feature.UndoRedo;

public class ConsistencyCheckedUndoOperation : IUndoRedoOperation
{
  private FeatureTable featureTable;
  private bool consistencyChecked;

  public ConsistencyCheckedUndoOperation(FeatureTable featureTable, bool consistencyChecked)
  {
    this.featureTable = featureTable;
    this.consistencyChecked = consistencyChecked;
  }

  public virtual bool IsUndoCritical(out string message)
  {
    message = null;
    return false;
  }

  public bool PerformChange()
  {
    // Without an edit constraint or an undo manager, or when the flag already matches, nothing
    // changes and no step is added; the method still returns true.
    if (featureTable.FeatureEditConstraint != null && featureTable.UndoRedoManager != null && featureTable.FeatureEditConstraint.ConsistencyChecked != consistencyChecked)
    {
      featureTable.FeatureEditConstraint.ConsistencyChecked = consistencyChecked;
      featureTable.UndoRedoManager.AddUndo(new ConsistencyCheckedUndoOperation(featureTable, !consistencyChecked));
    }
    return true;
  }

  public bool RemoveFor(ICanUndoRedo relatedObj)
  {
    return featureTable == relatedObj;
  }
  
  public override string ToString()
  {
    return ResLibGoDataStrings.FeatureEditConstraint + " " + ResLibGoDataStrings.Check;
  }
}
