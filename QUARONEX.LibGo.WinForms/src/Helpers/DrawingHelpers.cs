/*
 * Drawing utilities: a lazily created checkerboard brush for showing transparency, and the
 * axis-aligned bounds of a rotated rectangle.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace QUARONEX.LibGo.WinForms.Helpers;

public static class DrawingHelpers
{
	/// <summary>
	/// Each thread gets its own brush instance, created on first use on that thread.
	/// </summary>
	[ThreadStatic]
	private static Brush transpBrush;

	public static Brush TranspBrush
	{
		get
		{
			if (transpBrush == null)
			{
				transpBrush = new HatchBrush(HatchStyle.LargeCheckerBoard, Color.FromArgb(230, 230, 230), Color.White);
			}
			return transpBrush;
		}
	}

	/// <summary>
	/// The four corners are rotated about the origin and the smallest enclosing rectangle is
	/// returned. For example, (0,0,10,20) rotated by 90 becomes (-20,0,20,10). A rotation of zero
	/// returns the rectangle unchanged.
	/// </summary>
	public static RectangleF GetRotatedBounds(RectangleF rect, float rotation)
	{
		if (rotation != 0f)
		{
			Matrix matrix = new Matrix();
			matrix.Rotate(rotation);
			PointF[] pts = new PointF[4]
			{
				new PointF(rect.Left, rect.Top),
				new PointF(rect.Right, rect.Top),
				new PointF(rect.Right, rect.Bottom),
				new PointF(rect.Left, rect.Bottom)
			};
			matrix.TransformPoints(pts);
			PointF location = new PointF
			{
				X = Math.Min(Math.Min(pts[0].X, pts[1].X), Math.Min(pts[2].X, pts[3].X)),
				Y = Math.Min(Math.Min(pts[0].Y, pts[1].Y), Math.Min(pts[2].Y, pts[3].Y))
			};
			SizeF size = new SizeF
			{
				Width = Math.Max(Math.Max(pts[0].X, pts[1].X), Math.Max(pts[2].X, pts[3].X)) - location.X,
				Height = Math.Max(Math.Max(pts[0].Y, pts[1].Y), Math.Max(pts[2].Y, pts[3].Y)) - location.Y
			};
			rect = new RectangleF(location, size);
		}
		return rect;
	}
}
