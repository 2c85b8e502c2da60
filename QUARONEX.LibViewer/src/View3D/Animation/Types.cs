/*
 * Declares an animator that is started, advanced with the time since its last update and stopped,
 * with pause and input-blocking flags and a total time. Also declares read-only settings for
 * flight animations.
 */
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D.Drawables.Components;
using QUARONEX.LibViewer.View3D.Enums;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Animation {
	public interface IAnimator {
		BaseLayer RelatedLayer { get; }

		bool Paused { get; set; }

		bool BlockUserInput { get; }

		void StartAnimation();

		void UpdateWorld(double timeSinceLastUpdate);
		double GetTotalAnimationTime();

		void StopAnimation();

		string GetAnimationInfo();
	}

	public interface IFlightAnimationSettings {
		bool IgnoreHeading { get; }

		bool UseLookAtLocation { get; }
		DVector3 LookAtLocation { get; }

		AnimationMode AnimationMode { get; }

		float TimeScale { get; }

		bool UncheckWhileAnimating { get; }
	}
}
