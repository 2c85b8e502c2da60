/*
 * Lists extension kinds from Package to NonEditable, numbered 0 to 4.
 */
namespace QUARONEX.LibGo.Helpers
{
    public enum ExtensionType
    {
        Package,
        Module,
        Extension,
        Optional,
        NonEditable,
    }
}
