/*
 * Draws one string into a label bitmap and identifies that label for the label texture pool.
 * GetTextureSize measures the text once and caches the padded size, and CreateLabelBitmap draws
 * into a bitmap of exactly that size. Equals and GetHashCode compare the text, labeling, colours
 * and dpi, so equal labels can share one texture.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Numerics;
using QUARONEX.LibGo.Drawing.Vector;

namespace QUARONEX.LibViewer.View3D.Helpers.Rendering;

/// <summary>
/// A plain text label: the labeling's font at the given dpi, in the text colour with a halo of the
/// halo colour on a transparent background.
/// </summary>
public sealed class TextLabelTextureKey : LabelTextureKey
{
    private readonly string text;
    private readonly Labeling labeling;
    private readonly Color textColor;
    private readonly Color haloColor;
    private readonly float dpi;
    /// <summary>
    /// Computed on the first GetTextureSize call; the other fields never change, so the cached
    /// value stays valid.
    /// </summary>
    private Vector2? size;

    public TextLabelTextureKey(string text, Labeling labeling, Color textColor, Color haloColor, float dpi)
    {
        this.text = text;
        this.labeling = labeling;
        this.textColor = textColor;
        this.haloColor = haloColor;
        this.dpi = dpi;
    }

    public override bool HasTransparencies => true;

    public override bool HasHalfTransparencies => true;

    /// <summary>Halo width in pixels: 2 at 96 dpi.</summary>
    private float HaloWidth => dpi / 48f;

    /// <summary>
    /// Converts points to pixels at the key's dpi: 9 pt at 96 dpi gives a 12-pixel font.
    /// </summary>
    private Font CreateFont() => new Font(labeling.Font.FontFamily, labeling.Font.SizeInPoints * dpi / 72f, labeling.Font.Style, GraphicsUnit.Pixel);

    public override Vector2 GetTextureSize(SymbolCacheInstance cacheInstance)
    {
        if (size == null)
        {
            using var font = CreateFont();
            // The 1×1 bitmap only supplies a Graphics to measure with.
            using var bitmap = new Bitmap(1, 1);
            using var graphics = Graphics.FromImage(bitmap);
            var textSize = graphics.MeasureString(text, font, PointF.Empty, StringFormat.GenericTypographic);
            // Leaves room for the halo on both sides: at 96 dpi HaloWidth is 2, so 4 pixels are
            // added to each dimension.
            var padding = 2 * (int)Math.Ceiling(HaloWidth);
            // Kept at least 1×1, so an empty string still yields a valid bitmap.
            size = new Vector2(Math.Max(1, (int)Math.Ceiling(textSize.Width) + padding), Math.Max(1, (int)Math.Ceiling(textSize.Height) + padding));
        }

        return size.Value;
    }

    public override Bitmap CreateLabelBitmap(SymbolCacheInstance cacheInstance)
    {
        var textureSize = GetTextureSize(cacheInstance);
        var bitmap = new Bitmap((int)textureSize.X, (int)textureSize.Y, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        using var graphics = Graphics.FromImage(bitmap);
        using var font = CreateFont();
        graphics.Clear(Color.Transparent);
        graphics.SmoothingMode = SmoothingMode.AntiAlias;
        graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
        var offset = (float)Math.Ceiling(HaloWidth);
        using var path = new GraphicsPath();
        // The path starts at the halo offset; font.Size is the pixel size, since the font is in
        // pixels.
        path.AddString(text, font.FontFamily, (int)font.Style, font.Size, new PointF(offset, offset), StringFormat.GenericTypographic);
        // The stroke is centred on the glyph outline, so a 2 × HaloWidth pen reaches HaloWidth
        // outside it. The fill drawn afterwards covers the inner half.
        using (var haloPen = new Pen(haloColor, 2 * HaloWidth) { LineJoin = LineJoin.Round })
        {
            graphics.DrawPath(haloPen, path);
        }

        using (var textBrush = new SolidBrush(textColor))
        {
            graphics.FillPath(textBrush, path);
        }

        // bottom-up rows, as LabelTexture's FlipY takes them (flipped again on load)
        bitmap.RotateFlip(RotateFlipType.RotateNoneFlipY);
        return bitmap;
    }

    public override bool Equals(LabelTextureKey? other)
    {
        return other is TextLabelTextureKey key && key.text == text && Equals(key.labeling, labeling) &&
            key.textColor == textColor && key.haloColor == haloColor && key.dpi == dpi;
    }

    public override int GetHashCode() => HashCode.Combine(text, labeling, textColor, haloColor, dpi);
}
