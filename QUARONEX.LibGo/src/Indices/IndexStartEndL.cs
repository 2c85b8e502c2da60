namespace QUARONEX.LibGo.Indices
{
	/// <summary>
	/// A range of long indices; Start and End are both inclusive
	/// </summary>
	public struct IndexStartEndL
	{
		public long Start;
		public long End;

		/// <summary>
		/// The range 0 to length-1
		/// </summary>
		public IndexStartEndL(long length)
		{
			Start = 0;
			End = length - 1;
		}
	}
}
