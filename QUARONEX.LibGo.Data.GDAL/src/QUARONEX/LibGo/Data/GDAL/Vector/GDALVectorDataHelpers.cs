/*
 * Appends coordinates to an OGR geometry, one vertex per DVector2, either in order or from last to
 * first. When zAware is set, 3D points are added, using the matching entry of heights when present
 * and defaultHeight otherwise. When zAware is not set, heights are ignored and 2D points are
 * added. Empty vecs adds nothing.
 */
using System.Collections.Immutable;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Vector;
using OSGeo.GDAL;
using OSGeo.OGR;

namespace QUARONEX.LibGo.Data.GDAL.Vector;
public static partial class GDALVectorDataHelpers
{
	public static void addPoints(Geometry geo, ImmutableArray<DVector2> vecs, ImmutableArray<double> heights, double defaultHeight, bool zAware)
	{
		var count = vecs.Length;

		if (zAware)
		{
			// When heights is used it must have at least as many entries as vecs, since heights[i]
			// is read for every index.
			if (heights.IsNotDefault())
			{
				for (var i = 0; i < count; i++)
				{
					geo.AddPoint(vecs[i].X, vecs[i].Y, heights[i]);
				}
			}
			else
			{
				for (var i = 0; i < count; i++)
				{
					geo.AddPoint(vecs[i].X, vecs[i].Y, defaultHeight);
				}
			}
		}
		else
		{
			for (var i = 0; i < count; i++)
			{
				geo.AddPoint_2D(vecs[i].X, vecs[i].Y);
			}
		}
	}

	public static void addPointsReversed(Geometry geo, DVector2[] vecs, double[] heights, double defaultHeight, bool zAware)
	{
		var count = vecs.Length;

		if (zAware)
		{
			if (heights != null)
			{
				for (var i = count - 1; i >= 0; i--)
				{
					geo.AddPoint(vecs[i].X, vecs[i].Y, heights[i]);
				}
			}
			else
			{
				for (var i = count - 1; i >= 0; i--)
				{
					geo.AddPoint(vecs[i].X, vecs[i].Y, defaultHeight);
				}
			}
		}
		else
		{
			for (var i = count - 1; i >= 0; i--)
			{
				geo.AddPoint_2D(vecs[i].X, vecs[i].Y);
			}
		}
	}
}
