/*
 * Legend nodes for the unique values of a feature layer. Each node carries the value, its optional
 * name and an enabled flag, and shows a checkbox under a feature layer that toggles the value on
 * that layer. Double-clicking the icon starts an EditSymbologyHelper on a copy of the symbology.
 * The change waiter later writes the edited symbol into a copy of the layer's unique-value symbols
 * and assigns it back through the property-edit bracket.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing.Vector.UI;
using QUARONEX.LibGo.WinForms.Helpers;
namespace QUARONEX.LibViewer.Layer;

/// <summary>
/// Captures the layer, value, name and enabled flag at the moment editing starts, so the write-back
/// uses those values.
/// </summary>
public class UniqueValueSymbologyChangeWaiter : IWaitingForSymbologyChange {
    private readonly string uniqueValue;
    private readonly string name;
    private readonly bool enabled;
    private readonly FeatureLayer layer;

    public UniqueValueSymbologyChangeWaiter(FeatureLayer layer, string uniqueValue, string name, bool enabled) {
        this.layer = layer;
        this.uniqueValue = uniqueValue;
        this.name = name;
        this.enabled = enabled;
    }

    public void SymbolsChanged(EditSymbologyHelper helper) {
        // AddOrUpdate inserts the value if it is absent, otherwise replaces its entry; the copy is
        // then assigned, never the layer's own collection.
        var usedSymbols = UniqueValueSymbols.CreateCopy(layer.UniqueValueSymbols);
        usedSymbols.AddOrUpdate(uniqueValue, new SymbologyWithName(helper.editedSymbol, name, enabled));

        var propSpec = layer.GetPropBag()[nameof(FeatureLayer.UniqueValueSymbols)];
        layer.PropValueEditing(propSpec);
        layer.UniqueValueSymbols = usedSymbols;
        layer.PropValueEdited(propSpec);
    }
}

public class UniqueValueSymbologyNode : SymbologyNode {
    public readonly string UniqueValue;
    protected readonly string SymbologyName;
    /// <summary>
    /// Local checkbox state, seeded from the symbology's Enabled flag.
    /// </summary>
    private CheckState centralCheckState;

    public UniqueValueSymbologyNode(MapViewerManager main, string value, SymbologyWithName symbologyWithName,
            SymbologyPropertyType symbologyType, LayerAdjustable layerAdjustable)
            : base(main, string.IsNullOrEmpty(symbologyWithName.Name) ? value : symbologyWithName.Name,
                    symbologyWithName.Symbology, symbologyType) {
        UniqueValue = value;
        SymbologyName = symbologyWithName.Name;
        LayerAdjustable = layerAdjustable;

        centralCheckState = symbologyWithName.Enabled ? CheckState.Checked : CheckState.Unchecked;
    }

    /// <summary>
    /// The checkbox appears only when the parent is a feature layer.
    /// </summary>
    public override bool UseCheckBox => ParentNode is FeatureLayer;
    public override bool UseCentralCheckState => true;

    public sealed override CheckState CentralCheckState {
        get { return centralCheckState; }
        set {
            if (centralCheckState != value) {
                // Under any other parent the new state is dropped and the stored state stays as it
                // was; under a feature layer the layer is told the value is enabled only when
                // Checked.
                if (ParentNode is FeatureLayer featureLayer) {
                    centralCheckState = value;
                    featureLayer.UpdateUniqueValueState(UniqueValue, centralCheckState == CheckState.Checked);
                }
            }
        }
    }

    public override void OnNodeIconDoubleClick(IMapControl mapControl) {
        if (!Main.AppConfig.IsExtensionEnabled("AddData")) {
            return;
        }

        if (ParentNode is FeatureLayer featureLayer) {
            var editedSymbol = Symbology.CreateCopy();
            // 3D editing applies only in the 3D viewer, for a layer in the 3D extent that uses 3D
            // symbology and is not drawn as a texture.
            var mapIs3D = mapControl is View3D.Controls.ViewerControl && featureLayer.IsIn3DExtent &&
                featureLayer.UseSymbology3D && !Main.View3dExtension.LayerTextureStates.IsChecked(featureLayer);
            SymbologyPart editedSymbolType;

            // For label symbology, holding Alt edits the alternate part: Option3 in 3D, Option2
            // otherwise.
            if (featureLayer.symbPropType == SymbologyPropertyType.Label &&
                    CurrentKeyState.IsAltPressed()) {
                editedSymbolType = mapIs3D ? SymbologyPart.Option3 : SymbologyPart.Option2;
            } else {
                editedSymbolType = Symbology.GetPrimarySymbologyPart(featureLayer.symbPropType, mapIs3D);
            }

            // The helper is given a copy of the symbology, and the waiter is created with the
            // current checkbox state as its enabled flag.
            var helper = new EditSymbologyHelper(null, editedSymbol, editedSymbolType, Main.SymbolLists,
                    new UniqueValueSymbologyChangeWaiter(featureLayer, UniqueValue, SymbologyName,
                            centralCheckState == CheckState.Checked));
        }
    }

    public override bool IsNodeDragDropAllowed => IsLayerAdjustable;
    public override bool IsNodeDragDropAllowedOnlyWithinParent => IsLayerAdjustable;
}
