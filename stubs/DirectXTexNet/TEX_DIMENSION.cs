// Stand-in for DirectXTexNet's TEX_DIMENSION, written from its callers.
namespace DirectXTexNet
{
    public enum TEX_DIMENSION
    {
        TEXTURE1D = 2,
        TEXTURE2D = 3,
        TEXTURE3D = 4
    }
}
