/*
 * A vector processing module that, on initialization, adds a Union Polygons item to the tools menu
 * and binds a UnionPolygonsCommand to it. base.Initialize runs first, and the command object is
 * not kept in a field here.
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
    public sealed class ModuleUnionPolygons : ModuleBase
    {
        public const string Name = "UnionPolygons";

        public override string LocalizedDescription { get { return ResLibViewerStrings.Union_Polygons; } }

        public override string LocalizedCategory { get { return ResLibViewerStrings.Vector_Processing; } }

        public override void Initialize(MapViewerManager main, Helpers.PlugInControls plugInControls)
        {
            base.Initialize(main, plugInControls);
            // The submenu path is ToolsMenuPath, a backslash and LocalizedCategory; the item's
            // label is the description followed by DDD.
            new UnionPolygonsCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + @"\" + LocalizedCategory,
                                                                                        LocalizedDescription + DDD));
        }
    }
}
