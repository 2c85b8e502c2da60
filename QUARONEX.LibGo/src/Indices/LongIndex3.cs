namespace QUARONEX.LibGo.Indices
{
	/// <summary>
	/// An index or stride of three longs
	/// </summary>
	public struct LongIndex3
	{
		public long X;
		public long Y;
		public long Z;

		public LongIndex3(long _X, long _Y, long _Z)
		{
			X = _X;
			Y = _Y;
			Z = _Z;
		}
	}
}
