/*
 * Typed read and write helpers for FeatureRow cells addressed by column name, DataColumn or index,
 * optionally with a DataRowVersion. Reads pass the raw cell value to a converter cached once per
 * target type in UnboxT<T>; it maps DBNull.Value to null for reference and Nullable types and
 * throws for other value types. Writes store DBNull.Value in place of null.
 */
using System;
using System.Reflection;

namespace QUARONEX.LibGo.Data.Feature
{
    public static class FeatureRowExtensions
    {
        #region FIELD EXTENSIONS

        /// <summary>
        /// The cast is an unboxing, so the stored type must match T exactly: a cell holding a boxed
        /// long read as Field&lt;int&gt; throws InvalidCastException, while Field&lt;long&gt;
        /// succeeds.
        /// </summary>
        public static T Field<T>(this FeatureRow row, string columnName)
        {
            return UnboxT<T>.Unbox(row[columnName]);
        }

        public static T Field<T>(this FeatureRow row, System.Data.DataColumn column)
        {
            return UnboxT<T>.Unbox(row[column]);
        }

        public static T Field<T>(this FeatureRow row, int columnIndex)
        {
            return UnboxT<T>.Unbox(row[columnIndex]);
        }

        public static T Field<T>(this FeatureRow row, int columnIndex, System.Data.DataRowVersion version)
        {
            return UnboxT<T>.Unbox(row[columnIndex, version]);
        }

        public static T Field<T>(this FeatureRow row, string columnName, System.Data.DataRowVersion version)
        {
            return UnboxT<T>.Unbox(row[columnName, version]);
        }

        public static T Field<T>(this FeatureRow row, System.Data.DataColumn column, System.Data.DataRowVersion version)
        {
            return UnboxT<T>.Unbox(row[column, version]);
        }

        /// <summary>
        /// For a Nullable T without a value, value == null is true, so the cell gets DBNull.Value;
        /// any other value is boxed and stored as is.
        /// </summary>
        public static void SetField<T>(this FeatureRow row, int columnIndex, T value)
            => row[columnIndex] = value == null ? DBNull.Value : value;

        public static void SetField<T>(this FeatureRow row, string columnName, T value)
              => row[columnName] = value == null ? DBNull.Value : value;

        public static void SetField<T>(this FeatureRow row, System.Data.DataColumn column, T value)
          => row[column] = value == null ? DBNull.Value : value;

        /// <summary>
        /// Provides unboxng delegate for specific type</summary>
        /// <typeparam name="T">Specific type</typeparam>
        private static class UnboxT<T>
        {
            /// <summary>
            /// Unboxing delegate</summary>
            /// <remarks>Performance is better when cached instance is used.</remarks>
            internal readonly static Converter<object, T> Unbox = Create(typeof(T));

            /// <summary>
            /// Runs once per T, when the static Unbox field is initialised, so the reflection below
            /// is not repeated on later reads.
            /// </summary>
            private static Converter<object, T> Create(Type type)
            {
                if (type.IsValueType)
                {
                    // value type <==> Nullable Unbox
                    if (type.IsGenericType &&
                        !type.IsGenericTypeDefinition &&
                        typeof(Nullable<>) == type.GetGenericTypeDefinition())
                    {
                        // For T = int?, GetGenericArguments()[0] is int, so NullableField<int> is
                        // bound as a Converter<object, int?>; the name string must match the
                        // private method below.
                        return (Converter<object, T>)Delegate.CreateDelegate(
                            typeof(Converter<object, T>),
                            typeof(UnboxT<T>).GetMethod("NullableField", BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(type.GetGenericArguments()[0])
                            );
                    }
                    else
                    {
                        // value type <==> Unbox
                        return new Converter<object, T>(ValueField);
                    }
                }
                else
                {
                    // reference type
                    return new Converter<object, T>(ReferenceField);
                }
            }


            /// <summary>
            /// Unboxing for reference type</summary>
            /// <param name="value">Value to unbox</param>
            private static T ReferenceField(object value)
            {
                // DBNull.Value becomes null; any other value, including null, is cast to T, and an
                // incompatible type throws InvalidCastException.
                if (DBNull.Value != value)
                {
                    return (T)value;
                }
                else
                {
                    return default(T);
                }
            }

            /// <summary>
            /// Unboxing for value type</summary>
            /// <param name="value">Value to unbox</param>
            /// <exception cref="InvalidCastException"><c>value</c> is a <see cref="DBNull"/> value.</exception>
            private static T ValueField(object value)
            {
                // A plain value type has no way to hold a missing value, so DBNull.Value throws
                // here instead of becoming default: Field<int> on an empty cell throws,
                // Field<int?> returns null.
                if (DBNull.Value == value)
                    throw new InvalidCastException($"Cannot cast DBNull.Value to type '{typeof(T)}'. Please use a nullable type.");

                return (T)value;
            }

            /// <summary>
            /// Unboxing for nullable</summary>
            /// <param name="value">Value to unbox</param>
            private static Nullable<TElem> NullableField<TElem>(object value) where TElem : struct
            {
                // DBNull.Value gives a Nullable with no value; other values must unbox to TElem
                // exactly.
                if (DBNull.Value == value)
                    return new Nullable<TElem>();
                return new Nullable<TElem>((TElem)value);
            }

        }

        #endregion
    }
}
