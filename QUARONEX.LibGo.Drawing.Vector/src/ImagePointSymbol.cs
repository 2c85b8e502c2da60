/*
 * Describes a point marker drawn from an image resource at a given width and height, with the hot
 * spot centred unless given. It creates its GDI symbol through GdiImagePointSymbol.Create and
 * exports the image and size after the base attributes.
 */
using System.Drawing;
using System.Xml;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// A marker drawn from an image, scaled to Width x Height pixels at 96 DPI.
    /// </summary>
    public sealed class ImagePointSymbol : PointSymbol
    {
        public readonly ImageResource Image;
        public readonly float Width;
        public readonly float Height;

        private ImagePointSymbol(ImageResource image, float width, float height, float hotSpotX, float hotSpotY, int rotation)
            : base(hotSpotX, hotSpotY, rotation)
        {
            Image = image;
            Width = width;
            Height = height;
        }

        public static ImagePointSymbol Create(ImageResource image, float width, float height, float hotSpotX = .5f, float hotSpotY = .5f, int rotation = 0)
        {
            return new ImagePointSymbol(image, width, height, hotSpotX, hotSpotY, rotation);
        }

        /// <summary>
        /// The colour of the image's middle pixel.
        /// </summary>
        public override Color GetMainColor()
        {
            // Only a Bitmap with both sides positive is sampled: a 5 x 3 bitmap gives the pixel at
            // (2, 1). A null resource, a null image or another image type gives Transparent.
            if (Image?.Image is Bitmap bitmap && bitmap.Width > 0 && bitmap.Height > 0)
                return bitmap.GetPixel(bitmap.Width / 2, bitmap.Height / 2);
            return Color.Transparent;
        }

        protected override GdiPointSymbol createGdiPointSymbol(SymbolSettings settings, float transparency)
        {
            return GdiImagePointSymbol.Create(this, settings, transparency);
        }
    
        internal override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            base.ExportToXml(exportSettings, xmlNode);
            XmlDocument doc = xmlNode.OwnerDocument;
            // Without an image nothing is written for it, so only Width and Height follow the base
            // attributes.
            Image?.ExportToXml(exportSettings, xmlNode, nameof(Image));
            exportSettings.exportAttribute(doc, xmlNode, nameof(Width), Width);
            exportSettings.exportAttribute(doc, xmlNode, nameof(Height), Height);
        }
}
}
