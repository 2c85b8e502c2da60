/*
 * In-place mutators for an Extent passed by ref: growing it to cover points or other extents,
 * merging with an empty-aware Union, padding or scaling about the centre, and translating.
 * Extent's constructors, GetExpanded and the static Union build on these.
 */
namespace QUARONEX.LibGo.Vector;

public static class ExtentExtensions
{
	// extension methods

	public static void Include(ref this Extent _this, in DVector2 vec)
	{
		// Each axis is checked separately, so on Empty the first point sets both Min and Max.
		if (vec.X < _this.Min.X) _this.Min.X = vec.X;
		if (vec.X > _this.Max.X) _this.Max.X = vec.X;
		if (vec.Y < _this.Min.Y) _this.Min.Y = vec.Y;
		if (vec.Y > _this.Max.Y) _this.Max.Y = vec.Y;
	}
	
	public static void Include(ref this Extent _this,double X, double Y)
	{
		if (X < _this.Min.X) _this.Min.X = X;
		if (X > _this.Max.X) _this.Max.X = X;
		if (Y < _this.Min.Y) _this.Min.Y = Y;
		if (Y > _this.Max.Y) _this.Max.Y = Y;
	}

	[QUARONEX.LibGo.SafeMultiRef]
	public static void Include(ref this Extent _this,in Extent extent)
	{
		// Does not test emptiness: an inverted extent's corners are merged as they are, unlike
		// Union.
		if (extent.Min.X < _this.Min.X) _this.Min.X = extent.Min.X;
		if (extent.Max.X > _this.Max.X) _this.Max.X = extent.Max.X;
		if (extent.Min.Y < _this.Min.Y) _this.Min.Y = extent.Min.Y;
		if (extent.Max.Y > _this.Max.Y) _this.Max.Y = extent.Max.Y;
	}

	[QUARONEX.LibGo.SafeMultiRef]
	public static void Union(ref this Extent _this,in Extent extent)
	{
		// Empty inputs are skipped and an empty target is replaced; an inverted (5,5)-(3,3) merged
		// with (0,0)-(1,1) gives (0,0)-(1,1), where Include gives (0,0)-(3,3).
		if (!extent.isEmpty)
		{
			if (_this.isEmpty)
			{
				_this = extent;
				return;
			}
			_this.Include(extent);
		}
	}

	public static void Expand(ref this Extent _this, double len)
	{
		_this.Min.X -= len;
		_this.Min.Y -= len;
		_this.Max.X += len;
		_this.Max.Y += len;
	}

	public static void Expand(ref this Extent _this, double x, double y, bool asRatio = false)
	{
		if (asRatio)
		{
			// As a ratio, x and y scale width and height about the centre: a 4 by 2 extent at
			// (0,0) with 1.5 and 2 becomes (-3,-2)-(3,2).
			double width  = _this.Width * x;
			double height = _this.Height * y;
			DVector2  center = _this.Center;

			_this.Min.X = center.X - width / 2;
			_this.Max.X = center.X + width / 2;
			_this.Min.Y = center.Y - height / 2;
			_this.Max.Y = center.Y + height / 2;
		}
		else
		{
			// Otherwise x and y are margins per side; negative values shrink the extent and can
			// invert it.
			_this.Min.X -= x;
			_this.Min.Y -= y;
			_this.Max.X += x;
			_this.Max.Y += y;
		}
	}

	public static void Offset(ref this Extent _this, double x, double y)
	{
		_this.Min.X += x;
		_this.Min.Y += y;
		_this.Max.X += x;
		_this.Max.Y += y;
	}

	public static void CenterAt(ref this Extent _this, double x, double y)
	{
		DVector2 center = _this.Center;
		_this.Offset(x - center.X, y - center.Y);
	}

	public static void CenterAt(ref this Extent _this, in DVector2 newCenter)
	{
		DVector2 center = _this.Center;
		_this.Offset(newCenter.X - center.X, newCenter.Y - center.Y);
	}
}
