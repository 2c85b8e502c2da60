namespace QUARONEX.LibGo.Helpers.NumericConverters
{
    /// <summary>
    /// Converts a pixel type to and from the other numeric types. Implemented by small structs
    /// (ByteConverter, DoubleConverter, ...) so generic code can call it through default(TConverter).
    /// </summary>
    public interface INumericConverter<T>
    {
        double ToDouble(T val);
        float ToFloat(T val);
        int ToInt(T val);
        uint ToUInt(T val);
        short ToShort(T val);
        ushort ToUShort(T val);
        sbyte ToSByte(T val);
        byte ToByte(T val);

        T FromDouble(double val);
        T FromFloat(float val);
        T FromInt(int val);
        T FromUInt(uint val);
        T FromShort(short val);
        T FromUShort(ushort val);
        T FromSByte(sbyte val);
        T FromByte(byte val);

        bool AreEqual(T a, T b);
        bool AreDifferent(T a, T b);
    }
}
