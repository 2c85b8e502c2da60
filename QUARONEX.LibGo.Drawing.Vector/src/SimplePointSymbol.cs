/*
 * Describes a geometric point marker with its 2D rendering and persistence. The constructor
 * replaces a missing fill or outline with a hollow brush or no line. GdiSimplePointSymbol builds
 * the GDI+ drawer from this instance. ExportToXml adds the shape attributes and the FillBrush and
 * LinePen child elements to what PointSymbol writes, matching what PointSymbol.ImportFromXml reads
 * back.
 */
using System.Drawing;
using System.Xml;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// A geometric marker (circle, rectangle, regular polygon, cross) filled and outlined.
    /// Sizes are at 96 DPI.
    /// </summary>
    public sealed class SimplePointSymbol : PointSymbol
    {
        public readonly SimplePointSymbolType SymbolType;
        public readonly float SymbolWidth;
        public readonly float SymbolHeight;
        public readonly int VertexCount;
        public readonly FillBrush FillBrush;
        public readonly MultiPen LinePen;

        private SimplePointSymbol(SimplePointSymbolType symbolType, float symbolWidth, float symbolHeight, int vertexCount,
            FillBrush fillBrush, MultiPen linePen, float hotSpotX, float hotSpotY, int rotation)
            : base(hotSpotX, hotSpotY, rotation)
        {
            SymbolType = symbolType;
            SymbolWidth = symbolWidth;
            SymbolHeight = symbolHeight;
            VertexCount = vertexCount;
            // A null brush or pen is replaced here, so FillBrush and LinePen are never null
            // afterwards.
            FillBrush = fillBrush ?? FillBrush.Hollow;
            LinePen = linePen ?? MultiPen.NoLine;
        }

        public static SimplePointSymbol Create(SimplePointSymbolType symbolType, float symbolWidth, float symbolHeight, int vertexCount,
            FillBrush fillBrush, MultiPen linePen, float hotSpotX, float hotSpotY, int rotation)
        {
            return new SimplePointSymbol(symbolType, symbolWidth, symbolHeight, vertexCount, fillBrush, linePen, hotSpotX, hotSpotY, rotation);
        }

        /// <summary>
        /// A symbol as wide as high, solid-filled and outlined with one simple pen; the hot spot
        /// defaults to the centre.
        /// </summary>
        public static SimplePointSymbol Create(SimplePointSymbolType symbolType, float size, int vertexCount,
            Color fillColor, Color outlineColor, float outlineWidth, float hotSpotX = .5f, float hotSpotY = .5f, int rotation = 0)
        {
            // The single size is used for both width and height, so a size of 9 gives a 9 by 9
            // symbol.
            return Create(symbolType, size, size, vertexCount, FillBrush.CreateSolid(null, null, fillColor),
                MultiPen.CreateSimplePen(null, null, outlineColor, outlineWidth), hotSpotX, hotSpotY, rotation);
        }

        public override Color GetMainColor()
        {
            // A symbol with at least one fill brush reports that fill's colour; an outline-only
            // symbol reports its pen's colour.
            return FillBrush.BrushCount > 0 ? FillBrush.GetMainColor() : LinePen.GetMainColor();
        }

        protected override GdiPointSymbol createGdiPointSymbol(SymbolSettings settings, float transparency)
        {
            // Rotation is not handled here; PointSymbol.GetGdiPointSymbol wraps the result when
            // the part is turned.
            return GdiSimplePointSymbol.Create(this, settings, transparency);
        }
    
        internal override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            base.ExportToXml(exportSettings, xmlNode);
            XmlDocument doc = xmlNode.OwnerDocument;
            exportSettings.exportAttribute(doc, xmlNode, nameof(SymbolType), SymbolType);
            exportSettings.exportAttribute(doc, xmlNode, nameof(SymbolWidth), SymbolWidth);
            exportSettings.exportAttribute(doc, xmlNode, nameof(SymbolHeight), SymbolHeight);
            exportSettings.exportAttribute(doc, xmlNode, nameof(VertexCount), VertexCount);
            // Brush and pen are written as child elements named FillBrush and LinePen, which is
            // where the import looks for them.
            XmlHelper.ExportResourceToXml(exportSettings, XmlHelper.createNode(doc, xmlNode, nameof(FillBrush)), FillBrush);
            XmlHelper.ExportResourceToXml(exportSettings, XmlHelper.createNode(doc, xmlNode, nameof(LinePen)), LinePen);
        }
}
}
