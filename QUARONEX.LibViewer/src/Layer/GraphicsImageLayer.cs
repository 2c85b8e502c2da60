/*
 * Shows one raster image stretched over a rectangular map envelope. The constructors load the
 * image and fall back to a placeholder when loading fails. They copy images whose resolution is
 * not 96 DPI into a new bitmap, wrap the result in a drawable bitmap from the rendering core and
 * record its width-to-height ratio. That single drawable bitmap is then used for the tree icon,
 * map drawing and saving, each of which first sets its alpha from the layer transparency.
 * Persistence goes through the project XML format, with the image path stored relative or packed,
 * and through KML GroundOverlay elements.
 */
using System.ComponentModel;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Rendering;
using Image = System.Drawing.Image;
using Bitmap = System.Drawing.Bitmap;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using System.Xml;
using Grendgine.Collada;

namespace QUARONEX.LibViewer.Layer;

public sealed class GraphicsImageLayer : RectangleLayer
{
  /// <summary>
  /// Built once in the constructor, either from the loaded file or from the placeholder image.
  /// </summary>
  private readonly IDrawableBitmap bitmap;
  /// <summary>
  /// Width divided by height in bitmap pixels, for example 2.0 for an 800 by 400 image;
  /// SetRatioExtent uses it to restore the image proportions.
  /// </summary>
  private readonly double Ratio;

  public override decimal SortIndex => 100;

  // Try to load the image from the filesystem. Returns null if the image cannot be loaded,
  // so the missing-image placeholder is shown.
  private static Image TryLoadImage(string filePath)
  {
    try
    {
      return ImageLoader.Default.LoadImage(filePath);
    }
    catch
    {
      return null;
    }
  }

  /// <summary>
  /// The path is stored as FilePath even when loading fails, so exports still reference the
  /// original file while the placeholder is shown.
  /// </summary>
  public GraphicsImageLayer(MapViewerManager main, string name, DEnvelope envelope, string bitmapPath) 
    : this(main, name, envelope, bitmapPath, TryLoadImage(bitmapPath)) // gdiBmp
  {
  }

  private GraphicsImageLayer(MapViewerManager main, string name, DEnvelope envelope, string bitmapPath, Image gdiBmp) 
    : base(main, name, envelope, null)
  {
    FilePath = bitmapPath;
    // Tracks whether gdiBmp was created for this layer rather than being the shared placeholder
    // resource; only such images are disposed below, and the flag is passed on to
    // CreateDrawableBitmap.
    bool didLoadFromFile = true;

    if (gdiBmp == null)
    {
      gdiBmp = ResLibViewerImages.Missing;
      didLoadFromFile = false;
    }

    bool premultAlpha = true;
    try
    {
      // Only a Bitmap in 24bpp or 32bpp RGB format, both without an alpha channel, turns
      // premultiplied alpha off; any other image type or format, or an exception while reading
      // PixelFormat, leaves it on.
      premultAlpha = !(gdiBmp is Bitmap) || (gdiBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb && gdiBmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppRgb);
    }
    catch
    {
    }

    // The image is redrawn at the same pixel width and height into a new bitmap, so the copy
    // carries the new bitmap's resolution instead of the file's.
    if (gdiBmp is Bitmap bmp && (bmp.HorizontalResolution != 96 || bmp.VerticalResolution != 96))
    {
      Bitmap resBitmap = new Bitmap(bmp.Width, bmp.Height);
      using (System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(resBitmap))
      {
        gr.DrawImage(bmp, 0, 0, bmp.Width, bmp.Height);
      }
      // The source is disposed only if it came from the file; the placeholder resource must stay
      // usable for other layers.
      if (didLoadFromFile)
        bmp.Dispose();
      // The copy is always owned by this layer, even when its source was the placeholder.
      didLoadFromFile = true;

      gdiBmp = resBitmap;
    }

    bitmap = main.RenderingCore.CreateDrawableBitmap(gdiBmp, didLoadFromFile, premultAlpha);
    symbology.FillBrush = FillBrush.Hollow;
    // Computed from the drawable bitmap's bounds, after any resolution copy.
    Ratio = (double)bitmap.Bounds.Width / bitmap.Bounds.Height;
    // Runs last because the icon is rendered from the bitmap assigned above.
    UpdateLayerIcon();
  }

