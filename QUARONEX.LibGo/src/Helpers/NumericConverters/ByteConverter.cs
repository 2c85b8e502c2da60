/*
 * Converts between byte and the other numeric types through INumericConverter. Widening returns
 * the value unchanged, floating-point input is rounded half up, and integer input is narrowed by
 * cast.
 */
namespace QUARONEX.LibGo.Helpers.NumericConverters
{
    public readonly struct ByteConverter : INumericConverter<byte>
    {
        public double ToDouble(byte val)
        { return val; }
        public float ToFloat(byte val)
        { return val; }
        public int ToInt(byte val)
        { return val; }
        public uint ToUInt(byte val)
        { return val; }
        public short ToShort(byte val)
        { return val; }
        public ushort ToUShort(byte val)
        { return val; }
        /// <summary>
        /// Values above 127 wrap to negative numbers. For example, 200 gives -56.
        /// </summary>
        public sbyte ToSByte(byte val)
        { return (sbyte)val; }
        public byte ToByte(byte val)
        { return val; }

        /// <summary>
        /// Adds 0.5 and truncates, so 2.5 gives 3 and 2.4 gives 2.
        /// </summary>
        public byte FromDouble(double val)
        { return (byte)(val + 0.5); }
        public byte FromFloat(float val)
        { return (byte)(val + 0.5f); }
        /// <summary>
        /// Keeps the low 8 bits, so 300 gives 44.
        /// </summary>
        public byte FromInt(int val)
        { return (byte)val; }
        public byte FromUInt(uint val)
        { return (byte)val; }
        public byte FromShort(short val)
        { return (byte)val; }
        public byte FromUShort(ushort val)
        { return (byte)val; }
        /// <summary>
        /// -1 becomes 255.
        /// </summary>
        public byte FromSByte(sbyte val)
        { return (byte)val; }
        public byte FromByte(byte val)
        { return val; }


        public bool AreEqual(byte a, byte b)
        { return a == b; }
        public bool AreDifferent(byte a, byte b)
        { return a != b; }
    }
}
