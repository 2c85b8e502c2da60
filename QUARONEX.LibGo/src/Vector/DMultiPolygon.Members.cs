/*
 * Hit tests a multipolygon against an extent, rejecting by its bounding extent before asking each
 * member polygon, and hands polygon organizing to a shared helper.
 */
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Vector
{
	public sealed partial class DMultiPolygon
	{
		public override bool HitTest(Extent hitExtent)
		{
			if (!Extent.Intersects(Extent, hitExtent))
				return false;
			foreach (DSinglePolygon polygon in Polygons)
				if (polygon.HitTest(hitExtent))
					return true;
			return false;
		}

		public DMultiPolygon OrganizePolygon(OrganizePolygonMode mode, List<ProblemPosition> problems)
			=> OrganizePolygonHelper.OrganizePolygon(this, mode, problems);
	}
}
