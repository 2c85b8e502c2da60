/*
 * Five playback orders numbered 0–4; default(AnimationMode) is Once.
 */
namespace QUARONEX.LibViewer.View3D.Enums
{
	public enum AnimationMode
	{
		Once,
		OnceBackwards,
		Loop,
		LoopBackwards,
		LoopReversed
	}
}
