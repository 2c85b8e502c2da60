/*
 * Draws a regular grid of vertical and horizontal lines across the visible map and offers the same
 * positions as snap targets. Each axis has its own spacing and offset. The lines are recomputed
 * from the current view extent on every draw, and the layer reports an empty extent of its own.
 * Spacing that is not positive on either axis turns off both drawing and snapping. A context-menu
 * action copies cell size and origin from a raster layer so the grid follows its pixels. The
 * obsolete single-value Spacing and GridOffset properties set both axes at once.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibGo.PropertyBag.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Rendering;

namespace QUARONEX.LibViewer.Layer;

public class GridLayer : GraphicsElementLayer
{
  public override decimal SortIndex => -100;

  public override MapRefresh UsedDrawPhases => MapRefresh.Foreground;

  /// <summary>
  /// The default of -1 keeps the grid turned off until a positive spacing is set.
  /// </summary>
  [PropGrid]
  [Category("Grid")]
  public double SpacingX { get; set; } = -1;

  [PropGrid]
  [Category("Grid")]
  public double SpacingY { get; set; } = -1;

  public GridLayer(MapViewerManager main, string name, double spacing, Symbology symbology) 
    : base(main, name, null)
  {
    // Without a symbology, a gray line symbology is used.
    if (symbology == null)
      symbology = Symbology.GetDefaultLineSymbology("Gray", System.Drawing.Color.Gray);

    this.symbology = symbology;
    this.SpacingX = this.SpacingY = spacing;
    GridOffsetX = GridOffsetY = 0;

    UpdateLayerIcon();
  }

  public override void DrawFgGraphics(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, QUARONEX.LibViewer.Rendering.Renderer renderer)
  {
    if (this.SpacingX > 0 && this.SpacingY > 0 && nodeStates.IsChecked(this))
    {
      if (IsInScaleRange(mapInfo.MapScale))
      {
        // Lines are drawn only if there are fewer grid steps than half the pixel count along at
        // least one axis. For example, a 1000-unit-wide view on 800 pixels with spacing 10 gives
        // 100 < 400. If either axis passes, both axes are drawn.
        if (((mapInfo.Extent.Width / SpacingX) < (mapInfo.Width / 2)) || ((mapInfo.Extent.Height / SpacingY) < (mapInfo.Height / 2)))
        {
          try
          {
            // The start is one spacing before the multiple at or below the left edge, plus the
            // offset reduced by the spacing. With Min.X=25, spacing 10 and offset 3:
            // floor(2.5-1)=1, 1*10+3=13. Lines then follow at 13, 23, 33 and so on. Starting one
            // step early keeps the first shifted line left of the edge.
            double xStartValue = (Math.Floor(mapInfo.Extent.Min.X / SpacingX - 1d) * SpacingX) + GridOffsetX % SpacingX;
            // At 96 DPI the thickness is 1; at 192 DPI it is 0.5.
            float pixelThickness = 96f / mapInfo.DPI;

            for (double v = xStartValue; v < mapInfo.Extent.Max.X; v += SpacingX)
            {
              // Converting to pixels and back moves the line onto the map position of its pixel
              // column.
              double v2 = mapInfo.PixelToMapX(mapInfo.MapToPixelX(v));
              renderer.DrawGeometry(new DPolyline(ImmutableArray.Create(new DVector2(v2, mapInfo.Extent.Max.Y), new DVector2(v2, mapInfo.Extent.Min.Y)), null), mapInfo, Symbology, pixelThickness);
            }


            // The same start rule as for X, using SpacingY and GridOffsetY.
            double yStartValue = (Math.Floor(mapInfo.Extent.Min.Y / SpacingY - 1d) * SpacingY) + GridOffsetY % SpacingY;

            for (double v = yStartValue; v < mapInfo.Extent.Max.Y; v += SpacingY)
            {
              double v2 = mapInfo.PixelToMapY(mapInfo.MapToPixelY(v));
              renderer.DrawGeometry(new DPolyline(ImmutableArray.Create(new DVector2(mapInfo.Extent.Min.X, v2), new DVector2(mapInfo.Extent.Max.X, v2)), null), mapInfo, Symbology, pixelThickness);
            }
          }
          catch (Exception e)
          {
            OnDrawException(e);
          }
        }
      }
    }
  }

  public override void AddTraceLines(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, List<DPolyline> lines)
  {
    // do not add to trace lines - will lead to wrong offset of map features
  }

  public override void AddLineSnaps(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, bool includeSelectedLayers, SnapPositions2D snapPositions)
  {
    // A null nodeStates counts as checked. Unlike drawing, there is no scale-range or density
    // check here, so every grid position in view becomes a snap value. Any exception is ignored.
    if ((nodeStates == null || nodeStates.IsFullyChecked(this)) && SpacingX > 0 && SpacingY > 0)
    {
      try
      {
        double xStartValue = (Math.Floor(mapInfo.Extent.Min.X / SpacingX - 1d) * SpacingX) + GridOffsetX % SpacingX;

        for (double v = xStartValue; v < mapInfo.Extent.Max.X; v += SpacingX)
        {
          snapPositions.XSnaps.AddSnapPosition(v);
        }


        double yStartValue = (Math.Floor(mapInfo.Extent.Min.Y / SpacingY - 1d) * SpacingY) + GridOffsetY % SpacingY;

        for (double v = yStartValue; v < mapInfo.Extent.Max.Y; v += SpacingY)
        {
          snapPositions.YSnaps.AddSnapPosition(v);
        }
      }
      catch { }
    }
  }
  public override Extent GetMapExtent(ILayerCheckStateProvider nodeStates)
  {
    return Extent.Empty;
  }

  protected override void UpdatePropertyVisibilityInternal()
  {
    base.UpdatePropertyVisibilityInternal();
    propBag["ShowLabel"].Browsable = false;
    propBag["ReferenceScaleRendering"].Browsable = false;
    propBag["Selectable"].Browsable = false;
  }

  public override SymbologyPropertyType SymbPropType => SymbologyPropertyType.LineColor;

  public override void UpdateLayerIcon()
  {
    NodeIcon = new ImageIconDrawer(ResLibViewerImages.Grid);
  }
  public static BaseLayer ImportLayerFromXml(QUARONEX.LibViewer.Helpers.LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
  {
    string name = "Grid";
    XmlHelper.importAttribute(importSettings, xmlNode, "Name", ref name, errorLogger);

    // Spacing starts at -1, so the grid stays off until the imported properties set a positive
    // spacing.
    var l = new GridLayer(importSettings.Main, name, -1, null);
    l.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
    return l;
  }

  public override bool AllowKmlExport => false;

  protected override string ExportKmlStyle(KmlExport kmlExport) => throw new NotSupportedException();

  public override bool AllowGpkgShapeExport => false;

  public override XmlNode ExportGraphicsToKml(KmlExport kmlExport)
  {
    return null; // should be impossible       
  }

  protected override void CreateAdditionalContextMenuItems(LargeIconContextMenuStrip menu, IMapControl mapControl)
  {
    if (Main.LayerGroup != null && IsLayerAdjustable)
    {
      menu.Items.Add(new ToolStripSeparator());
      menu.Items.Add(ResLibViewerStrings.AlignWithRaster, ResLibViewerImages.SingleBand_RasterLayer, OnFromRaster);
    }
  }

  public void OnFromRaster(object sender, System.EventArgs e)
  {
    // Only raster layers drawn without on-the-fly projection are offered, since their cell size
    // and origin are used as map coordinates directly.
    RootWrappedObjectNode rootNode = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(Main.LayerGroup, new PredicateLayerClassifier(l => (l is RasterLayer rl) && !rl.OnTheFlyProjection));
    var form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, rootNode, SelectFromTreeMode.SelectSingleLeaf, 1, Int32.MaxValue);
    if (form.ShowDialogEx() == DialogResult.OK)
    {
      if (form.SelectedObject is RasterLayer rl)
      {
        var selOptions = new List<String> { ResLibViewerStrings.PixelCenter, ResLibViewerStrings.PixelBorder };
        string selOption = GuiHelpers.GetUserStringFromComboBox(ResLibViewerStrings.Alignment, selOptions, 0, true);
        if (!String.IsNullOrEmpty(selOption))
        {
          // The combo returns the chosen string, so the alignment is recognised by comparing it
          // with the PixelCenter text.
          var isPixelCenter = selOption == ResLibViewerStrings.PixelCenter;


          SpacingX = rl.RasterInfo.CellSize.X;
          SpacingY = rl.RasterInfo.CellSize.Y;

          GridOffsetX = rl.RasterInfo.Origin.X;
          GridOffsetY = rl.RasterInfo.Origin.Y;

          if (isPixelCenter)
          {
            // Centre alignment shifts the grid by half a cell: with origin 500 and cell size 30,
            // the offset becomes 515.
            GridOffsetX += rl.RasterInfo.CellSize.X / 2;
            GridOffsetY += rl.RasterInfo.CellSize.Y / 2;
          }

          // The properties form and maps are refreshed so the new spacing and offsets show at
          // once.
          Main.RefreshSelectedLayersPropertiesForm();
          Main.RefreshMaps(UsedDrawPhasesEx);
        }
      }
    }
  }

  #region Obsolete

  [PropGrid]
  [Category("Grid")]
  [NotExportable]
  [Obsolete]
  [Browsable(false)]
  public double Spacing
  {
    // Reading returns only the X value; writing sets both axes.
    get { return SpacingX; }
    set { SpacingX = SpacingY = value; }
  }

  [PropGrid]
  [Category("Grid")]
  [NotExportable]
  [Obsolete]
  [Browsable(false)]
  public double GridOffset
  {
    // Reading returns only GridOffsetX; writing sets both offsets.
    get { return GridOffsetX; }
    set { GridOffsetX = GridOffsetY = value; }
  }
  #endregion
  [PropGrid]
  [Category("Grid")]
  public double GridOffsetX { get; set; }

  [PropGrid]
  [Category("Grid")]
  public double GridOffsetY { get; set; }
}
