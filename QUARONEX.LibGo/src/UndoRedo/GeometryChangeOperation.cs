/*
 * Records a geometry change on an undoable object, keeping a new and an original geometry, either
 * of which may be null, and labels itself with the object and a localized change text.
 */
using QUARONEX.LibGo.Vector;


namespace QUARONEX.LibGo.UndoRedo
{
    public class GeometryChangeOperation : SimpleUndoRedoOperation
    {
        public readonly DGeometry? Geometry, OrigGeometry;


        public GeometryChangeOperation(ICanUndoRedo relatedObj, DGeometry? geometry, DGeometry? oriGeometry) : base(relatedObj)
        {
            if (geometry is not null)
                Geometry = geometry;
            if (oriGeometry is not null)
                OrigGeometry = oriGeometry;
        }

        public override string ToString()
        {
            return $"{RelatedObj?.ToString()}: {ResLibGoStrings.Change_Geometry}";
        }
    }
    
}
