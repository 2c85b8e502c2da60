/*
 * Writes one fixed value into pixels of a typed band, keeping that value both in the band's pixel
 * type and as a double. Assigning UsedValue converts the double to the pixel type and back, so it
 * reports the value that is actually stored. SetPixel writes the typed copy.
 */
using System.Numerics;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;

public sealed class BandValSetter<TPixelType, TBandData> : BandValSetter
    where TPixelType : unmanaged, IBinaryNumber<TPixelType>
    where TBandData : struct, IBandData<TPixelType>
{
    private readonly BandPixels<TPixelType, TBandData> band;
    private double valDouble;
    private TPixelType valSpecific;
    public BandValSetter(BandPixels<TPixelType, TBandData> band, TPixelType val)
    {
        this.band = band;
        this.UsedValueSpecific = val;
    }
    public override IBandPixels Band
    {
        get { return band; }
    }

    public override RasterInformation RasterInfo
    {
        get { return band.Info; }
    }

    public override double UsedValue
    {
        get { return valDouble; }
        // The round trip makes the getter return the value the band will hold after conversion,
        // not the one requested.
        set { this.valSpecific = value.FromDouble<TPixelType>(); this.valDouble = this.valSpecific.ToDouble(); }
    }

    public IBandPixels<TPixelType> BandSpecific => band;

    private TPixelType UsedValueSpecific
    {
        get { return valSpecific; }
        set { valSpecific = value; valDouble = valSpecific.ToDouble(); }
    }

    public override void SetPixel(int x, int y)
    {
        band[x, y] = valSpecific;
    }
}
