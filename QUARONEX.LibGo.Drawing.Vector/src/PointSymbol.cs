/*
 * Describes one part of a 2D point symbol and turns it into a GDI+ drawer. A subclass supplies
 * createGdiPointSymbol, and GetGdiPointSymbol wraps that result in a rotated drawer when the part
 * is turned. DrawPreview uses the same path to draw the part centred in a rectangle. ExportToXml
 * writes the shared attributes, and subclasses extend it with their own. The static ImportFromXml
 * reads the "Type" attribute back, picks the matching subclass, fills every missing attribute with
 * a default and builds the part through that subclass's Create method.
 */
using System.Drawing;
using System.Xml;
using QUARONEX.LibGo.Xml;
using System;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// One part of a <see cref="MultiPointSymbol"/>. The hot spot (0..1 of the symbol's width,
    /// and of its height from the bottom) is placed on the map point.
    /// </summary>
    public abstract class PointSymbol : BaseSymbol
    {
        /// <summary>
        /// Stored as given with no range check; ImportFromXml defaults both to 0.5, the centre.
        /// </summary>
        public readonly float HotSpotX;
        public readonly float HotSpotY;
        /// <summary>Clockwise rotation in degrees.</summary>
        public readonly int Rotation;

        protected PointSymbol(float hotSpotX, float hotSpotY, int rotation)
        {
            HotSpotX = hotSpotX;
            HotSpotY = hotSpotY;
            Rotation = rotation;
        }

        public abstract Color GetMainColor();

        protected abstract GdiPointSymbol createGdiPointSymbol(SymbolSettings settings, float transparency);

        /// <summary>
        /// The GDI+ symbol at the settings' DPI, turned about the map point when rotated.
        /// </summary>
        public GdiPointSymbol GetGdiPointSymbol(SymbolSettings settings, float transparency)
        {
            GdiPointSymbol symbol = createGdiPointSymbol(settings, transparency);
            // Whole turns count as no rotation: 360 or -720 give remainder 0 and return the plain
            // symbol, while 450 gives 90 and is wrapped with the full 450. C# keeps the sign, so
            // -90 % 360 is -90 and that part is also wrapped.
            return Rotation % 360 == 0 ? symbol : new GdiRotatedPointSymbol(symbol, Rotation);
        }

        /// <summary>
        /// Draws the symbol with its hot spot in the middle of the rectangle.
        /// </summary>
        public override void DrawPreview(SymbolCacheInstance cacheInstance, Graphics graphics, Rectangle rectangle, float dpi, float transparency)
        {
            // Preview mode is set on the graphics before the symbol is built at the given DPI.
            Symbology.SetPreviewMode(graphics);
            // Float division keeps half pixels: a rectangle at Left 10 with Width 41 puts the hot
            // spot at x 30.5.
            GetGdiPointSymbol(new SymbolSettings(cacheInstance, dpi), transparency)
                .DrawSymbol(graphics, rectangle.Left + rectangle.Width / 2f, rectangle.Top + rectangle.Height / 2f);
        }
    
        /// <summary>
        /// Writes the part as attributes of <paramref name="xmlNode"/>, its type in "Type".
        /// </summary>
        internal virtual void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            XmlDocument doc = xmlNode.OwnerDocument;
            // ImportFromXml hands this type string to XmlHelper.GetGlobalType to choose the
            // subclass, so the two must stay in step.
            exportSettings.exportAttribute(doc, xmlNode, "Type", XmlHelper.GetTypeString(GetType()));
            exportSettings.exportAttribute(doc, xmlNode, nameof(HotSpotX), HotSpotX);
            exportSettings.exportAttribute(doc, xmlNode, nameof(HotSpotY), HotSpotY);
            exportSettings.exportAttribute(doc, xmlNode, nameof(Rotation), Rotation);
        }

        /// <summary>
        /// Reads a part written by <see cref="ExportToXml"/>; null (logged) for an unknown type.
        /// </summary>
        internal static PointSymbol ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            string typeString = null;
            // Each local starts at the default that is kept when its attribute is absent; the same
            // pattern runs through the whole method.
            importSettings.importOptionalAttribute(xmlNode, "Type", ref typeString, errorLogger);
            Type type = XmlHelper.GetGlobalType(typeString);
            float hotSpotX = .5f, hotSpotY = .5f;
            int rotation = 0;
            importSettings.importOptionalAttribute(xmlNode, nameof(HotSpotX), ref hotSpotX, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(HotSpotY), ref hotSpotY, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(Rotation), ref rotation, errorLogger);
            // Each known subclass reads its own attributes in its own branch and is built through
            // its Create method; a subclass without a branch falls through to the error below.
            if (type == typeof(SimplePointSymbol))
            {
                SimplePointSymbolType symbolType = SimplePointSymbolType.Circle;
                // Defaults for a part missing these attributes: a 7 by 7 circle and a vertex count
                // of 3.
                float symbolWidth = 7, symbolHeight = 7;
                int vertexCount = 3;
                importSettings.importOptionalAttribute(xmlNode, nameof(SimplePointSymbol.SymbolType), ref symbolType, errorLogger);
                importSettings.importOptionalAttribute(xmlNode, nameof(SimplePointSymbol.SymbolWidth), ref symbolWidth, errorLogger);
                importSettings.importOptionalAttribute(xmlNode, nameof(SimplePointSymbol.SymbolHeight), ref symbolHeight, errorLogger);
                importSettings.importOptionalAttribute(xmlNode, nameof(SimplePointSymbol.VertexCount), ref vertexCount, errorLogger);
                FillBrush fillBrush = null;
                MultiPen linePen = null;
                // Brush and pen are child elements rather than attributes; when one is missing its
                // local stays null, and SimplePointSymbol then replaces it with a hollow brush or
                // no line.
                XmlNode node = xmlNode.SelectSingleNode(nameof(SimplePointSymbol.FillBrush));
                if (node != null)
                    fillBrush = XmlHelper.ImportResourceFromXml(importSettings, node, errorLogger, FillBrush.ImportFromXml);
                node = xmlNode.SelectSingleNode(nameof(SimplePointSymbol.LinePen));
                if (node != null)
                    linePen = XmlHelper.ImportResourceFromXml(importSettings, node, errorLogger, MultiPen.ImportFromXml);
                return SimplePointSymbol.Create(symbolType, symbolWidth, symbolHeight, vertexCount, fillBrush, linePen, hotSpotX, hotSpotY, rotation);
            }
            if (type == typeof(FontPointSymbol))
            {
                // The character is read as an int and narrowed to char when the symbol is built.
                int character = 'A';
                float fontSize = 12;
                Color fontColor = Color.Black;
                // Without a FontFamily attribute the part uses the name of the generic sans-serif
                // family.
                string fontFamily = FontFamily.GenericSansSerif.Name;
                FontStyle fontStyle = FontStyle.Regular;
                importSettings.importOptionalAttribute(xmlNode, nameof(FontPointSymbol.Character), ref character, errorLogger);
                importSettings.importOptionalAttribute(xmlNode, nameof(FontPointSymbol.FontSize), ref fontSize, errorLogger);
                importSettings.importOptionalAttribute(xmlNode, nameof(FontPointSymbol.FontColor), ref fontColor, errorLogger);
                importSettings.importOptionalAttribute(xmlNode, nameof(FontPointSymbol.FontFamily), ref fontFamily, errorLogger);
                importSettings.importOptionalAttribute(xmlNode, nameof(FontPointSymbol.FontStyle), ref fontStyle, errorLogger);
                return FontPointSymbol.Create((char)character, fontSize, fontColor, FontFamilyResource.Create(fontFamily), fontStyle, hotSpotX, hotSpotY, rotation);
            }
            if (type == typeof(ImagePointSymbol))
            {
                // ImageResource reads the image itself under the attribute name Image; width and
                // height default to 32.
                ImageResource image = ImageResource.ImportFromXml(importSettings, xmlNode, nameof(ImagePointSymbol.Image), errorLogger);
                float width = 32, height = 32;
                importSettings.importOptionalAttribute(xmlNode, nameof(ImagePointSymbol.Width), ref width, errorLogger);
                importSettings.importOptionalAttribute(xmlNode, nameof(ImagePointSymbol.Height), ref height, errorLogger);
                return ImagePointSymbol.Create(image, width, height, hotSpotX, hotSpotY, rotation);
            }
            // Unknown or missing types are logged only when a logger is given, and null is
            // returned either way, so callers must handle a null part.
            errorLogger?.LogError($"Unknown point symbol type '{typeString}'.");
            return null;
        }
}
}
