namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// One entry of a look-up list: the stored value, the name shown for it and an optional condition
/// expression that says for which features the entry is offered.
/// </summary>
public class LookUpEntry
{
    public object Value { get; }

    public string DisplayName { get; }

    public string Condition { get; }

    /// <summary>
    /// The value as text, for lists that show values instead of display names.
    /// </summary>
    public string ValueString => Convert.ToString(Value);

    public LookUpEntry(object value, string displayName, string condition = null)
    {
        Value = value;
        DisplayName = displayName;
        Condition = condition;
    }
}
