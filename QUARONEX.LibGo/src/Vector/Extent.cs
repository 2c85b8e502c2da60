/*
 * An axis-aligned 2D rectangle kept as Min and Max corners, with builders, measurements,
 * containment, overlap and distance tests, aspect-ratio fitting, text encoding and equality. The
 * bulk constructors start from Empty, whose Min exceeds its Max, and grow it with the Include
 * extension, so empty input yields Empty. Mutating helpers such as Expand and Union come from
 * ExtentExtensions and are applied here to copies, which leaves the inputs unchanged.
 */
using System.Globalization;
using System.Collections.Immutable;

namespace QUARONEX.LibGo.Vector;

public partial struct Extent : IEquatable<Extent>
{
	/// <summary>
	/// Nothing enforces Min &lt;= Max; an inverted pair is how isEmpty recognizes an empty extent,
	/// and Intersect can produce one.
	/// </summary>
	public DVector2 Min;
	public DVector2 Max;

	public Extent(in DVector2 min, in DVector2 max)
	{
		Min = min;
		Max = max;
	}

	public Extent(double xmin, double ymin, double xmax, double ymax) : this(new DVector2(xmin, ymin),
		new DVector2(xmax, ymax))
	{
	}

	/// <summary>
	/// The collection constructors differ only in how they iterate; each resets to Empty first, so
	/// the first Include sets both corners.
	/// </summary>
	public Extent(IEnumerable<DVector2> list) : this()
	{
		this = Empty;
		foreach(DVector2 v in list)
		{
			this.Include(v);
		}
	}

	public Extent(List<DVector2> list) : this()
	{
		this = Empty;
		for (int i = 0, l = list.Count; i < l; i++)
		{
			this.Include(list[i]);
		}
	}
	
	public Extent(DVector2[] list) : this()
	{
		this = Empty;
		for(int i = 0; i<list.Length;i++)
		{
			this.Include(list[i]);
		}
	}
	
	public Extent(Span<DVector2> list) : this()
	{
		this = Empty;
		for(int i = 0; i<list.Length; i++)
		{
			this.Include(list[i]);
		}
	}

	/// <summary>
	/// Min at the int maximum and Max at the int minimum make this inverted, so a first Include of
	/// (3, 4) moves both corners to (3, 4).
	/// </summary>
	public static readonly Extent Empty = new(int.MaxValue, int.MaxValue, int.MinValue, int.MinValue);
	
	[Pure] public DVector2 LowerLeft => Min;
	[Pure] public DVector2 UpperRight => Max;
	[Pure] public DVector2 UpperLeft => new(Min.X, Max.Y);
	[Pure] public DVector2 LowerRight => new(Max.X, Min.Y);
	[Pure] public DVector2 Diag => new(Max.X - Min.X, Max.Y - Min.Y);
	[Pure] public DVector2 Center => new(0.5 * (Max.X + Min.X), 0.5 * (Max.Y + Min.Y));
	[Pure] public double Width => Max.X - Min.X;
	[Pure] public double Height => Max.Y - Min.Y;
	[Pure] public double Area => Width * Height;

	[Pure] public bool isEmpty => Min.X > Max.X || Min.Y > Max.Y;

	[System.Obsolete("Use Min.X instead.")]
	public double xmin
	{
		get => Min.X;
		set => Min.X = value;
	}

	[System.Obsolete("Use Min.Y instead.")]
	public double ymin
	{
		get => Min.Y;
		set => Min.Y = value;
	}

	[System.Obsolete("Use Max.X instead.")]
	public double xmax
	{
		get => Max.X;
		set => Max.X = value;
	}

	[System.Obsolete("Use Max.Y instead.")]
	public double ymax
	{
		get => Max.Y;
		set => Max.Y = value;
	}


	/// <summary>
	/// Square of side 2 * maxSnapDist centred on the point; (10, 5) with 2 gives (8, 3) to (12, 7).
	/// </summary>
	public static Extent FromPointAndTolerance(DVector2 prevPos, double maxSnapDist)
	{
		return new Extent(prevPos.X - maxSnapDist, prevPos.Y - maxSnapDist, prevPos.X + maxSnapDist, prevPos.Y + maxSnapDist);
	}


	[Pure] public string EncodeToString() => ToString(CultureInfo.InvariantCulture);

	public static Extent DecodeFromString(string str)
	{
		return Parse(str, CultureInfo.InvariantCulture);
	}

	public static Extent Parse(string str, CultureInfo culture)
	{
		try
		{
			// Expects four numbers in the order min x, min y, max x, max y, matching ToString;
			// repeated spaces are skipped.
			string[] values = str.Split([' '], StringSplitOptions.RemoveEmptyEntries);
			if (values.Length != 4) throw new ArgumentException("String does not split in 4 parts.");
			DVector2 min = new DVector2(double.Parse(values[0], culture), double.Parse(values[1], culture));
			DVector2 max = new DVector2(double.Parse(values[2], culture), double.Parse(values[3], culture));
			return new Extent(min, max);
		}
		catch (Exception e)
		{
			// Any failure inside, including the part count check, is rethrown as a plain Exception
			// naming the input, with the cause as inner exception.
			throw new Exception("Could not parse extent from " + str, e);
		}
	}

