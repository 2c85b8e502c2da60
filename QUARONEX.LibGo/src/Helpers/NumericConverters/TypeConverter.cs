/*
 * Each readonly struct implements INumericConverter for one primitive type. It converts values of
 * that type to and from the other primitive numeric types and compares two values. Floating-point
 * to integer conversions round: signed targets go through the Round helpers, and unsigned ones add
 * 0.5 before a truncating cast. Conversions between integer types are explicit casts that keep the
 * low bits in an unchecked context. Widening conversions return the value unchanged.
 * DummyNumericConverter throws DummyGenericImplementationException from every method.
 */
using System;

namespace QUARONEX.LibGo.Helpers.NumericConverters
{  
    /// <summary>
    /// Converter for double values; its conversions to integer types round instead of truncating.
    /// </summary>
    public readonly struct DoubleConverter : INumericConverter<double>
    {
        public double ToDouble(double val)
        {
            return val;
        }
        /// <summary>
        /// Narrows to the nearest float; magnitudes beyond float's range become infinity.
        /// </summary>
        public float ToFloat(double val)
        {
            return (float)val;
        }
        public int ToInt(double val)
        {
            return Round.Int(val);
        }
        /// <summary>
        /// Adding 0.5 and then truncating rounds non-negative values half up: 2.4 becomes 2 and 2.5
        /// becomes 3.
        /// </summary>
        public uint ToUInt(double val)
        {
            return (uint)(val + 0.5);
        }
        public short ToShort(double val)
        {
            return Round.Short(val);
        }
        public ushort ToUShort(double val)
        {
            return (ushort)(val + 0.5);
        }
        public sbyte ToSByte(double val)
        {
            return Round.SByte(val);
        }
        /// <summary>
        /// Same half-up rounding as ToUInt; 254.5 becomes 255.
        /// </summary>
        public byte ToByte(double val)
        {
            return (byte)(val + 0.5);
        }

        public double FromDouble(double val)
        {
            return val;
        }
        public double FromFloat(float val)
        {
            return val;
        }
        public double FromInt(int val)
        {
            return val;
        }
        public double FromUInt(uint val)
        {
            return val;
        }
        public double FromShort(short val)
        {
            return val;
        }
        public double FromUShort(ushort val)
        {
            return val;
        }
        public double FromSByte(sbyte val)
        {
            return val;
        }
        public double FromByte(byte val)
        {
            return val;
        }

        /// <summary>
        /// Uses IEEE equality, so NaN never equals itself. AreEqual(NaN, NaN) is false, and
        /// AreDifferent returns true for it.
        /// </summary>
        public bool AreEqual(double a, double b)
        {
            return a == b;
        }
        public bool AreDifferent(double a, double b)
        {
            return a != b;
        }
    }
    /// <summary>
    /// Converter for float values. It mirrors DoubleConverter, with 0.5f used for rounding to
    /// unsigned types.
    /// </summary>
    public readonly struct FloatConverter : INumericConverter<float>
    {
        /// <summary>
        /// Every float is exactly representable as a double, so this widening loses nothing.
        /// </summary>
        public double ToDouble(float val)
        {
            return val;
        }
        public float ToFloat(float val)
        {
            return val;
        }
        /// <summary>
        /// Rounding is left to Round.Int, the same helper DoubleConverter uses for doubles.
        /// </summary>
        public int ToInt(float val)
        {
            return Round.Int(val);
        }
        public uint ToUInt(float val)
        {
            return (uint)(val + 0.5f);
        }
        public short ToShort(float val)
        {
            return Round.Short(val);
        }
        public ushort ToUShort(float val)
        {
            return (ushort)(val + 0.5f);
        }
        public sbyte ToSByte(float val)
        {
            return Round.SByte(val);
        }
        public byte ToByte(float val)
        {
            return (byte)(val + 0.5f);
        }

        /// <summary>
        /// Narrows to the nearest float; precision beyond about seven significant digits is lost.
        /// </summary>
        public float FromDouble(double val)
        {
            return (float)val;
        }
        public float FromFloat(float val)
        {
            return val;
        }
        public float FromInt(int val)
        {
            // Integers above 2^24 may not be exact as floats; 16777217 becomes 16777216.
            return val;
        }
        public float FromUInt(uint val)
        {
            return val;
        }
        public float FromShort(short val)
        {
            return val;
        }
        public float FromUShort(ushort val)
        {
            return val;
        }
        public float FromSByte(sbyte val)
        {
            return val;
        }
        public float FromByte(byte val)
        {
            return val;
        }

        /// <summary>
        /// Same IEEE comparison as the double converter, with the same result for NaN.
        /// </summary>
        public bool AreEqual(float a, float b)
        {
            return a == b;
        }
        public bool AreDifferent(float a, float b)
        {
            return a != b;
        }
    }
    /// <summary>
    /// Converter for int values. Narrowing casts keep the low bits, and conversions from floating
    /// point round through Round.Int.
    /// </summary>
    public readonly struct IntConverter : INumericConverter<int>
    {
        public double ToDouble(int val)
        {
            return val;
        }
        public float ToFloat(int val)
        {
            return val;
        }
        public int ToInt(int val)
        {
            return val;
        }
        /// <summary>
        /// A negative int reinterprets as a large uint in an unchecked context; -1 becomes
        /// 4294967295.
        /// </summary>
        public uint ToUInt(int val)
        {
            return (uint)val;
        }
        public short ToShort(int val)
        {
            // Keeps the low 16 bits in an unchecked context: 40000 becomes -25536.
            return (short)val;
        }
        public ushort ToUShort(int val)
        {
            return (ushort)val;
        }
        public sbyte ToSByte(int val)
        {
            return (sbyte)val;
        }
        public byte ToByte(int val)
        {
            // Keeps the low 8 bits in an unchecked context: 300 becomes 44.
            return (byte)val;
        }

        /// <summary>
        /// Rounds rather than truncates, unlike the plain casts used between integer types.
        /// </summary>
        public int FromDouble(double val)
        {
            return Round.Int(val);
        }
        public int FromFloat(float val)
        {
            return Round.Int(val);
        }
        public int FromInt(int val)
        {
            return val;
        }
        /// <summary>
        /// Values above int.MaxValue wrap in an unchecked context: 3000000000 becomes -1294967296.
        /// </summary>
        public int FromUInt(uint val)
        {
            return (int)val;
        }
        public int FromShort(short val)
        {
            return val;
        }
        public int FromUShort(ushort val)
        {
            return val;
        }
        public int FromSByte(sbyte val)
        {
            return val;
        }
        public int FromByte(byte val)
        {
            return val;
        }

        public bool AreEqual(int a, int b)
        {
            return a == b;
        }
        public bool AreDifferent(int a, int b)
        {
            return a != b;
        }
    }
    /// <summary>
    /// Converter for long values; conversions to narrower integers are plain casts.
    /// </summary>
    public readonly struct LongConverter : INumericConverter<long>
    {
        /// <summary>
        /// Values above 2^53 may be rounded to the nearest representable double.
        /// </summary>
        public double ToDouble(long val)
        {
            return val;
        }
        public float ToFloat(long val)
        {
            return val;
        }
        /// <summary>
        /// Only the low 32 bits remain in an unchecked context; 4294967296 becomes 0.
        /// </summary>
        public int ToInt(long val)
        {
            return (int)val;
        }
        public uint ToUInt(long val)
        {
            return (uint)val;
        }
        public short ToShort(long val)
        {
            return (short)val;
        }
        public ushort ToUShort(long val)
        {
            return (ushort)val;
        }
        public sbyte ToSByte(long val)
        {
            return (sbyte)val;
        }
        public byte ToByte(long val)
        {
            return (byte)val;
        }

        /// <summary>
        /// Goes through Round.Int, the same helper IntConverter uses, and the result is widened to
        /// long.
        /// </summary>
        public long FromDouble(double val)
        {
            return Round.Int(val);
        }
        public long FromFloat(float val)
        {
            return Round.Int(val);
        }
        public long FromInt(int val)
        {
            return val;
        }
        /// <summary>
        /// uint always fits in long, so this widening is exact.
        /// </summary>
        public long FromUInt(uint val)
        {
            return val;
        }
        public long FromShort(short val)
        {
            return val;
        }
        public long FromUShort(ushort val)
        {
            return val;
        }
        public long FromSByte(sbyte val)
        {
            return val;
        }
        public long FromByte(byte val)
        {
            return val;
        }

        public bool AreEqual(long a, long b)
        {
            return a == b;
        }
        public bool AreDifferent(long a, long b)
        {
            return a != b;
        }
    }
    /// <summary>
    /// Fills the converter slot for pixel types that have no real converter; any call throws
    /// DummyGenericImplementationException, including the comparisons.
    /// </summary>
    public readonly struct DummyNumericConverter<TPixelType> : INumericConverter<TPixelType> where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
    {
        public double ToDouble(TPixelType val)
        {
            throw new DummyGenericImplementationException();
        }
        public float ToFloat(TPixelType val)
        {
            throw new DummyGenericImplementationException();
        }
        public int ToInt(TPixelType val)
        {
            throw new DummyGenericImplementationException();
        }
        public uint ToUInt(TPixelType val)
        {
            throw new DummyGenericImplementationException();
        }
        public short ToShort(TPixelType val)
        {
            throw new DummyGenericImplementationException();
        }
        public ushort ToUShort(TPixelType val)
        {
            throw new DummyGenericImplementationException();
        }
        public sbyte ToSByte(TPixelType val)
        {
            throw new DummyGenericImplementationException();
        }
        public byte ToByte(TPixelType val)
        {
            throw new DummyGenericImplementationException();
        }

        public TPixelType FromDouble(double val)
        {
            throw new DummyGenericImplementationException();
        }
        public TPixelType FromFloat(float val)
        {
            throw new DummyGenericImplementationException();
        }
        public TPixelType FromInt(int val)
        {
            throw new DummyGenericImplementationException();
        }
        public TPixelType FromUInt(uint val)
        {
            throw new DummyGenericImplementationException();
        }
        public TPixelType FromShort(short val)
        {
            throw new DummyGenericImplementationException();
        }
        public TPixelType FromUShort(ushort val)
        {
            throw new DummyGenericImplementationException();
        }
        public TPixelType FromSByte(sbyte val)
        {
            throw new DummyGenericImplementationException();
        }
        public TPixelType FromByte(byte val)
        {
            throw new DummyGenericImplementationException();
        }

        public bool AreEqual(TPixelType a, TPixelType b)
        {
            throw new DummyGenericImplementationException();
        }
        public bool AreDifferent(TPixelType a, TPixelType b)
        {
            throw new DummyGenericImplementationException();
        }
    }
    /// <summary>
    /// Converter for sbyte values. Conversions to wider signed types keep the sign, and casts to
    /// unsigned types reinterpret the bits.
    /// </summary>
    public readonly struct SByteConverter : INumericConverter<sbyte>
    {
        public double ToDouble(sbyte val)
        {
            return val;
        }
        public float ToFloat(sbyte val)
        {
            return val;
        }
        public int ToInt(sbyte val)
        {
            return val;
        }
        /// <summary>
        /// Sign-extends and reinterprets in an unchecked context: -1 becomes 4294967295.
        /// </summary>
        public uint ToUInt(sbyte val)
        {
            return (uint)val;
        }
        public short ToShort(sbyte val)
        {
            return val;
        }
        public ushort ToUShort(sbyte val)
        {
            return (ushort)val;
        }
        public sbyte ToSByte(sbyte val)
        {
            return val;
        }
        public byte ToByte(sbyte val)
        {
            // Reinterprets the same bits in an unchecked context: -1 becomes 255.
            return (byte)val;
        }

        public sbyte FromDouble(double val)
        {
            // Rounds through Round.SByte instead of casting.
            return Round.SByte(val);
        }
        public sbyte FromFloat(float val)
        {
            return Round.SByte(val);
        }
        public sbyte FromInt(int val)
        {
            return (sbyte)val;
        }
        public sbyte FromUInt(uint val)
        {
            return (sbyte)val;
        }
        public sbyte FromShort(short val)
        {
            return (sbyte)val;
        }
        public sbyte FromUShort(ushort val)
        {
            return (sbyte)val;
        }
        public sbyte FromSByte(sbyte val)
        {
            return val;
        }
        public sbyte FromByte(byte val)
        {
            // Values from 128 up wrap negative in an unchecked context: 200 becomes -56.
            return (sbyte)val;
        }

        public bool AreEqual(sbyte a, sbyte b)
        {
            return a == b;
        }
        public bool AreDifferent(sbyte a, sbyte b)
        {
            return a != b;
        }
    }
    /// <summary>
    /// Converter for short values, following the same cast and rounding rules as the other signed
    /// converters.
    /// </summary>
    public readonly struct ShortConverter : INumericConverter<short>
    {
        public double ToDouble(short val)
        {
            return val;
        }
        public float ToFloat(short val)
        {
            return val;
        }
        public int ToInt(short val)
        {
            return val;
        }
        public uint ToUInt(short val)
        {
            // Sign-extends, so -2 becomes 4294967294 in an unchecked context.
            return (uint)val;
        }
        public short ToShort(short val)
        {
            return val;
        }
        public ushort ToUShort(short val)
        {
            // Reinterprets the bits: -1 becomes 65535 in an unchecked context.
            return (ushort)val;
        }
        public sbyte ToSByte(short val)
        {
            return (sbyte)val;
        }
        public byte ToByte(short val)
        {
            return (byte)val;
        }

        /// <summary>
        /// Rounds through Round.Short rather than truncating.
        /// </summary>
        public short FromDouble(double val)
        {
            return Round.Short(val);
        }
        public short FromFloat(float val)
        {
            return Round.Short(val);
        }
        public short FromInt(int val)
        {
            return (short)val;
        }
        public short FromUInt(uint val)
        {
            return (short)val;
        }
        public short FromShort(short val)
        {
            return val;
        }
        public short FromUShort(ushort val)
        {
            // Values from 32768 up wrap negative in an unchecked context: 40000 becomes -25536.
            return (short)val;
        }
        public short FromSByte(sbyte val)
        {
            return val;
        }
        public short FromByte(byte val)
        {
            return val;
        }

        public bool AreEqual(short a, short b)
        {
            return a == b;
        }
        public bool AreDifferent(short a, short b)
        {
            return a != b;
        }
    }
    /// <summary>
    /// Converter for uint values. Conversions from floating point round half up by adding 0.5
    /// before the cast.
    /// </summary>
    public readonly struct UIntConverter : INumericConverter<uint>
    {
        public double ToDouble(uint val)
        {
            return val;
        }
        public float ToFloat(uint val)
        {
            return val;
        }
        /// <summary>
        /// Values above int.MaxValue wrap in an unchecked context: 3000000000 becomes -1294967296.
        /// </summary>
        public int ToInt(uint val)
        {
            return (int)val;
        }
        public uint ToUInt(uint val)
        {
            return val;
        }
        public short ToShort(uint val)
        {
            return (short)val;
        }
        public ushort ToUShort(uint val)
        {
            return (ushort)val;
        }
        public sbyte ToSByte(uint val)
        {
            return (sbyte)val;
        }
        public byte ToByte(uint val)
        {
            return (byte)val;
        }

        /// <summary>
        /// Non-negative input rounds half up: 7.5 becomes 8 and 7.49 becomes 7.
        /// </summary>
        public uint FromDouble(double val)
        {
            return (uint)(val + 0.5);
        }
        public uint FromFloat(float val)
        {
            return (uint)(val + 0.5f);
        }
        public uint FromInt(int val)
        {
            return (uint)val;
        }
        public uint FromUInt(uint val)
        {
            return val;
        }
        public uint FromShort(short val)
        {
            // Sign-extends before reinterpreting, so -1 becomes 4294967295 in an unchecked
            // context.
            return (uint)val;
        }
        public uint FromUShort(ushort val)
        {
            return val;
        }
        public uint FromSByte(sbyte val)
        {
            return (uint)val;
        }
        public uint FromByte(byte val)
        {
            return val;
        }

        public bool AreEqual(uint a, uint b)
        {
            return a == b;
        }
        public bool AreDifferent(uint a, uint b)
        {
            return a != b;
        }
    }
    /// <summary>
    /// Converter for ulong values; all conversions to narrower integers keep the low bits.
    /// </summary>
    public readonly struct ULongConverter : INumericConverter<ulong>
    {
        public double ToDouble(ulong val)
        {
            return val;
        }
        /// <summary>
        /// Large values lose precision as floats; integers are exact only up to 2^24.
        /// </summary>
        public float ToFloat(ulong val)
        {
            return val;
        }
        public int ToInt(ulong val)
        {
            return (int)val;
        }
        public uint ToUInt(ulong val)
        {
            return (uint)val;
        }
        public short ToShort(ulong val)
        {
            return (short)val;
        }
        public ushort ToUShort(ulong val)
        {
            return (ushort)val;
        }
        public sbyte ToSByte(ulong val)
        {
            return (sbyte)val;
        }
        public byte ToByte(ulong val)
        {
            return (byte)val;
        }

        /// <summary>
        /// Half-up rounding by adding 0.5, as for the other unsigned targets; 10.5 becomes 11.
        /// </summary>
        public ulong FromDouble(double val)
        {
            return (ulong)(val + 0.5);
        }
        public ulong FromFloat(float val)
        {
            return (ulong)(val + 0.5f);
        }
        /// <summary>
        /// Negative ints sign-extend to 64 bits in an unchecked context: -1 becomes
        /// 18446744073709551615.
        /// </summary>
        public ulong FromInt(int val)
        {
            return (ulong)val;
        }
        public ulong FromUInt(uint val)
        {
            return val;
        }
        public ulong FromShort(short val)
        {
            return (ulong)val;
        }
        public ulong FromUShort(ushort val)
        {
            return val;
        }
        public ulong FromSByte(sbyte val)
        {
            return (ulong)val;
        }
        public ulong FromByte(byte val)
        {
            return val;
        }

        public bool AreEqual(ulong a, ulong b)
        {
            return a == b;
        }
        public bool AreDifferent(ulong a, ulong b)
        {
            return a != b;
        }
    }
    /// <summary>
    /// Converter for ushort values. ushort fits in every wider type, so those conversions are
    /// exact.
    /// </summary>
    public readonly struct UShortConverter : INumericConverter<ushort>
    {
        public double ToDouble(ushort val)
        {
            return val;
        }
        public float ToFloat(ushort val)
        {
            return val;
        }
        public int ToInt(ushort val)
        {
            return val;
        }
        public uint ToUInt(ushort val)
        {
            return val;
        }
        /// <summary>
        /// Values from 32768 up wrap negative in an unchecked context: 65535 becomes -1.
        /// </summary>
        public short ToShort(ushort val)
        {
            return (short)val;
        }
        public ushort ToUShort(ushort val)
        {
            return val;
        }
        public sbyte ToSByte(ushort val)
        {
            return (sbyte)val;
        }
        public byte ToByte(ushort val)
        {
            return (byte)val;
        }

        /// <summary>
        /// Half-up rounding: 65534.6 plus 0.5 is 65535.1, which truncates to 65535.
        /// </summary>
        public ushort FromDouble(double val)
        {
            return (ushort)(val + 0.5);
        }
        public ushort FromFloat(float val)
        {
            return (ushort)(val + 0.5f);
        }
        public ushort FromInt(int val)
        {
            return (ushort)val;
        }
        public ushort FromUInt(uint val)
        {
            return (ushort)val;
        }
        /// <summary>
        /// Reinterprets the bits of negative values in an unchecked context: -1 becomes 65535.
        /// </summary>
        public ushort FromShort(short val)
        {
            return (ushort)val;
        }
        public ushort FromUShort(ushort val)
        {
            return val;
        }
        public ushort FromSByte(sbyte val)
        {
            return (ushort)val;
        }
        public ushort FromByte(byte val)
        {
            return val;
        }

        public bool AreEqual(ushort a, ushort b)
        {
            return a == b;
        }
        public bool AreDifferent(ushort a, ushort b)
        {
            return a != b;
        }
    }
}
