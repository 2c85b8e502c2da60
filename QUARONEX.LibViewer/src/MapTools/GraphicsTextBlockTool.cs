/*
 * Lets the user drag an extent on the map and then type multi-line text, and creates a text-block
 * graphics layer that fills that extent. The Delete key removes the selected layers instead of
 * going to the base tool.
 */
using System;
using System.Windows.Forms;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using SharpGen.Runtime.Win32;
using QUARONEX.LibViewer.View3D;
using QUARONEX.LibViewer.View3D.Controls;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
namespace QUARONEX.LibViewer.MapTools;

public class GraphicsTextBlockTool(MapViewerManager _main, bool arrangeable, ToolStripItem? _button, ToolStripMenuItem? _menuItem, params string[]? requiredExtensions)
    : BaseExtentTool(_main, ResLibViewerStrings.AddTextBlock, ResLibViewerImages.TextBlockAdd, arrangeable, _button, _menuItem,
        true, 5, SnappingOption.Always, SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed, _main.FeatureEditingSettings.CombinedSketchSymbology, false, false, requiredExtensions)
{
    /// <summary>
    /// Runs after an extent is drawn; nothing is created if the dialog is not confirmed or the
    /// suggested name comes back null or empty.
    /// </summary>
    protected override void extentFinished(MapControl mapControl, Extent extent)
    {
        GetMultiLineStringForm gf = new GetMultiLineStringForm(ResLibViewerStrings.Text);
        if (gf.ShowDialogEx() == DialogResult.OK)
        {
            try
            {
                string name = ResLibViewerStrings.TextBlock;
                name = main.SuggestLayerName(name);
                if (!string.IsNullOrEmpty(name))
                {
                    // The layer takes the extent as an envelope in the map's spatial reference and
                    // label symbology from the graphics settings.
                    TextBlockLayer textBlockLayer = new TextBlockLayer(main, name, gf.TextString, new DEnvelope(extent, main.SpatialReference), main.GraphicsSymbology.LabelSymbology.Create());
                    main.AddGraphicsLayers(textBlockLayer);
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }
    }

    protected override void pointFinished(MapControl mapControl, int mouseX, int mouseY)
    {
    }

    public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
    {
        // Marks the key handled so the base tool does not also process Delete.
        if (e.KeyCode == Keys.Delete)
        {
            e.Handled = true;
            main.LayerSelection.RemoveSelected(true);
        }
        else base.OnKeyDown(mapControl, e);
    }
}
