using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// An image used by symbols: read from a file on first use, or held in memory under an id
    /// (given as an image or as PNG data in base64, as symbol XML stores it).
    /// </summary>
    public sealed class ImageResource : IXmlExportable
    {
        public readonly Guid Id;
        public readonly string FilePath;

        /// <summary>The file name without extension; null for an image held in memory.</summary>
        public string Name => Path.GetFileNameWithoutExtension(FilePath);
        private string base64;
        private Image image;

        private ImageResource(Guid id, string filePath, string base64, Image image)
        {
            Id = id;
            FilePath = filePath;
            this.base64 = base64;
            this.image = image;
        }

        public static ImageResource Create(string filePath)
        {
            return new ImageResource(Guid.Empty, filePath, null, null);
        }

        /// <summary>
        /// The image file at <paramref name="path"/>, which may be relative to the import folder.
        /// </summary>
        public static ImageResource Load(ExportImportSettings importSettings, string path)
        {
            return Create(importSettings.GetAbsolutePath(path));
        }

        /// <summary>
        /// An image held in memory: <paramref name="image"/>, or else the PNG data in
        /// <paramref name="base64"/>, decoded on first use.
        /// </summary>
        public static ImageResource Create(Guid id, string base64, Image image)
        {
            return new ImageResource(id, null, base64, image);
        }

        /// <summary>
        /// The image, read from its base64 data or from <see cref="FilePath"/> on first use; a blank
        /// 1 x 1 bitmap when it cannot be read.
        /// </summary>
        public Image Image
        {
            get
            {
                if (image == null)
                {
                    try
                    {
                        if (base64 != null)
                            image = new Bitmap(new MemoryStream(Convert.FromBase64String(base64)));
                        else
                            image = ImageLoader.Default.LoadImage(FilePath);
                    }
                    catch (Exception ex)
                    {
                        QUARONEX.LibGo.Helpers.GlobalLog.LogError(ex, "Could not load image " + (FilePath ?? Id.ToString()));
                    }
                    image ??= new Bitmap(1, 1);
                }
                return image;
            }
        }

        public int Width => Image.Width;

        public int Height => Image.Height;

        /// <summary>
        /// Writes the image as a child node with its id and the PNG data in base64.
        /// </summary>
        internal void ExportToXml(ExportImportSettings exportSettings, XmlNode parent, string nodeName)
        {
            ExportToXml(exportSettings, XmlHelper.createNode(parent.OwnerDocument, parent, nodeName));
        }

        /// <summary>
        /// Writes the id and the PNG data as attributes of <paramref name="node"/>, as XmlHelper exports a
        /// property of this type (a layer's on-screen logo).
        /// </summary>
        public void ExportToXml(ExportImportSettings exportSettings, XmlNode node)
        {
            if (base64 == null)
            {
                using var stream = new MemoryStream();
                Image.Save(stream, ImageFormat.Png);
                base64 = Convert.ToBase64String(stream.ToArray());
            }
            XmlDocument doc = node.OwnerDocument;
            exportSettings.exportAttribute(doc, node, "Guid", Id);
            exportSettings.exportAttribute(doc, node, "Base64", base64);
        }

        /// <summary>
        /// Reads what <see cref="ExportToXml"/> wrote; null without such a node or data.
        /// </summary>
        internal static ImageResource ImportFromXml(ExportImportSettings importSettings, XmlNode parent, string nodeName, ImportErrorLogger errorLogger)
        {
            XmlNode node = parent.SelectSingleNode(nodeName);
            return node == null ? null : ImportFromXml(importSettings, node, errorLogger);
        }

        /// <summary>
        /// Reads what the node form of ExportToXml wrote; null for an empty node (a property without an image).
        /// </summary>
        public static ImageResource ImportFromXml(ExportImportSettings importSettings, XmlNode node, ImportErrorLogger errorLogger)
        {
            Guid id = Guid.Empty;
            string data = null;
            importSettings.importOptionalAttribute(node, "Guid", ref id, errorLogger);
            importSettings.importOptionalAttribute(node, "Base64", ref data, errorLogger);
            return string.IsNullOrEmpty(data) ? null : Create(id, data, null);
        }
    }
}
