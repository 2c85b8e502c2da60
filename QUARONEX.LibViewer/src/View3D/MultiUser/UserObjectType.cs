namespace QUARONEX.LibViewer.View3D.MultiUser
{
    /// <summary>
    /// The parts of a user shown in a multi-user session, each with its own model folder.
    /// </summary>
    public enum UserObjectType
    {
        Head,
        LeftHand,
        RightHand,
    }
}
