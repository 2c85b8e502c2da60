/*
 * Moves the perspective view frame by frame and keeps a little state between calls. StartAnimation
 * stops any other active animator, resets the elapsed time, unchecks the related layer if the
 * settings ask for it, registers itself as the viewer's animator and shows the start position at
 * once. UpdateWorld advances the elapsed time by the scaled frame time, maps it to a flight time
 * and applies it. StopAnimation unregisters, checks the layer again only if this animator
 * unchecked it, and saves the final camera as the current view.
 */
using System.Numerics;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;

using QUARONEX.LibGo.Numerics;
namespace QUARONEX.LibViewer.View3D.Animation {
	/// <summary>
	/// Flies the 3D view's camera along a flight line: the viewer calls UpdateWorld with the time
	/// since the last frame, the animator moves the perspective view to the interpolated position,
	/// look direction and field of view (in the settings' animation mode) and stops itself at the end
	/// of a single run.
	/// </summary>
	public class FlightAnimator : IAnimator {
		private readonly View3DSession session;
		private readonly IFlightAnimationSettings settings;
		private readonly FlightLineInterpolation interpolation;
		private readonly bool absoluteYaw;
		private readonly bool absolutePitch;
		private readonly bool showAnimationInfo;

		/// <summary>Flight time played so far (without the time scale), in seconds.</summary>
		private double elapsed;
		/// <summary>
		/// Passed by ref to GetDataForTime on every frame, so the interpolation can read and update
		/// the previous look direction across calls.
		/// </summary>
		private Vector3 lookPrevious = new Vector3(0f, -1f, 0f);
		/// <summary>
		/// Set only when StartAnimation unchecked the layer itself, so StopAnimation does not check
		/// a layer the user had hidden.
		/// </summary>
		private bool uncheckedRelatedLayer;

		public BaseLayer RelatedLayer { get; }

		public bool Paused { get; set; }

		public bool BlockUserInput { get; }

		/// <summary>Hides the cursor over the view while the animation runs (e.g. while recording a video).</summary>
		public bool HideCursor { get; }

		public FlightAnimator(View3DSession session, IFlightAnimationSettings settings, BaseLayer relatedLayer, FlightLineInterpolation interpolation,
			bool absoluteYaw = true, bool absolutePitch = true, bool blockUserInput = false, bool hideCursor = false, bool showAnimationInfo = false) {
			this.session = session;
			this.settings = settings;
			RelatedLayer = relatedLayer;
			this.interpolation = interpolation;
			this.absoluteYaw = absoluteYaw;
			this.absolutePitch = absolutePitch;
			BlockUserInput = blockUserInput;
			HideCursor = hideCursor;
			this.showAnimationInfo = showAnimationInfo;
		}

		public void StartAnimation() {
			var viewer = session.Viewer;
			if (viewer.ActiveAnimator != null && viewer.ActiveAnimator != this)
				viewer.ActiveAnimator.StopAnimation();
			elapsed = 0;
			Paused = false;
			if (settings.UncheckWhileAnimating && RelatedLayer != null && viewer.IsChecked(RelatedLayer)) {
				viewer.SetChecked(RelatedLayer, false);
				uncheckedRelatedLayer = true;
			}
			viewer.ActiveAnimator = this;
			// With OnceBackwards, elapsed 0 maps to the total time, so the view jumps to the end
			// of the line.
			applyTime(getFlightTime(out _));
		}

		public void UpdateWorld(double timeSinceLastUpdate) {
			// A time scale of 2 turns a 0.5 s frame into 1 s of flight; a negative scale can only
			// rewind to 0.
			elapsed += timeSinceLastUpdate * settings.TimeScale;
			if (elapsed < 0)
				elapsed = 0;
			double flightTime = getFlightTime(out bool finished);
			applyTime(flightTime);
			if (finished)
				StopAnimation();
		}

		/// <summary>Maps the elapsed time onto the flight line by the animation mode.</summary>
		private double getFlightTime(out bool finished) {
			double total = interpolation.TotalFlightTime;
			finished = false;
			// An empty line keeps the view at time 0 and never reports finished, so even single
			// runs do not stop by themselves.
			if (total <= 0)
				return 0;
			switch (settings.AnimationMode) {
				case AnimationMode.OnceBackwards:
					finished = elapsed >= total;
					return total - Math.Min(elapsed, total);
				case AnimationMode.Loop:
					return elapsed % total;
				case AnimationMode.LoopBackwards:
					return total - elapsed % total;
				case AnimationMode.LoopReversed:
					// One forward and one backward pass form a period of 2·total; with total 10
					// and elapsed 13, t is 13, which is above 10, so the time is 20 − 13 = 7.
					double t = elapsed % (2 * total);
					return t <= total ? t : 2 * total - t;
				default:
					finished = elapsed >= total;
					return Math.Min(elapsed, total);
			}
		}

		private void applyTime(double flightTime) {
			ViewSettings view = session.Views[3];
			interpolation.GetDataForTime(flightTime, absoluteYaw, absolutePitch, session.Transform, view.TargetHeight, ref lookPrevious,
				out DVector3 vOrigin, out Vector3 vLook, out Vector3 vRight, out double fieldOfView);
			if (settings.UseLookAtLocation) {
				Vector3 toTarget = session.Transform.getLocalFromWorldVector(settings.LookAtLocation - vOrigin);
				if (toTarget != Vector3.Zero) {
					// The camera looks along −vLook; looking almost straight up or down, the cross
					// product with UnitZ would vanish, so UnitX serves as right.
					vLook = -Vector3.Normalize(toTarget);
					vRight = Math.Abs(vLook.Z) > 0.999f ? Vector3.UnitX : Vector3.Normalize(Vector3.Cross(Vector3.UnitZ, vLook));
				}
			}
			else if (settings.IgnoreHeading) {
				// Only the position and the field of view follow the line; the directions stay as
				// they are.
				vLook = view.vLook;
				vRight = view.vRight;
			}
			view.vLook = vLook;
			view.vRight = vRight;
			view.vUp = Vector3.Cross(vLook, vRight).NormalizedSafe();
			view.vOrigin = vOrigin;
			view.FieldOfView = (float) fieldOfView;
			view.updateViewmatrix(0f, 0f, 0f, 0f);
			session.Viewer.RequestRender();
		}

		public double GetTotalAnimationTime() {
			// A 30 s line at time scale 2 plays in 15 s.
			return interpolation.TotalFlightTime / settings.TimeScale;
		}

		public void StopAnimation() {
			var viewer = session.Viewer;
			if (viewer.ActiveAnimator == this)
				viewer.ActiveAnimator = null;
			if (uncheckedRelatedLayer) {
				uncheckedRelatedLayer = false;
				viewer.SetChecked(RelatedLayer, true);
			}
			session.Views.saveCurrentView();
			viewer.RequestRender();
		}

		public string GetAnimationInfo() {
			if (!showAnimationInfo)
				return null;
			double total = GetTotalAnimationTime();
			// Dividing by the time scale turns flight time back into played seconds, capped at the
			// total, e.g. "7.5 / 15.0 s".
			return string.Format("{0:0.0} / {1:0.0} s", Math.Min(elapsed / settings.TimeScale, total), total);
		}
	}
}
