using System.Runtime.InteropServices;

namespace QUARONEX.LibViewer.View3D.MultiUser
{
    /// <summary>
    /// The state a user sends many times a second: the poses of head and hands and the scales of
    /// the user's view. It is sent as its raw bytes (see UserStateExtensions.ReadFrom), so it
    /// holds only blittable fields.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct UserState
    {
        /// <summary>The server's ID of the user the state belongs to.</summary>
        public byte UserId;
        public UserObjectState Head;
        public UserObjectState LeftHand;
        public UserObjectState RightHand;
        public float VrScale;
        public float Exaggeration;
    }
}
