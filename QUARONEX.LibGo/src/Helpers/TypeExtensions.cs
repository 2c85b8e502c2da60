using System;
using System.Reflection;

namespace QUARONEX.LibGo.Helpers
{
    public static class TypeExtensions
    {
        /// <summary>
        /// Checks if the given <see cref="Type"/> is a <see cref="System.Collections.Generic.List{T}"/>
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool IsGenericList(this Type type)
        {
            return type.IsGenericType && typeof(System.Collections.Generic.List<>) == type.GetGenericTypeDefinition();
        }

        /// <summary>
        /// Checks if the given <see cref="Type"/> is an Integer type (e.g. short, ushort, int, uint, ...)
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool IsInteger(this Type type)
        {
            // GetTypeCode maps an enum to its underlying integer code, so enums count as integers
            // here. Nullable types return Object and so are not integers.
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Checks if the given <see cref="Type"/> is floating point type (e.g. float, double, decimal)
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool IsFloatingPoint(this Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Checks if the given <see cref="Type"/> is a number (integer or floating point)
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool IsNumber(this Type type)
        {
            return type.IsInteger() || type.IsFloatingPoint();
        }

        /// <summary>
        /// Checks if the given <see cref="Type"/> is a <see cref="Nullable{T}"/>
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool IsNullable(this Type type)
        {
            return (type.IsGenericType &&
                    type.GetGenericTypeDefinition() == typeof(Nullable<>));
        }

        /// <summary>
        /// Checks if the given <see cref="Type"/> can be constructed ({@link Type.IsAbstract} is false and it has a
        /// parameterless constructor)
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool CanBeConstructed(this Type type)
        {
            // Value types with no declared parameterless constructor return null from
            // GetConstructor, so they count as not constructible.
            return !type.IsAbstract && (type.GetConstructor(Type.EmptyTypes) != null);
        }
    }
}
