/*
 * Legend nodes for the classes of a raster layer. Slope and contour nodes open the settings dialog
 * on their own tab when the icon is double-clicked. Class-break and unique-value nodes let the
 * user pick a new color. They then write a changed copy of the layer's color setting back through
 * the property-edit bracket. Three of the four handlers do nothing unless the "AddData" extension
 * is enabled.
 */
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.ColorPicker;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.Layer;

public class RasterSlopeLevelNode : PixelColorNode {
    /// <summary>
    /// Position of this class in the layer's class list; the class-break node uses it to index the
    /// color list.
    /// </summary>
    protected readonly int ClassIdx;

    public RasterSlopeLevelNode(MapViewerManager main, int classIdx, double value, ARGB color, string label) :
            base(main, label, color) {
        ClassIdx = classIdx;
    }

    /// <summary>
    /// Without the "AddData" extension, double-clicking is a no-op.
    /// </summary>
    public override void OnNodeIconDoubleClick(IMapControl mapControl) {
        if (!Main.AppConfig.IsExtensionEnabled("AddData")) {
            return;
        }

        // Any failure while showing the dialog is logged instead of propagating into the tree's
        // event handling.
        try {
            GuiHelpers.ShowDialogEx(new SettingsForm(Main, SettingsForm.TabPage.SlopeLevels));
        } catch (Exception ex) {
            GlobalLog.LogError(ex);
        }
    }
}

public class RasterContourLevelNode : PixelColorNode {
    protected readonly int ClassIdx;

    public RasterContourLevelNode(MapViewerManager main, int classIdx, double value, ARGB color, string label) :
            base(main, label, color) {
        ClassIdx = classIdx;
    }

    public override void OnNodeIconDoubleClick(IMapControl mapControl) {
        if (!Main.AppConfig.IsExtensionEnabled("AddData")) {
            return;
        }

        try {
            GuiHelpers.ShowDialogEx(new SettingsForm(Main, SettingsForm.TabPage.ContourLevels));
        } catch (Exception ex) {
            GlobalLog.LogError(ex);
        }
    }
}

public class RasterClassBreakNode : PixelColorNode {
    protected readonly int ClassIdx;

    public RasterClassBreakNode(MapViewerManager main, int classIdx, double value, ARGB color, string label) :
            base(main, label, color) {
        ClassIdx = classIdx;
    }

    public override void OnNodeIconDoubleClick(IMapControl mapControl) {
        if (!Main.AppConfig.IsExtensionEnabled("AddData")) {
            return;
        }

        // Nothing happens unless the node sits directly under a raster layer.
        if (ParentNode is RasterLayer rasterLayer) {
            var currentColor = Color;
            var colorPickerForm = new ColorPickerForm(false, true);
            var dlgColor = currentColor.ToColor();
            colorPickerForm.Color = dlgColor;

            // Cancelling the picker, or confirming the same color, leaves the layer untouched.
            if (GuiHelpers.ShowDialogEx(colorPickerForm) != DialogResult.OK) return;
            if (colorPickerForm.Color == dlgColor) return;

            var requestedColor = new ARGB(colorPickerForm.Color);
            // Edits a settings object built from the layer's current colors, then produces a new
            // value from it with Create.
            var usedColors = new ClassBreakColorsSettings(rasterLayer.ClassBreakColors);
            // ClassIdx must be a valid index into this list; an out-of-range index throws here.
            var colorToEdit = usedColors.Colors[ClassIdx];

            colorToEdit.Color = requestedColor;
            usedColors.SettingsChanged();

            // PropValueEditing and PropValueEdited must surround the assignment so the layer's
            // property machinery sees the change as one edit.
            var propSpec = rasterLayer.GetPropBag()[nameof(RasterLayer.ClassBreakColors)];
            rasterLayer.PropValueEditing(propSpec);
            rasterLayer.ClassBreakColors = usedColors.Create();
            rasterLayer.PropValueEdited(propSpec);
        }
    }
}

public class RasterUniqueValueNode : PixelColorNode {
    public readonly double UniqueValue;
    protected readonly string UniqueValueName;

    /// <summary>
    /// The label falls back to the numeric value when the name is null or empty, e.g. value 3 with
    /// no name shows "3".
    /// </summary>
    public RasterUniqueValueNode(MapViewerManager main, double value, ColorWithName colorWithName,
            LayerAdjustable layerAdjustable) : base(main,
            string.IsNullOrEmpty(colorWithName.Name) ? value.ToString() : colorWithName.Name,
            colorWithName.Color) {
        UniqueValue = value;
        UniqueValueName = colorWithName.Name;
        LayerAdjustable = layerAdjustable;
    }

    /// <summary>
    /// Unlike the class-break node, this handler has no extension check.
    /// </summary>
    public override void OnNodeIconDoubleClick(IMapControl mapControl) {
        if (ParentNode is RasterLayer rasterLayer) {
            var currentColor = Color;
            var colorPickerForm = new ColorPickerForm(false, true);
            var dlgColor = currentColor.ToColor();
            colorPickerForm.Color = dlgColor;

            if (GuiHelpers.ShowDialogEx(colorPickerForm) != DialogResult.OK) return;
            if (colorPickerForm.Color == dlgColor) return;

            var requestedColor = new ARGB(colorPickerForm.Color);
            // The edited set comes from CreateCopy of the layer's colors, and only the new set is
            // assigned back, keeping the existing name for this value.
            var usedColors = UniqueValueColors.CreateCopy(rasterLayer.UniqueValueColors);
            usedColors.SetValue(UniqueValue, new ColorWithName(requestedColor, UniqueValueName));

            var propSpec = rasterLayer.GetPropBag()[nameof(RasterLayer.UniqueValueColors)];
            rasterLayer.PropValueEditing(propSpec);
            rasterLayer.UniqueValueColors = usedColors;
            rasterLayer.PropValueEdited(propSpec);
        }
    }

    /// <summary>
    /// Dragging is allowed only when the layer is adjustable, and then only among siblings under
    /// the same parent.
    /// </summary>
    public override bool IsNodeDragDropAllowed => IsLayerAdjustable;
    public override bool IsNodeDragDropAllowedOnlyWithinParent => IsLayerAdjustable;
}
