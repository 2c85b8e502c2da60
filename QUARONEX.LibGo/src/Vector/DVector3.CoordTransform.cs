using System;
using QUARONEX.LibGo.CoordinateSystems;

namespace QUARONEX.LibGo.Vector
{
	/// <summary>
	/// The members of DVector3 that use the coordinate transforms.
	/// </summary>
	public partial struct DVector3
	{
		/// <summary>
		/// Transforms every point of <paramref name="source"/> by <paramref name="transform"/> into the
		/// same index of <paramref name="destination"/>; both may be the same span.
		/// </summary>
		public static void TransformCoordinates<TTransform>(ReadOnlySpan<DVector3> source, TTransform transform, Span<DVector3> destination)
			where TTransform : ICoordTransform3D
		{
			if (destination.Length < source.Length)
				throw new ArgumentException("Destination is shorter than source.", nameof(destination));
			for (int i = 0; i < source.Length; i++)
				destination[i] = transform.Transform3D(source[i]);
		}
	}
}
