namespace QUARONEX.LibGo.Indices
{
	/// <summary>
	/// An index or size of three ints
	/// </summary>
	public struct Index3
	{
		public int X;
		public int Y;
		public int Z;

		public Index3(int _X, int _Y, int _Z)
		{
			X = _X;
			Y = _Y;
			Z = _Z;
		}

		public Index3(Index2 xy, int _Z)
		{
			X = xy.X;
			Y = xy.Y;
			Z = _Z;
		}
	}
}
