/*
 * Holds an editable copy of an image point symbol built from an image resource, width, height and
 * the base hot spot and rotation. Width and Height can be set separately. ImageSize sets both at
 * once and keeps the image's aspect ratio. Changing the image resets both sizes to the new image's
 * own pixel dimensions. Every real change goes through propertiesChanged, so the next
 * GetPointSymbol calls createPointSymbol.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.WinForms.UITypeEditors;

namespace QUARONEX.LibGo.Drawing.Vector
{
    public sealed class ImagePointSymbolSettings : PointSymbolSettings
    {
        private ImageResource image;
        private float width;
        private float height;

        public ImagePointSymbolSettings(MultiPointSymbolSettings multiSettings, ImagePointSymbol pointSymbol) :
            base(multiSettings, pointSymbol)
        {
            width = pointSymbol.Width;
            height = pointSymbol.Height;
            image = pointSymbol.Image;
        }

        protected override PointSymbol createPointSymbol()
        {
            return ImagePointSymbol.Create(Image, Width, Height, HotSpotX, HotSpotY, Rotation);
        }

        [PropGrid]
        [Category("Symbology")]
        [Editor(typeof(ImageResourceSelectorTypeEditor), typeof(UITypeEditor))]
        public ImageResource Image
        {
            get => image;
            set
            {
                if (image != value)
                {
                    image = value;
                    // Any earlier custom size is replaced with the natural size of the newly
                    // chosen image.
                    width = image.Image.Width;
                    height = image.Image.Height;
                    propertiesChanged();
                }
            }
        }

        /// <summary>
        /// ImageSize is derived from Width and Height, so it is left out of export and import.
        /// RefreshProperties.All makes the grid re-read Width and Height after an edit.
        /// </summary>
        [PropGrid]
        [NotExportable]
        [NotImportable]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Symbology")]
        [NumberEditorInfo(1, 100, 0)]
        public float ImageSize
        {
            // Reports the longer side. For example, 40 by 25 gives 40.
            get => Math.Max(height, width);
            set
            {
                // Zero or negative sizes, and the current longer side, are ignored.
                if (value != ImageSize && value > 0)
                {
                    // The longer side of the source image takes the new value and the other side
                    // is scaled to match. For example, a 200x100 image with value 50 gives width
                    // 50 and height round(50*100/200) = 25. Math.Max keeps the short side at least
                    // 1: a 1000x10 image with value 20 would round to 0 and becomes 1.
                    if (image.Width > image.Height)
                    {
                        width = value;
                        height = Math.Max(1, (float) Math.Round(width * image.Height / image.Width));
                    }
                    else
                    {
                        height = value;
                        width = Math.Max(1, (float) Math.Round(height * image.Width / image.Height));
                    }

                    propertiesChanged();
                }
            }
        }

        [PropGrid]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Symbology")]
        [NumberEditorInfo(1, 100, 0)]
        public float Width
        {
            get => width;
            set
            {
                if (width != value && value > 0)
                {
                    width = value;
                    propertiesChanged();
                }
            }
        }

        [PropGrid]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Symbology")]
        [NumberEditorInfo(1, 100, 0)]
        public float Height
        {
            get => height;
            set
            {
                if (height != value && value > 0)
                {
                    height = value;
                    propertiesChanged();
                }
            }
        }
    }
}
