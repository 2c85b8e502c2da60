using System;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// If this attribute is found in a index it indicates the type of th pixel data without the pixel type
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class TypeAttribute : Attribute
    {
        /// <summary>
        /// Marks a property with the element type of its pixel data.
        /// </summary>
        public TypeAttribute(Type type)
        {
            Type = type;
        }

        public Type Type { get; }
    }
}
