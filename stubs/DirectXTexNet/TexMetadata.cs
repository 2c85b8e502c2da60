// Stand-in for DirectXTexNet's TexMetadata, written from its callers.
namespace DirectXTexNet
{
    public class TexMetadata
    {
        public int Width;
        public int Height;
        public int Depth;
        public int ArraySize;
        public int MipLevels;
        public TEX_MISC_FLAG MiscFlags;
        public TEX_MISC_FLAG2 MiscFlags2;
        public DXGI_FORMAT Format;
        public TEX_DIMENSION Dimension;

        public TexMetadata(int width, int height, int depth, int arraySize, int mipLevels, TEX_MISC_FLAG miscFlags, TEX_MISC_FLAG2 miscFlags2, DXGI_FORMAT format, TEX_DIMENSION dimension)
        {
            Width = width;
            Height = height;
            Depth = depth;
            ArraySize = arraySize;
            MipLevels = mipLevels;
            MiscFlags = miscFlags;
            MiscFlags2 = miscFlags2;
            Format = format;
            Dimension = dimension;
        }

        /// <summary>Index of an image in the flat list: item-major for 1D/2D, mip-major with halving depth for 3D.</summary>
        internal int ComputeIndex(int mip, int item, int slice)
        {
            if (mip >= MipLevels)
                return -1;
            // A Dimension that is none of the three TEX_DIMENSION values falls into this 1D/2D
            // path here, whereas DirectXTex returns -1 for it.
            if (Dimension != TEX_DIMENSION.TEXTURE3D)
                return slice > 0 || item >= ArraySize ? -1 : item * MipLevels + mip;
            if (item > 0)
                return -1;
            int index = 0, depth = Depth;
            for (var j = 0; j < mip; j++)
            {
                index += depth;
                if (depth > 1)
                    depth >>= 1;
            }
            return slice >= depth ? -1 : index + slice;
        }
    }
}
