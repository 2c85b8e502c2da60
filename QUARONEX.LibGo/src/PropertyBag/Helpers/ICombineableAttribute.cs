namespace QUARONEX.LibGo.PropertyBag.Helpers;

/// <summary>
/// Marks an attribute that is kept when the properties of several objects are combined into one
/// property grid.
/// </summary>
public interface ICombineableAttribute { }
