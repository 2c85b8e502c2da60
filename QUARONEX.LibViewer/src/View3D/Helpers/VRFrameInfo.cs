using System;
using System.Numerics;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;

namespace QUARONEX.LibViewer.View3D.Helpers
{
    /// <summary>
    /// The state of one VR frame: the tracked poses as the runtime reports them (RawTracking, in
    /// metres, y up), the same poses in the viewer's local coordinates (LocalTracking, z up, scaled by
    /// the world scale and turned by the cockpit rotation) and the controller input of the frame.
    /// </summary>
    public sealed class VRFrameInfo
    {
        private readonly View3DSession session;

        public readonly VRTracking RawTracking;
        public readonly VRTracking LocalTracking;

        /// <summary>Time of the frame in seconds.</summary>
        public double FrameTiming;

        public bool HeadTracked;
        public bool LeftHandTracked;
        public bool RightHandTracked;
        public bool LeftHandReallyTracked;
        public bool RightHandReallyTracked;

        public bool ModifierControlPressed;
        public bool LeftHandDragWorldPressed;
        public bool RightHandDragWorldPressed;
        public float TurnCockpitHorizontal;
        public Vector2 RightHandFlightDirection;
        public float FlightBoost;
        public VRPointerButtonMode PointerButton;
        public bool TeleportToGround;

        public bool IsMovingCockpit;
        public bool IsTwoPointHolding;

        /// <summary>World metres per tracked metre.</summary>
        public float VrScale = 1;

        /// <summary>Turn about the vertical axis from the runtime's space (after its y-up to z-up turn) into the view.</summary>
        public Matrix4x4 CockpitRotation = Matrix4x4.Identity;

        public VRFrameInfo(View3DSession session, int viewCount)
        {
            this.session = session;
            RawTracking = new VRTracking(viewCount);
            LocalTracking = new VRTracking(viewCount);
        }

        public void UpdateVrScale()
        {
            VrScale = session.Prop.OculusWorldScale;
        }

        /// <summary>
        /// Takes the heading of the view's look direction as the cockpit heading, so that looking
        /// straight ahead in the headset looks where the view looks.
        /// </summary>
        public void UpdateCockpitRotation(ViewSettings viewOrig)
        {
            var look = viewOrig.vLook;
            float heading = (look.X == 0 && look.Y == 0) ? 0f : MathF.Atan2(look.X, look.Y);
            CockpitRotation = Matrix4x4.CreateRotationZ(-heading);
        }

        /// <summary>Fills LocalTracking from RawTracking with the current scale and cockpit rotation.</summary>
        public void UpdateLocalTracking()
        {
            Matrix4x4 rotation = Matrix4x4.CreateRotationX(MathF.PI / 2) * CockpitRotation;
            var r = RawTracking;
            var l = LocalTracking;
            l.HeadPosition = toLocal(r.HeadPosition, rotation);
            l.HeadOrientation = r.HeadOrientation * rotation;
            l.LeftHandPosition = toLocal(r.LeftHandPosition, rotation);
            l.LeftHandOrientation = r.LeftHandOrientation * rotation;
            l.RightHandPosition = toLocal(r.RightHandPosition, rotation);
            l.RightHandOrientation = r.RightHandOrientation * rotation;
            l.LeftHandGripPosition = toLocal(r.LeftHandGripPosition, rotation);
            l.LeftHandGripOrientation = r.LeftHandGripOrientation * rotation;
            l.RightHandGripPosition = toLocal(r.RightHandGripPosition, rotation);
            l.RightHandGripOrientation = r.RightHandGripOrientation * rotation;
            Vector3 mid = Vector3.Zero;
            for (int i = 0; i < r.ViewPositions.Length; i++)
            {
                l.ViewPositions[i] = toLocal(r.ViewPositions[i], rotation);
                mid += l.ViewPositions[i];
            }
            l.MidEyePosition = r.ViewPositions.Length > 0 ? mid / r.ViewPositions.Length : l.HeadPosition;
        }

        private Vector3 toLocal(in Vector3 raw, in Matrix4x4 rotation)
        {
            return session.Transform.getLocalFromMetricVector(Vector3.TransformNormal(raw * VrScale, rotation));
        }

        /// <summary>Pointing direction of the right hand (its forward axis, -z in the runtime's space).</summary>
        public Vector3 GetRightHandDirection() => Vector3.Normalize(Vector3.TransformNormal(-Vector3.UnitZ, LocalTracking.RightHandOrientation));

        public Vector3 GetLeftHandDirection() => Vector3.Normalize(Vector3.TransformNormal(-Vector3.UnitZ, LocalTracking.LeftHandOrientation));

        public Vector3 GetHeadLookDirection() => Vector3.Normalize(Vector3.TransformNormal(Vector3.UnitZ, LocalTracking.HeadOrientation));

        /// <summary>Moves the world by a world offset: the view origin goes the other way.</summary>
        public void ApplyOffset(ViewSettings viewOrig, DVector3 worldOffset)
        {
            viewOrig.vOrigin += worldOffset;
        }

        /// <summary>
        /// Moves the world so that what is seen at local q is seen at rot(angle) * scaling * (q + fromVec) + toVec:
        /// the world scale shrinks by scaling, the cockpit turns by -angle and the origin moves to match.
        /// </summary>
        public void ApplyTransform(ViewSettings viewOrig, Vector3 fromVec, float scaling, float angle, Vector3 toVec)
        {
            var invRotation = Matrix4x4.CreateRotationZ(-angle);
            Vector3 localShift = -fromVec - Vector3.TransformNormal(toVec, invRotation) / scaling;
            viewOrig.vOrigin += session.Transform.getWorldFromLocalVector(localShift);
            session.Prop.OculusWorldScale /= scaling;
            VrScale = session.Prop.OculusWorldScale;
            var turn = Matrix4x4.CreateRotationZ(angle);
            viewOrig.vLook = Vector3.TransformNormal(viewOrig.vLook, turn);
            viewOrig.vUp = Vector3.TransformNormal(viewOrig.vUp, turn);
        }
    }

    /// <summary>Tracked poses of head, eyes and hands.</summary>
    public sealed class VRTracking
    {
        public Vector3 HeadPosition;
        public Matrix4x4 HeadOrientation = Matrix4x4.Identity;
        public Vector3 MidEyePosition;
        public Vector3 LeftHandPosition;
        public Matrix4x4 LeftHandOrientation = Matrix4x4.Identity;
        public Vector3 RightHandPosition;
        public Matrix4x4 RightHandOrientation = Matrix4x4.Identity;
        public Vector3 LeftHandGripPosition;
        public Matrix4x4 LeftHandGripOrientation = Matrix4x4.Identity;
        public Vector3 RightHandGripPosition;
        public Matrix4x4 RightHandGripOrientation = Matrix4x4.Identity;
        public readonly Vector3[] ViewPositions;

        public VRTracking(int viewCount)
        {
            ViewPositions = new Vector3[viewCount];
        }
    }
}
