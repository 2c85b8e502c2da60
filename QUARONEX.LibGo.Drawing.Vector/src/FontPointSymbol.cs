/*
 * Describes a point marker that shows one font character, with character, size, colour, family and
 * style fixed at creation. Hot spot and rotation go to the base class; the symbol builds its GDI
 * drawing object on request and writes its own settings to XML after the base class's attributes.
 */
using System.Drawing;
using System.Xml;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// A marker drawn as one character of a font. The font size is in points.
    /// </summary>
    public sealed class FontPointSymbol : PointSymbol
    {
        public readonly char Character;
        public readonly float FontSize;
        public readonly Color FontColor;
        public readonly FontFamilyResource FontFamily;
        public readonly FontStyle FontStyle;

        /// <summary>
        /// Private so instances come only from Create.
        /// </summary>
        private FontPointSymbol(char character, float fontSize, Color fontColor, FontFamilyResource fontFamily, FontStyle fontStyle,
            float hotSpotX, float hotSpotY, int rotation) : base(hotSpotX, hotSpotY, rotation)
        {
            Character = character;
            FontSize = fontSize;
            FontColor = fontColor;
            FontFamily = fontFamily;
            FontStyle = fontStyle;
        }

        public static FontPointSymbol Create(char character, float fontSize, Color fontColor, FontFamilyResource fontFamily,
            FontStyle fontStyle, float hotSpotX, float hotSpotY, int rotation)
        {
            return new FontPointSymbol(character, fontSize, fontColor, fontFamily, fontStyle, hotSpotX, hotSpotY, rotation);
        }

        public override Color GetMainColor()
        {
            return FontColor;
        }

        /// <summary>
        /// Builds a new GDI symbol on every call from this symbol, the given settings and the
        /// transparency.
        /// </summary>
        protected override GdiPointSymbol createGdiPointSymbol(SymbolSettings settings, float transparency)
        {
            return new GdiFontPointSymbol(this, settings, transparency);
        }
    
        /// <summary>
        /// The character is written as its code, the font family by name.
        /// </summary>
        internal override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            base.ExportToXml(exportSettings, xmlNode);
            XmlDocument doc = xmlNode.OwnerDocument;
            // 'A' is written as 65.
            exportSettings.exportAttribute(doc, xmlNode, nameof(Character), (int)Character);
            exportSettings.exportAttribute(doc, xmlNode, nameof(FontSize), FontSize);
            exportSettings.exportAttribute(doc, xmlNode, nameof(FontColor), FontColor);
            // A null font family exports a null name instead of throwing.
            exportSettings.exportAttribute(doc, xmlNode, nameof(FontFamily), FontFamily?.Name);
            exportSettings.exportAttribute(doc, xmlNode, nameof(FontStyle), FontStyle);
        }
}
}
