namespace QUARONEX.LibGo.PropertyBag.Attributes;

/// <summary>
/// Lets an attribute alter the property spec before it joins the bag, such as formatting rules.
/// </summary>
public interface ISpecialPropBagAttribute
{
    /// <summary>
    /// Allows the attribute to adjust the property specification before it is implemented into the PropBag.
    /// Especially for the Formattable attributes
    /// </summary>
    /// <param name="propSpec"></param>
    void InitPropSpec(PropBag.APropSpec propSpec);
}
