/*
 * Lets the user pick a colour by hue, saturation, brightness and optional alpha, all held in one
 * AHSV value that painting and mouse handling share. wheelRect lays out a square wheel on the left
 * with one or two bars to its right. The wheel image is cached in a bitmap and rebuilt only when
 * its size or brightness changes. A left press chooses the part under the mouse and captures it,
 * moves keep updating that part through pick, and release ends the drag; each pick repaints and
 * raises ColorWasChanged.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using QUARONEX.LibGo.Drawing;

namespace QUARONEX.LibGo.WinForms.ColorPicker;

/// <summary>
/// Picks a colour on a hue/saturation wheel, a brightness bar beside it and, with alpha, an
/// opacity bar. Setting <see cref="Color"/> from code raises no event; picking with the mouse
/// raises <see cref="ColorWasChanged"/>.
/// </summary>
public class ColorWheelControl : Control
{
    private const int BarWidth = 16;
    private const int Gap = 8;

    private readonly bool withAlpha;
    /// <summary>
    /// Starts at full alpha, hue 0, saturation 0 and value 1.
    /// </summary>
    private AHSV hsv = new AHSV(byte.MaxValue, 0, 0, 1);
    private Bitmap wheelBitmap;
    /// <summary>
    /// Brightness the cached bitmap was built for; -1 makes the first paint build it, since a
    /// brightness picked on the bar lies in 0..1.
    /// </summary>
    private float wheelBitmapValue = -1;

    /// <summary>Which part the mouse drags: 0 none, 1 wheel, 2 brightness, 3 alpha.</summary>
    private int dragPart;

    public event ColorWasChangedHandler ColorWasChanged;

    public ColorWheelControl(bool withAlpha)
    {
        this.withAlpha = withAlpha;
        SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
    }

    public ARGB Color
    {
        get => hsv.ToRGB();
        set
        {
            var newHsv = value.ToHSV();
            // A grey or black colour has no hue (and black no saturation): keep the ones shown.
            if (newHsv.Saturation == 0 || newHsv.Value == 0)
                newHsv.Hue = hsv.Hue;
            if (newHsv.Value == 0)
                newHsv.Saturation = hsv.Saturation;
            hsv = newHsv;
            Invalidate();
        }
    }

    private Rectangle wheelRect
    {
        get
        {
            int bars = withAlpha ? 2 : 1;
            // The wheel is as big as the height or the width left after the bars, less 2, and at
            // least 1: a 200 by 150 client with alpha gives min(150, 200 - 48) - 2 = 148, placed
            // at (1, 1).
            int size = Math.Max(1, Math.Min(ClientSize.Height, ClientSize.Width - bars * (BarWidth + Gap)) - 2);
            return new Rectangle(1, (ClientSize.Height - size) / 2, size, size);
        }
    }

    /// <summary>
    /// The bars share the wheel's top and height, so barFraction maps the same y range for both.
    /// </summary>
    private Rectangle valueBarRect => new Rectangle(wheelRect.Right + Gap, wheelRect.Top, BarWidth, wheelRect.Height);

    private Rectangle alphaBarRect => new Rectangle(valueBarRect.Right + Gap, wheelRect.Top, BarWidth, wheelRect.Height);

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        var g = e.Graphics;
        var wr = wheelRect;

        // Every pixel's colour depends on Value, so a brightness change needs a new bitmap, not
        // only a size change.
        if (wheelBitmap == null || wheelBitmap.Width != wr.Width || wheelBitmapValue != hsv.Value)
            createWheelBitmap(wr.Width);
        g.DrawImage(wheelBitmap, wr.Location);

        // Marker of the current hue and saturation.
        var p = hueSatToPoint(wr);
        g.SmoothingMode = SmoothingMode.AntiAlias;
        // The marker is black on bright wheels and white on dark ones, so it stays visible.
        using (var pen = new Pen(hsv.Value > 0.5f ? System.Drawing.Color.Black : System.Drawing.Color.White))
            g.DrawEllipse(pen, p.X - 4, p.Y - 4, 8, 8);
        g.SmoothingMode = SmoothingMode.None;

        // The brightness bar runs from black at the bottom to the current hue and saturation at
        // full value on top.
        var full = new AHSV(byte.MaxValue, hsv.Hue, hsv.Saturation, 1).ToColor();
        drawBar(g, valueBarRect, System.Drawing.Color.Black, full, hsv.Value);
        if (withAlpha)
        {
            var opaque = System.Drawing.Color.FromArgb(255, hsv.ToColor());
            // The alpha bar fades the current colour, made opaque, to fully transparent at the
            // bottom; the checkerboard drawn under it shows through.
            drawBar(g, alphaBarRect, System.Drawing.Color.FromArgb(0, opaque), opaque, hsv.Alpha / 255f);
        }
    }

    /// <summary>
    /// Draws a vertical gradient bar, bottom colour to top colour, and a marker at the fraction.
    /// </summary>
    private static void drawBar(Graphics g, Rectangle r, Color bottom, Color top, float fraction)
    {
        if (r.Width <= 0 || r.Height <= 0)
            return;
        using (var brush = new HatchBrush(HatchStyle.LargeCheckerBoard, System.Drawing.Color.LightGray, System.Drawing.Color.White))
            g.FillRectangle(brush, r);
        // A vertical gradient brush starts with its first colour at the top, so top is passed
        // before bottom.
        using (var brush = new LinearGradientBrush(r, top, bottom, LinearGradientMode.Vertical))
            g.FillRectangle(brush, r);
        g.DrawRectangle(Pens.Gray, r);
        // The marker sits at the fraction up from the bottom: 0.25 on a bar 100 high with Bottom
        // 200 gives y 175, and barFraction turns 175 back into 0.25.
        int y = r.Bottom - (int)Math.Round(fraction * r.Height);
        g.DrawRectangle(Pens.Black, r.Left - 2, y - 2, r.Width + 4, 4);
    }

    private void createWheelBitmap(int size)
    {
        wheelBitmap?.Dispose();
        wheelBitmap = new Bitmap(size, size, PixelFormat.Format32bppArgb);
        wheelBitmapValue = hsv.Value;
        float radius = size / 2f;
        for (int y = 0; y < size; y++)
        {
            for (int x = 0; x < size; x++)
            {
                // Samples at pixel centres, relative to the wheel's centre; pixels outside the
                // circle are not set.
                if (pointToHueSat(x + 0.5f - radius, y + 0.5f - radius, radius, out float hue, out float sat))
                    wheelBitmap.SetPixel(x, y, new AHSV(byte.MaxValue, hue, sat, hsv.Value).ToColor());
            }
        }
    }

    /// <summary>
    /// Hue is the angle counter-clockwise from the right (red), saturation the distance from the
    /// centre. Returns false outside the wheel; the values are then clamped to its rim.
    /// </summary>
    private static bool pointToHueSat(float dx, float dy, float radius, out float hue, out float sat)
    {
        double dist = Math.Sqrt(dx * dx + dy * dy);
        // dy is negated because screen y grows downward, so angles run counter-clockwise: a point
        // straight above the centre gives 90.
        double angle = Math.Atan2(-dy, dx) * 180 / Math.PI;
        if (angle < 0)
            angle += 360;
        // The modulo maps an angle that rounds to 360 back to 0.
        hue = (float)(angle % 360);
        sat = (float)Math.Min(1, dist / radius);
        return dist <= radius;
    }

    private PointF hueSatToPoint(Rectangle wr)
    {
        float radius = wr.Width / 2f;
        double angle = hsv.Hue * Math.PI / 180;
        // Inverse of pointToHueSat: hue 90 with saturation 1 lands at the top centre of the wheel.
        return new PointF(wr.Left + radius + (float)(Math.Cos(angle) * hsv.Saturation * radius),
            wr.Top + radius - (float)(Math.Sin(angle) * hsv.Saturation * radius));
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);
        if (e.Button != MouseButtons.Left)
            return;
        var wr = wheelRect;
        float radius = wr.Width / 2f;
        if (pointToHueSat(e.X - wr.Left - radius, e.Y - wr.Top - radius, radius, out _, out _))
            dragPart = 1;
        else if (valueBarRect.Contains(e.Location))
            dragPart = 2;
        else if (withAlpha && alphaBarRect.Contains(e.Location))
            dragPart = 3;
        else
            return;
        // Capture keeps mouse moves outside the control arriving until release, and picking here
        // makes a click without a move count.
        Capture = true;
        pick(e.Location);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);
        if (dragPart != 0)
            pick(e.Location);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        base.OnMouseUp(e);
        dragPart = 0;
        Capture = false;
    }

    private void pick(Point p)
    {
        var wr = wheelRect;
        switch (dragPart)
        {
            case 1:
                float radius = wr.Width / 2f;
                // The in-wheel result is ignored: dragging outside keeps the angle as hue and
                // clamps saturation to 1, so the marker follows the rim.
                pointToHueSat(p.X - wr.Left - radius, p.Y - wr.Top - radius, radius, out hsv.Hue, out hsv.Saturation);
                break;
            case 2:
                hsv.Value = barFraction(valueBarRect, p.Y);
                break;
            case 3:
                // A fraction of 0.5 gives 127.5, which Math.Round rounds to the even 128.
                hsv.Alpha = (byte)Math.Round(barFraction(alphaBarRect, p.Y) * 255);
                break;
        }
        Invalidate();
        // Raised on every move during a drag, even when the colour has not changed.
        ColorWasChanged?.Invoke(this, Color);
    }

    private static float barFraction(Rectangle r, int y)
    {
        // Clamped, so a drag above or below the bar gives 1 or 0.
        return Math.Clamp((r.Bottom - y) / (float)r.Height, 0f, 1f);
    }

    protected override void Dispose(bool disposing)
    {
        // The cached wheel bitmap belongs to this control and is freed with it.
        if (disposing)
            wheelBitmap?.Dispose();
        base.Dispose(disposing);
    }
}
