/*
 * Base for undo operations tied to one object: applying the change is handed back to that object,
 * and RemoveFor matches the operation to it; by default no operation is undo-critical.
 */
namespace QUARONEX.LibGo.UndoRedo
{
    public abstract class SimpleUndoRedoOperation : IUndoRedoOperation
    {
        public readonly ICanUndoRedo RelatedObj;

        protected SimpleUndoRedoOperation(ICanUndoRedo relatedObj)
        {
            RelatedObj = relatedObj;
        }



        public virtual bool IsUndoCritical(out string? message)
        {
            message = null;
            return false;
        }

        public bool PerformChange()
        {
            return RelatedObj.PerformChange(this);
        }
        public bool RemoveFor(ICanUndoRedo relatedObj)
        {
            // Interface-typed operands compare by reference, so only the very same object instance
            // matches.
            return RelatedObj == relatedObj;
        }

    }
}
