namespace QUARONEX.LibGo.Indices
{
	/// <summary>
	/// A range of int indices; Start and End are both inclusive
	/// </summary>
	public struct IndexStartEnd
	{
		public int Start;
		public int End;

		/// <summary>
		/// The range 0 to length-1
		/// </summary>
		public IndexStartEnd(int length)
		{
			Start = 0;
			End = length - 1;
		}
	}
}
