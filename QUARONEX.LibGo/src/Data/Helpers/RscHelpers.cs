/*
 * Clips one parcel against the polygons of a spatial index and checks a set of points against the
 * pieces that result. Candidates are found by extent, each is intersected with the parcel, and
 * only pieces of at least minArea are kept. When points are given, it counts points outside every
 * piece, pieces holding no point, and pieces holding more than one.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Data.Helpers;

public static class RscHelpers
{
	public static List<DSinglePolygon>? SfCheck(DMultiPolygon parcel, ExtentSpatialIndex<DMultiPolygon> allSf,
		List<DVector2>? bfd,
		double minArea, out int bfdNotInOverlap, out int missingBfd, out int tooManyBfd)
	{
		bfdNotInOverlap = 0;
		missingBfd = 0;
		tooManyBfd = 0;

		List<DSinglePolygon> overlapping = new();

		// The three counters are already zero here, so a null parcel returns null with all counts
		// at zero.
		if (parcel == null)
			return null;

		UniqueList<DMultiPolygon> overlappers = new();
		allSf.GetOverlapping(parcel.Extent, overlappers);

		foreach (DMultiPolygon mp in overlappers)
		{
			DMultiPolygon is0 = DGeometry.GetPolygonComponents(GeometryOperator.ComputeIntersection(mp, parcel, true));
			if (is0 != null)
				foreach (DSinglePolygon sp in is0.Polygons)
					if (sp.Area >= minArea)
						overlapping.Add(sp);
		}

		if (bfd != null)
		{
			foreach (DVector2 v in bfd)
			{
				bool inside = false;
				foreach (DSinglePolygon sp in overlapping)
				{
					if (sp.IsInside(v, true))
					{
						inside = true;
						break;
					}
				}

				if (!inside)
					bfdNotInOverlap++;
			}

			foreach (DSinglePolygon sp in overlapping)
			{
				int cnt = 0;
				foreach (DVector2 v in bfd)
					if (sp.IsInside(v, true))
						cnt++;

				if (cnt == 0)
					missingBfd++;
				else if (cnt > 1)
					tooManyBfd++;
			}
		}

		return overlapping;
	}
}
