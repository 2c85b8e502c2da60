/*
 * Adapts the base coordinate grid settings to one map control. The constructor builds a property
 * bag from the grid symbology and this object's own properties, localizes it, and sets which
 * properties are visible. After each edit, visibility is recomputed and the map is refreshed at
 * selection level. The default step size comes from the map's current extent.
 */
namespace QUARONEX.LibViewer.Settings;


using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibViewer.UITypeEditors;

public class MapControlCoordinateGridSettings : CoordinateGridSettings, IProperties {
    public const MapRefresh ShowGridMapRefresh = MapRefresh.Selection;
    private readonly MapControl mapControl;

    public readonly PropBag PropBag = new();

    public MapControlCoordinateGridSettings(MapControl mapControl, ILocalizedProperties localizedProperties) {
        this.mapControl = mapControl;
        Symbology.Transparency = 0;

        SymbologyPropertyBagHelpers.InitSymbologyPropertyBag(PropBag, this, Symbology, SymbologyPropertyType.RectangleSymbology, mapControl.Main.SymbolLists);

        PropBag.addProperties(this, CategoryKeyCoordinateGrid, [new PropGridAttribute()], true, false);
        PropBag.Localize(localizedProperties);

        // Must follow the addProperties call, because the spatial reference entry is looked up by
        // name in the bag.
        PropBag["SpatialReferenceString"].setAttribute(new MapViewerManagerAttribute(mapControl.Main));
        UpdatePropertyVisibility();
    }

    protected override void setDefaultStepSize() {
        var e = mapControl.MapInfo.Extent;
        // The extent is projected only when the grid uses its own spatial reference and that
        // reference differs from the map's.
        if (!useMapSpatialReference && !spatRef.IsEqualOrCannotTransform(mapControl.Main.SpatialReference))
        {
            e = e.ProjectAtLeastPartOfExtent(mapControl.Main.SpatialReference, spatRef, 21);
            // A degenerate projected extent leaves the existing step sizes unchanged.
            if (e.isEmpty || (e.Width == 0) || (e.Height == 0))
                return;
        }
        // Both axes get the same step size.
        stepSizeX = stepSizeY = GetGridStepSize(e);
    }

    public void UpdatePropertyVisibility() {
        UpdatePropertyVisibility(PropBag, true, true, mapControl.Main.SpatialReference);
    }

    public void PropValueEdited(PropBag.APropSpec name) {
        UpdatePropertyVisibility();
        mapControl.RefreshMap(ShowGridMapRefresh);
    }

    public void PropValueEditing(PropBag.APropSpec name) { }
}
