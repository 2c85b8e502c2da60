using System;

namespace QUARONEX.LibViewer.View3D.MultiUser
{
    /// <summary>
    /// State bits of one tracked part of a user (head or hand), sent with every user state.
    /// </summary>
    [Flags]
    public enum UserObjectFlags : byte
    {
        None = 0,

        /// <summary>Position and orientation are valid.</summary>
        Pose = 1 << 0,

        /// <summary>Set together with Pose by a tracking device.</summary>
        _Reserved1 = 1 << 1,

        /// <summary>The part is tracked: it has a valid pose from a tracking device.</summary>
        IsTracked = Pose | _Reserved1,

        /// <summary>The pointing direction of the part is drawn for the other users.</summary>
        ShowDirection = 1 << 2,

        /// <summary>The other users take over only the avatar scale, not the world scale.</summary>
        AvatarScaleOnly = 1 << 3,
    }
}
