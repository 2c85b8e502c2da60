/*
 * Declares an empty, sealed, internal attribute class with no members.
 */
namespace System.Runtime.CompilerServices
{
    internal sealed class IsUnmanagedAttribute : Attribute
    {
    }
}
