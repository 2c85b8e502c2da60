using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// A <see cref="Vector.Labeling"/> turned into GDI+ objects for one DPI and transparency:
    /// the font scaled from 96 DPI, the brushes and pens of text, box, handle and halo, and the
    /// offset in pixels.
    /// </summary>
    public sealed class GdiLabeling
    {
        /// <summary>
        /// Draws nothing; stands for an empty or missing labeling.
        /// </summary>
        public static readonly GdiLabeling Empty = new GdiLabeling();

        public readonly Labeling Labeling;
        public readonly Font Font;
        public readonly Brush FontBrush;
        public readonly ContentAlignment Alignment;
        public readonly float OffsetX;
        public readonly float OffsetY;
        public readonly float Rotation;

        /// <summary>
        /// The box behind the text and its border; null without a box.
        /// </summary>
        public readonly Brush BoxBrush;
        public readonly Pen BoxPen;

        /// <summary>
        /// Fills the handle between label point and box; null without a box handle.
        /// </summary>
        public readonly Brush BoxHandleBrush;

        /// <summary>
        /// Outlines the glyphs; null without a halo.
        /// </summary>
        public readonly Pen HaloPen;
        public readonly float HaloPenWidth;

        private readonly StringFormat stringFormat;

        private GdiLabeling()
        {
            Labeling = Labeling.NoLabeling;
            Font = Labeling.Font;
            FontBrush = Brushes.Transparent;
            stringFormat = new StringFormat(StringFormat.GenericTypographic);
        }

        internal GdiLabeling(Labeling labeling, float dpi, float transparency)
        {
            float factor = dpi / 96f;
            Labeling = labeling;
            Font = new Font(labeling.Font.FontFamily, labeling.Font.SizeInPoints * factor, labeling.Font.Style, GraphicsUnit.Point);
            FontBrush = new SolidBrush(SinglePen.ApplyTransparency(labeling.FontColor, transparency));
            Alignment = labeling.Alignment;
            OffsetX = labeling.OffsetX * factor;
            OffsetY = labeling.OffsetY * factor;
            Rotation = labeling.Rotation;
            if (labeling.UseBox)
            {
                BoxBrush = new SolidBrush(SinglePen.ApplyTransparency(labeling.BoxColor, transparency));
                BoxPen = new Pen(SinglePen.ApplyTransparency(labeling.BoxBorderColor, transparency), factor);
                if (labeling.UseHandle)
                    BoxHandleBrush = new SolidBrush(SinglePen.ApplyTransparency(labeling.BoxBorderColor, transparency));
            }
            if (labeling.UseHalo && labeling.HaloWidth > 0)
            {
                HaloPenWidth = labeling.HaloWidth * factor;
                HaloPen = new Pen(SinglePen.ApplyTransparency(labeling.HaloColor, transparency), HaloPenWidth) { LineJoin = LineJoin.Round };
            }
            stringFormat = new StringFormat(StringFormat.GenericTypographic)
            {
                Alignment = labeling.TextAlignment switch
                {
                    TextAlignment.Center => StringAlignment.Center,
                    TextAlignment.Right => StringAlignment.Far,
                    TextAlignment.Left => StringAlignment.Near,
                    _ => getAutoAlignment(labeling.Alignment),
                },
                // The box is the text's measured size; without LineLimit a line a fraction taller than that (GDI+
                // under Wine measures whole pixels) is still laid out instead of dropped.
                FormatFlags = StringFormat.GenericTypographic.FormatFlags & ~StringFormatFlags.LineLimit,
            };
        }

        /// <summary>
        /// Lines follow the side the label point is on: left-aligned text when the point is at the
        /// text's left, and so on.
        /// </summary>
        private static StringAlignment getAutoAlignment(ContentAlignment alignment)
        {
            return alignment switch
            {
                ContentAlignment.TopCenter or ContentAlignment.MiddleCenter or ContentAlignment.BottomCenter => StringAlignment.Center,
                ContentAlignment.TopRight or ContentAlignment.MiddleRight or ContentAlignment.BottomRight => StringAlignment.Far,
                _ => StringAlignment.Near,
            };
        }

        /// <summary>
        /// The size of the text box in pixels, grown by the halo (and, with <paramref name="withBox"/>,
        /// by the box margin).
        /// </summary>
        public SizeF MeasureString(string text, bool withBox)
        {
            SizeF size = GdiStringMeasurer.MeasureString(text, Font);
            float grow = HaloPenWidth + (withBox && BoxBrush != null ? 2 * boxMargin : 0);
            return new SizeF(size.Width + grow, size.Height + grow);
        }

        private float boxMargin => Font.Size / 4f;

        /// <summary>
        /// The top left of a text box of <paramref name="size"/> relative to the label point:
        /// <paramref name="alignment"/> names the label point's place on the box, the offset moves
        /// the box away from it.
        /// </summary>
        public PointF DetermineOffset(SizeF size, ContentAlignment alignment)
        {
            return determineOffset(size, alignment, OffsetX, OffsetY);
        }

        private static PointF determineOffset(SizeF size, ContentAlignment alignment, float offsetX, float offsetY)
        {
            float x, y;
            switch (alignment)
            {
                case ContentAlignment.TopCenter:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.BottomCenter:
                    x = -size.Width / 2f;
                    break;
                case ContentAlignment.TopRight:
                case ContentAlignment.MiddleRight:
                case ContentAlignment.BottomRight:
                    x = -size.Width - offsetX;
                    break;
                default:
                    x = offsetX;
                    break;
            }
            switch (alignment)
            {
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.MiddleRight:
                    y = -size.Height / 2f;
                    break;
                case ContentAlignment.BottomLeft:
                case ContentAlignment.BottomCenter:
                case ContentAlignment.BottomRight:
                    y = -size.Height - offsetY;
                    break;
                default:
                    y = offsetY;
                    break;
            }
            return new PointF(x, y);
        }

        public void DrawLabel(Graphics graphics, float x, float y, string text)
        {
            DrawLabel(graphics, x, y, text, Alignment, Rotation, false);
        }

        public void DrawLabel(Graphics graphics, float x, float y, string text, ContentAlignment alignment)
        {
            DrawLabel(graphics, x, y, text, alignment, Rotation, false);
        }

        /// <summary>
        /// Writes <paramref name="text"/> at the label point (x, y), turned by <paramref name="rotation"/>
        /// degrees about it; <paramref name="ignoreOffset"/> places the box at the point itself.
        /// </summary>
        public void DrawLabel(Graphics graphics, float x, float y, string text, ContentAlignment alignment, float rotation, bool ignoreOffset)
        {
            if (ReferenceEquals(this, Empty) || string.IsNullOrEmpty(text))
                return;
            SizeF size = MeasureString(text, true);
            PointF offset = ignoreOffset ? determineOffset(size, alignment, 0, 0) : DetermineOffset(size, alignment);
            GraphicsState state = graphics.Save();
            try
            {
                graphics.TranslateTransform(x, y);
                if (rotation != 0)
                    graphics.RotateTransform(rotation);
                var box = new RectangleF(offset, size);
                if (BoxBrush != null)
                {
                    if (BoxHandleBrush != null && !box.Contains(0, 0))
                        drawHandle(graphics, box);
                    graphics.FillRectangle(BoxBrush, box);
                    graphics.DrawRectangle(BoxPen, box.X, box.Y, box.Width, box.Height);
                    box.Inflate(-boxMargin, -boxMargin);
                }
                drawText(graphics, box, stringFormat, text);
            }
            finally
            {
                graphics.Restore(state);
            }
        }

        /// <summary>
        /// Writes <paramref name="text"/> into <paramref name="rectangle"/> as <paramref name="format"/>
        /// lays it out, with the halo.
        /// </summary>
        public void DrawTextBlock(Graphics graphics, Rectangle rectangle, StringFormat format, string text)
        {
            if (ReferenceEquals(this, Empty) || string.IsNullOrEmpty(text))
                return;
            RectangleF box = rectangle;
            if (BoxBrush != null)
            {
                graphics.FillRectangle(BoxBrush, box);
                graphics.DrawRectangle(BoxPen, box.X, box.Y, box.Width, box.Height);
            }
            drawText(graphics, box, format, text);
        }

        private void drawText(Graphics graphics, RectangleF box, StringFormat format, string text)
        {
            if (HaloPen == null)
            {
                graphics.DrawString(text, Font, FontBrush, box, format);
                return;
            }
            // The text is drawn as a path so the halo can outline the glyphs; the path is inset by
            // half the halo so the outline stays inside the measured box.
            box.Inflate(-HaloPenWidth / 2f, -HaloPenWidth / 2f);
            using var path = new GraphicsPath();
            path.AddString(text, Font.FontFamily, (int)Font.Style, graphics.DpiY * Font.SizeInPoints / 72f, box, format);
            graphics.DrawPath(HaloPen, path);
            graphics.FillPath(FontBrush, path);
        }

        /// <summary>
        /// The text box of <paramref name="text"/> relative to the label point, in pixels.
        /// </summary>
        public RectangleF GetBounds(string text)
        {
            SizeF size = MeasureString(text, true);
            return new RectangleF(DetermineOffset(size, Alignment), size);
        }

        /// <summary>
        /// Writes <paramref name="text"/> into the box placed earlier (<paramref name="size"/> at the offset from the
        /// label point x, y), with the box unless <paramref name="withoutBox"/>; <paramref name="withHandle"/> first
        /// draws the handle to (handleX, handleY).
        /// </summary>
        public void drawString(Graphics graphics, float x, float y, float offsetX, float offsetY, string text, SizeF size,
            bool withHandle, bool withoutBox, float handleX, float handleY)
        {
            if (ReferenceEquals(this, Empty) || string.IsNullOrEmpty(text))
                return;
            if (withHandle)
                drawHandle(graphics, x, y, offsetX, offsetY, text, size, handleX, handleY);
            var box = new RectangleF(x + offsetX, y + offsetY, size.Width, size.Height);
            if (BoxBrush != null && !withoutBox)
            {
                graphics.FillRectangle(BoxBrush, box);
                graphics.DrawRectangle(BoxPen, box.X, box.Y, box.Width, box.Height);
                box.Inflate(-boxMargin, -boxMargin);
            }
            drawText(graphics, box, stringFormat, text);
        }

        /// <summary>
        /// The handle wedge from (origX, origY) to the box placed earlier at the label point x, y; nothing when the
        /// labeling has no handle or the box covers that point.
        /// </summary>
        public void drawHandle(Graphics graphics, float x, float y, float offsetX, float offsetY, string text, SizeF size, float origX, float origY)
        {
            if (BoxHandleBrush == null || string.IsNullOrEmpty(text))
                return;
            var box = new RectangleF(x + offsetX - origX, y + offsetY - origY, size.Width, size.Height);
            if (box.Contains(0, 0))
                return;
            GraphicsState state = graphics.Save();
            try
            {
                graphics.TranslateTransform(origX, origY);
                drawHandle(graphics, box);
            }
            finally
            {
                graphics.Restore(state);
            }
        }

        /// <summary>
        /// A wedge from the label point (the origin) to the middle of the box.
        /// </summary>
        private void drawHandle(Graphics graphics, RectangleF box)
        {
            float cx = box.X + box.Width / 2f, cy = box.Y + box.Height / 2f;
            float half = Math.Min(box.Width, box.Height) / 4f;
            PointF[] wedge = Math.Abs(cx) > Math.Abs(cy)
                ? new[] { new PointF(0, 0), new PointF(cx, cy - half), new PointF(cx, cy + half) }
                : new[] { new PointF(0, 0), new PointF(cx - half, cy), new PointF(cx + half, cy) };
            graphics.FillPolygon(BoxHandleBrush, wedge);
        }
    }
}
