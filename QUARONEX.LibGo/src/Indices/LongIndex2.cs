namespace QUARONEX.LibGo.Indices
{
	/// <summary>
	/// An index or stride of two longs
	/// </summary>
	public struct LongIndex2
	{
		public long X;
		public long Y;

		public LongIndex2(long _X, long _Y)
		{
			X = _X;
			Y = _Y;
		}
	}
}
