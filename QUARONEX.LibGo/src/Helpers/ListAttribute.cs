/*
 * Attribute for properties and parameters that carries a fixed list of values, stored as given.
 */
namespace QUARONEX.LibGo.Helpers
{
    [System.AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Parameter)]public sealed class ListAttribute : System.Attribute
    {
        public readonly object[] Values;

        public ListAttribute(params object[] values)
        {
            Values = values;
        }
    }
}
