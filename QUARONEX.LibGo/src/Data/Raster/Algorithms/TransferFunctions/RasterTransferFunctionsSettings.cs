/*
 * Editing state for a RasterTransferFunctions, with one BandTransferFunctionSettings per band.
 * Each is constructed with this object as parent, so an edit to any band clears the cached result.
 * The constructor requires a non-null argument. Create returns the original instance until an
 * edit, and after that rebuilds from each band's Create.
 */
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;

public sealed class RasterTransferFunctionsSettings
{
    public readonly BandTransferFunctionSettings[] bandTransferSettings;
    private RasterTransferFunctions transferFunctions;

    public RasterTransferFunctionsSettings(RasterTransferFunctions transferFunctions)
    {
        this.transferFunctions = transferFunctions;
        bandTransferSettings = new BandTransferFunctionSettings[transferFunctions.Transfers.Length];
        for (int i = 0; i < bandTransferSettings.Length; i++)
        {
            bandTransferSettings[i] = new BandTransferFunctionSettings(this, this.transferFunctions.Transfers[i]);
        }
    }

    public RasterTransferFunctions Create()
    {
        if (transferFunctions is null)
        {
            BandTransferFunction[] transferFunctions = new BandTransferFunction[bandTransferSettings.Length];
            for (int i = 0; i < transferFunctions.Length; i++)
            {
                transferFunctions[i] = bandTransferSettings[i].Create();
            }
            this.transferFunctions = new RasterTransferFunctions(transferFunctions);
        }
        return this.transferFunctions;
    }

    public void ChangedSettings()
    {
        this.transferFunctions = null;
    }
}
