using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Vector;


#nullable enable
namespace QUARONEX.LibGo.Data.PointCloud {

	/// <summary>
	/// Coordinate, color and class of one point.
	/// </summary>
	public struct CloudPoint {
		public DVector3 Coordinate;
		public ARGB Color;
		public byte Classification;
	}

	public enum PointCloudFormat {
		Ascii = 0,
		Las = 1,
		Ply = 2,
		Bst = 3,
		/// <summary>
		/// The binary storage form under the name the viewer's packing writes.
		/// </summary>
		NativePointCloud = Bst
	}

}
