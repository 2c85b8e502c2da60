namespace QUARONEX.LibGo.PropertyBag.Helpers;

/// <summary>
/// Callbacks for property changes; GUI edits fire when a field is left, not on every keystroke.
/// </summary>
public interface IProperties
{
    
    /// <summary>
    ///   If a property was changed, this event is called after the actions of the setter of the property-value are
    ///   performed.
    ///   However, if the property is edited by the GUI, the event is not called after each keystroke
    ///   e.g. a property is a TextBox. The event is called after the tabstop is pressed.
    ///   This is because the GUI only handles a single property set at once, hence it always knows which property was
    ///   changed.
    /// </summary>
    void PropValueEdited(PropBag.APropSpec propSpec);

    /// <summary>
    ///   This event is called directly after the user changes a property via gui.
    ///   Please look at ProptValueEdited for further information.
    /// </summary>
    void PropValueEditing(PropBag.APropSpec propSpec);
}
