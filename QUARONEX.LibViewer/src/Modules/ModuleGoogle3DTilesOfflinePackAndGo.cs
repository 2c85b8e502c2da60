/*
 * Declares the offline pack of the 3D tiles module with a fixed English description; all other
 * behaviour comes from ModuleBase.
 */
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
namespace QUARONEX.LibViewer.Modules
{
    public sealed class ModuleGoogle3DTilesOfflinePackAndGo : ModuleBase
    {
        public const string Name = "Google3DTilesOfflinePackAndGo";

        public override string LocalizedDescription { get { return "Google 3D Tiles Offline Pack&Go"; } }

        public override string LocalizedCategory { get { return ResLibViewerStrings.Web_Services; } }
    }
}
