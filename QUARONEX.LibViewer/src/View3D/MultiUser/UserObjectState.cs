using System.Numerics;
using System.Runtime.InteropServices;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.View3D.MultiUser
{
    /// <summary>
    /// Pose of one part of a user (head or hand) in world coordinates.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct UserObjectState
    {
        public UserObjectFlags Flags;
        public DVector3 Position;
        public Quaternion Orientation;
    }
}
