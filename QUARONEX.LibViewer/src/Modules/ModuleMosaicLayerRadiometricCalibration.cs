/*
 * Declares the mosaic layer radiometric calibration module in the Raster Processing category.
 * Without an Initialize override, its own code adds no menu items.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleMosaicLayerRadiometricCalibration : ModuleBase
{
	public const string Name = "MosaicLayerRadiometricCalibration";

	public override string LocalizedDescription
		=> ResLibViewerStrings.Mosaic_Layer_Radiometric_Calibration;

	public override string LocalizedCategory
		=> ResLibViewerStrings.Raster_Processing;
}
