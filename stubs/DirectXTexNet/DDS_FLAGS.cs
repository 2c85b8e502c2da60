// Stand-in for DirectXTexNet's DDS_FLAGS, written from its callers.
namespace DirectXTexNet
{
    [Flags]
    public enum DDS_FLAGS
    {
        NONE = 0
    }
}
