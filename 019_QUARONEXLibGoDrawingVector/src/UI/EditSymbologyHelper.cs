namespace QUARONEX.LibGo.Drawing.Vector.UI
{
    /// <summary>
    /// Creates the dialog that edits a symbol of each kind, offering the symbols of the given lists.
    /// </summary>
    public class EditSymbologyHelper
    {
        public static ChangeSymbolForm<MultiPen> CreateChangeSymbolForm(MultiPen symbol, SymbolLists symbolLists)
        {
            return new LineSymbolForm(symbol, symbolLists);
        }

        public static ChangeSymbolForm<LineSymbol3D> CreateChangeSymbolForm(LineSymbol3D symbol, SymbolLists symbolLists)
        {
            return new LineSymbol3DForm(symbol, symbolLists);
        }

        public static ChangeSymbolForm<FillBrush> CreateChangeSymbolForm(FillBrush symbol, SymbolLists symbolLists)
        {
            return new FillSymbolForm(symbol, symbolLists);
        }

        /// <summary>
        /// <paramref name="part"/> tells whether the top or the side material is edited.
        /// </summary>
        public static ChangeSymbolForm<Material3D> CreateChangeSymbolForm(SymbologyPart part, Material3D symbol, SymbolLists symbolLists)
        {
            return new Material3DForm(part, symbol, symbolLists);
        }

        public static ChangeSymbolForm<MultiPointSymbol> CreateChangeSymbolForm(MultiPointSymbol symbol, SymbolLists symbolLists)
        {
            return new PointSymbolForm(symbol, symbolLists);
        }

        public static ChangeSymbolForm<MultiPointSymbol3D> CreateChangeSymbolForm(MultiPointSymbol3D symbol, SymbolLists symbolLists)
        {
            return new PointSymbol3DForm(symbol, symbolLists);
        }

        public static ChangeSymbolForm<Labeling> CreateChangeSymbolForm(Labeling symbol, SymbolLists symbolLists)
        {
            return new LabelingForm(symbol, symbolLists);
        }

        /// <summary>
        /// The point symbol and labeling are shown in the placement's preview.
        /// </summary>
        public static ChangeSymbolForm<LabelPlacement3D> CreateChangeSymbolForm(LabelPlacement3D symbol, SymbolLists symbolLists,
            MultiPointSymbol pointSymbol, Labeling labeling)
        {
            return new LabelPlacement3DForm(symbol, symbolLists, pointSymbol, labeling);
        }
    }
}
