namespace QUARONEX.LibGo.Drawing.Vector
{
	public partial class Symbology
	{
		/// <summary>
		/// The symbology as GDI+ objects for the settings, cached until the settings or a symbol
		/// change (see invalidateCachedSymbology). Pens, brushes and point symbols are scaled by
		/// <see cref="SymbolScale"/>; labels are drawn at the plain DPI.
		/// </summary>
		public GdiSymbology GetGdiSymbology(SymbolSettings settings)
		{
			GdiSymbology result = _gdiSymbology;
			if (result != null && result.CurrentSettings == settings)
				return result;

			SymbolSettings scaled = settings.GetScaled(symbolScale);
			result = new GdiSymbology(settings,
				linePen.GetGdiMultiPen(scaled, transparency),
				fillBrush.GetGdiBrush(scaled, transparency),
				pointSymbol.GetGdiMultiPointSymbol(scaled),
				showLabel,
				labeling.GetGdiLabeling(settings, transparency));
			_gdiSymbology = result;
			return result;
		}
	}
}
