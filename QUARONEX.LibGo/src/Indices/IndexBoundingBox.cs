namespace QUARONEX.LibGo.Indices
{
	/// <summary>
	/// A box of 3D indices; Start and End are both inclusive
	/// </summary>
	public struct IndexBoundingBox
	{
		public Index3 Start;
		public Index3 End;

		public readonly bool IsEmpty => End.X < Start.X || End.Y < Start.Y || End.Z < Start.Z;

		public readonly Index3 Size => new Index3(End.X - Start.X + 1, End.Y - Start.Y + 1, End.Z - Start.Z + 1);
	}
}
