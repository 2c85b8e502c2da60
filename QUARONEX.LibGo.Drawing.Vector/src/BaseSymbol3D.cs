using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// The part all 3D symbols share: name, category, the view angles of the preview and the rendered
    /// preview image, which the 3D viewer fills in once it has drawn the symbol.
    /// </summary>
    public abstract class BaseSymbol3D : BaseSymbolWithNameAndCategory
    {
        public readonly int PreviewAzimuth;
        public readonly int PreviewElevation;

        /// <summary>
        /// The rendered preview; null until the 3D viewer has drawn it.
        /// </summary>
        public ImageResource Preview;

        /// <summary>
        /// The scale the preview was rendered at, relative to 96 DPI.
        /// </summary>
        public float PreviewDpiScaling;

        protected BaseSymbol3D(string name, string category, int previewAzimuth, int previewElevation,
            ImageResource preview, float previewDpiScaling) : base(name, category)
        {
            PreviewAzimuth = previewAzimuth;
            PreviewElevation = previewElevation;
            Preview = preview;
            PreviewDpiScaling = previewDpiScaling > 0 ? previewDpiScaling : 1f;
        }

        /// <summary>
        /// Draws the rendered preview centred in the rectangle at the target DPI (never larger than
        /// the rectangle); without a preview, <see cref="DrawSimplePreview"/> draws the main colour.
        /// </summary>
        public override void DrawPreview(SymbolCacheInstance cacheInstance, Graphics graphics, Rectangle rectangle, float dpi, float transparency)
        {
            Symbology.SetPreviewMode(graphics);
            ImageResource preview = Preview;
            if (preview == null)
            {
                DrawSimplePreview(graphics, rectangle, transparency);
                return;
            }

            float scale = dpi / 96f / PreviewDpiScaling;
            float width = preview.Width * scale;
            float height = preview.Height * scale;
            float fit = Math.Min(1f, Math.Min(rectangle.Width / width, rectangle.Height / height));
            width *= fit;
            height *= fit;
            var dest = new Rectangle((int)(rectangle.Left + (rectangle.Width - width) / 2f),
                (int)(rectangle.Top + (rectangle.Height - height) / 2f), (int)width, (int)height);

            using var attributes = new ImageAttributes();
            attributes.SetColorMatrix(new ColorMatrix { Matrix33 = (100f - transparency) / 100f });
            graphics.DrawImage(preview.Image, dest, 0, 0, preview.Width, preview.Height, GraphicsUnit.Pixel, attributes);
        }

        /// <summary>
        /// The preview without transparency, as the property grid editors draw it.
        /// </summary>
        public void DrawPreview(SymbolCacheInstance cacheInstance, Graphics graphics, Rectangle rectangle, float dpi)
        {
            DrawPreview(cacheInstance, graphics, rectangle, dpi, 0f);
        }

        protected abstract void DrawSimplePreview(Graphics graphics, Rectangle rectangle, float transparency);

        /// <summary>
        /// Writes name, category, preview angles and the rendered preview as attributes (and a
        /// PreviewImage child) of the symbol's node.
        /// </summary>
        protected void exportBase(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            XmlDocument doc = xmlNode.OwnerDocument;
            exportSettings.exportAttribute(doc, xmlNode, "SymbolName", Name);
            exportSettings.exportAttribute(doc, xmlNode, nameof(Category), Category);
            exportSettings.exportAttribute(doc, xmlNode, nameof(PreviewAzimuth), PreviewAzimuth);
            exportSettings.exportAttribute(doc, xmlNode, nameof(PreviewElevation), PreviewElevation);
            exportSettings.exportAttribute(doc, xmlNode, nameof(PreviewDpiScaling), PreviewDpiScaling);
            if (exportSettings == null || exportSettings.ExportSymbolPreviews)
                Preview?.ExportToXml(exportSettings, xmlNode, "PreviewImage");
        }

        /// <summary>
        /// Reads what <see cref="exportBase"/> wrote; values that are missing keep what the caller passed.
        /// </summary>
        protected static void importBase(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger,
            ref string name, ref string category, ref int previewAzimuth, ref int previewElevation,
            out ImageResource preview, out float previewDpiScaling)
        {
            importSettings.importOptionalAttribute(xmlNode, "SymbolName", ref name, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(Category), ref category, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(PreviewAzimuth), ref previewAzimuth, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(PreviewElevation), ref previewElevation, errorLogger);
            previewDpiScaling = 1f;
            importSettings.importOptionalAttribute(xmlNode, nameof(PreviewDpiScaling), ref previewDpiScaling, errorLogger);
            preview = ImageResource.ImportFromXml(importSettings, xmlNode, "PreviewImage", errorLogger);
        }

        /// <summary>
        /// A file path as saved: relative to the settings' folders where it lies under one.
        /// </summary>
        protected static string exportPath(ExportImportSettings exportSettings, string path)
        {
            return exportSettings == null ? path : exportSettings.GetRelativePath(path);
        }

        /// <summary>
        /// A file path read back from XML: absolute again, and null for an empty one (no file).
        /// </summary>
        protected static string importPath(ExportImportSettings importSettings, string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            return importSettings == null ? path : importSettings.GetAbsolutePath(path);
        }

        protected bool baseEquals(BaseSymbol3D other)
        {
            return GetType() == other.GetType() && Name == other.Name && Category == other.Category &&
                PreviewAzimuth == other.PreviewAzimuth && PreviewElevation == other.PreviewElevation;
        }

        protected int baseHashCode() => HashCode.Combine(GetType(), Name, Category, PreviewAzimuth, PreviewElevation);

        public override string ToString()
        {
            return string.IsNullOrEmpty(Name) ? base.ToString() : Name;
        }
    }
}
