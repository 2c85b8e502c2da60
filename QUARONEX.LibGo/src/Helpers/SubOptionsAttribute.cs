/*
 * Marks a property that holds nested sub-option objects, naming the tokens that select them, the
 * type to create for each token, whether the property is required, and its help text.
 */
namespace QUARONEX.LibGo.Helpers;

[AttributeUsage(AttributeTargets.Property)]
public sealed class SubOptionsAttribute : Attribute
{
    public bool Required;
    public string HelpText;
    public object Default;
    /// <summary>
    /// Tokens and Types are parallel arrays. SubOptionsProperty rejects them unless both are null
    /// or both have the same length.
    /// </summary>
    public readonly string[] Tokens;
    public readonly Type[] Types;

    /// <summary>
    /// Leaves Tokens and Types null, so the property name becomes the only token.
    /// </summary>
    public SubOptionsAttribute(bool required = false, string helpText = null)
    {
        Required = required;
        HelpText = helpText;
    }

    public SubOptionsAttribute(string token, Type type = null, bool required = false, string helpText = null)
        : this(required, helpText)
    {
        Tokens = [ token ];
        // A null type falls back to the property's element type.
        Types = [ type ];
    }

    public SubOptionsAttribute(string[] tokens, Type[] types, bool required = false, string helpText = null)
        : this(required, helpText)
    {
        Tokens = tokens;
        Types = types;
    }
}
