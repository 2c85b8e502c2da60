/*
 * Records a renaming of an undoable object; its text shows the object, a localized label and the
 * recorded name.
 */
namespace QUARONEX.LibGo.UndoRedo
{
    public class NameChangeOperation : SimpleUndoRedoOperation
    {
        public readonly string Name;

        public NameChangeOperation(ICanUndoRedo relatedObj, string name) : base(relatedObj)
        {
            Name = name;
        }

        public override string ToString()
        {
            return $"{RelatedObj?.ToString()}: {ResLibGoStrings.Change_Name_to}: {Name}";
        }
    }
    
}
