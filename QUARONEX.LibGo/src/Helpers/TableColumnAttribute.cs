/*
 * Attribute that associates a property with a named table property.
 */
namespace QUARONEX.LibGo.Helpers;

[AttributeUsage(AttributeTargets.Property)]
public sealed class TableColumnAttribute : Attribute
{
    public readonly string TablePropertyName;

    public TableColumnAttribute(string tablePropertyName)
    {
        TablePropertyName = tablePropertyName;
    }
}
