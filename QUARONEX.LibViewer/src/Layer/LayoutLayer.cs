/*
 * Defines a print-layout root whose page is a named paper size in inches, defaulting to A4, and
 * which can be swapped to landscape. Page geometry is normalized so that the width is 1. Import
 * does not build a new layout but applies the XML properties to the manager's existing RootLayer.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.Xml;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Rendering;

namespace QUARONEX.LibViewer.Layer;

public class LayoutLayer : RootLayer
{
    #region Properties

    /// <summary>
    /// Width is normalized to 1 and the height is the aspect ratio. A4 portrait gives 11.69 / 8.27
    /// ≈ 1.414, while landscape swaps the sides and gives 8.27 / 11.69 ≈ 0.707.
    /// </summary>
    public Extent PageExtent => new Extent(0, 0, 1d, this.PageHeight / PageWidth);
    public bool Landscape { get; set; }

    public double PageWidth => Landscape ? PaperSize.Height : PaperSize.Width;
    public double PageHeight => Landscape ? PaperSize.Width : PaperSize.Height;

    public bool RasterizeAll { get; set; } = false;
    public bool RasterizeMapControlLayer { get; set; } = false;

    public PaperSize GetPaperSize()
    {
        // System.Drawing.Printing.PaperSize uses hundredths of an inch, so A4 becomes 827 by 1169.
        var width = Round.Int(PaperSize.Width * 100);
        var height = Round.Int(PaperSize.Height * 100);
        return new PaperSize(PaperSize.Name, width, height);
    }

    public NamedPaperSize PaperSize { get; set; } = new NamedPaperSize("A4", 8.27, 11.69);

    public readonly Symbology symbology;
    public readonly Color BackGroundColor = Color.LightGray;

    #endregion

    #region Constructors

    public LayoutLayer(MapViewerManager main) : base(main, ResLibViewerStrings.Print_Layout)
    {
        NodeIcon = new ImageIconDrawer(ResLibViewerImages.LayoutLayer, Symbology.GetDefaultIconSize());

        // Holds a white solid fill with no outline line.
        symbology = new Symbology()
        {
            FillBrush = FillBrush.CreateSolid("White", null, Color.White),
            LinePen = MultiPen.NoLine
        };
    }

    #endregion

    /// <summary>
    /// Starts from the page extent, so the result covers the page even when the layout is unchecked
    /// or has no children.
    /// </summary>
    public override Extent GetMapExtent(ILayerCheckStateProvider? nodeStates)
    {
        var extent = this.PageExtent;

        if (nodeStates == null || nodeStates.IsChecked(this))
        {
            foreach (var baseLayer in this.SubNodes)
            {
                var subExtent = baseLayer.GetMapExtent(nodeStates);
                extent.Union(ref subExtent);
            }
        }

        return extent;
    }
    
    public static BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
    {
        importSettings.Main.RootLayer.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
        return importSettings.Main.RootLayer;
    }
}