  public override bool CanRotate => false;

  [PropGridAttribute]
  [Category("Image")]
  public string FilePath
  {
    get;
  }

  public override void OnNodeIconDoubleClick(IMapControl mapControl)
  {
    if (SupportsPropBag)
      Main.ShowLayerProperties(this);
  }

  public override void UpdateLayerIcon()
  {
    // Until the drawable bitmap is assigned, the inherited icon is used.
    if (bitmap == null)
    {
      base.UpdateLayerIcon();
      return;
    }
    Bitmap iconBitmap = new Bitmap(Symbology.DefaultIconSize, Symbology.DefaultIconSize);

    using (Renderer renderer = Main.RenderingCore.StartRendering(SymbolCacheInstance.DefaultSymbolCacheInstance, System.Drawing.Graphics.FromImage(iconBitmap)))
    {
      // Transparency is a percentage: 25 gives an alpha of 0.75.
      bitmap.Alpha = ((100 - symbology.Transparency) / 100f);
      // Images no taller than the icon are centred without scaling. For a 16-pixel icon and a 10
      // by 8 image, the offsets are 8-5=3 and 8-4=4. A wide but short image gets a negative x
      // offset and is cut at the icon edges.
      if (bitmap.Height <= Symbology.DefaultIconSize)
      {
        bitmap.DrawImageUnscaled(renderer, Symbology.DefaultIconSize / 2 - bitmap.Width / 2, Symbology.DefaultIconSize / 2 - bitmap.Height / 2, ImageInterpolationMode.Bilinear);
      }
      else if (bitmap.Height > Symbology.DefaultIconSize)
      {
        // Taller images are stretched into the whole icon square, shifted by half a pixel, without
        // keeping their aspect ratio.
        bitmap.DrawImage(renderer, new System.Drawing.RectangleF(-0.5f, -0.5f, Symbology.DefaultIconSize, Symbology.DefaultIconSize), ImageInterpolationMode.Bilinear);
      }
    }

    // The overlay is added to iconBitmap before it becomes the node icon.
    this.AddOverlayIcon(iconBitmap);
    NodeIcon = new ImageIconDrawer(iconBitmap);
  }

  protected override void UpdatePropertyVisibilityInternal()
  {
    base.UpdatePropertyVisibilityInternal();
    propBag["ReferenceScaleRendering"].Browsable = false;
    propBag["SymbolScale"].Browsable = false;
  }

  public override void DrawFgGraphics(QUARONEX.LibViewer.Helpers.ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, QUARONEX.LibViewer.Rendering.Renderer renderer)
  {
    try
    {
      if (mapInfo != null && nodeStates.IsChecked(this) && Envelope != null)
      {
        Extent envelopeExtent = Envelope.Extent;
        if (Extent.Intersects(in mapInfo.Extent, in envelopeExtent))
        {
          if (IsInScaleRange(mapInfo.MapScale))
          {
            Extent ext = Envelope.Extent;
            // Both corners are converted to fractional pixel positions. The target rectangle spans
            // between them, so the image always fills the envelope whatever its own ratio.
            DVector2 imgULC = mapInfo.MapToDPixel(ext.UpperLeft);
            DVector2 imgLRC = mapInfo.MapToDPixel(ext.LowerRight);

            bitmap.Alpha = ((100 - symbology.Transparency) / 100f);
            bitmap.DrawImage(renderer, new System.Drawing.RectangleF((float)imgULC.X, (float)imgULC.Y, (float)(imgLRC.X - imgULC.X), (float)(imgLRC.Y - imgULC.Y)), ImageInterpolationMode.Bilinear);

            if (symbology.ShowLabel)
            {
              // The label is placed at the envelope centre in whole pixels.
              mapInfo.MapToPixel(ext.Center.X, ext.Center.Y, out int x, out int y);

              renderer.DrawLabel(GetReplacedText(), x, y, mapInfo, symbology);
            }
          }
        }
      }
    }
    catch (Exception e)
    {
      // Drawing errors are reported through OnDrawException instead of stopping the map draw.
      OnDrawException(e);
    }
  }

