namespace QUARONEX.LibGo.Vector
{
	/// <summary>
	/// The members of DVector3 that use DVector2.
	/// </summary>
	public partial struct DVector3
	{
		public DVector3(in DVector2 _XY)
		{
			X = _XY.X;
			Y = _XY.Y;
			Z = 0;
		}

		public DVector3(in DVector2 _XY, double _Z)
		{
			X = _XY.X;
			Y = _XY.Y;
			Z = _Z;
		}

		public readonly DVector2 getVec2()
		{
			return new DVector2(X, Y);
		}
	}
}
