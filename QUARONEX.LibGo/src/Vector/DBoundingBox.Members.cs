/*
 * Exact value equality, translation, diagonal and center for a 3D box held as Min and Max corners;
 * equality has no tolerance.
 */
namespace QUARONEX.LibGo.Vector
{
	public partial struct DBoundingBox
	{
		[Pure]
		public readonly bool Equals(DBoundingBox other) => Min == other.Min && Max == other.Max;

		[Pure]
		public override readonly bool Equals(object obj) => obj is DBoundingBox other && Equals(other);

		public static DBoundingBox operator +(in DBoundingBox box, in DVector3 offset) => new(box.Min + offset, box.Max + offset);

		/// <summary>
		/// The vector from Min to Max.
		/// </summary>
		public readonly DVector3 getDiag() => new DVector3(Max.X - Min.X, Max.Y - Min.Y, Max.Z - Min.Z);

		/// <summary>
		/// Midpoint per axis: Min (0,0,0) and Max (2,4,6) give (1,2,3).
		/// </summary>
		public readonly DVector3 getCenter() => new DVector3((Min.X + Max.X) * 0.5, (Min.Y + Max.Y) * 0.5, (Min.Z + Max.Z) * 0.5);
	}
}
