namespace QUARONEX.LibViewer.View3D.Helpers
{
    // CAUTION: values (and indexes) are defined in VRHand.IsPressed arrays!
    public enum VRPointerButtonMode
    {
        None, // none-related (e.g. Drag & nothing) also means IsPassingVolumeModel in VRHand
        Pressed,
        Held,
        Released
    }
}
