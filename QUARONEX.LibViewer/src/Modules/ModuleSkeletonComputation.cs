/*
 * A vector processing module that, on initialization, adds a "Skeleton Tool" item to the tools
 * menu and binds a SkeletonToolCommand to it. base.Initialize runs first. The command object is
 * not kept in a field here.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Extensions.MapCommands;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Settings;
using MapToolsViewer = QUARONEX.LibViewer.MapTools;

namespace QUARONEX.LibViewer.Modules
{
    public sealed class ModuleSkeletonComputation : ModuleBase
    {
        public const string Name = "SkeletonComputation";

        public override string LocalizedDescription { get { return "Skeleton Computation"; } }

        public override string LocalizedCategory { get { return ResLibViewerStrings.Vector_Processing; } }

        public override void Initialize(MapViewerManager main, Helpers.PlugInControls plugInControls)
        {
            base.Initialize(main, plugInControls);
            // The submenu path is ToolsMenuPath, a backslash and the category text; the item's
            // label is fixed English rather than a resource.
            new SkeletonToolCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + @"\" + LocalizedCategory, "Skeleton Tool"));
        }
    }
}
