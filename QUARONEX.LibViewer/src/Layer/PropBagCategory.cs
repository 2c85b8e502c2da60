namespace QUARONEX.LibViewer.Layer
{
    /// <summary>
    /// Category keys of layer properties in the property grid, as the layers also write them out.
    /// </summary>
    public static class PropBagCategory
    {
        public const string Symbology = "Symbology";
        public const string Snapping = "Snapping";
        public const string Selection = "Selection";
    }
}
