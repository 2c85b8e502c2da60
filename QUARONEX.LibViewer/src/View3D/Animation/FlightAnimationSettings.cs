using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Enums;

namespace QUARONEX.LibViewer.View3D.Animation {
	/// <summary>
	/// Plain animation settings for flights that no flight line layer describes (flights to a view
	/// point, to a user or to a picked location): played once at normal speed.
	/// </summary>
	public class FlightAnimationSettings : IFlightAnimationSettings {
		public bool IgnoreHeading { get; set; }

		public bool UseLookAtLocation { get; set; }

		public DVector3 LookAtLocation { get; set; }

		public AnimationMode AnimationMode { get; set; } = AnimationMode.Once;

		public float TimeScale { get; set; } = 1f;

		public bool UncheckWhileAnimating { get; set; }
	}
}