  public override void DrawSelections(QUARONEX.LibViewer.Helpers.ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, QUARONEX.LibViewer.Rendering.Renderer renderer)
  {
    try
    {
      // The selection is drawn as the envelope outline in the viewer's selected symbology, not as
      // a highlight on the image.
      if ((Envelope != null) && IsSelected && nodeStates.IsChecked(this) && IsInScaleRange(mapInfo.MapScale))
        renderer.DrawGeometry(Envelope, mapInfo, Main.ViewingSettings.SelectedSymbology);
    }
    catch (Exception e)
    {
      OnDrawException(e);
    }
  }

  public override SymbologyPropertyType SymbPropType => SymbologyPropertyType.FillColor;

  protected override void CreateAdditionalContextMenuItems(LargeIconContextMenuStrip contextmenustrip, IMapControl mapControl)
  {
    // Resetting the ratio changes the geometry, so it is offered only when the layer can be
    // adjusted.
    if (IsLayerAdjustable)
    {
      contextmenustrip.Items.Add(new System.Windows.Forms.ToolStripSeparator());
      contextmenustrip.Items.Add(ResLibViewerStrings.Reset_Ratio, null, OnResetRatio);
    }

    if (Main.AppConfig.IsExtensionEnabled("AddData"))
    {
      contextmenustrip.Items.Add(new System.Windows.Forms.ToolStripSeparator());
      contextmenustrip.Items.Add(ResLibViewerStrings.Save_Image_As, null, OnSaveImageAs);
    }
  }

  private void OnSaveImageAs(object sender, System.EventArgs e)
  {
    // If the dialog is cancelled, an empty or null name is expected, which SaveImageAs ignores.
    string file = GuiHelpers.BrowseSaveFile("PNG(*.png)|*.png|JPEG(*.jpg)|*.jpg", "jpg", Main.OtherSettings.DefaultDataDirectory, GuiHelpers.RasterOutputRestoreKey, FileHelpers.CleanFileName(Name, true), true, true, null);
    SaveImageAs(file);
  }

