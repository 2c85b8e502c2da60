using System;
using System.Drawing;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// An image used by symbols: read from a file on first use, or held in memory under an id.
    /// </summary>
    public sealed class ImageResource
    {
        public readonly Guid Id;
        public readonly string FilePath;
        private Image image;

        private ImageResource(Guid id, string filePath, Image image)
        {
            Id = id;
            FilePath = filePath;
            this.image = image;
        }

        public static ImageResource Create(string filePath)
        {
            return new ImageResource(Guid.Empty, filePath, null);
        }

        public static ImageResource Create(Guid id, string filePath, Image image)
        {
            return new ImageResource(id, filePath, image);
        }

        /// <summary>
        /// The image, read from <see cref="FilePath"/> on first use; a blank 1 x 1 bitmap when the
        /// file cannot be read.
        /// </summary>
        public Image Image
        {
            get
            {
                if (image == null)
                {
                    try
                    {
                        image = ImageLoader.Default.LoadImage(FilePath);
                    }
                    catch (Exception ex)
                    {
                        QUARONEX.LibGo.Helpers.GlobalLog.LogError(ex, "Could not load image " + FilePath);
                    }
                    image ??= new Bitmap(1, 1);
                }
                return image;
            }
        }

        public int Width => Image.Width;

        public int Height => Image.Height;
    }
}
