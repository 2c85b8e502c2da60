/*
 * Undo/redo record for creating a feature row; the row's description, item values and geometry are
 * read once at construction.
 */
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Feature.UndoRedo;

public class CreateFeatureOperation : FeatureUndoRedoOperation
{  
  private readonly string featureDescr;
  public readonly object[] ItemArray;
  public readonly DGeometry Geometry;

  public FeatureTable FeatureTable => (FeatureTable)RelatedObj;

  public CreateFeatureOperation(FeatureTable relatedObj, FeatureRow createFeature) : base(createFeature, relatedObj)
  {
    featureDescr = createFeature.ToString();
    ItemArray = createFeature.ItemArray;
    Geometry = createFeature.Geometry;
  }

  public override string ToString()
  {
    // Uses the saved description, so the label stays fixed even if the row changes later.
    return RelatedObj?.ToString() + ": " + ResLibGoStrings._Re_Create_Feature + ": " + featureDescr;
  }
}
