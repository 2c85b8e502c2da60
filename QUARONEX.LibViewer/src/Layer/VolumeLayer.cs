/*
 * Shows a DataVolume as a layer. On 2D maps it draws the volume's extent outline, and in the 3D
 * view it is queued as a transparent object with optional isosurface extraction, volume rendering
 * and axis slicing. Property setters for these modes drop the GPU resources they invalidate: the
 * isosurface vertex buffer, the 3D texture and the color transfer texture. The create methods
 * rebuild them when needed and keep the session's loaded-byte tally in step. XML export copies the
 * volume data into pack-and-go packages, and import can retry once with a path the user corrects.
 * Timeline methods switch the check state by comparing TimeStamp with the timeline time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Windows.Forms;
using System.Xml;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Misc;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Attributes;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.WinForms.UITypeEditors;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.UITypeEditors;
using QUARONEX.LibViewer.View3D;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Mathematics;
using Vortice.Direct3D11;
using Vortice.DXGI;
using Vortice.Mathematics;
using Color=System.Drawing.Color;
using Brain=System.Numerics.Vector3;
using BoundingBox=Vortice.Mathematics.BoundingBox;
using DBoundingBox=QUARONEX.LibGo.Vector.DBoundingBox;
using DGeometry=QUARONEX.LibGo.Vector.DGeometry;
using DMath=System.Math;
using DVector2=QUARONEX.LibGo.Vector.DVector2;
using DVector3=QUARONEX.LibGo.Vector.DVector3;
using CoordTransformation=QUARONEX.LibViewer.View3D.Helpers.CoordTransformation;

namespace QUARONEX.LibViewer.Layer;

public partial class VolumeLayer: DataLayer, IRenderItem
{
  /// <summary>
  /// Symbology draws the 2D outline and label. symbPropType tells SymbologyPropertyBagHelpers which
  /// symbology properties to show.
  /// </summary>
  public readonly Symbology Symbology;
  public readonly SymbologyPropertyType symbPropType;
          public const string DEFAULT_COLORRAMP = "rainbow";
          /// <summary>
          /// The GPU copy of vertices. vbSizeInBytes records exactly what was added to the session
          /// tally, so disposeIsosurfaces can subtract the same amount.
          /// </summary>
          private VertexBuffer<VertexPositionNormal> vb;
          private int vbSizeInBytes;
          /// <summary>
          /// Isosurface triangles, three entries per triangle. Null means createIsosurfaces must
          /// run marching cubes again. Intersect also reads these entries for ray picking.
          /// </summary>
          private VertexPositionNormal[] vertices;
          /// <summary>
          /// Color ramp combined with both transfer functions into one texture. Null means
          /// createColorTrans rebuilds it on next use.
          /// </summary>
          private ShaderResourceView<ID3D11Texture1D> colorTrans; 

          /// <summary>
          /// Holds the ColorRamp resolved from the colorRamp name, which createColorTrans reads. It
          /// must exist before ColorRamp is first set.
          /// </summary>
          private RasterTransferFunctionsAttribute tfAttr; 

          private RasterTransferFunctionsAttribute tfAlphaAttr; 

          private float MAXLEN;

  private MaterialShaderData isoSurfaceMaterial;
  private bool isosurfaceEnabled;
  private float isolevel;
  private Color4 color;
  private bool volumeEnabled;
  private bool volumeFixed;
  private int planeCount;
  private bool slicingEnabled;
  private string colorRamp;
  private RasterTransferFunctions transfer;
  private RasterTransferFunctions transferAlpha;
  /// <summary>
  /// Backing field of TimeStamp. The setter always stores it in UTC kind.
  /// </summary>
  private DateTime ade;

  public override decimal SortIndex => 80;

  /// <summary>
  /// Plain factory around the constructor. ImportLayerFromXml uses it for both open attempts.
  /// </summary>
  public static VolumeLayer CreateVolumeLayer(DataVolume volumeData, MapViewerManager main, string name)
  {
    return new VolumeLayer(volumeData, main, name);
  }

  public override ISpatRef SpatialReference => VolumeData.SpatialReference;

  private void setLayerIcon()
  {
    NodeIcon = new ImageIconDrawer(ResLibViewerImages.VolumeLayer, Symbology.GetDefaultIconSize());
  }

  public DataVolume VolumeData { get; }

  public override string DataSource { get; }

  /// <summary>
  /// Base items come first. The export/import and symbology items appear only with the "AddData"
  /// extension, the folder item also needs a FilePath, and layer info needs non-empty LayerInfo.
  /// Properties is always the last entry.
  /// </summary>
  protected override LargeIconContextMenuStrip createContextMenu(IMapControl mapControl)
  {
    LargeIconContextMenuStrip largeIconContextMenuStrip = base.createContextMenu(mapControl);
    if (Main.AppConfig.IsExtensionEnabled("AddData"))
    {
      largeIconContextMenuStrip.Items.Add(new ToolStripSeparator());
      largeIconContextMenuStrip.Items.Add(ResLibViewerStrings.Save_Layer_File, null, OnExportLayerFile);
      largeIconContextMenuStrip.Items.Add(new ToolStripSeparator());
      largeIconContextMenuStrip.Items.Add(ResLibViewerStrings.Export_Properties, null, OnExportProperties);
      largeIconContextMenuStrip.Items.Add(ResLibViewerStrings.Import_Properties, null, OnImportProperties);
      largeIconContextMenuStrip.Items.Add(ResLibViewerStrings.Apply_Properties_to, null, OnApplyPropertiesTo);
      largeIconContextMenuStrip.Items.Add(new ToolStripSeparator());
      largeIconContextMenuStrip.Items.Add(ResLibViewerStrings.Export_Symbology, null, OnExportSymbology);
      largeIconContextMenuStrip.Items.Add(ResLibViewerStrings.Import_Symbology, null, OnImportSymbology);
      largeIconContextMenuStrip.Items.Add(ResLibViewerStrings.Apply_Symbology_to, null, OnApplySymbologyTo);
    }

    if (Main.AppConfig.IsExtensionEnabled("AddData") && FilePath != null)
    {
      largeIconContextMenuStrip.Items.Add(new ToolStripSeparator());
      largeIconContextMenuStrip.Items.Add(ResLibViewerStrings.Open_Containing_Folder,
        ResLibViewerImages.Folder, OpenContainingFolder);
    }

    if (!string.IsNullOrEmpty(LayerInfo))
    {
      largeIconContextMenuStrip.Items.Add(new ToolStripSeparator());
      largeIconContextMenuStrip.Items.Add(ResLibViewerStrings.Show_Layer_Info,
        null, delegate(object? _, EventArgs _) { ShowLayerInfo(LayerInfo, Name + " " + ResLayerProperties.LayerInfo_DisplayName, ResLayerProperties.LayerInfo_DisplayName); });
    }

    largeIconContextMenuStrip.Items.Add(new ToolStripSeparator());
    largeIconContextMenuStrip.Items.Add(ResLibViewerStrings.Properties,
      ResLibViewerImages.layer_settings, OnLayerProperties);
    return largeIconContextMenuStrip;
  }

  /// <summary>
  /// Serializes this layer's properties once and applies the node to every other VolumeLayer the
  /// predicate accepts. Exceptions go to the logger, which reports them once at the end instead of
  /// letting them escape the menu handler.
  /// </summary>
  private void OnApplyPropertiesTo(object sender, EventArgs e)
  {
    ImportErrorLogger errorLogger = new ImportErrorLogger();
    try
    {
      LayerExportImportSettings sourceExportImportSettings =
        new LayerExportImportSettings(Main, new ExportImportSettings(), true);

      // The target gets its own settings object, separate from the one used to export the source
      // node.
      LayerExportImportSettings targetImportSettings =
        new LayerExportImportSettings(Main, new ExportImportSettings(), true);

      ApplyPropertiesTo(new PredicateLayerClassifier(l => l != this && l is VolumeLayer),
        CreatePropertiesXmlNode(sourceExportImportSettings), targetImportSettings, errorLogger);
    }
    catch (Exception ex)
    {
      errorLogger.LogException(ex);
    }

    errorLogger.GlobalLogErrorIfAny();
  }

  /// <summary>
  /// Same flow as OnApplyPropertiesTo, but it sends only the symbology node, so no source export
  /// settings are needed.
  /// </summary>
  private void OnApplySymbologyTo(object sender, EventArgs e)
  {
    ImportErrorLogger errorLogger = new ImportErrorLogger();
    try
    {
      LayerExportImportSettings targetImportSettings =
        new LayerExportImportSettings(Main, new ExportImportSettings(), true);

      ApplyPropertiesTo(new PredicateLayerClassifier(l => l != this && l is VolumeLayer),
        CreateSymbologyXmlNode(), targetImportSettings, errorLogger);
    }
    catch (Exception ex)
    {
      errorLogger.LogException(ex);
    }

    errorLogger.GlobalLogErrorIfAny();
  }

  public override void PropValueEdited(PropBag.APropSpec spec)
  {
    // Shadow maps and viewsheds are invalidated before the base handles the edit, because any
    // edited value may change the 3D output.
    View3DSession? session = Main.View3dExtension?.Session;
    session?.InvalidateShadowMapsAndViewsheds();

    base.PropValueEdited(spec);

    Main.RefreshMapsIfNeededDelayed(this);
  }

  public override void UpdatePropertyVisibility()
  {
    // Suspending batches all the Browsable changes into one property-bag update. The finally block
    // resumes it even if a lookup throws.
    propbag.SuspendPropBagChanges();
    try
    {
      base.UpdatePropertyVisibility();
      SymbologyPropertyBagHelpers.UpdatePropertyVisibility(propbag, Symbology, symbPropType, false);
      
      propbag["FilePath"].Browsable = Main.AppConfig.IsExtensionEnabled("AddData");

      // The [Browsable(false)] attributes on these properties are only the starting state; here
      // each group is shown while its mode flag is on.
      propbag["Isolevel"].Browsable = isosurfaceEnabled;
      propbag["TrisCnt"].Browsable = isosurfaceEnabled;
      propbag["ConstColor"].Browsable = isosurfaceEnabled;
      propbag["Color"].Browsable = isosurfaceEnabled;

      propbag["PlaneCount"].Browsable = volumeEnabled;
      propbag["Alpha"].Browsable = volumeEnabled;

      propbag["SliceCamera"].Browsable = slicingEnabled;
      propbag["SliceX"].Browsable = slicingEnabled;
      propbag["SliceY"].Browsable = slicingEnabled;
      propbag["SliceZ"].Browsable = slicingEnabled;
    }
    finally
    {
      propbag.ResumePropBagChanges();
    }
  }

  public override bool RemoveLayerCanBeUndone => true;

  public override void RemoveLayerInternal()
  {
    base.RemoveLayerInternal();
    // The volume's cached data is dropped after base removal. The layer itself stays restorable,
    // since RemoveLayerCanBeUndone is true.
    VolumeData.ClearCache();
  }

  protected override MapRefresh OnLayerSelectionChanged()
  {
    // A selection change only needs the selection draw phase redrawn.
    return MapRefresh.Selection;
  }

  /// <summary>
  /// Must match the phases implemented below: DrawSelections and DrawBgGraphics.
  /// </summary>
  public override MapRefresh UsedDrawPhases => MapRefresh.Selection | MapRefresh.Background;

  public override DGeometry GetInfoGeometry()
  {
    return VolumeExtent;
  }

  /// <summary>
  /// Outlines the extent in the shared selected symbology only when the layer is both selected and
  /// checked. Exceptions go to OnDrawException so drawing can go on.
  /// </summary>
  public override void DrawSelections(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
  {
    try
    {
      if (IsSelected && nodeStates.IsChecked(this))
      {
        renderer.DrawGeometry(VolumeExtent, mapInfo, Main.ViewingSettings.SelectedSymbology, 1.0f);
      }
    }
    catch (Exception ex)
    {
      OnDrawException(ex);
    }
  }

  /// <summary>
  /// Draws the outline in the layer's own symbology when checked and in scale range. When labels
  /// are on, Name is drawn at each label point after converting map X/Y to pixels.
  /// </summary>
  public override void DrawBgGraphics(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
  {
    try
    {
      if (nodeStates.IsChecked(this) && IsInScaleRange(mapInfo.MapScale))
      {
        renderer.DrawGeometry(VolumeExtent, mapInfo, Symbology, 1.0f);
        if (Symbology.ShowLabel)
          foreach (var labelPos in VolumeExtent.LabelPoints)
            renderer.DrawLabel(Name, mapInfo.MapToPixelX(labelPos.X), mapInfo.MapToPixelY(labelPos.Y),
              mapInfo, Symbology, 1.0f);
      }
    }
    catch (Exception ex)
    {
      OnDrawException(ex);
    }
  }

  public override void GetLayers(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo,
    DVector2 pos, LayerCollection layers)
  {
    // Point picks reuse GetTopMostLayer, so at most this layer is added, with a null featureInfo.
    BaseLayer? l = GetTopMostLayer(nodeStates, mapInfo, pos, out object? featureInfo);
    if (l != null)
      layers.Add(l, featureInfo);
  }

  public override void GetLayers(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo,
    Extent extent, bool includeBgLayers, LayerCollection layers)
  {
    // A null nodeStates skips the check-state test; otherwise the layer must be fully checked.
    if (nodeStates == null || nodeStates.IsFullyChecked(this))
      if (VolumeExtent.HitTest(extent))
        layers.Add(this);
  }

  public override BaseLayer? GetTopMostLayer(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, DVector2 pos,
    out object? featureInfo)
  {
    featureInfo = null;
    if (nodeStates == null || nodeStates.IsFullyChecked(this))
    {
      // Turns the pixel snap distance into map units. For example, 5 pixels times a MinCellSize of
      // 0.2 gives a 1.0 hit tolerance around the extent.
      double distfac = Main.FeatureEditingSettings.SnapDistPixel * mapInfo.MinCellSize;
      if (VolumeExtent.HitTest(pos, distfac))
        return this;
    }

    return null;
  }

  /// <summary>
  /// Nothing is recomputed here when the spatial reference changes.
  /// </summary>
  public override void OnSpatRefChanged()
  {
  }

  /// <summary>
  /// In pack-and-go exports the volume data is written into the package and "File" points to that
  /// copy. Otherwise "File" is DataSource made relative to the export settings.
  /// </summary>
  public override XmlNode ExportLayerToXml(LayerExportImportSettings exportSettings, XmlDocument XmlDoc, int ID)
  {
    XmlNode xLayer = base.ExportLayerToXml(exportSettings, XmlDoc, ID);
    if (exportSettings is PackAndGoSettings s)
    {
      // Name without its extension, passed through CleanFileName so it can serve as a file name in
      // the package.
      string cleanName = FileHelpers.CleanFileName(Path.GetFileNameWithoutExtension(Name));
      string packedPath = string.Empty;
      // For file storage a free name under "Volumes" is reserved first, because the storage file
      // itself is opened at that path.
      if (!s.IsBinaryStorage)
        packedPath = s.GetFreeFileName(Path.Combine("Volumes", cleanName + ".vol"));

      using SharedUsage<BinaryStorage> storageUsage = s.IsBinaryStorage
        ? s.GetBinaryStorageUsageOffer().Take()
        : BinStoragePool.Default.OpenStorage(Path.Combine(s.Folder, packedPath), true);

      // dataName is the dataset name inside the storage, and relDataName is the path written to
      // XML relative to Folder. With binary storage both are the same free name inside the shared
      // storage. With file storage the dataset is named cleanName.vol inside its own storage file.
      string dataName, relDataName;
      if (s.IsBinaryStorage)
      {
        relDataName = dataName = s.GetFreeFileName(Path.Combine("Volumes", cleanName + ".vol"));
      }
      else
      {
        dataName = cleanName + ".vol";
        relDataName = packedPath;
      }

      // A volume already in binary storage is copied as is; other volumes are written fresh with
      // Deflate (LZ77) compression.
      if (VolumeData is BinStorageDataVolume s2)
        using (s2.GetDatasetObject(out DataVolumeDatasetObject d))
          d.CreateCopy(storageUsage.Resource, dataName);
      else
        DataVolumeDatasetObject.Create(storageUsage.Resource, dataName, CompressionType.DeflateOptimal,
          CompressionType.DeflateOptimal, VolumeData);

      // The XML points to the packed copy rather than the source file.
      exportSettings.exportAttribute(XmlDoc, xLayer, "File",
        exportSettings.GetRelativePath(Path.Combine(exportSettings.Folder, relDataName)));
    }
    else
    {
      exportSettings.exportAttribute(XmlDoc, xLayer, "File", exportSettings.GetRelativePath(DataSource));
    }
    
    return xLayer;
  }

  /// <summary>
  /// Adds the raw, uncompressed voxel size once per distinct DataSource. packedFiles is shared
  /// across layers, so a volume used twice is counted once.
  /// </summary>
  public override long GetPackSize(PackAndGoLayerSettings packAndGoLayerSettings,
    UniqueList<string> packedFiles)
  {
    long sum = base.GetPackSize(packAndGoLayerSettings, packedFiles);

    // Packing the data volume itself if not already done.
    if (!string.IsNullOrEmpty(DataSource) && !packedFiles.Contains(DataSource))
    {
      packedFiles.Add(DataSource);
      // Example: 512×512×100 voxels at 2 bytes per pixel gives 26,214,400 × 2 = 52,428,800 bytes.
      sum += VolumeData.Width * VolumeData.Height * VolumeData.Depth * RasterHelpers.GetBytesPerPixel(VolumeData.PixelType);
    }

    return sum;
  }

  public override PackCapabilities PackCapabilities =>
    PackCapabilities.GetDefaultPackCapabilities(this, true);

  /// <summary>
  /// Reads Name and File, then tries to open the volume. If that fails, Main is asked to confirm
  /// with rectification. An empty answer returns null, an unchanged path rethrows the first error,
  /// and otherwise the new path is opened. Every failure is wrapped with the Error_at_loading
  /// message naming the path.
  /// </summary>
  public static new BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode,
    ImportErrorLogger errorLogger)
  {
    string name = ResLibGoStrings.unnamed;
    importSettings.importAttribute(xmlNode, "Name", ref name, errorLogger);

    string path = null!;
    if (importSettings.importAttribute(xmlNode, "File", ref path, errorLogger))
      path = importSettings.GetAbsolutePath(path);

    try
    {
      VolumeLayer result;
      try
      {
        importSettings.Main.ConfirmImportedLayerConnection(importSettings, name, ref path, false);
        result = CreateVolumeLayer(DataVolume.Open(path), importSettings.Main, name);
        // Sends a null result into the rectification branch like any other failure.
        if (result == null) throw new Exception();
      }
      catch
      {
        // Keeps the first path so the catch can tell whether rectification changed anything.
        string unrectified = path;
        importSettings.Main.ConfirmImportedLayerConnection(importSettings, name, ref path, true);
        if (string.IsNullOrEmpty(path)) return null!;
        if (path == unrectified) throw;

        result = CreateVolumeLayer(DataVolume.Open(path), importSettings.Main, name);
      }

      // Saved properties are applied only after the layer and its data exist, because setters such
      // as TransferAlpha read VolumeData.
      result.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
      return result;
    }
    catch (Exception e)
    {
      throw new Exception(string.Format(ResLibViewerStrings.Error_at_loading, path), e);
    }
  }

  [PropGrid]
  [NotCombineable]
  [Category("Source")]
  [Editor(typeof(TextTypeEditor), typeof(UITypeEditor))]
  public override string FilePath => DataSource;

  [PropGrid]
  public string Size { get; }

  [PropGrid]
  public bool ShowBoundingBox { get; set; }

  #region Volume Iso Surface

  [PropGrid]
  [Category("Isosurface Extraction")]
  public bool IsosurfaceEnabled
  {
    // Toggling drops the current isosurface, so the next build starts from the current settings.
    get => isosurfaceEnabled;
    set
    {
      isosurfaceEnabled = value;
      disposeIsosurfaces();
    }
  }


  [PropGrid]
  [Category("Isosurface Extraction")]
  [Browsable(false)]
  public float Isolevel
  {
    get => isolevel;
    set
    {
      // A new level needs a new marching-cubes run, so the cached vertices and vertex buffer are
      // discarded.
      isolevel = value;
      disposeIsosurfaces();
    }
  }


  /// <summary>
  /// Set from vertices.Length / 3 by createIsosurfaces and Intersect. For example, 3,000 vertices
  /// give 1,000 triangles.
  /// </summary>
  [PropGrid]
  [Category("Isosurface Extraction")]
  [Browsable(false)]
  public int TrisCnt { get; private set; }


  [PropGrid]
  [Category("Isosurface Extraction")]
  [Browsable(false)]
  public bool ConstColor { get; set; }


  [PropGrid]
  [Category("Isosurface Extraction")]
  [Browsable(false)]
  [Editor(typeof(QUARONEX.LibGo.Drawing.Vector.UITypeEditors.ColorPickerEditor), typeof(UITypeEditor))]
  [TypeConverter(typeof(QUARONEX.LibGo.Drawing.Vector.UITypeEditors.ColorPickerConverter))]
  public Color Color
  {
    // Stored as Color4; every get and set converts between the two color types.
    get => color.ToColor();
    set => color = value.ToColor4();
  }

  #endregion

  #region Volume Rendering

  [PropGrid]
  [Category("Volume Rendering")]
  public bool VolumeEnabled
  {
    get => volumeEnabled;
    set
    {
      // Volume rendering and slicing share the 3D texture, so it is released only when both are
      // off.
      volumeEnabled = value;
      if (!slicingEnabled && !volumeEnabled)
        disposeTexture3D();
    }
  }


  [PropGrid]
  [Category("Volume Rendering")]
  [NumberEditorInfo(10, 10000)]
  public int PlaneCount
  {
    get => planeCount;
    set
    {
      // Only the upper limit of 10000 is enforced here. The lower bound of 10 comes only from the
      // editor range.
      if (value > 10000)
        value = 10000;

      planeCount = value;
    }
  }


  [PropGrid]
  [Category("Volume Rendering")]
  [NumberEditorInfo(0, 5)]
  public float Alpha { get; set; }

  #endregion

  #region Slicing

  [PropGrid]
  [Category("Slicing")]
  public bool SlicingEnabled
  {
    get => slicingEnabled;
    set
    {
      // Same rule as VolumeEnabled: the shared 3D texture goes only when neither mode needs it.
      slicingEnabled = value;
      if (!slicingEnabled && !volumeEnabled)
        disposeTexture3D();
    }
  }


  [PropGrid]
  [Category("Slicing")]
  [NumberEditorInfo(0, 5)]
  [Browsable(false)]
  public float SliceCamera { get; set; }


  [PropGrid]
  [Category("Slicing")]
  [NumberEditorInfo(0, 1)]
  [Browsable(false)]
  public float SliceX { get; set; }


  [PropGrid]
  [Category("Slicing")]
  [NumberEditorInfo(0, 1)]
  [Browsable(false)]
  public float SliceY { get; set; }


  [PropGrid]
  [Category("Slicing")]
  [NumberEditorInfo(0, 1)]
  [Browsable(false)]
  public float SliceZ { get; set; }

  #endregion

  #region ColorRamp

  [Category("ColorRamp")]
  [PropGrid]
  [Editor(typeof(ColorRampGridEditor), typeof(UITypeEditor))]
  [TypeConverter(typeof(ColorRampStringConverter))]
  public string ColorRamp
  {
    get => colorRamp;
    set
    {
      // Resolves the ramp by name into tfAttr and drops the color texture so it is rebuilt with
      // the new ramp.
      colorRamp = value;
      tfAttr.ColorRamp = ColorRampManager.Default.getColorRamp(colorRamp);
      releaseColorTrans();
    }
  }


  [Category("ColorRamp")]
  [PropGrid]
  [NotCombineable]
  [Editor(typeof(RasterTransferFunctionsEditor), typeof(UITypeEditor))]
  public RasterTransferFunctions TransferFunction
  {
    get => transfer;
    set
    {
      // An equal non-null value does nothing, which avoids rebuilding the texture. Null always
      // resets to the default.
      if (transfer != value || value == null)
      {
        // The default is linear: 0 at 0 % rising to 1 at 100 %.
        if (value == null)
          transfer = new RasterTransferFunctions(new BandTransferFunction[]
          {
            new BandTransferFunction(new[] { new DVector2(0.0, 0.0), new DVector2(100.0, 1.0) })
          });
        else
          transfer = value;

        releaseColorTrans();
      }
    }
  }


  [Category("ColorRamp")]
  [PropGrid]
  [NotCombineable]
  [Editor(typeof(RasterTransferFunctionsEditor), typeof(UITypeEditor))]
  public RasterTransferFunctions TransferAlpha
  {
    get => transferAlpha;
    set
    {
      // Same rule as TransferFunction, but the null default depends on the data type.
      if (transferAlpha != value || value == null)
      {
        if (value == null)
        {
          // Seismic data is opaque at both extremes and transparent at 50 %. Other data fades
          // linearly from transparent at 0 % to opaque at 100 %.
          if (VolumeData.IsSeismic) transferAlpha = new RasterTransferFunctions(new BandTransferFunction[]
          {
            new BandTransferFunction(new[]
              { new DVector2(0.0, 1.0), new DVector2(50.0, 0.0), new DVector2(100.0, 1.0) })
          });
          else transferAlpha = new RasterTransferFunctions(new BandTransferFunction[]
          {
            new BandTransferFunction(new[] { new DVector2(0.0, 0.0), new DVector2(100.0, 1.0) })
          });
        }
        else
          transferAlpha = value;

        releaseColorTrans();
      }
    }
  }

  #endregion

  #region Timeline

  [PropGrid]
  [Category("TimeLine")]
  public bool UseForTimeLine {
    get; 
    set;
  }

  [PropGrid]
  [Category("TimeLine")]
  [DateTimeFormat("yyyy-MM-dd HH:mm:ss.FFF", DateTimeKind.Utc)]
  public DateTime TimeStamp { get => ade;
    // Converting to UTC keeps comparisons with timeline times on one DateTimeKind.
    set => ade = value.ConvertKind(DateTimeKind.Utc); }

  #endregion

  protected override void disposeResources()
  {
    // Releases all three GPU resources, and with them their shares of the loaded-byte tally.
    disposeTexture3D();
    releaseColorTrans();
    disposeIsosurfaces();
  }

  /// <summary>
  /// Raw voxel values as a 3D texture. tex3DSizeInBytes mirrors its share of the session tally.
  /// </summary>
  ShaderResourceView<ID3D11Texture3D> tex3D;
  private int tex3DSizeInBytes;
  private MarchCubesCache marchCubesCache;
  private ComputePlane compPlane;
  private List<VertexPosition> buffer;
  private List<VertexPosition> bufferSingle;

  private void createTexture3D()
  {
    // Releasing the old texture first keeps its bytes from being counted twice.
    disposeTexture3D();
    // Volume texture
    View3DSession session = Main.View3dExtension.Session;
    int len = VolumeData.Width * VolumeData.Height * VolumeData.Depth;
    // For example, 256×256×64 voxels at 1 byte per pixel gives 4,194,304 bytes.
    tex3DSizeInBytes = len * RasterHelpers.GetBytesPerPixel(VolumeData.PixelType);
    session.Content.AddLoadedBytes(tex3DSizeInBytes);

    // Only these three pixel types map to a texture format; any other type throws.
    Format dtype = VolumeData.PixelType switch
    {
      RasterPixelType.PT_UCHAR => Format.R8_UNorm,
      RasterPixelType.PT_USHORT => Format.R16_UNorm,
      RasterPixelType.PT_FLOAT => Format.R32_Float,
      _ => throw new Exception($"Datatype {VolumeData.PixelType} is not supported.")
    };

    tex3D = TextureHelpers.createTexture3D<byte>(session.D3dDevice, VolumeData.GetData().GetRawBytes().Span,
      VolumeData.Width, VolumeData.Height, VolumeData.Depth, dtype);
  }

  /// <summary>
  /// Runs only while vertices is null. The marching-cubes cache is created once and reused across
  /// rebuilds for new isolevels. An empty result returns before any GPU work, leaving vb null and
  /// the tally unchanged.
  /// </summary>
  private void createIsosurfaces()
  {
    if (vertices == null)
    {
      //build voltri
      if (marchCubesCache == null)
        marchCubesCache = new MarchCubesCache(VolumeData, 100);

      MarchCubes marchCubes = new MarchCubes(VolumeData, isolevel, marchCubesCache);
      vertices = marchCubes.verts.ToArray();
      TrisCnt = vertices.Length / 3;
      MAXLEN = marchCubes.MAXLEN;

      // Lets the property grid show the new TrisCnt; the null-conditional skips this while propbag
      // is null.
      propbag?.OnPropBagChanged();

      unsafe
      {
        if (vertices.Length == 0) return;
        
        View3DSession session = Main.View3dExtension.Session;
        vbSizeInBytes = sizeof(VertexPositionNormal) * vertices.Length;
        // The bytes are added before the buffer is created. The catch calls disposeIsosurfaces,
        // which subtracts them again and clears vertices so a later call retries.
        session.Content.AddLoadedBytes(vbSizeInBytes);
        try
        {
          vb = VertexBuffer.New(session.D3dDevice, vertices);
        }
        catch
        {
          disposeIsosurfaces();
          throw;
        }
      }
    }
  }

  private void releaseColorTrans()
  {
    // Setting the field to null is what makes createColorTrans rebuild the texture.
    if (colorTrans != null)
    {
      colorTrans.Dispose();
      colorTrans = null;
    }
  }

  private void disposeIsosurfaces()
  {
    // Clearing vertices forces the next createIsosurfaces call to rebuild. The tally is reduced
    // only by a positive recorded size, and Content?. tolerates a missing Content.
    vertices = null;
    if (vb != null)
    {
      vb.Dispose();
      vb = null;
    }

    if (vbSizeInBytes > 0)
    {
      Main.View3dExtension.Session.Content?.SubtractLoadedBytes(vbSizeInBytes);
      vbSizeInBytes = 0;
    }
  }

  private void disposeTexture3D()
  {
    if (tex3D != null)
    {
      tex3D.Dispose();
      tex3D = null;
    }

    if (tex3DSizeInBytes > 0)
    {
      Main.View3dExtension.Session.Content?.SubtractLoadedBytes(tex3DSizeInBytes);
      tex3DSizeInBytes = 0;
    }
  }

  /// <summary>
  /// Being readonly, it can be assigned only at construction, so WorldBBox never changes for the
  /// layer's lifetime.
  /// </summary>
  private readonly DBoundingBox worldBBox;

  public override DBoundingBox WorldBBox => worldBBox;

  public override void DetermineShadowMapBBox(ref DBoundingBox bbox, ref float preferredResolution, ref bool viewDependent)
  {
    // The volume adds to the shadow-map box only while the isosurface is enabled.
    if (isosurfaceEnabled)
    {
      DBoundingBox box = WorldBBox;
      bbox.Include(ref box);
    }
  }

  /// <summary>
  /// Normalizes a position to 0..1 per axis of the box. For example, min (0,0,0), max (10,20,40)
  /// and position (5,5,10) give (0.5,0.25,0.25).
  /// </summary>
  private static Brain GetTexFromLocalBBox(in BoundingBox bbox, in Brain wpos)
  {
    return (wpos - bbox.Min) / (bbox.Max - bbox.Min);
  }

  protected override void render(ViewSettings view, ID3D11DeviceContext context)
  {
    CoordTransformation.GlobalCoordTransform tr = view.Transform;
    ref DVector3 orig = ref view.vOrigin;
    DVector3 center = WorldBBox.getCenter();
    Brain pos = tr.getLocalFromWorld(in orig, in center);
    // Nothing is drawn here. The layer is queued as a transparent object at its box center in
    // local coordinates, together with the current effect mode.
    view.AddTransparentObject(this, pos, view.EffectMode);
  }

  public override bool CanDraw3D => true;

  public override bool IsIn3DExtent => true;

  private void createColorTrans()
  {
    if (colorTrans == null)
    {
      View3DSession session = Main.View3dExtension.Session;

      QUARONEX.LibGo.Drawing.ColorRamp crn = tfAttr.ColorRamp;
      // For example, a 16-color ramp with a MinColorRampSize of 256 gives 256 entries.
      int crnSize = DMath.Max(crn.ColorCount, session.Config.MinColorRampSize);
      if (transfer != null)
      {
        // Resamples the ramp through the first band's transfer, then overwrites the alpha byte of
        // each RGBA entry (offset 4*i+3).
        crn = transfer.Transfers[0].Transform(crnSize, crn);

        for (int i = 0; i < crnSize; i++)
          crn.Data[4 * i + 3] = (byte) (255 * transferAlpha.Transfers[0].Transfer(i * 100.0 / (crnSize - 1)));
      }

      colorTrans = View3D.Helpers.ColorRampHelpers.CreateTexture(session.D3dDevice, crn, 1);
    }
  }

  /// <summary>
  /// The ray and world box are converted to local space. A miss, or a hit farther than 1.0 along
  /// the ray, returns no intersection. Without an isosurface the box entry distance is the hit.
  /// With one, the ray is mapped into texture space and tested against every triangle.
  /// </summary>
  public override BaseLayer Intersect(ViewSettings view, in DRay ray,
    IntersectMode isecMode, out IntersectInformation ii)
  {
    CoordTransformation.GlobalCoordTransform tr = view.Transform;
    BoundingBox bbox = tr.getLocalFromWorld(in view.vOrigin, in worldBBox);
    Ray ray2 = tr.getLocalFromWorld(in view.vOrigin, in ray);
    
    if (!Collision.RayIntersectsBox(in ray2, in bbox, out float dist) || dist > 1.0f)
      return NoIntersection(out ii);

    if (isosurfaceEnabled && vertices != null)
    {
      Matrix4x4 texTransformation = Matrix4x4.Identity;
      // The volume rotation is applied only for a non-zero angle; otherwise the identity is kept.
      if (VolumeData.rotAngle != 0)
      {
        DVector3 rotAxis = VolumeData.rotAxis;
        texTransformation = Matrix4x4.CreateFromAxisAngle(rotAxis.ToVector(),
          (float) VolumeData.rotAngle);
      }
          
      // Transform the ray into the volume texture space
      Brain start = GetTexFromLocalBBox(in bbox, in ray2.Position);
      Brain end = GetTexFromLocalBBox(in bbox, ray2.Position + ray2.Direction);
      Matrix4x4 invtexTransformation;
      // Texture coordinates are unrotated with the inverse, matching the space in which the
      // triangles were built.
      Matrix4x4.Invert(texTransformation, out invtexTransformation);
      start = Vector3Ex.TransformCoordinate(ref start, ref invtexTransformation);
      end = Vector3Ex.TransformCoordinate(ref end, ref invtexTransformation);
      // After this, end is the direction vector of the texture-space ray.
      end -= start;
      Ray texRay = new Ray(ref start, ref end);
      
      // Find intersection using computed triangles
      TrisCnt = vertices.Length / 3;
      // i advances three times per triangle; C# evaluates the arguments left to right, giving
      // vertices i, i+1 and i+2.
      int i = 0;
      // Starting at 1.0 ignores hits beyond the ray's length and keeps the nearest one.
      float curDist = 1.0f;
      bool ret = false;
      for (int j = 0; j < TrisCnt; j++)
      {
        if (Collision.RayIntersectsTriangle(in texRay, in vertices[i++].Position,
              in vertices[i++].Position, in vertices[i++].Position, out float dist2))
        {
          if (dist2 <= curDist)
          {
            ret = true;
            curDist = dist2;
          }
        }
      }

      if (ret)
      {
        ii = new IntersectInformation(in ray, curDist, null);
        return this;
      }

      ii = IntersectInformation.NoIntersection;
      return null;
    }

    ii = new IntersectInformation(in ray, dist, null);
    return this;
  }

  /// <summary>
  /// The first call remembers whether the layer was checked. Incremental mode shows every layer
  /// stamped at or before the time; otherwise only an exact match is shown.
  /// </summary>
  public override void ApplyTimeLineStatus(IMapControl mapControl, DateTime timeStamp, bool incremental)
  {
    if (UseForTimeLine)
    {
      if (!timelineStatusIsSet)
      {
        wasCheckedBeforeTimetime = mapControl.IsChecked(this);
        timelineStatusIsSet = true;
      }
      if (incremental)
      {
        mapControl.SetChecked(this, TimeStamp <= timeStamp);
      }
      else
      {
        mapControl.SetChecked(this, TimeStamp.Equals(timeStamp));
      }
    }
  }

  /// <summary>
  /// Check state captured by the first ApplyTimeLineStatus call, restored by ResetTimeLineStatus.
  /// </summary>
  bool wasCheckedBeforeTimetime = false;
  private bool timelineStatusIsSet = false;
  /// <summary>
  /// Restores the saved state once and clears the flag, so the next timeline run captures the state
  /// again.
  /// </summary>
  public override void ResetTimeLineStatus(IMapControl mapControl)
  {
    if (UseForTimeLine && timelineStatusIsSet)
    {
      mapControl.SetChecked(this, wasCheckedBeforeTimetime);
      timelineStatusIsSet = false;
    }
  }

  /// <summary>
  /// Only layers taking part in the timeline contribute their TimeStamp.
  /// </summary>
  public override void CollectTimeLineTimes(UniqueList<DateTime> timeStamps)
  {
    if (UseForTimeLine)
    {
      timeStamps.Add(TimeStamp);
    }
  }
}
