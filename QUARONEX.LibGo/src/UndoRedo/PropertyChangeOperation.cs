/*
 * Records a named property change on an undoable object, keeping the property's name, a display
 * name and the value, which may be null, and describes itself with a localized format text.
 */
namespace QUARONEX.LibGo.UndoRedo
{
    public class PropertyChangeOperation : SimpleUndoRedoOperation
    {
        // Named Property Values
        public readonly string PropertyName;
        public readonly string PropertyDisplayName;
        public readonly object? PropertyValue;


        public readonly bool CreateRedo;

        public PropertyChangeOperation(ICanUndoRedo relatedObj, string propertyName, string propertyDisplayName, object? propertyValue, bool createRedo = true) : base(relatedObj)
        {
            // A null display name falls back to the property name, so the description shows that
            // name instead of an empty label.
            if (propertyDisplayName is null)
                propertyDisplayName = propertyName;
            PropertyName = propertyName;
            PropertyDisplayName = propertyDisplayName;
            PropertyValue = propertyValue;
            CreateRedo = createRedo;
        }

        public override string ToString()
        {
            return $"{RelatedObj?.ToString()}: {string.Format(ResLibGoStrings.Change_Property_0_to_1, PropertyDisplayName, PropertyValue)}";
        }
    }
}
