/*
 * Declares an empty, sealed, internal attribute class with no members.
 */
using System;

#pragma warning disable
namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}
