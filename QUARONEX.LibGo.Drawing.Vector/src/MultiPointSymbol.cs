using System;
using System.Drawing;
using System.Xml;
using QUARONEX.LibGo.Xml;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// A point symbol made of parts drawn one over the other at the same map point, the first
    /// part at the bottom.
    /// </summary>
    public sealed class MultiPointSymbol : BaseSymbolWithNameAndCategory, IXmlExportableResource
    {
        public static readonly MultiPointSymbol Empty = Create("Empty", CategoryGeneral);
        public static readonly MultiPointSymbol Default = Create("Default", CategoryGeneral,
            SimplePointSymbol.Create(SimplePointSymbolType.Circle, 7, 3, Color.Blue, Color.Black, 1, .5f, .5f, 0));

        private readonly PointSymbol[] symbols;

        private MultiPointSymbol(string name, string category, PointSymbol[] symbols) : base(name, category)
        {
            this.symbols = symbols;
        }

        public static MultiPointSymbol Create(string name, string category, params PointSymbol[] symbols)
        {
            return new MultiPointSymbol(name, category, symbols ?? Array.Empty<PointSymbol>());
        }

        /// <summary>
        /// One image part of 32 x 32 pixels anchored at its centre.
        /// </summary>
        public static MultiPointSymbol CreateSimpleImageSymbol(string name, string category, string imagePath)
        {
            return Create(name, category, ImagePointSymbol.Create(ImageResource.Create(imagePath), 32, 32, .5f, .5f));
        }

        public int SymbolCount => symbols.Length;

        public bool IsEmpty => symbols.Length == 0;

        public PointSymbol this[int index] => symbols[index];

        /// <summary>
        /// The larger side of the bounds of all parts at 96 DPI.
        /// </summary>
        public float SymbolSize
        {
            get
            {
                if (IsEmpty)
                    return 0;
                RectangleF rect = GetGdiMultiPointSymbol(new SymbolSettings(SymbolCacheInstance.DefaultSymbolCacheInstance, 96)).DrawRect;
                return Math.Max(rect.Width, rect.Height);
            }
        }

        /// <summary>
        /// The colour of the top part; transparent without parts.
        /// </summary>
        public Color GetMainColor()
        {
            return IsEmpty ? Color.Transparent : symbols[symbols.Length - 1].GetMainColor();
        }

        /// <summary>
        /// A copy of <paramref name="symbol"/> (or of the default symbol) named
        /// <paramref name="name"/> whose simple and font parts are drawn in <paramref name="color"/>.
        /// </summary>
        public static MultiPointSymbol GetWithAdjustedColor(MultiPointSymbol symbol, string name, Color color)
        {
            symbol ??= Default;
            var result = new PointSymbol[symbol.symbols.Length];
            for (int i = 0; i < result.Length; i++)
            {
                PointSymbol s = symbol.symbols[i];
                if (s is SimplePointSymbol simple)
                    s = SimplePointSymbol.Create(simple.SymbolType, simple.SymbolWidth, simple.SymbolHeight, simple.VertexCount,
                        FillBrush.GetWithAdjustedColor(simple.FillBrush, null, color), simple.LinePen,
                        simple.HotSpotX, simple.HotSpotY, simple.Rotation);
                else if (s is FontPointSymbol font)
                    s = FontPointSymbol.Create(font.Character, font.FontSize, color, font.FontFamily, font.FontStyle,
                        font.HotSpotX, font.HotSpotY, font.Rotation);
                result[i] = s;
            }
            return Create(name, symbol.Category, result);
        }

        public GdiMultiPointSymbol GetGdiMultiPointSymbol(SymbolSettings settings, float transparency = 0)
        {
            var gdiSymbols = new GdiPointSymbol[symbols.Length];
            for (int i = 0; i < symbols.Length; i++)
                gdiSymbols[i] = symbols[i].GetGdiPointSymbol(settings, transparency);
            return new GdiMultiPointSymbol(gdiSymbols);
        }

        /// <summary>
        /// The preview without transparency.
        /// </summary>
        public void DrawPreview(SymbolCacheInstance cacheInstance, Graphics graphics, Rectangle rectangle, float dpi)
        {
            DrawPreview(cacheInstance, graphics, rectangle, dpi, 0f);
        }

        public override void DrawPreview(SymbolCacheInstance cacheInstance, Graphics graphics, Rectangle rectangle, float dpi, float transparency)
        {
            DrawPreview(cacheInstance, graphics, rectangle, dpi, transparency, false);
        }

        /// <summary>
        /// Draws all parts at the middle of the rectangle; with <paramref name="centerAndScale"/>
        /// the parts' bounds are centred and shrunk to fit when larger than the rectangle.
        /// </summary>
        public void DrawPreview(SymbolCacheInstance cacheInstance, Graphics graphics, Rectangle rectangle, float dpi, float transparency, bool centerAndScale)
        {
            if (IsEmpty)
                return;
            Symbology.SetPreviewMode(graphics);
            GdiMultiPointSymbol gdi = GetGdiMultiPointSymbol(new SymbolSettings(cacheInstance, dpi), transparency);
            float x = rectangle.Left + rectangle.Width / 2f;
            float y = rectangle.Top + rectangle.Height / 2f;
            if (centerAndScale)
            {
                RectangleF bounds = gdi.DrawRect;
                float scale = Math.Min(1f, Math.Min(rectangle.Width / Math.Max(bounds.Width, 1f), rectangle.Height / Math.Max(bounds.Height, 1f)));
                if (scale < 1f)
                {
                    gdi = GetGdiMultiPointSymbol(new SymbolSettings(cacheInstance, dpi * scale), transparency);
                    bounds = gdi.DrawRect;
                }
                x -= bounds.X + bounds.Width / 2f;
                y -= bounds.Y + bounds.Height / 2f;
            }
            gdi.DrawSymbol(graphics, x, y);
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Name) ? base.ToString() : Name;
        }
    
        /// <summary>
        /// Writes name and category as attributes and each part as a "Symbol" child, bottom part first.
        /// </summary>
        public void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            XmlDocument doc = xmlNode.OwnerDocument;
            exportSettings.exportAttribute(doc, xmlNode, "SymbolName", Name);
            exportSettings.exportAttribute(doc, xmlNode, nameof(Category), Category);
            foreach (PointSymbol symbol in symbols)
                symbol.ExportToXml(exportSettings, XmlHelper.createNode(doc, xmlNode, "Symbol"));
        }

        /// <summary>
        /// Reads what <see cref="ExportToXml"/> wrote; parts of an unknown type are left out (logged).
        /// </summary>
        public static MultiPointSymbol ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            string name = null, category = null;
            importSettings.importOptionalAttribute(xmlNode, "SymbolName", ref name, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(Category), ref category, errorLogger);
            var result = new List<PointSymbol>();
            foreach (XmlNode node in xmlNode.GetChildNodes("Symbol"))
            {
                PointSymbol symbol = PointSymbol.ImportFromXml(importSettings, node, errorLogger);
                if (symbol != null)
                    result.Add(symbol);
            }
            return Create(name, category, result.ToArray());
        }
}
}
