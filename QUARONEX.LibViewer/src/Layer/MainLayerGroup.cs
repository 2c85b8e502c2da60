using System.Xml;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.View3D;
using QUARONEX.LibViewer.View3D.Helpers;
using System.Xml.XPath;
using QUARONEX.LibGo;

namespace QUARONEX.LibViewer.Layer;

public class MainLayerGroup : GroupLayer
{
    #region TreeView Events

    public MainLayerGroup(MapViewerManager main) : base(main, ResLibViewerStrings.Layers)
    {
        NodeIcon = new ImageIconDrawer(ResLibViewerImages.MainGroupLayer, Symbology.GetDefaultIconSize());
    }

    protected override bool allowMutualExclusive => false;

    public override bool LayerIsFindable => false;

    public override bool IsNodeDragDropAllowed => false;

    public override bool IsNodeLabelEditAllowed => false;

    public override bool IsNodeRemoveAllowed => false;

    #endregion

    #region Import / Export

    /// <summary>
    /// Represents the fixed top-level layers group; it cannot be dragged, renamed, removed, found
    /// or made mutually exclusive. Import applies properties to the manager's existing LayerGroup
    /// rather than creating one. When a Settings3D child node exists, it also reads older 3D
    /// settings into the map layer and the DEM properties.
    /// </summary>
    public static BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
    {
        importSettings.Main.LayerGroup.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);

        var xmlViewState3D = xmlNode!.SelectSingleNode("Settings3D");
        if (xmlViewState3D != null)
        {

            var view3D = importSettings.Main.View3dExtension;
            // The map-layer part runs only when the root layer is a MapLayer. Its two scene flags
            // are set to false before properties are read from the same Settings3D node with
            // allowNoAttribute enabled.
            var mapLayer = importSettings.Main.RootLayer as MapLayer;

            if (mapLayer != null)
            {
                //initialize
                view3D.SceneProps.UseWorldScaleForStereo = false;
                view3D.SceneProps.OptimizeLabels = false;

                //import old generated min attr
                mapLayer.GetPropBag().ImportPropertiesFromXml(importSettings, xmlViewState3D, errorLogger, allowNoAttribute: true);
                mapLayer.UpdatePropertyVisibility(false);
            }

            //import old generated min attr
            var view3dPropBag = new PropBag();
            // The second argument is true only for files with a version of 1.8 or later. The
            // wrapper is filled through a temporary property bag, and its values reach the live
            // surface properties only through CopyLocalValueToSurfaceProps, which must run after
            // the import.
            var oldDemProps = new DemPropsOld(view3D.DemProps, importSettings?.Version >= new System.Version(1, 8));
            view3dPropBag.addProperties(oldDemProps, null, null, new[] { new PropGridAttribute() });
            view3dPropBag.ImportPropertiesFromXml(importSettings, xmlViewState3D, errorLogger, allowNoAttribute: true);
            oldDemProps.CopyLocalValueToSurfaceProps();
        }

        // Returns the existing group so callers receive the same instance the manager already
        // holds.
        return importSettings.Main.LayerGroup;
    }

    #endregion
}
