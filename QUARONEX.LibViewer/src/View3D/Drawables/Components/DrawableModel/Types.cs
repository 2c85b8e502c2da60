using System;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel {
	public interface IDisposableResource : IDisposable {
		/// <summary>
		/// Resources needed for hit testing are kept when other resources are released.
		/// </summary>
		bool NeededForHitTest { get; }
	}

	public interface IDisposablesList {
		/// <summary>
		/// Returns its argument, so registration can be done inline.
		/// </summary>
		T RegisterDisposable<T>(T disposable) where T : class, IDisposable;
	}


	/// <summary>
	/// The PrimitiveType for model data (opt. in lower case)
	/// </summary>
	public enum PrimitiveType {
		/// <summary>
		/// Starts at 1, so 0 is not a defined type; the values above 96 are kept well apart from
		/// the list and strip types.
		/// </summary>
		PointList = 1,
		LineList,
		LineStrip,
		TriangleList,
		TriangleStrip,
		//non-Morph
		LineLoop = 97,
		TriangleFan = 98,
		//Morph
		PolyList = 99
	}

	/// <summary>
	/// Index width in bits: 8, 16 or 32.
	/// </summary>
	public enum IndicesSpanDataType {
		Ind8Bit,
		Ind16Bit,
		Ind32Bit,
	}

	/// <summary>
	/// Mixed equals OpaqueOnly | TransparentOnly; Unchecked means the order has not been determined
	/// yet.
	/// </summary>
	[Flags]
	public enum ModelNodeOrder {
		Unchecked = 0,
		OpaqueOnly = 1,
		TransparentOnly = 2,
		Mixed = 3,
		Unknown = Unchecked // name callers use
	}
}