	/// <returns>The string encoded as space separated 64 bit floating point.</returns>
	[Pure] public string ToString(CultureInfo culture) => $"{Min.X.ToString(culture)} {Min.Y.ToString(culture)} {Max.X.ToString(culture)} {Max.Y.ToString(culture)}";

	public DVector2[] getCorners()
	{
		DVector2[] corners = new DVector2[4];
		this.getCorners(corners);
		return corners;
	}

	/// <summary>
	/// Fills corners counter-clockwise from the lower left, with y growing upward; the span must
	/// hold at least four elements.
	/// </summary>
	public void getCorners(in Span<DVector2> corners)
	{
		corners[0] = Min;
		corners[1] = LowerRight;
		corners[2] = Max;
		corners[3] = UpperLeft;
	}

	/// <summary>
	/// Closed ring of five points, the first repeated at the end, running the opposite way round to
	/// getCorners.
	/// </summary>
	public ImmutableArray<DVector2> getRingVectors() => [Min, UpperLeft, Max, LowerRight, Min];

	public Extent GetExpanded(double len)
	{
		Extent res = this;
		res.Expand(len);
		return res;
	}

	public Extent GetExpanded(double x, double y, bool asRatio)
	{
		Extent res = this;
		res.Expand(x, y, asRatio);
		return res;
	}

	public bool isPointInside(double X, double Y) => X >= Min.X && X <= Max.X && Y >= Min.Y && Y <= Max.Y;
	public bool isPointInside(in DVector2 vec) => vec.X >= Min.X && vec.X <= Max.X && vec.Y >= Min.Y && vec.Y <= Max.Y;
	public bool isPointInsideWithTolerance(in DVector2 vec, double tolerance) => vec.X >= Min.X - tolerance && vec.X <= Max.X + tolerance && vec.Y >= Min.Y - tolerance && vec.Y <= Max.Y + tolerance;
	public bool isXInside(double x) => x >= Min.X && x <= Max.X;
	public bool isYInside(double y) => y >= Min.Y && y <= Max.Y;

	public bool isPointInsideWithTolerance(in DVector2 vec, CoordinatePrecision precision) => vec.X >= Min.X - precision.PointsIdenticalTol && vec.X <= Max.X + precision.PointsIdenticalTol && vec.Y >= Min.Y - precision.PointsIdenticalTol && vec.Y <= Max.Y + precision.PointsIdenticalTol;
	/// <summary>The distance from the point to the nearest point of the extent; 0 inside.</summary>
	public double getDistanceToPoint(ref DVector2 point)
	{
		// An axis contributes only when the point lies outside that side; Min (0,0), Max (10,10)
		// and point (13,14) give dx 3, dy 4, result 5.
		double dx = Math.Max(0, Math.Max(Min.X - point.X, point.X - Max.X));
		double dy = Math.Max(0, Math.Max(Min.Y - point.Y, point.Y - Max.Y));
		return Math.Sqrt(dx * dx + dy * dy);
	}

	public double getMinDistanceToExtent(in Extent extent2)
	{
		// px and py are the overlap lengths per axis, 0 when the ranges only touch or are apart;
		// overlap on both axes means shared area and distance 0.
		double px = Math.Max(0, Math.Min(Max.X, extent2.Max.X) - Math.Max(Min.X, extent2.Min.X));
		double py = Math.Max(0, Math.Min(Max.Y, extent2.Max.Y) - Math.Max(Min.Y, extent2.Min.Y));
		bool ox = px > 0;
		bool oy = py > 0;
		if (ox && oy)
		{
			return 0;
		}
		// Otherwise the distance is measured between nearest edges; (0,0)-(2,2) and (5,6)-(7,8)
		// give dx 3, dy 4, result 5, and an overlapping axis contributes 0.
		double dx = 0;
		if (Max.X < extent2.Min.X)
			dx = extent2.Min.X - Max.X;
		else if (extent2.Max.X < Min.X)
			dx = Min.X - extent2.Max.X;
		double dy = 0;
		if (Max.Y < extent2.Min.Y)
			dy = extent2.Min.Y - Max.Y;
		else if (extent2.Max.Y < Min.Y)
			dy = Min.Y - extent2.Max.Y;
		return Math.Sqrt(dx * dx + dy * dy);
	}

	/// <summary>
	/// Trims the dimension that is too long about the centre so that Width / Height equals ratio; a
	/// 4 by 2 extent with ratio 1 keeps height 2 and narrows to width 2.
	/// </summary>
	public Extent getMinExtent(double ratio)
	{
		Extent res = this;
		// Zero Height makes r infinite or NaN; with NaN neither branch runs and the copy is
		// returned unchanged.
		double r = Width / Height;
		if (r > ratio)
		{
			double w = ratio * Height;
			res.Min.X = (Center.X - (w / 2));
			res.Max.X = (Center.X + (w / 2));
		}
		else if (r < ratio)
		{
			double h = (Width / ratio);
			res.Min.Y = (Center.Y - (h / 2));
			res.Max.Y = (Center.Y + (h / 2));
		}
		return res;
	}

