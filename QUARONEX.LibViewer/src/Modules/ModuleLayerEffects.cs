/*
 * Declares a data-analysis module with a localized description and category and no commands of its
 * own.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleLayerEffects : ModuleBase
{
    public const string Name = "LayerEffects";

    public override string LocalizedDescription => ResLibViewerStrings.Layer_Effects;

    public override string LocalizedCategory => ResLibViewerStrings.Data_Analysis;
}
