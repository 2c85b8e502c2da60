using System;

namespace QUARONEX.LibGo
{
    /// <summary>
    /// Apply <see cref="UnsafeMultiRefAttribute"/> to any static method that is considered
    /// unsafe to be invoked multiple times.
    /// Every method that is not marked with this attribute and is static is considered safe, all
    /// instance methods are always considered unsafe.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class UnsafeMultiRefAttribute : Attribute { }
}
