using QUARONEX.LibViewer.Modules;

namespace QUARONEX.LibViewer;

/// <summary>
/// Licensing names shared by the commands.
/// </summary>
public static class GlobalLicensing
{
    /// <summary>
    /// Module names as the licence and the extension configuration spell them (case-sensitive);
    /// each is the Name of its module.
    /// </summary>
    public static class ModuleNameCaseSensitive
    {
        public const string AddData = ModuleAddData.Name;
        public const string AdvancedFeatureEditTools = ModuleAdvancedFeatureEditTools.Name;
        public const string BasicFeatureEditTools = ModuleBasicFeatureEditTools.Name;
        public const string CreateRasterExtentShape = ModuleCreateRasterExtentShape.Name;
        public const string CreateSamplingGrid = ModuleCreateSamplingGrid.Name;
        public const string CreateZAwareVectorLayerWithDemHeight = ModuleCreateZAwareVectorLayerWithDemHeight.Name;
        public const string HillshadeCreation = ModuleHillshadeCreation.Name;
        public const string IsolinesCreation = ModuleIsolinesCreation.Name;
        public const string MosaicCreation = ModuleMosaicCreation.Name;
        public const string Printing = ModulePrinting.Name;
        public const string SlopeRasterCreation = ModuleSlopeRasterCreation.Name;
        public const string StatusLayer = ModuleStatusLayer.Name;
        public const string ViewshedCreation = ModuleViewshedCreation.Name;
        public const string ZonalStatistics = ModuleZonalStatistics.Name;
    }
}
