/*
 * Script base that keeps a map viewer manager and reports its spatial reference as the script's
 * map spatial reference, or null without a manager.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Scripting;

namespace QUARONEX.LibViewer.Helpers
{
    public class LibViewerScript : BaseScript
    {
        public MapViewerManager? Main { get; private set; }

        public virtual void Initialize(ProcessInfo processInfo, MapViewerManager? main)
        {
            this.Main = main;
            base.Initialize(processInfo);
        }

        public override ISpatRef? MapSpatialReference => this.Main?.SpatialReference;
	}
}
