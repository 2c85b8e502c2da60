/*
 * Draws a fixed image as a node icon into a target rectangle, sizing it according to the requested
 * scale mode. Every mode anchors the image at the rectangle's top-left corner. IconSize defaults
 * to the image's own size but can be set separately.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing
{
    public class ImageIconDrawer : IIconDrawer
    {
        public readonly Image Image;

        public ImageIconDrawer(Image image) : this(image, image.Size)
        {
        }

        /// <summary>
        /// Drawing is serialized per instance, so concurrent DrawIcon calls never use the shared
        /// Image at the same time.
        /// </summary>
        private readonly object lockObject = new object();
        public ImageIconDrawer(Image image, Size iconSize)
        {
            this.Image = image;
            this.IconSize = iconSize;
        }

        public Size IconSize { get; }

        public void DrawIcon(TreeNodeAdv treeNode, Graphics graphics, Rectangle r, ImageScaleMode scaleMode)
        {
            lock (lockObject)
            {
                var image = Image;

                // Nothing is drawn when either icon dimension is zero or negative, which also
                // keeps the ratio divisions below from dividing by zero.
                if (IconSize.Width > 0 && IconSize.Height > 0)
                {
                    switch (scaleMode)
                    {
                        // Draws at IconSize without regard to the rectangle's size, so the image
                        // can extend past r.
                        case ImageScaleMode.Clip:
                            graphics.DrawImage(image, r.X, r.Y, IconSize.Width, IconSize.Height);
                            break;

                        // Stretches the image to fill r exactly; the aspect ratio is not
                        // preserved.
                        case ImageScaleMode.Fit:
                            graphics.DrawImage(image, r);
                            break;

                        // Shrinks by the tighter ratio only. A 32x32 icon in a 16x20 rectangle
                        // gives min(0.5, 0.625) = 0.5, so it is drawn at 16x16. If the rectangle
                        // is larger than the icon, it is drawn at its natural size.
                        case ImageScaleMode.ScaleDown:
                            var ratioDown = Math.Min(r.Width / (float)IconSize.Width, r.Height / (float)IconSize.Height);
                            if (ratioDown < 1)
                            {
                                graphics.DrawImage(image, r.X, r.Y, IconSize.Width * ratioDown, IconSize.Height * ratioDown);
                            }
                            else
                                graphics.DrawImage(image, r.X, r.Y, IconSize.Width, IconSize.Height);
                            break;

                        // Grows by the looser ratio only, so the result can overflow one side. A
                        // 16x16 icon in a 32x24 rectangle gives max(2, 1.5) = 2, so it is drawn at
                        // 32x32, which is taller than r.
                        case ImageScaleMode.ScaleUp:
                            var ratioUp = Math.Max(r.Width / (float)IconSize.Width, r.Height / (float)IconSize.Height);
                            if (ratioUp > 1)
                            {
                                graphics.DrawImage(image, r.X, r.Y, IconSize.Width * ratioUp, IconSize.Height * ratioUp);
                            }
                            else
                                graphics.DrawImage(image, r.X, r.Y, IconSize.Width, IconSize.Height);
                            break;

                        // Shrinks by the smaller ratio if either side is too small; otherwise
                        // grows by the larger ratio. A 16x16 icon in a 20x40 rectangle gives
                        // ratios 1.25 and 2.5; neither is below 1, so 2.5 is used and the icon is
                        // drawn at 40x40.
                        case ImageScaleMode.AlwaysScale:
                            var clipRatioDown = r.Width / (float)IconSize.Width;
                            var clipRatioUp = r.Height / (float)IconSize.Height;
                            if (Math.Min(clipRatioDown, clipRatioUp) < 1)
                            {
                                var finalRatio = Math.Min(clipRatioDown, clipRatioUp);
                                graphics.DrawImage(image, r.X, r.Y, IconSize.Width * finalRatio, IconSize.Height * finalRatio);
                            }
                            else
                            {
                                if (Math.Max(clipRatioDown, clipRatioUp) > 1)
                                {
                                    var finalRatio = Math.Max(clipRatioDown, clipRatioUp);
                                    graphics.DrawImage(image, r.X, r.Y, IconSize.Width * finalRatio, IconSize.Height * finalRatio);
                                }
                                else
                                {
                                    graphics.DrawImage(image, r.X, r.Y, IconSize.Width, IconSize.Height);
                                }

                            }
                            break;
                        // Any other mode draws at the natural IconSize.
                        default:
                            graphics.DrawImage(image, r.X, r.Y, IconSize.Width, IconSize.Height);
                            break;
                    }
                }
            }
        }
    }
}