  public void SaveImageAs(string file)
  {
    if (!string.IsNullOrEmpty(file))
    {
      // The drawable bitmap is rendered unscaled into a 32bpp ARGB bitmap of its own pixel size.
      Bitmap image = new Bitmap(bitmap.Width, bitmap.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
      System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(image);
      using (Renderer renderer = Main.RenderingCore.StartRendering(SymbolCacheInstance.DefaultSymbolCacheInstance, gr))
      {
        bitmap.DrawImageUnscaled(renderer, 0, 0, ImageInterpolationMode.Bicubic);
      }
      string ext = System.IO.Path.GetExtension(file);
      // Only the .jpg and .jpeg extensions, in any case, give JPEG; every other extension is saved
      // as PNG.
      bool isJpeg = string.Equals(ext, ".jpg", System.StringComparison.OrdinalIgnoreCase) || string.Equals(ext, ".jpeg", System.StringComparison.OrdinalIgnoreCase);
      image.Save(file, isJpeg ? System.Drawing.Imaging.ImageFormat.Jpeg : System.Drawing.Imaging.ImageFormat.Png);
      image.Dispose();
      // A world file is written next to the image with "w" appended to the full name, for example
      // map.png to map.pngw. The pixel size is the extent divided by the pixel count: 1000 map
      // units over 500 pixels gives 2.
      RasterHelpers.createWorldFile(Envelope.Extent.Min, new DVector2(Envelope.Extent.Width / bitmap.Width, Envelope.Extent.Height / bitmap.Height), bitmap.Width, bitmap.Height, file + "w");
    }
  }

  private void OnResetRatio(object sender, System.EventArgs args)
  {
    SetRatioExtent();
    Main.RefreshMaps(UsedDrawPhases);
  }

  public void SetRatioExtent()
  {
    if (Envelope == null)
      return;
    // The undo record is added before Geometry is replaced, so undo can restore the old envelope.
    Main.UndoRedoManager.AddUndo(new GeometryChangeOperation(this, this.Geometry, this.OrigGeometry));
    // The new envelope keeps the old spatial reference.
    Geometry = new DEnvelope(Envelope.Extent.getMinExtent(Ratio), Envelope.SpatRef);
  }

  protected override string ExportKmlStyle(KmlExport kmlExport)
  {
    // Assumption: GroundOverlay do not support styles
    return null;
  }

  public override System.Xml.XmlNode ExportGraphicsToKml(KmlExport kmlExport)
  {
    // The overlay's properties are written into a GroundOverlay element, with the image referenced
    // through Icon/href.
    System.Xml.XmlNode overlayNode = kmlExport.xmlDoc.CreateElement("GroundOverlay", kmlExport.KmlNs);

    XmlHelper.exportValue(kmlExport.ExportSettings, kmlExport.xmlDoc, overlayNode, "name", kmlExport.KmlNs, Name);
    XmlHelper.exportOptionalValue(kmlExport.ExportSettings, kmlExport.xmlDoc, overlayNode, "description", kmlExport.KmlNs, Description);

    System.Xml.XmlNode iconNode = kmlExport.xmlDoc.CreateElement("Icon", kmlExport.KmlNs);
    overlayNode.AppendChild(iconNode);
    // href holds FilePath relative to the export location.
    XmlHelper.exportValue(kmlExport.ExportSettings, kmlExport.xmlDoc, iconNode, "href", kmlExport.KmlNs, kmlExport.ExportSettings.GetRelativePath(FilePath, false));

    KmlExport.ExportLatLonBox(kmlExport.ExportSettings, kmlExport.xmlDoc, overlayNode, KmlExportGeometry, kmlExport.KmlNs, true);
    XmlHelper.exportValue(kmlExport.ExportSettings, kmlExport.xmlDoc, overlayNode, "Type", XmlHelper.GetTypeString(GetType())); // see also: BaseLayer.ImportLayerFromXml

    // Layer properties are written into the KML as well, so ImportGraphicsFromKml can restore them
    // through ImportLayerPropertiesFromXml.
    GetPropBag().ExportPropertiesToXml(kmlExport.ExportSettings, kmlExport.xmlDoc, overlayNode, true);
    return overlayNode;
  }

  public override System.Xml.XmlNode ExportLayerToXml(LayerExportImportSettings exportSettings, System.Xml.XmlDocument XmlDoc, int ID)
  {
    System.Xml.XmlNode node = base.ExportLayerToXml(exportSettings, XmlDoc, ID);

    // For pack-and-go, the image is copied into a Resources folder and the packed path is stored;
    // otherwise the path is stored relative to the project.
    if (exportSettings is PackAndGoSettings pgSettings)
    {
      string resFolder = pgSettings.PackFile(FilePath, "Resources");
      XmlHelper.exportValue(exportSettings, XmlDoc, node, "File", resFolder);
    }
    else
      XmlHelper.exportValue(exportSettings, XmlDoc, node, "File", exportSettings.GetRelativePath(FilePath, true));

    return node;
  }

  public override long GetPackSize(PackAndGoLayerSettings packAndGoLayerSettings, UniqueList<string> packedFiles)
  {
    long size = 0;
    // packedFiles is shared across layers, so an image used by several layers is counted only
    // once.
    if (!packedFiles.Contains(FilePath))
    {
      packedFiles.Add(FilePath);
      size += FS.GetFileSizeSafe(FilePath);
    }
    size += base.GetPackSize(packAndGoLayerSettings, packedFiles);
    return size;
  }

  public static BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, System.Xml.XmlNode xmlNode, ImportErrorLogger errorLogger)
  {
    string fileName = null;
    XmlHelper.importValue(importSettings, xmlNode, "File", ref fileName, errorLogger);
    // The stored relative path is resolved against the import location.
    fileName = importSettings.GetAbsolutePath(fileName, true);

    string name = ResLibGoStrings.unnamed;
    XmlHelper.importAttribute(importSettings, xmlNode, "Name", ref name, errorLogger);

    DEnvelope envelope = KmlImport.ImportGeometry(importSettings, xmlNode, errorLogger).GetEnvelope();

    string confirmedFileName = fileName;
    Image image = null;
    try
    {
      // A first attempt confirms the path without prompting and loads it. Any failure in either
      // step falls to the catch, which asks again with the flag set. The load is retried only if
      // that returns a different, non-empty path. An exception from the retry is not caught here.
      importSettings.Main.ConfirmImportedLayerConnection(importSettings, name, ref confirmedFileName, false);
      image = ImageLoader.Default.LoadImage(confirmedFileName);
      fileName = confirmedFileName;
    }
    catch
    {
      string previousFileName = confirmedFileName;
      importSettings.Main.ConfirmImportedLayerConnection(importSettings, name, ref confirmedFileName, true);
      if (!string.IsNullOrEmpty(confirmedFileName) && confirmedFileName != previousFileName)
      {
        image = ImageLoader.Default.LoadImage(confirmedFileName);
        fileName = confirmedFileName;
        importSettings.Main.ProjectWasChanged(); // because the filename has changed, and new image may have larger dimensions...
      }
    }

    // If no image was loaded, image is null and the private constructor shows the placeholder.
    // fileName still holds the last path that was not confirmed, so it stays stored.
    GraphicsImageLayer layer = new GraphicsImageLayer(importSettings.Main, name, envelope, fileName, image);
    layer.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
    return layer;
  }

