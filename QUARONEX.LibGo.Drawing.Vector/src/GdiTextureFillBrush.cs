/*
 * Wraps a texture brush that has a fixed scale and rotation. The constructor applies these to the
 * passed brush's transform, and each SetRenderingOrigin call rebuilds that transform as translate,
 * then scale, then rotate, so the tile pattern starts at the given point.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace QUARONEX.LibGo.Drawing.Vector;

public sealed class GdiTextureFillBrush : GdiSingleFillBrush
{
    private readonly TextureBrush textureBrush;
    private readonly float scaleX;
    private readonly float scaleY;
    private readonly bool isScaled;
    private readonly int rotation;

    public GdiTextureFillBrush(TextureBrush brush, float scaleX, float scaleY, int rotation)
        : base(brush)
    {
        textureBrush = brush;
        this.scaleX = scaleX;
        this.scaleY = scaleY;
        this.rotation = rotation;

        // setup the fixed transformations
        textureBrush.ResetTransform();

        // Scaling is applied only when a factor differs from 1.
        isScaled = (scaleX != 1 || scaleY != 1);
        if (isScaled)
            textureBrush.ScaleTransform(scaleX, scaleY);

        if (this.rotation != 0)
            textureBrush.RotateTransform(this.rotation);
    }

    public override void SetRenderingOrigin(Graphics g, int x, int y)
    {
        // The transform is reset first because the transform calls append, so without the reset
        // each call would stack another translation.
        textureBrush.ResetTransform();
        textureBrush.TranslateTransform(x, y);
        if (isScaled)
            textureBrush.ScaleTransform(scaleX, scaleY);
        if (rotation != 0)
            textureBrush.RotateTransform(rotation);
    }
}
