/*
 * Shows a seismic profile raster as a map layer: in 2D it draws the shot-point path as a line,
 * with optional labels and a selection highlight, and in 3D it hands drawing to a SeismicDrawable
 * held in tileData. The CreateProfileLayer overloads chain from a file path to an opened raster,
 * then to a DataRasterSeismic built under the viewer lock, and finally to the private constructor,
 * which derives the colour flags and the resolution. TransformedShotPoints holds the shot points
 * in the map's spatial reference, is rebuilt by OnSpatRefChanged, and feeds extent, hit testing
 * and 2D drawing. The Symbology3D setters push their changes into the drawable, which
 * View3DStarted creates or drops depending on the loaded world extent. ExportLayerToXml and
 * ImportLayerFromXml write and read the raster path, heights, spatial reference and shot points.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.WinForms.UITypeEditors;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.View3D;
using QUARONEX.LibViewer.View3D.Drawables;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Mathematics;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.UITypeEditors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Vortice.Direct3D11;
using Vortice.Mathematics;
using Color = System.Drawing.Color;

namespace QUARONEX.LibViewer.Layer
{
    public class ProfileLayer : DataLayer, IDXResourceContainer
    {
        public const double LOCAL_RANGE_STDDEV_FAC = 10;

        /// <summary>
        /// Passed through CheckColorRampName at initialisation, so ColorRamp starts from the name
        /// the ramp manager returns for this value.
        /// </summary>
        public const string DEFAULT_COLORRAMP = "red-white-green";
        public const int DRAW_ADDITIONAL_LINES = 0;
        #region General Symbology
        public readonly Symbology Symbology;
        /// <summary>
        /// The same value goes to InitSymbologyPropertyBag and to
        /// SymbologyPropertyBagHelpers.UpdatePropertyVisibility, so creating the bag and later
        /// hiding properties in it work on the same set of symbology properties.
        /// </summary>
        public readonly SymbologyPropertyType symbPropType = SymbologyPropertyType.FirstPoint;

        /// <summary>
        /// Set only in the constructor as the path length divided by the raster width, which gives
        /// the ground distance covered by one raster column. For example, a 12,000 m path over
        /// 4,000 columns gives 3.0; for geographic references the value is scaled to metres.
        /// </summary>
        public readonly float Resolution;
        #endregion General Symbology

        /// <summary>
        /// Stays null until View3DStarted finds the path inside the loaded 3D extent, and is
        /// disposed when the path leaves it or the layer is removed. Every use goes through a null
        /// check, so property edits made before 3D starts are only stored in the fields.
        /// </summary>
        SeismicDrawable tileData;

        /// <summary>
        /// Only the selection and background phases are used, matching DrawSelections and
        /// DrawBgGraphics; the 3D output goes through render instead.
        /// </summary>
        public override MapRefresh UsedDrawPhases
        {
            get { return MapRefresh.Selection | MapRefresh.Background; }
        }

        public override decimal SortIndex
        {
            get { return 2.6m; }
        }

        /// <summary>
        /// Holds either a reprojected copy of ProfileData.ShotPoints or, when no reprojection is
        /// needed or it fails, the same instance.
        /// </summary>
        public ShotPoints TransformedShotPoints { get; private set; }

        public DataRasterSeismic ProfileData { get; private set; }

        /// <summary>
        /// Both flags are set once in the constructor from the band count and pixel type. They gate
        /// the LocalRange and TransparentColor setters and the property visibility.
        /// </summary>
        bool allowLocalRange;
        bool isColored;

        public DLine ProfilePath
        {
            get { return TransformedShotPoints.Path; }
        }

        public override string DataSource { get; }

        public override ISpatRef SpatialReference
        {
            get { return ProfileData.ShotPoints.SpatialReference; }
        }

        /// <summary>
        /// Without a state provider the layer counts as visible; an unchecked layer adds nothing to
        /// the map extent.
        /// </summary>
        public override Extent GetMapExtent(ILayerCheckStateProvider nodeStates)
        {
            if (nodeStates == null || nodeStates.IsChecked(this))
                return TransformedShotPoints.Extent;
            return Extent.Empty;
        }

        [PropGridAttribute]
        [NotCombineable]
        [Category("Source")]
        [Editor(typeof(TextTypeEditor), typeof(UITypeEditor))]
        public override string FilePath
        {
            get { return DataSource; }
        }

        [PropGridAttribute]
        [Category("Source")]
        public int Width
        {
            get { return ProfileData.Raster.Width; }
        }

        [PropGridAttribute]
        [Category("Source")]
        public int Height
        {
            get { return ProfileData.Raster.Height; }
        }

        /// <summary>
        /// A layer counts as transparent when it has any 3D transparency. A colour raster also
        /// counts when it has a key colour or a fourth band; for example, a 4-band image with
        /// Transparency3D at 0 is still transparent.
        /// </summary>
        public bool IsTransparent
        {
            get { return transparency3D > 0 || (isColored && (transparentColor != Color.Transparent || ProfileData.Raster.BandCount == 4)); }
        }

        [Category("Source")]
        public int TraceCnt
        {
            get { return ProfileData.TraceCount; }
        }

        [PropGridAttribute]
        [Category("Source")]
        public int SampleCnt
        {
            get { return ProfileData.SamplesPerTrace; }
        }

        [PropGridAttribute]
        [Category("Source")]
        public string ShotPntCnt
        {
            get { return TransformedShotPoints.ShotPointCount.ToString(); }
        }

        [PropGridAttribute]
        [Category("Source")]
        public string LineID
        {
            get { return ProfileData.Raster.Name; }
        }

        /// <summary>
        /// The true default lasts only until the constructor sets this to the inverse of isColored,
        /// so it ends up off for 3- and 4-band images.
        /// </summary>
        [Category("Symbology3D")]
        [PropGridAttribute]
        public bool UseColorTransfer { get; set; } = true;

        [Category("Symbology3D")]
        [PropGridAttribute]
        [Editor(typeof(ColorRampGridEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(LibViewer.Helpers.ColorRampStringConverter))]
        public string ColorRamp { get; set; } = ColorRampManager.Default.CheckColorRampName(DEFAULT_COLORRAMP);

        /// <summary>
        /// Starts true, but the constructor forces it to false when allowLocalRange is false, and
        /// the setter then ignores every change.
        /// </summary>
        private bool localRange = true;
        [Category("Symbology3D")]
        [PropGridAttribute]
        public bool LocalRange
        {
            get { return localRange; }
            set
            {
                // Writes are dropped silently for colour rasters and double-typed rasters; a
                // property grid edit leaves the value unchanged.
                if (allowLocalRange)
                {
                    localRange = value;
                    // An existing drawable is told to drop its streamed resources so it does not
                    // keep data loaded under the old setting.
                    tileData?.DisposeStreamedResourcesWrapped();
                }
            }
        }

        [Category("Symbology3D")]
        [PropGridAttribute]
        [NumberEditorInfo(0, 10)]
        public float ColTransPow { get; set; } = 0.5f;

        [Category("Symbology3D")]
        [PropGridAttribute]
        public SeismicShading Shading { get; set; }

        double baseHeight;
        [PropGridAttribute]
        [Category("Symbology3D")]
        [NumberEditorInfo(-10000, 10000, 2)]
        public double BaseHeight
        {
            get { return baseHeight; }
            // The backing field is set directly in the constructor from ProfileData.BaseHeight, so
            // this setter runs only for later edits, which must refresh the 3D bounding box.
            set
            {
                baseHeight = value;
                tileData?.computeBoundingBox();
            }
        }

        double depth;
        [PropGridAttribute]
        [Category("Symbology3D")]
        [NumberEditorInfo(0, 30000, 2)]
        public double Depth
        {
            get { return depth; }
            set
            {
                depth = value;
                tileData?.computeBoundingBox();
            }
        }

        bool alwaysDrawTop;
        [Category("Symbology3D")]
        [PropGridAttribute]
        public bool AlwaysDrawTop
        {
            get { return alwaysDrawTop; }
            set
            {
                // Only real changes act. A render is requested only when the flag is switched off,
                // because while it is on, isRendered keeps even an unchecked layer in the render
                // pass.
                if (alwaysDrawTop != value)
                {
                    alwaysDrawTop = value;
                    if (!value)
                    {
                        var session = Main.View3dExtension?.Session;
                        if (session != null)
                            session.Viewer.RequestRender();
                    }
                }
            }
        }

        /// <summary>
        /// Kept as a Color4 for the 3D side and first taken from the line symbology's main colour,
        /// so the 3D top starts with the same colour as the 2D line.
        /// </summary>
        internal Color4 topColor;
        [Category("Symbology3D")]
        [PropGridAttribute]
        [TypeConverter(typeof(QUARONEX.LibGo.Drawing.Vector.UITypeEditors.ColorPickerConverter))]
        [Editor(typeof(QUARONEX.LibGo.Drawing.Vector.UITypeEditors.ColorPickerEditor), typeof(UITypeEditor))]
        public Color TopColor
        {
            get { return topColor.ToColor(); }
            set { topColor = value.ToColor4(); }
        }

        private double topHeight = 50;
        [Category("Symbology3D")]
        [PropGridAttribute]
        [NumberEditorInfo(1, 1000, 2)]
        public double TopHeight
        {
            // Like BaseHeight and Depth, a change resizes the drawable's bounding box, since the
            // top band adds to the drawn volume.
            get { return topHeight; }
            set
            {
                topHeight = value;
                tileData?.computeBoundingBox();
            }
        }

        bool useAsClipPlane;
        [Category("Symbology3D")]
        [PropGridAttribute]
        public bool UseAsClipPlane
        {
            get { return useAsClipPlane; }
            set
            {
                // Only real changes act, so the session never gets the same clip plane added twice
                // or removed when it was never added.
                if (useAsClipPlane != value)
                {
                    useAsClipPlane = value;
                    // The clip plane is registered with the session only while a drawable exists.
                    // View3DStarted registers it when it creates the drawable later.
                    if (tileData != null)
                    {
                        if (useAsClipPlane)
                            tileData.session.Prop.RenderOptions.AddClipPlane(tileData.clipPlane);
                        else
                            tileData.session.Prop.RenderOptions.RemoveClipPlane(tileData.clipPlane);
                    }
                }
            }
        }

        bool invertClip;
        [Category("Symbology3D")]
        [PropGridAttribute]
        [Browsable(false)]
        public bool InvertClip
        {
            get { return invertClip; }
            set
            {
                // Hidden from the grid by default; UpdatePropertyVisibility shows it only while
                // the layer is used as a clip plane. A change recomputes the plane on an existing
                // drawable.
                invertClip = value;
                tileData?.computeClipPlane();
            }
        }

        Color transparentColor = Color.Transparent;
        [Category("Symbology3D")]
        [PropGridAttribute]
        [TypeConverter(typeof(QUARONEX.LibGo.Drawing.Vector.UITypeEditors.ColorPickerConverter))]
        [Editor(typeof(QUARONEX.LibGo.Drawing.Vector.UITypeEditors.ColorPickerEditor), typeof(UITypeEditor))]
        public Color TransparentColor
        {
            get { return transparentColor; }
            set
            {
                // Only colour rasters accept a key colour; for others the value stays
                // Color.Transparent, which IsTransparent treats as no key.
                if (isColored)
                {
                    transparentColor = value;
                    tileData?.DisposeStreamedResourcesWrapped();
                }
            }
        }

        [Category("Symbology3D")]
        [PropGridAttribute]
        [NumberEditorInfo(0, 100)]
        public float Transparency3D
        {
            // Stored as a fraction from 0 to 1 and shown as a percentage: setting 25 stores 0.25,
            // and setting 150 is clamped to 100 and stores 1.0.
            get { return transparency3D * 100; }
            set { transparency3D = MiscHelpers.Clamp(value, 0, 100) / 100; }
        }

        [Category("Symbology3D")]
        [PropGridAttribute]
        [NumberEditorInfo(0, 10)]
        public float StretchCM { get; set; } = 1;

        /// <summary>
        /// Used as the fraction that IsTransparent compares against 0; only Transparency3D writes
        /// it, and always within 0 to 1.
        /// </summary>
        internal float transparency3D;

        /// <summary>
        /// Sets the data, symbology and property bag, and derives the raster flags, all inside the
        /// viewer lock. The property visibility and icon are set after the lock is released,
        /// because they depend on the flags computed here.
        /// </summary>
        private ProfileLayer(DataRasterSeismic dataRasterSeismic, MapViewerManager main, string name)
            : base(main, name, true)
        {
            main.EnterLock();
            try
            {
                ProfileData = dataRasterSeismic;
                DataSource = ProfileData.Raster.FilePath;
                TransformedShotPoints = ProfileData.ShotPoints;

                // Each new layer gets a random line colour; topColor copies it a few steps later.
                Symbology = Symbology.GetDefaultLineSymbology(null, ColorHelpers.getRandomColor());

                SymbologyPropertyBagHelpers.InitSymbologyPropertyBag(propbag, this, Symbology, symbPropType, main.SymbolLists);
                
                propbag.addProperties(this, "General", new Attribute[] { new PropGridAttribute() }, false, false);

                propbag.Localize(LocalizedLayerProperties);

                topColor = Symbology.LinePen.GetMainColor().ToColor4();

                // Rasters with three or four bands are treated as colour images; any other band
                // count is treated as amplitude data that can use a colour ramp.
                isColored = ProfileData.Raster.BandCount == 3 || ProfileData.Raster.BandCount == 4;
                // Local range is allowed only for non-colour rasters whose pixel type is not
                // double; otherwise localRange is reset to false, which the setter then keeps.
                allowLocalRange = !isColored && ProfileData.Raster.PixelType != RasterPixelType.PT_DOUBLE;
                if (!allowLocalRange)
                    localRange = false;

                baseHeight = ProfileData.BaseHeight;
                depth = ProfileData.Depth;

                // Computed from the untransformed shot-point path at creation time, so later
                // reprojection does not change it.
                Resolution = (float)(TransformedShotPoints.Path.Length / ProfileData.Raster.Width);

                // For geographic paths the length is in degrees; multiplying by the
                // metre-per-degree scale at the centre latitude of the path's extent turns it into
                // metres per column.
                if (TransformedShotPoints.Path.SpatRef != null && TransformedShotPoints.Path.SpatRef.IsGeographic())
                    Resolution *= (float)SpatRefHelpers.GetMeterDegreeScale(TransformedShotPoints.Path.Extent.Center.Y).Y;

                UseColorTransfer = !isColored;
            }
            finally
            {
                main.ExitLock();
            }
            UpdatePropertyVisibility();
            setLayerIcon();
        }

        private void setLayerIcon()
        {
            NodeIcon = new ImageIconDrawer(ResLibViewerImages.ProfileLayer, LibGo.Drawing.Vector.Symbology.GetDefaultIconSize());
        }

        public override bool CanDuplicateLayer
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Adds a separator, a save-layer-file item, another separator and a properties item after
        /// the base menu.
        /// </summary>
        protected override LargeIconContextMenuStrip createContextMenu(IMapControl mapControl)
        {
            LargeIconContextMenuStrip cms = base.createContextMenu(mapControl);
            cms.Items.Add(new ToolStripSeparator());
            cms.Items.Add(ResLibViewerStrings.Save_Layer_File, null, OnExportLayerFile);
            cms.Items.Add(new ToolStripSeparator());
            cms.Items.Add(ResLibViewerStrings.Properties, ResLibViewerImages.layer_settings, OnLayerProperties);
            return cms;
        }

        /// <summary>
        /// The map refresh is delayed rather than done right away, after the base class has
        /// processed the edited property.
        /// </summary>
        public override void PropValueEdited(PropBag.APropSpec spec)
        {
            base.PropValueEdited(spec);
            Main.RefreshMapsIfNeededDelayed(this);
        }

        /// <summary>
        /// The clip plane is removed first, while tileData is still alive to supply it. The raster
        /// data is disposed and nulled under the viewer lock, and the drawable is released last.
        /// </summary>
        public override void RemoveLayerInternal()
        {
            if (UseAsClipPlane)
                tileData?.session.Prop.RenderOptions.RemoveClipPlane(tileData.clipPlane);
            base.RemoveLayerInternal();
            if (ProfileData != null)
            {
                Main.EnterLock();
                try
                {
                    ProfileData.Dispose();
                    ProfileData = null;
                }
                finally
                {
                    Main.ExitLock();
                }
            }
            MiscHelpers.Dispose(ref tileData);
        }

        public override bool RemoveLayerCanBeUndone
        {
            get { return false; }
        }

        public override bool CanDraw3D
        {
            get { return true; }
        }

        /// <summary>
        /// A change of selection only needs the selection phase redrawn, since the selection
        /// highlight is drawn separately from the background line.
        /// </summary>
        protected override MapRefresh OnLayerSelectionChanged()
        {
            return MapRefresh.Selection;
        }

        public override DGeometry GetInfoGeometry()
        {
            return TransformedShotPoints.Path;
        }

        /// <summary>
        /// Point queries reuse GetTopMostLayer, so at most this layer is added, together with its
        /// featureInfo, which GetTopMostLayer always sets to null.
        /// </summary>
        public override void GetLayers(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, DVector2 pos, LayerCollection layers)
        {
            var topMost = GetTopMostLayer(nodeStates, mapInfo, pos, out var featureInfo);
            if (topMost != null)
                layers.Add(topMost, featureInfo);
        }

        /// <summary>
        /// Area queries need the layer to be fully checked; GetMapExtent only needs it checked.
        /// </summary>
        public override void GetLayers(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Extent extent, bool includeBgLayers, LayerCollection layers)
        {
            if (nodeStates == null || nodeStates.IsFullyChecked(this))
            {
                if (TransformedShotPoints.Path.HitTest(extent))
                    layers.Add(this);
            }
        }

        public override BaseLayer GetTopMostLayer(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, DVector2 pos, out object featureInfo)
        {
            featureInfo = null;

            if (nodeStates == null || nodeStates.IsFullyChecked(this))
            {
                // The snap tolerance in pixels is turned into map units: for example, 5 pixels at
                // a cell size of 2.5 map units gives a hit distance of 12.5.
                double snapDist = Main.FeatureEditingSettings.SnapDistPixel * mapInfo.MinCellSize;
                if (TransformedShotPoints.Path.HitTest(pos, snapDist))
                    return this;
            }

            return null;
        }

        /// <summary>
        /// Exceptions are passed to OnDrawException instead of leaving this method.
        /// </summary>
        public override void DrawSelections(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
        {
            try
            {
                if (IsSelected && nodeStates.IsChecked(this))
                {
                    renderer.DrawGeometry(ProfilePath, mapInfo, Main.ViewingSettings.SelectedSymbology);
                }
            }
            catch (Exception ex)
            {
                OnDrawException(ex);
            }
        }

        public override void DrawBgGraphics(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
        {
            try
            {
                // The path is drawn only when the layer is checked and the map scale is within the
                // layer's scale range.
                if (nodeStates.IsChecked(this) && IsInScaleRange(mapInfo.MapScale))
                {
                    renderer.DrawGeometry(ProfilePath, mapInfo, Symbology);

                    if (Symbology.ShowLabel)
                    {
                        // One label with the layer name is drawn at each label point of the path,
                        // converted from map to pixel coordinates.
                        foreach (DVector2 pos in ProfilePath.LabelPoints)
                        {
                            renderer.DrawLabel(Name,
                                                mapInfo.MapToPixelX(pos.X), mapInfo.MapToPixelY(pos.Y),
                                                mapInfo, Symbology);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                OnDrawException(ex);
            }
        }

        public override void OnSpatRefChanged()
        {
            // Reprojection is tried only when the references differ and a transform exists;
            // otherwise the original shot points are used as they are.
            if (!SpatRefHelpers.IsEqualOrCannotTransform(Main.SpatialReference, ProfileData.ShotPoints.SpatialReference))
            {
                ICoordTransform tfo = SpatRefHelpers.GetReprojectionTransform(ProfileData.ShotPoints.SpatialReference, Main.SpatialReference);
                try
                {
                    TransformedShotPoints = ProfileData.ShotPoints.CreateTransformed(tfo);
                }
                catch
                {
                    // On failure a message is shown and the untransformed points are used, so the
                    // layer stays usable in its own coordinates.
                    Main.ShowMessage(string.Format(ResLibViewerStrings.The_layer___0___cannot_be_reprojected_to_current_spatial_reference_, Name), 5000);
                    TransformedShotPoints = ProfileData.ShotPoints;
                }
                // Reached on both paths, because the catch above does not rethrow.
                tfo.Dispose();
            }
            else
                TransformedShotPoints = ProfileData.ShotPoints;
            // The 3D bounding box depends on the current shot points, so it is recomputed after
            // they are replaced.
            tileData?.computeBoundingBox();
        }

        public override void UpdatePropertyVisibility()
        {
            // Visibility changes are batched between suspend and resume; the finally block makes
            // sure resume runs even if a property lookup throws.
            propbag.SuspendPropBagChanges();
            try
            {
                base.UpdatePropertyVisibility();
                SymbologyPropertyBagHelpers.UpdatePropertyVisibility(propbag, Symbology, symbPropType);
                propbag["FilePath"].Browsable = Main.AppConfig.IsExtensionEnabled("AddData");
                propbag["ColorRamp"].Browsable = UseColorTransfer;
                propbag["LocalRange"].Browsable = UseColorTransfer;
                propbag["ColTransPow"].Browsable = UseColorTransfer;
                propbag["StretchCM"].Browsable = UseColorTransfer;
                // Colour rasters hide UseColorTransfer; non-colour rasters hide TransparentColor,
                // matching the setter that accepts a key colour only for colour data.
                if (isColored)
                    propbag["UseColorTransfer"].Browsable = false;
                else
                    propbag["TransparentColor"].Browsable = false;
                propbag["InvertClip"].Browsable = useAsClipPlane;
            }
            finally
            {
                propbag.ResumePropBagChanges();
            }
        }

        #region Export Import Helpers

        public override long GetPackSize(PackAndGoLayerSettings packAndGoLayerSettings, UniqueList<string> packedFiles)
        {
            // The pack size is the base size plus the full raster byte size, since export copies
            // the whole raster.
            return base.GetPackSize(packAndGoLayerSettings, packedFiles) +
                    ProfileData.Raster.TotalSizeInBytes;
        }

        public override XmlNode ExportLayerToXml(LayerExportImportSettings exportSettings, XmlDocument XmlDoc, int ID)
        {
            // Without pack-and-go settings the current FilePath is written. With them, the raster
            // is first copied into the pack folder and the new path is written instead.
            XmlNode mainNode = base.ExportLayerToXml(exportSettings, XmlDoc, ID);
            string profilePath = FilePath;
            if (exportSettings is PackAndGoSettings packAndGoSettings)
            {
                string extension = packAndGoSettings.IsBinaryStorage ? ".raster" : ".tif";
                // Binary storage writes a ".raster" file in the pack folder root; otherwise a
                // ".tif" is written under a "Profiles" subfolder. The file name comes from the
                // cleaned layer name and is made unique by GetFreeFileName.
                profilePath = Path.Combine(packAndGoSettings.Folder, packAndGoSettings.GetFreeFileName(Path.Combine(packAndGoSettings.IsBinaryStorage ? "" : "Profiles", Path.GetFileNameWithoutExtension(FileHelpers.CleanFileName(Name)) + extension)));
                // The empty using block only makes sure the copied raster is disposed as soon as
                // the copy is created.
                using (DataRaster saveRaster = RasterCreator.CreateCopy(packAndGoSettings.ProcessInfo,
                                        ProfileData.Raster, profilePath, new RasterCreationOptions(packAndGoSettings.IsBinaryStorage ? "Deflate" : null, true)))
                {

                }
            }

            XmlHelper.exportAttribute(exportSettings, XmlDoc, mainNode, "File", exportSettings.GetRelativePath(profilePath));
            // The heights and shot points written here come from ProfileData, and the shot points
            // keep their own spatial reference rather than the transformed ones.
            XmlHelper.exportValue(exportSettings, mainNode.OwnerDocument, mainNode, "BaseHeight", ProfileData.BaseHeight);
            XmlHelper.exportValue(exportSettings, mainNode.OwnerDocument, mainNode, "Depth", ProfileData.Depth);
            if (ProfileData.ShotPoints.SpatialReference != null)
                XmlHelper.exportValue(exportSettings, mainNode.OwnerDocument, mainNode, "SpatRef", ProfileData.ShotPoints.SpatialReference.GetSpatRefWkt());

            XmlNode spNode = mainNode.OwnerDocument.CreateElement("ShotPoints");
            // Each shot point becomes one ShotPoint element with X, Y and Trace attributes, in
            // index order, which the import reads back in the same order.
            for (int i = 0; i < ProfileData.ShotPoints.ShotPointCount; i++)
            {
                ShotPoint sp = ProfileData.ShotPoints.GetShotPointByIdx(i);

                XmlNode node = mainNode.OwnerDocument.CreateElement("ShotPoint");

                XmlHelper.exportAttribute(exportSettings, mainNode.OwnerDocument, node, "X", sp.X);
                XmlHelper.exportAttribute(exportSettings, mainNode.OwnerDocument, node, "Y", sp.Y);
                XmlHelper.exportAttribute(exportSettings, mainNode.OwnerDocument, node, "Trace", sp.trace);

                spNode.AppendChild(node);
            }

            mainNode.AppendChild(spNode);

            return mainNode;
        }

        public static BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            // Missing values fall back to the defaults set here: "unnamed", heights of 0, and no
            // spatial reference when SpatRef is absent.
            string name = ResLibGoStrings.unnamed;
            XmlHelper.importAttribute(importSettings, xmlNode, "Name", ref name, errorLogger);

            string profilePath = null;
            if (XmlHelper.importAttribute(importSettings, xmlNode, "File", ref profilePath, errorLogger))
                profilePath = importSettings.GetAbsolutePath(profilePath);

            double baseHeight = 0;
            XmlHelper.importValue(importSettings, xmlNode, "BaseHeight", ref baseHeight, errorLogger);
            double depth = 0;
            XmlHelper.importValue(importSettings, xmlNode, "Depth", ref depth, errorLogger);

            ISpatRef spatRef = null;
            string spatRefWkt = null;
            if (XmlHelper.importOptionalValue(importSettings, xmlNode, "SpatRef", ref spatRefWkt, errorLogger))
                spatRef = SpatRefHelpers.CreateFromWkt(spatRefWkt);

            var shotpoints = new List<ShotPoint>();

            foreach (XmlNode node in xmlNode.SelectSingleNode("ShotPoints").SelectNodes("ShotPoint"))
            {
                // A shot point with missing attributes keeps trace 0 and position zero; the
                // problem is reported through errorLogger.
                int trace = 0;
                DVector2 pos = DVector2.Zero;
                XmlHelper.importAttribute(importSettings, node, "X", ref pos.X, errorLogger);
                XmlHelper.importAttribute(importSettings, node, "Y", ref pos.Y, errorLogger);
                XmlHelper.importAttribute(importSettings, node, "Trace", ref trace, errorLogger);

                var shotpoint = new ShotPoint(trace, pos);
                shotpoints.Add(shotpoint);
            }

            try
            {
                ProfileLayer profileLayer = null;

                try
                {
                    // The first attempt uses the path after confirmation with the flag false. Any
                    // failure, including a null layer, leads to a second confirmation with the
                    // flag true.
                    importSettings.Main.ConfirmImportedLayerConnection(importSettings, name, ref profilePath, false);
                    profileLayer = CreateProfileLayer(profilePath, baseHeight, depth, spatRef, shotpoints.ToArray(), importSettings.Main);
                    // A null result is turned into an exception so that it takes the same retry
                    // path as a load error.
                    if (profileLayer == null) throw new Exception();
                }
                catch
                {
                    string oldPath = profilePath;
                    importSettings.Main.ConfirmImportedLayerConnection(importSettings, name, ref profilePath, true);
                    // An empty path from the second confirmation ends the import with null and no
                    // error.
                    if (string.IsNullOrEmpty(profilePath))
                        return null;

                    // If the path did not change, retrying cannot help, so the original exception
                    // is rethrown and wrapped below.
                    if (profilePath == oldPath)
                        throw;

                    profileLayer = CreateProfileLayer(profilePath, baseHeight, depth, spatRef, shotpoints.ToArray(), importSettings.Main);
                }

                // Properties stored in the XML are applied only after the layer exists, so they
                // override the defaults set by the constructor.
                profileLayer.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);

                return profileLayer;
            }
            catch (Exception ex)
            {
                // Any failure is wrapped in a loading error that names the path, with the cause
                // kept as the inner exception.
                throw new Exception(string.Format(ResLibViewerStrings.Error_at_loading, profilePath), ex);
            }
        }

        #endregion Export Import Helpers

        public static ProfileLayer CreateProfileLayer(string filepath, double baseHeight, double depth, ISpatRef spatRef, ShotPoint[] shotPoints, MapViewerManager main)
        {
            return CreateProfileLayer(filepath, (string)null, baseHeight, depth, spatRef, shotPoints, main);
        }

        public static ProfileLayer CreateProfileLayer(string filepath, string name, double baseHeight, double depth, ISpatRef spatRef, ShotPoint[] shotPoints, MapViewerManager main)
        {
            DataRaster fullRaster = RasterCreator.OpenRasterFromFile(filepath, false);
            // Without a name, the file name without its extension becomes the layer name; for
            // example, "D:/data/L12.tif" gives "L12".
            if (name == null)
                name = Path.GetFileName(Path.GetFileNameWithoutExtension(filepath));
            return CreateProfileLayer(name, fullRaster, baseHeight, depth, spatRef, shotPoints, main);
        }

        /// <summary>
        /// The seismic data object is built under the viewer lock; the constructor takes the lock
        /// again while it initialises.
        /// </summary>
        public static ProfileLayer CreateProfileLayer(string name, DataRaster fullRaster, double baseHeight, double depth, ISpatRef spatRef, ShotPoint[] shotPoints, MapViewerManager main)
        {
            main.EnterLock();
            try
            {
                var dataRasterSeismic = new DataRasterSeismic(fullRaster, baseHeight, depth, spatRef, shotPoints);
                return CreateProfileLayer(dataRasterSeismic, main, name);
            }
            finally
            {
                main.ExitLock();
            }
        }

        public static ProfileLayer CreateProfileLayer(DataRasterSeismic dataRasterSeismic, MapViewerManager main, string name)
        {
            return new ProfileLayer(dataRasterSeismic, main, name);
        }

        /// <summary>
        /// Only the drawable is released here; the raster data is disposed in RemoveLayerInternal.
        /// </summary>
        protected override void disposeResources()
        {
            MiscHelpers.Dispose(ref tileData);
        }

        bool isIn3DExtent;
        public override bool IsIn3DExtent => isIn3DExtent;

        public override void View3DStarted(View3DSession session)
        {
            // The layer counts as inside the 3D extent when the session does not clip to the
            // loaded world extent or the path intersects that extent.
            isIn3DExtent = !session.Transform.ClipWithLoadedWorldExtent || ProfilePath.HitTest(session.Transform.LoadedWorldExtent);
            // A drawable is created only when none exists; the bounding box and clip plane are
            // computed before the plane is registered, so the session gets a ready plane.
            if (isIn3DExtent && tileData == null)
            {
                tileData = new SeismicDrawable(this, Main.View3dExtension.Session);
                tileData.computeBoundingBox();
                tileData.computeClipPlane();
                if (useAsClipPlane)
                    tileData.session.Prop.RenderOptions.AddClipPlane(tileData.clipPlane);
            }
            else if (!isIn3DExtent && tileData != null)
            {
                // Leaving the extent unregisters the clip plane before the drawable that owns it
                // is disposed, in the same order as RemoveLayerInternal.
                if (useAsClipPlane)
                    tileData.session.Prop.RenderOptions.RemoveClipPlane(tileData.clipPlane);
                MiscHelpers.Dispose(ref tileData);
            }
        }

        /// <summary>
        /// Without a drawable the base NoIntersection result is returned; a miss by the drawable
        /// returns null.
        /// </summary>
        public override BaseLayer Intersect(ViewSettings view, in DRay ray, IntersectMode isecMode, out IntersectInformation ii)
        {
            if (tileData == null)
                return NoIntersection(out ii);

            if (tileData.Intersect(view, in ray, isecMode, out ii))
                return this;
            else
                return null;
        }

        /// <summary>
        /// Falls back to an empty box while no drawable exists.
        /// </summary>
        public override DBoundingBox WorldBBox => tileData?.wbbox ?? DBoundingBox.Empty;

        /// <summary>
        /// AlwaysDrawTop keeps an unchecked layer in the 3D render pass.
        /// </summary>
        protected override bool isRendered(bool isChecked)
        {
            return isChecked || AlwaysDrawTop;
        }

        protected override void render(ViewSettings view, ID3D11DeviceContext context)
        {
            tileData?.Render(view, context);
        }

        #region IDXResourceContainer
        /// <summary>
        /// Whether the layer is fully checked in the session is passed down, so the drawable can
        /// rank its resources by visibility as well as distance.
        /// </summary>
        public void ComputePriorities(List<DXResourcePriority> resourcePriorities, in DVector3 eyePos, in BoundingFrustumEx frustum)
        {
            if (tileData != null)
            {
                bool fullyVisible = Main.View3dExtension.Session.LayerNodeStates.IsFullyChecked(this);
                tileData?.ComputePriorities(resourcePriorities, in eyePos, in frustum, fullyVisible);
            }
        }

        public void DisposeStreamedResources()
        {
            tileData?.DisposeStreamedResources();
        }

        /// <summary>
        /// The explicit interface member only forwards to the public method, so both entry points
        /// behave the same.
        /// </summary>
        void IDXResourceContainer.ComputePriorities(List<DXResourcePriority> resourcePriorities, in DVector3 origin, in BoundingFrustumEx frustum)
        {
            ComputePriorities(resourcePriorities, in origin, in frustum);
        }
        #endregion IDXResourceContainer
    }
}
