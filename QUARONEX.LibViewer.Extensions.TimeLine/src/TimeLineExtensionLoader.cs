/*
 * Registers the TimeLine module under the Data Analysis category with a localized description.
 * Initializing it runs the base setup, then constructs a ControlTimeLineCommand for the manager.
 */
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Modules;

namespace QUARONEX.LibViewer.Extensions.TimeLine
{
    public sealed class TimeLineExtensionLoader : ModuleBase
    {
        public const string Name = "TimeLine";

        public override string LocalizedDescription => ResLibViewerExtTimeLineStrings.TimeLine;
        public override string LocalizedCategory => ResLibViewerStrings.Data_Analysis;


        public override void Initialize(MapViewerManager manager, PlugInControls plugInControls)
        {
            base.Initialize(manager, plugInControls);
            new ControlTimeLineCommand(manager, null, null);
        }
    }
}
