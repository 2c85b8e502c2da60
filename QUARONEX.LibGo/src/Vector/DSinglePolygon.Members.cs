namespace QUARONEX.LibGo.Vector;

public sealed partial class DSinglePolygon
{
	/// <summary>A ring touches the extent, or the extent lies inside the polygon.</summary>
	public override bool HitTest(Extent hitExtent)
	{
		if (!Extent.Intersects(Extent, hitExtent))
			return false;
		if (ExRing.HitTest(hitExtent))
			return true;
		foreach (DRing ring in InRings)
			if (ring.HitTest(hitExtent))
				return true;
		return IsInside(hitExtent.Center, true);
	}
}
