/*
 * Normalizes a vector in place and returns its former length.
 */
namespace QUARONEX.LibGo.Vector
{
	public static class DVector2Extensions
	{
		public static double Normalize(ref this DVector2 _this)
		{
			var res = _this.Length();
			_this.X /= res;
			_this.Y /= res;
			return res;
		}
	}
}
