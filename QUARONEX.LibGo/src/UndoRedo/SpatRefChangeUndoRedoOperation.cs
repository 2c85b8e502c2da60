/*
 * Records a change of spatial reference on an undoable object, mirroring the simple base operation
 * without deriving from it: PerformChange hands itself to the related object, RemoveFor matches
 * that object, and it is never undo-critical.
 */
using QUARONEX.LibGo.CoordinateSystems;

namespace QUARONEX.LibGo.UndoRedo
{
    public class SpatRefChangeUndoRedoOperation : IUndoRedoOperation
    {
        public readonly ICanUndoRedo RelatedObj;
        public readonly ISpatRef? SpatRef;
        public SpatRefChangeUndoRedoOperation(ICanUndoRedo relatedObj, ISpatRef? spatRef)
        {
            RelatedObj = relatedObj;
            SpatRef = spatRef;
        }

        public bool PerformChange()
        {
            return RelatedObj.PerformChange(this);
        }
        public bool RemoveFor(ICanUndoRedo relatedObj)
        {
            return RelatedObj == relatedObj;
        }

        public bool IsUndoCritical(out string? message)
        {
            message = null;
            return false;
        }

        public override string ToString()
        {
            // A null spatial reference is shown as the localized unknown text rather than an empty
            // name.
            return $"{RelatedObj?.ToString()}: {ResLibGoStrings.Change_SpatialReference_to}: {(SpatRef is not null ? SpatRef.Name : ResLibGoStrings.Unknown)}";
        }
    }

}
