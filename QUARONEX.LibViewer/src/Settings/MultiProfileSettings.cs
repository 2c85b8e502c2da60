/*
 * Holds the settings for a multi-profile height view and shows them in a property grid through
 * PropBag. The constructor sets up a labelled, 75-transparency black line symbology, registers
 * these properties and the symbology's own, localizes them, and then sets which ones are visible.
 * Each grid edit first updates that visibility. An Exaggeration edit is pushed to every
 * HeightProfileLayer and the map zooms to full extent; any other edit redraws labels and
 * background.
 */
using System.ComponentModel;
using System.Drawing;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Settings;

public class MultiProfileSettings : IProperties
{
    private readonly MapControl mapControl;
    public readonly double UnitConversion;
    public Symbology Symbology;

    public readonly PropBag PropBag = new();

    [PropGrid]
    [Category("MultiProfileSettings")]
    public double Exaggeration { get; set; } = 5;

    private bool automaticStepSize = true;
    private double stepSize = 100;

    [PropGrid]
    [Category("MultiProfileSettings")]
    public bool ShowVertices { get; set; } = true;

    public MultiProfileSettings(MapControl mapControl, double unitConversion)
    {
        this.mapControl = mapControl;
        UnitConversion = unitConversion;
        Symbology = Symbology.GetDefaultLineSymbology(ResLibViewerStrings.Line, Color.Black);
        Symbology.ShowLabel = true;
        Symbology.Transparency = 75;

        // Properties must be registered before UpdatePropertyVisibility runs, because it looks up
        // the "StepSize" entry in PropBag.
        PropBag.addProperties(this, "MultiProfileSettings", [new PropGridAttribute()]);
        SymbologyPropertyBagHelpers.InitSymbologyPropertyBag(PropBag, this, Symbology, SymbologyPropertyType.Line, mapControl.Main.SymbolLists);

        PropBag.Localize(LocalizedSettingsProperties.Localization);

        UpdatePropertyVisibility();
    }

    [PropGrid]
    [Category("MultiProfileSettings")]
    public bool AutomaticStepSize
    {
        get => automaticStepSize;
        set
        {
            // Only a switch from automatic to manual resets the step to 100, so any earlier manual
            // value is dropped; other changes keep stepSize as it is.
            if (automaticStepSize && !value)
                stepSize = 100; // init step size with 100 m
            automaticStepSize = value;
        }
    }

    [PropGrid]
    [Category("MultiProfileSettings")]
    public double StepSize
    {
        get => stepSize;
        set
        {
            // Zero or negative input is ignored and the old value stays, e.g. setting -5 after 100
            // leaves 100.
            if (value > 0.0) stepSize = value;
        }
    }

    [PropGrid]
    [Category("MultiProfileSettings")]
    public bool ShowVerticalCursor { get; set; }

    /// <summary>
    /// StepSize is hidden from the grid while the step size is automatic and shown once it is
    /// manual.
    /// </summary>
    public void UpdatePropertyVisibility()
    {
        if (PropBag != null && Symbology != null)
            SymbologyPropertyBagHelpers.UpdatePropertyVisibility(PropBag, Symbology, SymbologyPropertyType.Line);
        // set properties visibility

        PropBag["StepSize"].Browsable = !automaticStepSize;
    }

    public void PropValueEdited(PropBag.APropSpec name)
    {
        // Visibility is refreshed first, so toggling AutomaticStepSize shows or hides StepSize at
        // once.
        UpdatePropertyVisibility();
        if (name.Name == "Exaggeration")
        {
            // Graphics-element layers that are not HeightProfileLayer instances are skipped.
            foreach (var glem in mapControl.Main.GraphicsElementLayers)
                if (glem is HeightProfileLayer hpr)
                    hpr.SetExaggeration(Exaggeration);

            mapControl.Main.ZoomToFullExtent(mapControl);
        }
        else
            mapControl.RefreshMap(MapRefresh.Labels | MapRefresh.Background);
    }

    public void PropValueEditing(PropBag.APropSpec name)
    {
    }
}
