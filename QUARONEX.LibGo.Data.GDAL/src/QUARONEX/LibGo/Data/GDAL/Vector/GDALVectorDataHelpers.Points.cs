using System.Collections.Immutable;
using QUARONEX.LibGo.Vector;
using OSGeo.OGR;

namespace QUARONEX.LibGo.Data.GDAL.Vector;

// Reads the coordinates of an OGR point, line or ring into DVector2s (and heights), and sets them from DVector2s, for GDALGeometryConverter.
public static partial class GDALVectorDataHelpers
{
	/// <summary>
	/// The 2D coordinates of geo; when close is set and the last point differs from the first,
	/// the first is added again (a ring that OGR holds open).
	/// </summary>
	public static unsafe ImmutableArray<DVector2> getDVector2s(Geometry geo, bool close)
	{
		var count = geo.GetPointCount();
		var points = new DVector2[count];
		fixed (DVector2* p = points)
		{
			if (count > 0)
				geo.GetPoints(&p->X, sizeof(DVector2), &p->Y, sizeof(DVector2), null, 0);
		}
		if (close && count > 1 && points[0] != points[count - 1])
		{
			return [.. points, points[0]];
		}
		return ImmutableArray.Create(points);
	}

	/// <summary>
	/// As getDVector2s, with the Z values in heights.
	/// </summary>
	public static unsafe void getDVector2sAndHeights(Geometry geo, bool close, out ImmutableArray<DVector2> points, out ImmutableArray<double> heights)
	{
		var count = geo.GetPointCount();
		var vecs = new DVector2[count];
		var zs = new double[count];
		fixed (DVector2* p = vecs)
		fixed (double* z = zs)
		{
			if (count > 0)
				geo.GetPoints(&p->X, sizeof(DVector2), &p->Y, sizeof(DVector2), z, sizeof(double));
		}
		if (close && count > 1 && (vecs[0] != vecs[count - 1] || zs[0] != zs[count - 1]))
		{
			points = [.. vecs, vecs[0]];
			heights = [.. zs, zs[0]];
			return;
		}
		points = ImmutableArray.Create(vecs);
		heights = ImmutableArray.Create(zs);
	}

	/// <summary>
	/// Sets the points of geo to vecs; when zAware, with heights (or defaultHeight for every point
	/// when heights is default), else as 2D points.
	/// </summary>
	public static unsafe void setPoints(Geometry geo, ImmutableArray<DVector2> vecs, ImmutableArray<double> heights, double defaultHeight, bool zAware)
	{
		var count = vecs.Length;
		if (count == 0)
		{
			return;
		}
		double[] zs = null;
		if (zAware)
		{
			zs = heights.IsDefault ? Enumerable.Repeat(defaultHeight, count).ToArray() : heights.ToArray();
		}
		fixed (DVector2* p = vecs.AsSpan())
		fixed (double* z = zs)
		{
			OgrApi.OGR_G_SetPoints(geo.pointer, count, &p->X, sizeof(DVector2), &p->Y, sizeof(DVector2), z, zAware ? sizeof(double) : 0);
		}
	}
}
