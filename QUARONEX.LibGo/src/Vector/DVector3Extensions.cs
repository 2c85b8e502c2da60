/*
 * Normalizes a DVector3 in place through ref, returns a normalized copy, or overwrites X and Y
 * from a DVector2.
 */
namespace QUARONEX.LibGo.Vector;

public static class DVector3Extensions
{
	// extension methods
	
	public static double Normalize(ref this DVector3 _this)
	{
		// A zero vector gives NaN components.
		double l = _this.Length();
		_this.X /= l;
		_this.Y /= l;
		_this.Z /= l;
		return l;
	}
	
	public static DVector3 Normalized(this in DVector3 vec)
	{
		DVector3 n = vec;
		Normalize(ref n);
		return n;
	}
	
	public static void setVec2(ref this DVector3 _this, DVector2 vec)
	{
		_this.X = vec.X;
		_this.Y = vec.Y;
	}
}
