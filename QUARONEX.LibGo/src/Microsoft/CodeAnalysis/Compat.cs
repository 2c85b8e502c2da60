/*
 * Declares two empty internal attribute classes in framework namespaces.
 */
namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : System.Attribute
    {
    }
}

namespace System.Runtime.CompilerServices
{
    internal sealed class IsUnmanagedAttribute : System.Attribute
    {
    }
}
