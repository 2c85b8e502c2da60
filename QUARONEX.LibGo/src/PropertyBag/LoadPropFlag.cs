namespace QUARONEX.LibGo.PropertyBag;

/// <summary>
/// It makes a slight performance improvement on each LoadFrom.
/// </summary>
[Flags]
public enum LoadPropFlag
{
    /// <summary>
    /// Performs an extended load, considering Items and Values, otherwise Default is used
    /// </summary>
    None = 0,

    /// <summary>
    /// Sets the Default when loading the propValue.
    /// </summary>
    SetDefault = 1,

    /// <summary>
    /// Sets the lock when loading the propValue.
    /// </summary>
    SetLocked = 2,
}
