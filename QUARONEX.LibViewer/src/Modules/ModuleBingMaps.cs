/*
 * Declares the Bing Maps module in the web services category. It only supplies its identifier, a
 * localized description and a category; all other behaviour is inherited from ModuleBase.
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
    public sealed class ModuleBingMaps : ModuleBase
    {
        public const string Name = "BingMaps";

        public override string LocalizedDescription { get { return ResLibViewerStrings.Bing_Maps_Button; } }

        public override string LocalizedCategory { get { return ResLibViewerStrings.Web_Services; } }
    }
}
