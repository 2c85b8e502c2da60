/*
 * Fills areas with a bitmap taken from an ImageResource, optionally remapping two colours and
 * fading alpha. The bitmap is scaled so it keeps its physical size at the target DPI.
 * GetGdiSingleFillBrush builds the ImageAttributes and gives a TextureBrush, the scale and the
 * rotation to GdiTextureFillBrush. ExportToXml writes the attributes that
 * SingleFillBrush.ImportFromXml reads back.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Xml;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// Fills with an image tiled at its own resolution (ImageDPI), with up to two colours swapped.
    /// </summary>
    public sealed class TextureFillBrush : SingleFillBrush
    {
        public readonly ImageResource Image;
        public readonly WrapMode WrapMode;
        public readonly float ImageDPI;
        public readonly bool ReplaceColors;
        public readonly Color ReplaceColor1;
        public readonly Color NewColor1;
        public readonly Color ReplaceColor2;
        public readonly Color NewColor2;
        public readonly int Rotation;

        private TextureFillBrush(ImageResource image, WrapMode wrapMode, float imageDPI, bool replaceColors,
            Color replaceColor1, Color newColor1, Color replaceColor2, Color newColor2, int rotation)
        {
            Image = image;
            WrapMode = wrapMode;
            ImageDPI = imageDPI;
            ReplaceColors = replaceColors;
            ReplaceColor1 = replaceColor1;
            NewColor1 = newColor1;
            ReplaceColor2 = replaceColor2;
            NewColor2 = newColor2;
            Rotation = rotation;
        }

        public static TextureFillBrush Create(ImageResource image, WrapMode wrapMode, float imageDPI, bool replaceColors,
            Color replaceColor1, Color newColor1, Color replaceColor2, Color newColor2, int rotation)
        {
            return new TextureFillBrush(image, wrapMode, imageDPI, replaceColors, replaceColor1, newColor1, replaceColor2, newColor2, rotation);
        }

        public override Color GetMainColor()
        {
            // Without colour replacement a fixed gray is returned; with it, the first new colour.
            return ReplaceColors ? NewColor1 : Color.Gray;
        }

        public override GdiSingleFillBrush GetGdiSingleFillBrush(SymbolSettings settings, float transparency)
        {
            Image image = Image.Image;
            using var attributes = new ImageAttributes();
            if (ReplaceColors)
            {
                // Pixels exactly equal to ReplaceColor1 or ReplaceColor2 are drawn as NewColor1 or
                // NewColor2; all other pixels are unchanged.
                attributes.SetRemapTable(new[]
                {
                    new ColorMap { OldColor = ReplaceColor1, NewColor = NewColor1 },
                    new ColorMap { OldColor = ReplaceColor2, NewColor = NewColor2 },
                });
            }
            // A default ColorMatrix is the identity, so setting Matrix33 only scales alpha:
            // transparency 30 multiplies it by 0.7. At 0 the matrix is skipped.
            if (transparency > 0)
                attributes.SetColorMatrix(new ColorMatrix { Matrix33 = (100f - transparency) / 100f });
            attributes.SetWrapMode(WrapMode);
            // The whole image forms one tile, repeated according to WrapMode.
            var brush = new TextureBrush(image, new Rectangle(0, 0, image.Width, image.Height), attributes);
            // The scale converts image pixels to output pixels: a 300 DPI image drawn at 150 DPI
            // gives 0.5 and halves the tile. An ImageDPI of zero or less leaves the scale at 1.
            float scale = ImageDPI > 0 ? settings.DPI / ImageDPI : 1;
            return new GdiTextureFillBrush(brush, scale, scale, Rotation);
        }
    
        internal override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            base.ExportToXml(exportSettings, xmlNode);
            XmlDocument doc = xmlNode.OwnerDocument;
            // A null image is skipped rather than written.
            Image?.ExportToXml(exportSettings, xmlNode, nameof(Image));
            exportSettings.exportAttribute(doc, xmlNode, nameof(WrapMode), WrapMode);
            exportSettings.exportAttribute(doc, xmlNode, nameof(ImageDPI), ImageDPI);
            exportSettings.exportAttribute(doc, xmlNode, nameof(ReplaceColors), ReplaceColors);
            exportSettings.exportAttribute(doc, xmlNode, nameof(ReplaceColor1), ReplaceColor1);
            exportSettings.exportAttribute(doc, xmlNode, nameof(NewColor1), NewColor1);
            exportSettings.exportAttribute(doc, xmlNode, nameof(ReplaceColor2), ReplaceColor2);
            exportSettings.exportAttribute(doc, xmlNode, nameof(NewColor2), NewColor2);
            exportSettings.exportAttribute(doc, xmlNode, nameof(Rotation), Rotation);
        }
}
}
