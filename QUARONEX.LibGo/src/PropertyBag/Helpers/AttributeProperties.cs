/*
 * Base IProperties implementation whose edit-start and edit-end hooks do nothing, for subclasses
 * to override selectively.
 */
using QUARONEX.LibGo.PropertyBag.Helpers;
using APropSpec = QUARONEX.LibGo.PropertyBag.PropBag.APropSpec;

namespace QUARONEX.LibGo.PropertyBag.Helpers;

public class AttributeProperties : IProperties {
    public virtual void PropValueEditing(APropSpec spec) { }

    public virtual void PropValueEdited(APropSpec spec) { }
}
