using System.Drawing;
using QUARONEX.LibGo;

namespace QUARONEX.LibGo.Drawing.Vector;

/// <summary>
/// A base class for VectorMap drawing mechanism. It encapsulates everything that a vector map symbol should have in common with others.
/// </summary>
public abstract class BaseSymbol : IPreviewable {
	/// <summary>
	/// A flag that usually indicates the symbol belongs to default symbols and should not be saved sight it can be overwritten be another instance with an equal name.
	/// </summary>
	public bool IsDefaultSymbol = false;

	/// <summary>
	/// Draws a preview of the symbol into the selected surface.
	/// </summary>
	/// <param name="cacheInstance">A <see cref="SymbolCacheInstance"/> object to be used to cache created preview bitmaps and resources needed for declaration of the symbol.</param>
	/// <param name="graphics">A graphics to draw into.</param>
	/// <param name="rectangle">A rectangle to place the preview to.</param>
	/// <param name="dpi">A resolution of the target device in dots per inch.</param>
	/// <param name="transparency">Selected overview transparency in percent.</param>
	public abstract void DrawPreview(SymbolCacheInstance cacheInstance, Graphics graphics, Rectangle rectangle, float dpi, float transparency);

	/// <summary>
	/// Returns the name of the symbol.
	/// </summary>
	/// <returns>The name of the symbol.</returns>
	public override string ToString() {
		// Every symbol reports the same generic unnamed text unless a subclass overrides this.
		return ResLibGoStrings.UnnamedSymbol;
	}
}
