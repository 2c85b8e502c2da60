/*
 * A vector processing module that, on initialization, adds a Spatial Join item to the tools menu
 * and binds a SpatialJoinCommand to it. base.Initialize runs first, and the command object is not
 * kept in a field here.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using MapToolsViewer = QUARONEX.LibViewer.MapTools;
using QUARONEX.LibViewer.Settings;

namespace QUARONEX.LibViewer.Modules
{
    public sealed class ModuleSpatialJoin : ModuleBase
    {
        public const string Name = "SpatialJoin";

        public override string LocalizedDescription { get { return ResLibViewerStrings.Spatial_Join; } }

        public override string LocalizedCategory { get { return ResLibViewerStrings.Vector_Processing; } }

        public override void Initialize(MapViewerManager main, Helpers.PlugInControls plugInControls)
        {
            base.Initialize(main, plugInControls);
            // Uses the Vector_Processing resource directly, which is what LocalizedCategory
            // returns here; the label is the description followed by DDD, under the path
            // ToolsMenuPath, backslash, category.
            new SpatialJoinCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + @"\" + ResLibViewerStrings.Vector_Processing,
                                                                                      LocalizedDescription + DDD));
        }
    }
}
