namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// Element width of a binary array.
    /// </summary>
    public enum BinArrayType
    {
        UShort,
        UInt,
        ULong,
        BinArrayDictionarySerializableWithHashSet = ULong, // name the GDAL reader gives it
    };
}