  public static BaseGraphicsLayer ImportGraphicsFromKml(KmlImport kmlImport, System.Xml.XmlNode node, ImportErrorLogger errorLogger)
  {
    string name = kmlImport.GetNodeName(node, errorLogger);

    System.Xml.XmlNode iconNode = node.SelectSingleNode("Icon");
    string fileName = null;
    XmlHelper.importValue(kmlImport.ImportSettings, iconNode, "href", ref fileName, errorLogger);

    DEnvelope envelope = null;

    // Both the unprefixed and the gx-prefixed LatLonQuad element are tried.
    System.Xml.XmlNode latLonQuad = node.SelectSingleNode("LatLonQuad");
    if (latLonQuad == null)
      latLonQuad = XmlHelper.GetFirstNode(node, "gx:LatLonQuad");

    if (latLonQuad != null)
    {
      System.Collections.Generic.List<DVector2> coordinates = KmlImport.ImportCoordinates(kmlImport.ImportSettings, latLonQuad.SelectSingleNode("coordinates"), errorLogger);
      // The envelope is the bounding box of the quad's corners in WGS84, so rotation or skew of
      // the quad is lost. With fewer than two coordinates, the envelope stays null.
      if (coordinates != null && coordinates.Count > 1)
      {
        envelope = new DEnvelope(new Extent(coordinates), SpatRefHelpers.GcsWgs84);
      }
    }
    else
      envelope = KmlImport.ImportLatLonBox(kmlImport.ImportSettings, node, errorLogger);

    string bitmapPath = kmlImport.ImportSettings.GetAbsolutePath(fileName, true);

    // This constructor loads the file itself and uses the placeholder when loading fails.
    GraphicsImageLayer overlay = new GraphicsImageLayer(kmlImport.MapViewerManager, name, envelope, bitmapPath);

    overlay.ImportLayerPropertiesFromXml(kmlImport.ImportSettings, node, errorLogger);

    string description = null;
    // Description is overwritten only when the element is present.
    if (XmlHelper.importOptionalValue(kmlImport.ImportSettings, node, "description", ref description, errorLogger))
      overlay.Description = description;
    return overlay;
  }
}
