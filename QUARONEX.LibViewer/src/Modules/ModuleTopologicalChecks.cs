/*
 * Registers fifteen check, repair and selection commands as tools-menu entries when the module is
 * initialized. Each command is constructed with the manager, a null second argument and the menu
 * item that AddMenuItem returns for the shared Vector_Checks path. The name, description and
 * category members only return fixed values, and description and category return the same resource
 * string.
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
    /// <summary>
    /// Menu module that registers every vector check and selection command under one Vector_Checks
    /// submenu.
    /// </summary>
    public sealed class ModuleTopologicalChecks : ModuleBase
    {
        /// <summary>
        /// Name is a const, so code that references it compiles the value in, and changing it needs
        /// those callers rebuilt as well.
        /// </summary>
        public const string Name = "TopologicalChecks";

        public override string LocalizedDescription { get { return ResLibViewerStrings.Vector_Checks; } }

        /// <summary>
        /// Category and description are the same resource, and Initialize builds its path from that
        /// resource directly rather than from LocalizedCategory. The two must stay equal for the
        /// entries to sit under the module's own category.
        /// </summary>
        public override string LocalizedCategory { get { return ResLibViewerStrings.Vector_Checks; } }

        /// <summary>
        /// Each command wires itself to the menu item passed in and is kept by nothing here.
        /// </summary>
        public override void Initialize(MapViewerManager main, Helpers.PlugInControls plugInControls)
        {
            // Base initialization runs before any AddMenuItem call, so whatever the base sets up
            // is in place before the first command is created.
            base.Initialize(main, plugInControls);

            // Entries appear in the order of these calls, so reordering the statements reorders
            // the submenu. All of them share the same path string; changing it for one entry moves
            // only that entry into a different submenu.
            new CheckGeometriesCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + @"\" + ResLibViewerStrings.Vector_Checks,
                                                                                          ResLibViewerStrings.Check_Geometries + DDD));
            // DDD is appended to every caption in this method, matching the menu entries of the
            // other vector modules.
            new CleanGeometriesCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + @"\" + ResLibViewerStrings.Vector_Checks,
                                                                                          ResLibViewerStrings.Clean_Geometries + DDD));
            // Gap and overlap checks follow the per-geometry checks, and the automatic topology
            // fix comes right after them.
            new CheckGapsCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + @"\" + ResLibViewerStrings.Vector_Checks,
                                                                                    ResLibViewerStrings.Check_for_Gaps + DDD));
            new CheckOverlapsCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + @"\" + ResLibViewerStrings.Vector_Checks,
                                                                                        ResLibViewerStrings.Check_for_Overlaps + DDD));
            // The second constructor argument is null for every command here. Only the returned
            // menu item ties each command to the UI.
            new AutoFixTopologyCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + @"\" + ResLibViewerStrings.Vector_Checks,
                                                                                          ResLibViewerStrings.Fix_Topology_automatically + DDD));
            new RemoveLineOverlapsCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + @"\" + ResLibViewerStrings.Vector_Checks,
                                                                                             ResLibViewerStrings.Remove_Line_Overlaps + DDD));
            new FindPointyAnglesCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + @"\" + ResLibViewerStrings.Vector_Checks,
                                                                                           ResLibViewerStrings.Find_Pointy_Angles + DDD));
            new FindUnderOverShootsCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + @"\" + ResLibViewerStrings.Vector_Checks,
                                                                                              ResLibViewerStrings.Find_Under__Over_Shoots + DDD));
            // The three selection-by-type entries are placed together, followed by selection by
            // location and by join.
            new SelectPointsCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + @"\" + ResLibViewerStrings.Vector_Checks,
                                                                                       ResLibViewerStrings.Select_Points + DDD));
            new SelectLinesCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + @"\" + ResLibViewerStrings.Vector_Checks,
                                                                                      ResLibViewerStrings.Select_Lines + DDD));
            new SelectPolygonsCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + @"\" + ResLibViewerStrings.Vector_Checks,
                                                                                         ResLibViewerStrings.Select_Polygons + DDD));
            // The resource name already ends in underscores, and DDD is still appended, so check
            // the shown caption when editing either one.
            new SelectByLocationCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + @"\" + ResLibViewerStrings.Vector_Checks,
                                                                                           ResLibViewerStrings.Select_by_Location___ + DDD));
            new SelectByJoinCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + @"\" + ResLibViewerStrings.Vector_Checks,
                                                                                       ResLibViewerStrings.SelectByJoin + DDD));
            // Snapping sits among the check entries even though it changes geometries rather than
            // only reporting on them.
            new SnapGeometriesCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + @"\" + ResLibViewerStrings.Vector_Checks,
                                                                                         ResLibViewerStrings.Snap_Geometries + DDD));
            // FindNeighbors is the last call, so a command added below it appears at the bottom of
            // the submenu.
            new FindNeighborsCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + @"\" + ResLibViewerStrings.Vector_Checks,
                                                                                        ResLibViewerStrings.Find_Neighbors + DDD));
        }
    }
}
