namespace QUARONEX.LibGo.Vector;

public abstract partial class DPointCollection
{
	/// <summary>
	/// Index of the vertex nearest to <paramref name="p"/> closer than <paramref name="maxDist"/>, or null.
	/// </summary>
	public int? getNearestVertex(DVector2 p, double maxDist, out DVector2 nearestPnt, out double smallestDist)
	{
		nearestPnt = default;
		smallestDist = maxDist;
		int? nearest = null;
		for (int i = 0; i < Points.Length; i++)
		{
			double dist = (Points[i] - p).Length();
			if (dist < smallestDist || (nearest == null && dist <= smallestDist))
			{
				nearest = i;
				smallestDist = dist;
				nearestPnt = Points[i];
			}
		}
		return nearest;
	}

	/// <summary>
	/// Same Z awareness and the same points and heights in the same order.
	/// </summary>
	protected bool isSamePoints(DPointCollection other)
	{
		if (ReferenceEquals(other, this))
			return true;
		if (other == null || IsZAware != other.IsZAware || Points.Length != other.Points.Length)
			return false;
		for (int i = 0; i < Points.Length; i++)
			if (Points[i] != other.Points[i])
				return false;
		if (PointHeights.IsDefault != other.PointHeights.IsDefault)
			return false;
		if (!PointHeights.IsDefault)
			for (int i = 0; i < PointHeights.Length; i++)
				if (!PointHeights[i].Equals(other.PointHeights[i]))
					return false;
		return true;
	}
}
