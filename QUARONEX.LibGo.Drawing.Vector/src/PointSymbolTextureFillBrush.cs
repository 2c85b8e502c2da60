/*
 * Builds a fill brush that tiles a multi-part point symbol. GetGdiSingleFillBrush renders the
 * symbol once into a bitmap tile, sized to the symbol's drawn bounds plus the margin on every side
 * and painted over the background colour. It then wraps the tile in a texture brush with the
 * chosen wrap mode and rotation.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// Fills with a point symbol repeated on a grid; Margin (pixels at 96 DPI) is the free space
    /// around each symbol.
    /// </summary>
    public sealed class PointSymbolTextureFillBrush : SingleFillBrush
    {
        public readonly MultiPointSymbol PointSymbol;
        public readonly WrapMode WrapMode;
        public readonly float Margin;
        public readonly Color BackColor;
        public readonly int Rotation;

        private PointSymbolTextureFillBrush(MultiPointSymbol pointSymbol, WrapMode wrapMode, float margin, Color backColor, int rotation)
        {
            PointSymbol = pointSymbol;
            WrapMode = wrapMode;
            Margin = margin;
            BackColor = backColor;
            Rotation = rotation;
        }

        /// <summary>
        /// A null symbol becomes MultiPointSymbol.Default, so the GDI+ path never sees null.
        /// </summary>
        public static PointSymbolTextureFillBrush Create(MultiPointSymbol pointSymbol, WrapMode wrapMode, float margin, Color backColor, int rotation)
        {
            return new PointSymbolTextureFillBrush(pointSymbol ?? MultiPointSymbol.Default, wrapMode, margin, backColor, rotation);
        }

        /// <summary>
        /// Reports the symbol's colour, not BackColor.
        /// </summary>
        public override Color GetMainColor()
        {
            return PointSymbol.GetMainColor();
        }

        /// <summary>
        /// Paints one symbol in the middle of a tile of its size plus the margins.
        /// </summary>
        public override GdiSingleFillBrush GetGdiSingleFillBrush(SymbolSettings settings, float transparency)
        {
            GdiMultiPointSymbol symbol = PointSymbol.GetGdiMultiPointSymbol(settings, transparency);
            // Margin is scaled like the other lengths: 4 at 96 DPI becomes 6 at 144 DPI.
            float margin = Margin * settings.DPI / 96f;
            RectangleF rect = symbol.DrawRect;
            // Tile sizes round up and never drop below 1: a symbol 10.4 wide with a 3 pixel margin
            // gives ceil(16.4) = 17, and an empty symbol with no margin still gets a 1 by 1 tile.
            int w = Math.Max(1, (int)Math.Ceiling(rect.Width + 2 * margin));
            int h = Math.Max(1, (int)Math.Ceiling(rect.Height + 2 * margin));
            var tile = new Bitmap(w, h);
            using (Graphics g = Graphics.FromImage(tile))
            {
                g.Clear(SinglePen.ApplyTransparency(BackColor, transparency));
                g.SmoothingMode = SmoothingMode.AntiAlias;
                // Shifting by the margin minus the DrawRect origin puts the symbol's drawn bounds
                // exactly margin pixels in from the tile's top left, even when DrawRect starts at
                // a negative offset.
                symbol.DrawSymbol(g, margin - rect.X, margin - rect.Y);
            }
            return new GdiTextureFillBrush(new TextureBrush(tile, WrapMode), 1, 1, Rotation);
        }
    
        internal override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            base.ExportToXml(exportSettings, xmlNode);
            XmlDocument doc = xmlNode.OwnerDocument;
            XmlHelper.ExportResourceToXml(exportSettings, XmlHelper.createNode(doc, xmlNode, nameof(PointSymbol)), PointSymbol);
            exportSettings.exportAttribute(doc, xmlNode, nameof(WrapMode), WrapMode);
            exportSettings.exportAttribute(doc, xmlNode, nameof(Margin), Margin);
            exportSettings.exportAttribute(doc, xmlNode, nameof(BackColor), BackColor);
            exportSettings.exportAttribute(doc, xmlNode, nameof(Rotation), Rotation);
        }
}
}
