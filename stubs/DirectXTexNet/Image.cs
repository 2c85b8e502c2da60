// Stand-in for DirectXTexNet's Image, written from its callers: one 2D surface (a mip level, array item or slice) in memory it does not own.
namespace DirectXTexNet
{
    public class Image
    {
        public int Width;
        public int Height;
        public DXGI_FORMAT Format;
        public long RowPitch;
        public long SlicePitch;
        public IntPtr Pixels;

        /// <summary>Keeps the owner of <see cref="Pixels"/> reachable while the image is used.</summary>
        public object Parent;

        public Image(int width, int height, DXGI_FORMAT format, long rowPitch, long slicePitch, IntPtr pixels, object parent)
        {
            Width = width;
            Height = height;
            Format = format;
            RowPitch = rowPitch;
            SlicePitch = slicePitch;
            Pixels = pixels;
            Parent = parent;
        }
    }
}