	/// <summary>
	/// The opposite of getMinExtent: it grows the dimension that is too short, so a 4 by 2 extent
	/// with ratio 4 keeps height 2 and widens to 8.
	/// </summary>
	public Extent getMaxExtent(double ratio)
	{
		Extent res = this;
		double r = Width / Height;
		if (r < ratio)
		{
			double w = ratio * Height;
			res.Min.X = (Center.X - (w / 2));
			res.Max.X = (Center.X + (w / 2));
		}
		else if (r > ratio)
		{
			double h = (Width / ratio);
			res.Min.Y = (Center.Y - (h / 2));
			res.Max.Y = (Center.Y + (h / 2));
		}
		return res;
	}

	public bool Contains(in Extent extent) => isPointInside(extent.Min.X, extent.Min.Y) && isPointInside(extent.Max.X, extent.Max.Y);
	public bool ContainsWithTolerance(in Extent extent, CoordinatePrecision precision) => isPointInsideWithTolerance(extent.Min, precision) && isPointInsideWithTolerance(extent.Max, precision);
	/// <summary>
	/// Disjoint boxes give Min greater than Max on some axis, which isEmpty reports as empty.
	/// </summary>
	public static Extent Intersect(in Extent box1, in Extent box2)
	{
		Extent result = new Extent();
		result.Min.X = Math.Max(box1.Min.X, box2.Min.X);
		result.Min.Y = Math.Max(box1.Min.Y, box2.Min.Y);
		result.Max.X = Math.Min(box1.Max.X, box2.Max.X);
		result.Max.Y = Math.Min(box1.Max.Y, box2.Max.Y);
		return result;
	}

	/// <summary>
	/// Uses &lt;=, so boxes that only share an edge or a corner intersect.
	/// </summary>
	public static bool Intersects(in Extent box1, in Extent box2) =>
		Math.Max(box1.Min.X, box2.Min.X) <=
		Math.Min(box1.Max.X, box2.Max.X)
		&& Math.Max(box1.Min.Y, box2.Min.Y) <=
		Math.Min(box1.Max.Y, box2.Max.Y);

	public bool Intersects(in Extent other) => Intersects(this, other);

	public static bool IntersectsWithTolerance(in Extent box1, in Extent box2, CoordinatePrecision precision) => IntersectsWithTolerance(box1, box2, precision.PointsIdenticalTol);
 
	/// <summary>
	/// Widens each axis's overlap test by tolerance at both ends, so gaps up to 2 * tolerance still
	/// count as intersecting.
	/// </summary>
	public static bool IntersectsWithTolerance(in Extent box1, in Extent box2,double tolerance) =>
		Math.Max(box1.Min.X, box2.Min.X) - tolerance  <=
		Math.Min(box1.Max.X, box2.Max.X) + tolerance
		&& Math.Max(box1.Min.Y, box2.Min.Y) - tolerance <=
		Math.Min(box1.Max.Y, box2.Max.Y) + tolerance;

	public static Extent Union(params Extent[] extents)
	{
		if (extents == null || extents.Length == 0)
		{
			// should be empty extent according to conventions.
			return Extent.Empty;
		}

		// Starts from the first element even if it is empty; the instance Union replaces an empty
		// accumulator and skips empty inputs.
		Extent acc = extents[0];
		for (int i = 1; i < extents.Length; i++)
		{
			acc.Union(extents[i]);
		}

		return acc;
	}
	/// <summary>
	/// Exact double comparison of all four coordinates; a NaN coordinate makes == false and !=
	/// true.
	/// </summary>
	public static bool operator ==(in Extent left, in Extent right) => left.Max.X == right.Max.X && left.Min.X == right.Min.X && left.Max.Y == right.Max.Y && left.Min.Y == right.Min.Y;
	public static bool operator !=(in Extent left, in Extent right) => left.Max.X != right.Max.X || left.Min.X != right.Min.X || left.Max.Y != right.Max.Y || left.Min.Y != right.Min.Y;

	public static bool AreEqualWithTolerance(in Extent left, in Extent right, CoordinatePrecision precision)
	{
		if (left.isEmpty != right.isEmpty)
			return false;
		if (!precision.PointsIdentical(left.Min, right.Min))
			return false;
		if (!precision.PointsIdentical(left.Max, right.Max))
			return false;
		return true;
	}

	[Pure] public override int GetHashCode()
	{
		unchecked
		{
			int hashCode = Max.X.GetHashCode();
			hashCode = (hashCode * 397) ^ Min.X.GetHashCode();
			hashCode = (hashCode * 397) ^ Max.Y.GetHashCode();
			hashCode = (hashCode * 397) ^ Min.Y.GetHashCode();
			return hashCode;
		}
	}
}
