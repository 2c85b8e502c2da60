namespace QUARONEX.LibGo.Vector
{
	public partial struct DVector2
	{
		[Pure]
		public readonly bool Equals(DVector2 other)
		{
			// Like ==, but NaN components equal NaN, so a vector equals itself as a dictionary key.
			return X.Equals(other.X) && Y.Equals(other.Y);
		}

		[Pure]
		public override readonly bool Equals(object obj)
		{
			return obj is DVector2 other && Equals(other);
		}

		public readonly double DistanceToVector(in DVector2 other)
		{
			return (this - other).Length();
		}
	}
}
