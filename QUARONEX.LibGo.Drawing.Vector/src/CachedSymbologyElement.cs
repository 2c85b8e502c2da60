namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// The class used for storing cached symbol.
    /// </summary>
    public sealed class CachedSymbologyElement<T>
    {
        /// <summary>
        /// Rendered symbol.
        /// </summary>
        public readonly T Symbol;
        /// <summary>
        /// Rendering settings.
        /// </summary>
        public readonly SymbolSettings DrawMapInfoSettings;
        /// <summary>
        /// Symbol transparency.
        /// </summary>
        public readonly float Transparency;
        /// <summary>
        /// Creates new instance.
        /// </summary>
        /// <param name="symbol">Symbol element.</param>
        /// <param name="drawMapInfoSettings">Draw settings</param>
        /// <param name="transperancy">Symbol transparency.</param>
        public CachedSymbologyElement(T symbol, SymbolSettings drawMapInfoSettings, float transperancy)
        {
            // Symbol, settings and transparency are stored together so a cached symbol can be
            // matched against the settings and transparency it was drawn with.
            Symbol = symbol;
            DrawMapInfoSettings = drawMapInfoSettings;
            // The value is stored exactly as passed, with no range check.
            Transparency = transperancy;
        }
    }
}
