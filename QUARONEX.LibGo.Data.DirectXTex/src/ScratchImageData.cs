/*
 * Exposes one Image of a ScratchImage as PinnedData, pointing at its pixels, and disposing this
 * wrapper with disposing true also disposes that ScratchImage, so the wrapper owns it.
 */
using DirectXTexNet;
using QUARONEX.LibGo.Helpers.PinnedSpan;

namespace QUARONEX.LibGo.Data.DirectXTex;

public sealed class ScratchImageData : PinnedData
{
    private readonly ScratchImage image;
    private readonly Image img;

    public ScratchImageData(ScratchImage image, Image img, long sizeInBytes)
    {
        this.image = image;
        this.img = img;
        pointer = this.img.Pixels;
        SizeInBytes = sizeInBytes;
    }

    /// <inheritdoc />
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        // The ScratchImage is disposed only on an explicit dispose, after the base disposal has
        // run.
        if(disposing)
            image.Dispose();
    }
}
