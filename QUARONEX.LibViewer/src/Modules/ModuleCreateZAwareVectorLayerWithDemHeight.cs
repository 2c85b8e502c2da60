/*
 * On initialization, registers a CreateZAwareVectorLayerWithDemHeightCommand whose menu item sits
 * in the vector-processing submenu of the tools menu, the same resource the module reports as its
 * category.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleCreateZAwareVectorLayerWithDemHeight : ModuleBase
{
    public const string Name = "CreateZAwareVectorLayerWithDemHeight";

    public override string LocalizedDescription => ResLibViewerStrings.Create_Z_Aware_Vector_Layer_with_DEM_Height;

    public override string LocalizedCategory => ResLibViewerStrings.Vector_Processing;

    public override void Initialize(MapViewerManager main, Helpers.PlugInControls plugInControls)
    {
        base.Initialize(main, plugInControls);

        // The caption reads the same resource as LocalizedDescription directly, so renaming that
        // resource changes both the menu text and the module description.
        new MapCommands.CreateZAwareVectorLayerWithDemHeightCommand(main, null,
            plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Vector_Processing, ResLibViewerStrings.Create_Z_Aware_Vector_Layer_with_DEM_Height + DDD));
    }
}
