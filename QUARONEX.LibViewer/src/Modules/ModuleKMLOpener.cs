/*
 * Declares the KML opener module in the web services category, giving only its identifier, a
 * localized description and a category. It adds no initialization or behaviour of its own beyond
 * ModuleBase.
 */
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapTools;
using QUARONEX.LibViewer.Settings;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.MultiUser;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.WinForms;
namespace QUARONEX.LibViewer.Modules
{
    public sealed class ModuleKMLOpener : ModuleBase
    {
        public const string Name = "KMLOpener";

        public override string LocalizedDescription { get { return ResLibViewerStrings.KML_Opener; } }

        public override string LocalizedCategory { get { return ResLibViewerStrings.Web_Services; } }
    }
}
