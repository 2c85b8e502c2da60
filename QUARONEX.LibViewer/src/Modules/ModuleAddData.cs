/*
 * Declares a module with a fixed, unlocalized description and a null category.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleAddData : ModuleBase
{
    public const string Name = "AddData";

    public override string LocalizedDescription => "Add Data";

    public override string LocalizedCategory => null;
}
