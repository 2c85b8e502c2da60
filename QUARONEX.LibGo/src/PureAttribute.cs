namespace QUARONEX.LibGo;

/// <summary>
/// Indicates that the marked method is assumed to not have any side effects.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Method | System.AttributeTargets.Property)]
public sealed class PureAttribute : System.Attribute
{
    /// <summary>
    /// Marker only; it does not enforce the absence of side effects.
    /// </summary>
    public PureAttribute () { }
}
