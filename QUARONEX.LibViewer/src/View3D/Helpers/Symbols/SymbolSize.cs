namespace QUARONEX.LibViewer.View3D.Helpers.Symbols
{
    /// <summary>
    /// The largest extent (distance to the symbol origin) of a set of 3D symbols, per size unit:
    /// metres, scene thousandths and pixels; 0 where no symbol uses the unit.
    /// </summary>
    public struct SymbolSize
    {
        public float SizeMeter;
        public float SizeScene;
        public float SizePixel;
    }
}
