/*
 * Common base for feature undo/redo records: it holds the row and passes the table to the base
 * operation.
 */
using QUARONEX.LibGo.UndoRedo;

namespace QUARONEX.LibGo.Data.Feature.UndoRedo;

public abstract class FeatureUndoRedoOperation : SimpleUndoRedoOperation
{
  public readonly FeatureRow Feature;

  protected FeatureUndoRedoOperation(FeatureRow feature, FeatureTable relatedObj) : base(relatedObj)
  {
    this.Feature = feature;
  }
}
