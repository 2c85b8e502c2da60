/*
 * Declares a memberless marker attribute that the compiler allows only on method parameters.
 */
namespace QUARONEX.LibGo;

[System.AttributeUsage(System.AttributeTargets.Parameter)]
public sealed class InstantHandleAttribute : System.Attribute
{
    public InstantHandleAttribute () { }
}
