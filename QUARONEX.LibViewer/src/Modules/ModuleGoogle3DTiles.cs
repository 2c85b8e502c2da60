/*
 * Declares the 3D tiles module for web services. Its description is a fixed English string, not a
 * resource lookup, and everything else comes from ModuleBase.
 */
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.MultiUser;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Layer;
namespace QUARONEX.LibViewer.Modules
{
    public sealed class ModuleGoogle3DTiles : ModuleBase
    {
        public const string Name = "Google3DTiles";

        public override string LocalizedDescription { get { return "Google 3D Tiles"; } }

        public override string LocalizedCategory { get { return ResLibViewerStrings.Web_Services; } }
    }
}
