/*
 * Declares a field-less struct that implements IBinaryNumber<DummyNumber>, so it meets the
 * unmanaged, IBinaryNumber constraint of NumericConverter<TPixelType>. Every member declared here
 * throws DummyGenericImplementationException. The type can be named as a type argument and created
 * with default, but using any of its values fails at run time. Only the inherited parameterless
 * ToString is not replaced, so it still returns the type name.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Numerics;

// ReSharper disable CheckNamespace

namespace QUARONEX.LibGo.Helpers.NumericConverters;

/// <summary>
/// With no fields the struct is unmanaged, and sizeof reports 1 byte for it.
/// </summary>
public readonly struct DummyNumber : IBinaryNumber<DummyNumber> {
    /// <summary>
    /// One, Zero and the two identities are static members of the generic math interfaces. Generic
    /// code that seeds a sum or a product from them fails here.
    /// </summary>
    public static DummyNumber One => throw new DummyGenericImplementationException();

    /// <summary>
    /// Radix comes from INumberBase; reading it throws instead of reporting a base.
    /// </summary>
    public static int Radix => throw new DummyGenericImplementationException();

    public static DummyNumber Zero => throw new DummyGenericImplementationException();

    public static DummyNumber AdditiveIdentity
        => throw new DummyGenericImplementationException();

    public static DummyNumber MultiplicativeIdentity
        => throw new DummyGenericImplementationException();

    /// <summary>
    /// GetTypeCode and the To* methods below match the IConvertible member shapes, although the
    /// struct lists only IBinaryNumber&lt;DummyNumber&gt; as its interface.
    /// </summary>
    public TypeCode GetTypeCode() {
        throw new DummyGenericImplementationException();
    }

    /// <summary>
    /// Because GetHashCode and Equals(object) throw, a DummyNumber cannot be a key in a Dictionary
    /// or HashSet, and object.Equals comparisons on it fail.
    /// </summary>
    public override int GetHashCode() {
        throw new DummyGenericImplementationException();
    }

    public override bool Equals(object? obj) {
        throw new DummyGenericImplementationException();
    }

    public bool ToBoolean(IFormatProvider? provider) {
        throw new DummyGenericImplementationException();
    }

    public byte ToByte(IFormatProvider? provider) {
        throw new DummyGenericImplementationException();
    }

    public char ToChar(IFormatProvider? provider) {
        throw new DummyGenericImplementationException();
    }

    public DateTime ToDateTime(IFormatProvider? provider) {
        throw new DummyGenericImplementationException();
    }

    public decimal ToDecimal(IFormatProvider? provider) {
        throw new DummyGenericImplementationException();
    }

    public double ToDouble(IFormatProvider? provider) {
        throw new DummyGenericImplementationException();
    }

    public short ToInt16(IFormatProvider? provider) {
        throw new DummyGenericImplementationException();
    }

    public int ToInt32(IFormatProvider? provider) {
        throw new DummyGenericImplementationException();
    }

    public long ToInt64(IFormatProvider? provider) {
        throw new DummyGenericImplementationException();
    }

    public sbyte ToSByte(IFormatProvider? provider) {
        throw new DummyGenericImplementationException();
    }

    public float ToSingle(IFormatProvider? provider) {
        throw new DummyGenericImplementationException();
    }

    /// <summary>
    /// Only this overload and the format overload are replaced here; calling ToString() with no
    /// arguments goes to ValueType.ToString.
    /// </summary>
    public string ToString(IFormatProvider? provider) {
        throw new DummyGenericImplementationException();
    }

    public object ToType(Type conversionType, IFormatProvider? provider) {
        throw new DummyGenericImplementationException();
    }

    public ushort ToUInt16(IFormatProvider? provider) {
        throw new DummyGenericImplementationException();
    }

    public uint ToUInt32(IFormatProvider? provider) {
        throw new DummyGenericImplementationException();
    }

    public ulong ToUInt64(IFormatProvider? provider) {
        throw new DummyGenericImplementationException();
    }

    /// <summary>
    /// Both CompareTo overloads throw, so sorting two or more DummyNumber values with the default
    /// comparer fails.
    /// </summary>
    public int CompareTo(DummyNumber other) {
        throw new DummyGenericImplementationException();
    }

    /// <summary>
    /// IsPow2 and Log2 come from IBinaryNumber.
    /// </summary>
    public static bool IsPow2(DummyNumber value) {
        throw new DummyGenericImplementationException();
    }

    public static DummyNumber Log2(DummyNumber value) {
        throw new DummyGenericImplementationException();
    }

    /// <summary>
    /// CompareTo(object) belongs to the non-generic IComparable, which INumber also inherits.
    /// </summary>
    public int CompareTo(object? obj) {
        throw new DummyGenericImplementationException();
    }

    /// <summary>
    /// Abs and the Is* predicates that follow are INumberBase classification members. None of them
    /// falls back to false; each throws.
    /// </summary>
    public static DummyNumber Abs(DummyNumber value) {
        throw new DummyGenericImplementationException();
    }

    public static bool IsCanonical(DummyNumber value) {
        throw new DummyGenericImplementationException();
    }

    public static bool IsComplexNumber(DummyNumber value) {
        throw new DummyGenericImplementationException();
    }

    public static bool IsEvenInteger(DummyNumber value) {
        throw new DummyGenericImplementationException();
    }

    public static bool IsFinite(DummyNumber value) {
        throw new DummyGenericImplementationException();
    }

    public static bool IsImaginaryNumber(DummyNumber value) {
        throw new DummyGenericImplementationException();
    }

    public static bool IsInfinity(DummyNumber value) {
        throw new DummyGenericImplementationException();
    }

    public static bool IsInteger(DummyNumber value) {
        throw new DummyGenericImplementationException();
    }

    public static bool IsNaN(DummyNumber value) {
        throw new DummyGenericImplementationException();
    }

    public static bool IsNegative(DummyNumber value) {
        throw new DummyGenericImplementationException();
    }

    public static bool IsNegativeInfinity(DummyNumber value) {
        throw new DummyGenericImplementationException();
    }

    public static bool IsNormal(DummyNumber value) {
        throw new DummyGenericImplementationException();
    }

    public static bool IsOddInteger(DummyNumber value) {
        throw new DummyGenericImplementationException();
    }

    public static bool IsPositive(DummyNumber value) {
        throw new DummyGenericImplementationException();
    }

    public static bool IsPositiveInfinity(DummyNumber value) {
        throw new DummyGenericImplementationException();
    }

    public static bool IsRealNumber(DummyNumber value) {
        throw new DummyGenericImplementationException();
    }

    public static bool IsSubnormal(DummyNumber value) {
        throw new DummyGenericImplementationException();
    }

    public static bool IsZero(DummyNumber value) {
        throw new DummyGenericImplementationException();
    }

    /// <summary>
    /// The four magnitude helpers throw before comparing anything, so no argument order or NaN rule
    /// applies.
    /// </summary>
    public static DummyNumber MaxMagnitude(DummyNumber x, DummyNumber y) {
        throw new DummyGenericImplementationException();
    }

    public static DummyNumber MaxMagnitudeNumber(DummyNumber x, DummyNumber y) {
        throw new DummyGenericImplementationException();
    }

    public static DummyNumber MinMagnitude(DummyNumber x, DummyNumber y) {
        throw new DummyGenericImplementationException();
    }

    public static DummyNumber MinMagnitudeNumber(DummyNumber x, DummyNumber y) {
        throw new DummyGenericImplementationException();
    }

    /// <summary>
    /// Every Parse overload throws instead of producing a value, whatever the text, style or
    /// provider.
    /// </summary>
    public static DummyNumber Parse(
        ReadOnlySpan<char> s, NumberStyles style, IFormatProvider? provider) {
        throw new DummyGenericImplementationException();
    }

    public static DummyNumber Parse(
        string s, NumberStyles style, IFormatProvider? provider) {
        throw new DummyGenericImplementationException();
    }

    /// <summary>
    /// Each TryParse overload throws instead of returning false, so a caller that tests the return
    /// value still meets the exception.
    /// </summary>
    public static bool TryParse(
        ReadOnlySpan<char> s, NumberStyles style, IFormatProvider? provider,
        [MaybeNullWhen(false)] out DummyNumber result) {
        throw new DummyGenericImplementationException();
    }

    public static bool TryParse(
        [NotNullWhen(true)] string? s, NumberStyles style, IFormatProvider? provider,
        [MaybeNullWhen(false)] out DummyNumber result) {
        throw new DummyGenericImplementationException();
    }

    /// <summary>
    /// IEquatable&lt;DummyNumber&gt;.Equals throws, so EqualityComparer&lt;DummyNumber&gt;.Default
    /// and list Contains or IndexOf calls fail too.
    /// </summary>
    public bool Equals(DummyNumber other) {
        throw new DummyGenericImplementationException();
    }

    /// <summary>
    /// Formatting a DummyNumber through string.Format or string interpolation reaches TryFormat or
    /// the ToString overload below, and both throw before anything is written to the destination.
    /// </summary>
    public bool TryFormat(
        Span<char> destination, out int charsWritten, ReadOnlySpan<char> format,
        IFormatProvider? provider) {
        throw new DummyGenericImplementationException();
    }

    public string ToString(string? format, IFormatProvider? formatProvider) {
        throw new DummyGenericImplementationException();
    }

    public static DummyNumber Parse(
        ReadOnlySpan<char> s, IFormatProvider? provider) {
        throw new DummyGenericImplementationException();
    }

    public static bool TryParse(
        ReadOnlySpan<char> s, IFormatProvider? provider,
        [MaybeNullWhen(false)] out DummyNumber result) {
        throw new DummyGenericImplementationException();
    }

    public static DummyNumber Parse(string s, IFormatProvider? provider) {
        throw new DummyGenericImplementationException();
    }

    public static bool TryParse(
        [NotNullWhen(true)] string? s, IFormatProvider? provider,
        [MaybeNullWhen(false)] out DummyNumber result) {
        throw new DummyGenericImplementationException();
    }

    /// <summary>
    /// These conversion hooks are explicit static interface implementations. They can be reached
    /// only through a type parameter constrained to INumberBase&lt;DummyNumber&gt;, not as calls on
    /// DummyNumber itself.
    /// </summary>
    static bool INumberBase<DummyNumber>.TryConvertFromChecked<TOther>(
        TOther value, out DummyNumber result) {
        throw new DummyGenericImplementationException();
    }

    static bool INumberBase<DummyNumber>.TryConvertFromSaturating<TOther>(
        TOther value, out DummyNumber result) {
        throw new DummyGenericImplementationException();
    }

    static bool INumberBase<DummyNumber>.TryConvertFromTruncating<TOther>(
        TOther value, out DummyNumber result) {
        throw new DummyGenericImplementationException();
    }

    /// <summary>
    /// The To direction mirrors the From direction above. Both directions throw, so no conversion
    /// into or out of DummyNumber succeeds through these hooks.
    /// </summary>
    static bool INumberBase<DummyNumber>.TryConvertToChecked<TOther>(
        DummyNumber value, out TOther result) {
        throw new DummyGenericImplementationException();
    }

    static bool INumberBase<DummyNumber>.TryConvertToSaturating<TOther>(
        DummyNumber value, out TOther result) {
        throw new DummyGenericImplementationException();
    }

    static bool INumberBase<DummyNumber>.TryConvertToTruncating<TOther>(
        DummyNumber value, out TOther result) {
        throw new DummyGenericImplementationException();
    }

    /// <summary>
    /// The bitwise operators satisfy IBitwiseOperators, which IBinaryNumber requires.
    /// </summary>
    public static DummyNumber operator &(
        DummyNumber left, DummyNumber right) {
        throw new DummyGenericImplementationException();
    }

    public static DummyNumber operator |(
        DummyNumber left, DummyNumber right) {
        throw new DummyGenericImplementationException();
    }

    public static DummyNumber operator ^(
        DummyNumber left, DummyNumber right) {
        throw new DummyGenericImplementationException();
    }

    public static DummyNumber operator ~(DummyNumber value) {
        throw new DummyGenericImplementationException();
    }

    /// <summary>
    /// These operators come from IComparisonOperators. Generic Max, Min or Clamp code written with
    /// them fails on DummyNumber.
    /// </summary>
    public static bool operator >(DummyNumber left, DummyNumber right) {
        throw new DummyGenericImplementationException();
    }

    public static bool operator >=(DummyNumber left, DummyNumber right) {
        throw new DummyGenericImplementationException();
    }

    public static bool operator <(DummyNumber left, DummyNumber right) {
        throw new DummyGenericImplementationException();
    }

    public static bool operator <=(DummyNumber left, DummyNumber right) {
        throw new DummyGenericImplementationException();
    }

    /// <summary>
    /// The arithmetic operators, including % and /, throw before any division, so no divide-by-zero
    /// case arises.
    /// </summary>
    public static DummyNumber operator %(DummyNumber left, DummyNumber right) {
        throw new DummyGenericImplementationException();
    }

    public static DummyNumber operator +(DummyNumber left, DummyNumber right) {
        throw new DummyGenericImplementationException();
    }

    /// <summary>
    /// The increment and decrement operators throw, so a generic loop counter of this type cannot
    /// advance.
    /// </summary>
    public static DummyNumber operator --(DummyNumber value) {
        throw new DummyGenericImplementationException();
    }

    public static DummyNumber operator /(DummyNumber left, DummyNumber right) {
        throw new DummyGenericImplementationException();
    }

    /// <summary>
    /// Because == and != are user-defined and throw, even two default values cannot be compared
    /// with them.
    /// </summary>
    public static bool operator ==(DummyNumber left, DummyNumber right) {
        throw new DummyGenericImplementationException();
    }

    public static bool operator !=(DummyNumber left, DummyNumber right) {
        throw new DummyGenericImplementationException();
    }

    public static DummyNumber operator ++(DummyNumber value) {
        throw new DummyGenericImplementationException();
    }

    public static DummyNumber operator *(DummyNumber left, DummyNumber right) {
        throw new DummyGenericImplementationException();
    }

    public static DummyNumber operator -(DummyNumber left, DummyNumber right) {
        throw new DummyGenericImplementationException();
    }

    /// <summary>
    /// Unary minus and unary plus complete the INumberBase operator set; unary plus throws instead
    /// of returning its operand.
    /// </summary>
    public static DummyNumber operator -(DummyNumber value) {
        throw new DummyGenericImplementationException();
    }

    public static DummyNumber operator +(DummyNumber value) {
        throw new DummyGenericImplementationException();
    }
}
