/*
 * Shows a single borehole as a map layer. In 2D it draws the borehole's point symbol with optional
 * labels and hit-tests clicks and extents against the bore line. OnSpatRefChanged keeps
 * TransformedBorepoint and TransformedBoreline in the map's spatial reference, and every drawing,
 * hit-testing and 3D step reads those two properties. In 3D, render lazily builds two GPU
 * resources when they are null. One is a triangle-strip vertex buffer with a left and right vertex
 * per kept sample; the other is a 1D data texture. Property setters, reprojection and
 * local-scaling changes dispose these resources, so the next frame rebuilds them from the current
 * settings. XML export and import store the data file path together with the position, status,
 * unit flag and optional spatial reference needed to rebuild the DataBorehole.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Numerics;
using System.Windows.Forms;
using System.Xml;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Misc;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.WinForms.UITypeEditors;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.UITypeEditors;
using QUARONEX.LibViewer.View3D;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.CoordTransformation;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Mathematics;
using SharpGen.Runtime;
using Vortice.Direct3D;
using Vortice.Direct3D11;
using Vortice.Mathematics;
using Color = System.Drawing.Color;
using Matrix4x4 = System.Numerics.Matrix4x4;

namespace QUARONEX.LibViewer.Layer
{
    /// <summary>
    /// Represents a layer of borehole data
    /// </summary>
    public partial class BoreholeLayer : DataLayer, IRenderItem
    {
        public const string DEFAULT_COLORRAMP = "rainbow";

        private bool isTransZero;

        #region Public Members

        public override decimal SortIndex
        {
            get { return 2.5M; }
        }

        public readonly Symbology Symbology;
        public readonly SymbologyPropertyType symbPropType = SymbologyPropertyType.DynamicPoint;

        /// <summary>
        /// Gets the borehole data object.
        /// </summary>
        public DataBorehole BoreholeData { get; }

        /// <summary>
        /// Gets the transformed borepoint.
        /// </summary>
        /// <value>
        /// The transformed borepoint.
        /// </value>
        public DPoint TransformedBorepoint { get; private set; }

        /// <summary>
        /// Gets the transformed boreline.
        /// </summary>
        /// <value>
        /// The transformed boreline.
        /// </value>
        public DLine TransformedBoreline { get; private set; }

        #endregion

        #region Overrides

        public override string DataSource { get; }

        public override bool RemoveLayerCanBeUndone
        {
            get { return false; }
        }

        public override bool CanDraw3D
        {
            get { return true; }
        }

        /// <summary>
        /// Only the selection overlay depends on IsSelected, so a selection change asks for just
        /// that phase to be redrawn, not the background.
        /// </summary>
        protected override MapRefresh OnLayerSelectionChanged()
        {
            return MapRefresh.Selection;
        }

        public override MapRefresh UsedDrawPhases
        {
            get { return MapRefresh.Background | MapRefresh.Selection; }
        }

        public override void DrawSelections(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
        {
            try
            {
                // The overlay appears only for a selected layer that is also checked, drawn over
                // the normal symbol with the shared selection symbology.
                if (IsSelected && nodeStates.IsChecked(this))
                {
                    renderer.DrawGeometry(TransformedBorepoint, mapInfo, Main.ViewingSettings.SelectedSymbology);
                }
            }
            catch (Exception x)
            {
                OnDrawException(x);
            }
        }

        /// <summary>
        /// Draws the background graphics.
        /// </summary>
        /// <param name="nodeStates">The is checked.</param>
        /// <param name="mapInfo">The map information.</param>
        /// <param name="renderer">The renderer.</param>
        public override void DrawBgGraphics(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
        {
            try
            {
                // The layer draws only while checked and within its scale range; otherwise nothing
                // is drawn and the labels are skipped too.
                if (nodeStates.IsChecked(this) && IsInScaleRange(mapInfo.MapScale))
                {
                    renderer.DrawGeometry(TransformedBorepoint, mapInfo, Symbology);
                    if (Symbology.ShowLabel)
                    {
                        // Label points are in map coordinates and are converted to pixels per axis
                        // before the layer name is drawn at each one.
                        foreach (DVector2 labelPt in TransformedBorepoint.LabelPoints )
                        {
                        renderer.DrawLabel(Name, mapInfo.MapToPixelX(labelPt.X), mapInfo.MapToPixelY(labelPt.Y), mapInfo, Symbology);
                    }
                    }
                }
            }
            catch (Exception x)
            {
                OnDrawException(x);
            }
        }

        public override DGeometry GetInfoGeometry()
        {
            return TransformedBorepoint;
        }

        public override void GetLayers(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, DVector2 pos, LayerCollection layers)
        {
            object featureInfo;
            var layer = GetTopMostLayer(nodeStates, mapInfo, pos, out featureInfo);
            if (layer != null)
            {
                layers.Add(layer, featureInfo);
            }
        }

        public override void GetLayers(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Extent extent, bool includeBgLayers, LayerCollection layers)
        {
            // A null state provider means no check filtering, so the layer is tested whatever its
            // tree state.
            if (nodeStates==null || nodeStates.IsFullyChecked(this))
            {
                if (TransformedBoreline.HitTest(extent))
                {
                    layers.Add(this);
                }
            }
        }

        public override BaseLayer GetTopMostLayer(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, DVector2 pos, out object featureInfo)
        {
            featureInfo = null;
            if (nodeStates == null || nodeStates.IsFullyChecked(this))
            {
                // The snap tolerance is configured in pixels and converted to map units through
                // the current cell size, e.g. a snap distance of 5 px with MinCellSize 2 gives a
                // 10-unit hit radius around the bore line.
                double maxDist = Main.FeatureEditingSettings.SnapDistPixel * mapInfo.MinCellSize;
                if (TransformedBoreline.HitTest(pos, maxDist))
                {
                    return this;
                }
            }
            return null;
        }

        public override void OnSpatRefChanged()
        {
            // Reprojection runs only when the two references differ and a transform between them
            // exists; in every other case the untransformed geometry is used as is.
            if (!SpatRefHelpers.IsEqualOrCannotTransform(Main.SpatialReference, BoreholeData.SpatialReference))
            {
                using (var transform = SpatRefHelpers.GetReprojectionTransform(BoreholeData.SpatialReference, Main.SpatialReference))
                {
                    try
                    {
                        // Both the point and the line are rebuilt from the original data with the
                        // same transform, so they always stay in one spatial reference.
                        TransformedBorepoint = BoreholeData.Borepoint.CreateTransformedPoint(transform);
                        TransformedBoreline = BoreholeData.Boreline.CreateTransformedLine(transform);
                    }
                    catch
                    {
                        // If either transform throws, the user gets a message and both geometries
                        // fall back to the untransformed data, so the layer still draws in its own
                        // coordinates.
                        Main.ShowMessage(string.Format(ResLibViewerStrings.The_layer___0___cannot_be_reprojected_to_current_spatial_reference_, Name), 5000);
                        TransformedBorepoint = BoreholeData.Borepoint;
                        TransformedBoreline = BoreholeData.Boreline;
                    }
                }
            }
            else
            {
                TransformedBorepoint = BoreholeData.Borepoint;
                TransformedBoreline = BoreholeData.Boreline;
            }
            // The 3D mesh positions come from TransformedBoreline, so the vertex buffer is dropped
            // and render rebuilds it on the next frame.
            disposeVertexBuffer();
        }

        public override Extent GetMapExtent(ILayerCheckStateProvider nodeStates)
        {
            // An unchecked layer contributes an empty extent, so it does not widen a
            // zoom-to-extent.
            return nodeStates == null || nodeStates.IsChecked(this) ? TransformedBoreline.Extent : Extent.Empty;
        }

        public override XmlNode ExportLayerToXml(LayerExportImportSettings exportSettings, XmlDocument XmlDoc, int ID)
        {
            XmlNode node = base.ExportLayerToXml(exportSettings, XmlDoc, ID);
            // For pack-and-go the data file is copied into the package's Boreholes folder and the
            // packed path is stored; any other export stores the path relative to the export
            // location.
            if (exportSettings is PackAndGoSettings packSettings)
            {
                string packedFile = packSettings.PackFile(DataSource, "Boreholes", null);
                XmlHelper.exportAttribute(exportSettings, XmlDoc, node, "File", packedFile);
            }
            else
            {
                XmlHelper.exportAttribute(exportSettings, XmlDoc, node, "File", exportSettings.GetRelativePath(DataSource, true));
            }
            XmlHelper.exportDVec3(exportSettings, node.OwnerDocument, node, "Position", BoreholeData.Borepoint.Vec3);
            XmlHelper.exportValue(exportSettings, node.OwnerDocument, node, "Status", BoreholeData.Status);
            XmlHelper.exportValue(exportSettings, node.OwnerDocument, node, "IsInFeet", BoreholeData.IsInFeet);
            // The spatial reference is written as WKT only when one exists, which matches the
            // optional read on import.
            if (BoreholeData.SpatialReference != null)
            {
                XmlHelper.exportValue(exportSettings, node.OwnerDocument, node, "SpatRef", BoreholeData.SpatialReference.GetSpatRefWkt());
            }
            return node;
        }

        public override long GetPackSize(PackAndGoLayerSettings packAndGoLayerSettings, UniqueList<string> packedFiles)
        {
            long size = base.GetPackSize(packAndGoLayerSettings, packedFiles);
            // The shared packedFiles list makes a data file count once even when several layers
            // use it; a missing or empty path adds nothing to the base size.
            if (!string.IsNullOrEmpty(DataSource) && !packedFiles.Contains(DataSource))
            {
                packedFiles.Add(DataSource);
                size += FS.GetFileSizeSafe(DataSource);
            }
            return size;
        }

        public static BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            string name = ResLibGoStrings.unnamed;
            XmlHelper.importAttribute(importSettings, xmlNode, "Name", ref name, errorLogger);
            string filePath = null;
            // A relative File attribute is resolved to an absolute path before any connection
            // attempt.
            if (XmlHelper.importAttribute(importSettings, xmlNode, "File", ref filePath, errorLogger))
            {
                filePath = importSettings.GetAbsolutePath(filePath, true);
            }
            DVector3 position = XmlHelper.importDVec3(importSettings, xmlNode, "Position", errorLogger);
            string status = "";
            XmlHelper.importValue(importSettings, xmlNode, "Status", ref status, errorLogger);
            bool isInFeet = false;
            XmlHelper.importValue(importSettings, xmlNode, "IsInFeet", ref isInFeet, errorLogger);
            ISpatRef spatRef = null;
            string wkt = null;
            // SpatRef is optional, so spatRef stays null for layers exported without one.
            if (XmlHelper.importOptionalValue(importSettings, xmlNode, "SpatRef", ref wkt, errorLogger))
            {
                spatRef = SpatRefHelpers.CreateFromWkt(wkt, true);
            }
            try
            {
                BoreholeLayer layer = null;
                try
                {
                    // The first attempt passes false and the second passes true to
                    // ConfirmImportedLayerConnection. A null layer is turned into an exception so
                    // that it also goes down the second path.
                    importSettings.Main.ConfirmImportedLayerConnection(importSettings, name, ref filePath, false);
                    layer = CreateBoreholeLayer(new DataBorehole(filePath, status, isInFeet, position, spatRef), importSettings.Main, name);
                    if (layer == null)
                    {
                        throw new Exception();
                    }
                }
                catch
                {
                    string oldFilePath = filePath;
                    // After the first attempt fails, ConfirmImportedLayerConnection may change
                    // filePath, and three outcomes follow. An empty path ends the import with
                    // null. An unchanged path rethrows the original error instead of retrying the
                    // same file. A new path gets one more attempt.
                    importSettings.Main.ConfirmImportedLayerConnection(importSettings, name, ref filePath, true);
                    if (string.IsNullOrEmpty(filePath))
                    {
                        return null;
                    }
                    if (filePath == oldFilePath)
                    {
                        throw;
                    }
                    layer = CreateBoreholeLayer(new DataBorehole(filePath, status, isInFeet, position, spatRef), importSettings.Main, name);
                }
                // Shared layer properties such as the 3D symbology are applied only after the data
                // has loaded, so they override the constructor defaults.
                layer.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
                return layer;
            }
            catch (Exception ex)
            {
                // Every failure, including the rethrown first attempt, reaches the caller wrapped
                // in a message naming the file path.
                throw new Exception(string.Format(ResLibViewerStrings.Error_at_loading, filePath), ex);
            }
        }

        #endregion

        #region Constructors

        private BoreholeLayer(DataBorehole boreholeData, MapViewerManager main, string name)
            : base(main, name, true)
        {
            // The whole property-bag setup runs under the manager's lock; ExitLock in finally
            // releases it even if the data or property setup throws.
            main.EnterLock();
            try
            {
                BoreholeData = boreholeData;
                // Until OnSpatRefChanged runs, the transformed geometry is simply the borehole's
                // own point and line.
                TransformedBorepoint = BoreholeData.Borepoint;
                TransformedBoreline = BoreholeData.Boreline;
                DataSource = BoreholeData.FilePath;

                // The 2D point symbol gets a random colour, which is later reused as the default
                // 3D top colour.
                Symbology = Symbology.GetDefaultPointSymbology(null, ColorHelpers.getRandomColor(), 11);
                SymbologyPropertyBagHelpers.InitSymbologyPropertyBag(propbag, this, Symbology, symbPropType, main.SymbolLists);

                propbag.addProperties(this, "General", new Attribute[]{new PropGridAttribute()}, false, false);

                var mapAttr = new MapViewerManagerAttribute(main); // to avoid error : The property 'Texture' cannot be found on the type 'BoreholeColumns'
                // The three column properties carry the manager so ColumnListConverter can read it
                // back from the property descriptor and list the selectable columns.
                propbag["Texture"].setAttribute(mapAttr);
                propbag["LeftBorder"].setAttribute(mapAttr);
                propbag["RightBorder"].setAttribute(mapAttr);


                // Seeding topColor from the point symbol makes the 3D top marker start in the same
                // colour as the 2D symbol.
                topColor = ColorConversions.ToColor3(Symbology.PointSymbol.GetMainColor());
                // All three column settings default to the first data column, so a new layer
                // renders without the user picking columns.
                setDefaultColumns();

                propbag.Localize(BaseLayer.LocalizedLayerProperties); // after all changes in classes that are derived from this class
            }
            finally
            {
                main.ExitLock();
            }

            // Visibility and the icon are set after the lock is released, once the property bag is
            // complete.
            UpdatePropertyVisibility();
            setLayerIcon();
        }

        public static BoreholeLayer CreateBoreholeLayer(DataBorehole boreholeData, MapViewerManager main, string name)
        {
            return new BoreholeLayer(boreholeData, main, name);
        }


        #endregion

        #region Context Menu

        /// <summary>
        /// Returns a layer contextmenu
        /// </summary>
        /// <param name="mapControl"></param>
        /// <returns></returns>
        protected override LargeIconContextMenuStrip createContextMenu(IMapControl mapControl)
        {
            LargeIconContextMenuStrip cmStrip = base.createContextMenu(mapControl);

            cmStrip.Items.Add(new ToolStripSeparator());
            cmStrip.Items.Add(ResLibViewerStrings.Save_Layer_File, null, OnExportLayerFile);
            cmStrip.Items.Add(new ToolStripSeparator());
            cmStrip.Items.Add(ResLibViewerStrings.Properties, ResLibViewerImages.layer_settings, OnLayerProperties);
            return cmStrip;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Every edited property schedules a delayed map refresh; the 3D resources are handled by
        /// the individual setters.
        /// </summary>
        public override void PropValueEdited(PropBag.APropSpec spec)
        {
            base.PropValueEdited(spec);
            Main.RefreshMapsIfNeededDelayed(this);
        }

        public override void UpdatePropertyVisibility()
        {
            // Suspending change notifications batches the visibility updates below into one
            // property-bag change; finally resumes them even on failure.
            propbag.SuspendPropBagChanges();
            try
            {
                base.UpdatePropertyVisibility();

                SymbologyPropertyBagHelpers.UpdatePropertyVisibility(propbag, Symbology, symbPropType);
                // The file path is shown in the grid only when the AddData extension is enabled.
                propbag["FilePath"].Browsable = Main.AppConfig.IsExtensionEnabled("AddData");
            }
            finally
            {
                propbag.ResumePropBagChanges();
            }
        }

        private void setLayerIcon()
        {
            NodeIcon = new ImageIconDrawer(ResLibViewerImages.Borehole_Layer, Symbology.GetDefaultIconSize());
        }

        /// <summary>
        /// Gets the file path.
        /// </summary>
        /// <value>The file path.</value>
        [PropGrid]
        [NotCombineable]
        [Category("Source")]
        [Editor(typeof(TextTypeEditor), typeof(UITypeEditor))]
        public override string FilePath
        {
            get
            {
                return DataSource;
            }
        }

        /// <summary>
        /// Any transparency above zero routes the layer through the transparent-object pass and
        /// enables alpha blending in both draws.
        /// </summary>
        public bool IsTransparent => transparency3D > 0;

        /// <summary>
        /// Gets the type of state.
        /// </summary>
        /// <value>The type of state.</value>
        [PropGrid]
        [Category("Source")]
        public string Status
        {
            get
            {
                return BoreholeData.Status;
            }
        }

        /// <summary>
        /// Gets the depths.
        /// </summary>
        /// <value>The depths.</value>
        [PropGrid]
        [Category("Source")]
        public float Depth
        {
            get
            {
                return BoreholeData.Depth;
            }
        }

        #region 3dSymbology

        [Category("Symbology3D")]
        [PropGrid]
        public bool GlobalMinMax
        {
            get { return globalMinMax; }
            // Both 3D resources are scaled with the chosen min/max, so switching between global
            // and per-borehole ranges discards the texture and the vertex buffer.
            set
            {
                globalMinMax = value;
                if (dataTexture != null)
                {
                    dataTexture.Dispose();
                    dataTexture = null;
                }

                disposeVertexBuffer();
            }
        }


        /// <summary>
        /// The column used for texture
        /// </summary>
        [Category("Symbology3D")]
        [PropGrid]
        [TypeConverter(typeof(ColumnListConverter))]
        public string Texture
        {
            get
            {
                return texture;
            }
            set
            {
                // A new texture column only invalidates the data texture; the mesh is built from
                // the border columns and stays valid.
                texture = value;
                if (dataTexture != null)
                {
                    dataTexture.Dispose();
                    dataTexture = null;
                }
            }
        }
        /// <summary>
        /// The column used for Left border
        /// </summary>
        [Category("Symbology3D")]
        [PropGrid]
        [TypeConverter(typeof(ColumnListConverter))]
        public string LeftBorder
        {
            get
            {
                return leftBorder;
            }
            set
            {
                // The border column sets the per-sample left width stored in the vertices, so the
                // vertex buffer must be rebuilt.
                leftBorder = value;
                disposeVertexBuffer();
            }
        }
        /// <summary>
        /// The column used for Right border
        /// </summary>
        [Category("Symbology3D")]
        [PropGrid]
        [TypeConverter(typeof(ColumnListConverter))]
        public string RightBorder
        {
            get
            {
                return rightBorder;
            }
            set
            {

                rightBorder = value;
                disposeVertexBuffer();
            }
        }

        [Category("Symbology3D")]
        [PropGrid]
        public bool AlwaysDrawTop
        {
            get => alwaysDrawTop;
            set
            {
                // Only a real change has an effect; turning the top off requests a 3D render,
                // while turning it on makes no request here.
                if (alwaysDrawTop != value)
                {
                    alwaysDrawTop = value;
                    if (!value)
                    {
                        Main.View3dExtension?.Session?.Viewer.RequestRender();
                    }
                }
            }
        }
        [Category("Symbology3D")]
        [PropGrid]
        [Editor(typeof(ColorPickerEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(ColorPickerConverter))]
        public Color TopColor { get => ColorConversions.ToColor(topColor); set => topColor = ColorConversions.ToColor3(value); }

        // overrides the one on the base class
        [PropGrid]
        [NumberEditorInfo(0.0, 100.0)]
        [Category("Symbology3D")]
        public new float Transparency3D { get => transparency3D * 100f; set => transparency3D = MiscHelpers.Clamp(value, 0f, 100f) / 100f; }

        [Category("Symbology3D")]
        [PropGrid]
        [NumberEditorInfo(1.0, 1000.0, 3)]
        public float Radius { get; set; } = 20;
        [Category("Symbology3D")]
        [PropGrid]
        [NumberEditorInfo(0.0, 1.0, 3)]
        public float MinRadius { get; set; }  = 0.2f;

        [Category("Symbology3D")]
        [PropGrid]
        [NumberEditorInfo(1.0, 1000.0, 2)]
        public float TopHeight { get; set; } = 50;
        [Category("Symbology3D")]
        [PropGrid]
        [Editor(typeof(ColorRampGridEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(ColorRampStringConverter))]
        public string ColorRamp { get; set; } = ColorRampManager.Default.CheckColorRampName(DEFAULT_COLORRAMP);
        [Category("Symbology3D")]
        [PropGrid]
        [NumberEditorInfo(0.0, 10.0)]
        public float ColTransPow { get; set; } = 1;
        [Category("Symbology3D")]
        [PropGrid]
        [NumberEditorInfo(0.0, 10.0)]
        public float StretchCM { get; set; } = 1;
        [Category("Symbology3D")]
        [PropGrid]
        [NumberEditorInfo(0.0, 10.0)]
        public float LeftTransPow { get; set; } = 1;
        [Category("Symbology3D")]
        [PropGrid]
        [NumberEditorInfo(0.0, 10.0)]
        public float RightTransPow { get; set; } = 1;

        #endregion

        public override DBoundingBox WorldBBox
        {
            get { return computeBoundingBox(true); }
        }

        /// <summary>
        /// Dictionary enumeration order decides which key counts as first; without data the column
        /// fields are left unchanged.
        /// </summary>
        private void setDefaultColumns()
        {
            if (BoreholeData.Data != null)
            {
                using (var e = BoreholeData.Data.Keys.GetEnumerator())
                {
                    if (e.MoveNext())
                    {
                        var key = e.Current;
                        texture = key;
                        leftBorder = key;
                        rightBorder = key;

                        // The grid is notified because the fields were set directly, bypassing the
                        // property setters.
                        propbag?.OnPropBagChanged();
                    }
                }
            }

        }

        #endregion

        #region IDisposable Members

        protected override void disposeResources()
        {
            // Both GPU resources created by render are released here; the next render after
            // disposal would rebuild them.
            disposeVertexBuffer();

            MiscHelpers.Dispose(ref dataTexture);
        }

        #endregion

        /// <summary>
        /// Positive, so createMesh always runs the collinear-sample reduction; at zero every sample
        /// would be kept.
        /// </summary>
        private const float TOLERANCE = 0.001f;

        bool globalMinMax;

        string texture, leftBorder, rightBorder;
        bool alwaysDrawTop;
        Color3 topColor;
        float transparency3D;

        /// <summary>
        /// One material instance is reused for every draw; RenderItem overwrites its albedo and
        /// opacity before each use.
        /// </summary>
        MaterialShaderData material = new MaterialShaderData(Color3Ex.White3);

        ShaderResourceView<ID3D11Texture1D> dataTexture;

        /// <summary>
        /// vb and the field verts hold the reduced vertex list built by createMesh; triangleCnt is
        /// set from its length.
        /// </summary>
        VertexBuffer<VertexBorehole> vb;
        int triangleCnt;
        VertexBorehole[] verts;

        private void disposeVertexBuffer()
        {
            MiscHelpers.Dispose(ref vb);
        }
        /// <summary>
        /// Returns the raw column values plus the offset and span used to scale them to 0..1.
        /// GlobalMinMax takes the span from BoreholeColumns for the named column instead of from
        /// this borehole's own data. For example, own values 10..30 give min 10 and range 20.
        /// </summary>
        private float[] getBorderData(string column, out float min, out float range)
        {
            var data2 = BoreholeData.Data[column];
            if (globalMinMax)
            {
                BoreholeColumns.getMinMax(column, out min, out var max);
                range = max - min;
            }
            else
            {
                min = data2.min;
                range = data2.max - min;
            }

            return data2.data;
        }

        /// <summary>
        /// Builds the borehole column as pairs of vertices. Each sample yields a left and a right
        /// vertex at the same position with the scaled left and right border values. The pairs are
        /// then thinned where neighbouring samples add nothing, and the result is uploaded as a
        /// triangle strip.
        /// </summary>
        private void createMesh()
        {
            View3DSession session = Main.View3dExtension.Session;
            int cnt = BoreholeData.SampleCnt;
            float leftMin;
            float leftRange;
            var leftData = getBorderData(leftBorder, out leftMin, out leftRange);
            float rightMin;
            float rightRange;
            var rightData = getBorderData(rightBorder, out rightMin, out rightRange);
            Vector3 pos;
            var r = Radius;
            float l = Radius;
            float depth;
            // This local array holds every sample; the field this.verts receives only the kept
            // ones.
            var verts = new VertexBorehole[2 * cnt];

            var borePoint = TransformedBorepoint.Vec3;
            for (int i = 0; i < cnt; i++)
            {
                // Sample positions are stored relative to the bore point in local coordinates,
                // matching the world matrix set from the bore point in RenderItem.
                pos = session.Transform.getLocalFromWorld(borePoint, TransformedBoreline.getV3(i));

                if (leftData[i] != DataBorehole.DEFAULT_NO_DATA_VAL)
                {
                    // Border values are scaled to 0..1 and no-data samples get 0, e.g. a value of
                    // 25 with min 10 and range 20 gives 0.75.
                    r = (leftData[i] - leftMin) / leftRange;
                }
                else
                {
                    r = 0;
                }


                // The same column yields the same array from getBorderData, so a reference check
                // reuses the left value without scaling it again.
                if (rightData == leftData) l = r;
                else if (rightData[i] != DataBorehole.DEFAULT_NO_DATA_VAL)
                {
                    l = (rightData[i] - rightMin) / rightRange;
                }
                else
                {
                    l = 0;
                }
                // Depth is the sample's relative centre along the bore, e.g. with 4 samples 0.125,
                // 0.375, 0.625 and 0.875.
                depth = (i + 0.5f) / cnt;

                verts[2 * i] = new VertexBorehole(pos, depth, 0, r);
                verts[2 * i + 1] = new VertexBorehole(pos, depth, 1, l);
            }

            if (TOLERANCE > 0f)
            {
                // rVerts collects the sample indices to keep; the first sample is always kept.
                var rVerts = new List<int>();
                int no = 0;
                rVerts.Add(no);

                // Each interior sample is compared with the last kept sample and the next one. It
                // is dropped only if all three tests find them in line: the positions, then the
                // left/right values plotted against Z, then Normal.Z raised to LeftTransPow. For
                // example, a straight vertical bore with constant values keeps only the first and
                // last samples.
                for (int i = 1; i < cnt - 1; i++)
                {
                    var d1 = verts[2 * no].Position;
                    var d2 = verts[2 * i].Position;
                    var d3 = verts[2 * (i + 1)].Position;
                    bool inline = AreInLine(d1, d2, d3, TOLERANCE);

                    if (inline)
                    {
                        // In this second test Normal.X of the left and right vertex take the place
                        // of X and Y, so a change in border value keeps the sample even on a
                        // straight bore.
                        d1 = new Vector3(verts[2 * no].Normal.X, verts[2 * no + 1].Normal.X, d1.Z);
                        d2 = new Vector3(verts[2 * i].Normal.X, verts[2 * i + 1].Normal.X, d2.Z);
                        d3 = new Vector3(verts[2 * (i + 1)].Normal.X, verts[2 * (i + 1) + 1].Normal.X, d3.Z);
                        inline = AreInLine(d1, d2, d3, TOLERANCE);
                    }


                    if (inline)
                    {
                        d1 = new Vector3((float)System.Math.Pow(verts[2 * no].Normal.Z, LeftTransPow),
                            (float)System.Math.Pow(verts[2 * no + 1].Normal.Z, LeftTransPow), d1.Z);
                        d2 = new Vector3((float)System.Math.Pow(verts[2 * i].Normal.Z, LeftTransPow),
                            (float)System.Math.Pow(verts[2 * i + 1].Normal.Z, LeftTransPow), d2.Z);
                        d3 = new Vector3((float)System.Math.Pow(verts[2 * (i + 1)].Normal.Z, LeftTransPow),
                            (float)System.Math.Pow(verts[2 * (i + 1) + 1].Normal.Z, LeftTransPow), d3.Z);
                        inline = AreInLine(d1, d2, d3, TOLERANCE);
                    }

                    // A kept sample becomes the new reference point, so long runs are compared
                    // against where the run started, not just against the previous sample.
                    if (!inline)
                    {
                        no = i;
                        rVerts.Add(no);
                    }

                }
                // The last sample is always kept so the strip reaches the bottom of the bore.
                rVerts.Add(cnt - 1);

                int Nbr = rVerts.Count;
                this.verts = new VertexBorehole[2 * Nbr];

                for (int i = 0; i < Nbr; i++)
                {
                    this.verts[2 * i] = verts[2 * rVerts[i]];
                    // Left and right vertices stay adjacent in the order left, right, which the
                    // triangle strip needs to span the column.
                    this.verts[2 * i + 1] = verts[2 * rVerts[i] + 1];
                }
            }
            else
            {
                this.verts = verts;
            }
            // A triangle strip with n vertices has n - 2 triangles, e.g. 3 kept samples give 6
            // vertices and 4 triangles.
            triangleCnt = this.verts.Length - 2;

            vb = VertexBuffer.New(session.D3dDevice, this.verts);

        }
        /// <summary>
        /// The box of the bore line widened by Radius on each side; with includeTop it also holds
        /// the top marker TopHeight above the bore point.
        /// </summary>
        private DBoundingBox computeBoundingBox(bool includeTop)
        {
            DBoundingBox box = TransformedBoreline.GetBoundingBox();
            box.Min.X -= Radius;
            box.Min.Y -= Radius;
            box.Max.X += Radius;
            box.Max.Y += Radius;
            if (includeTop)
            {
                // The top marker stands above the bore point, so the box is raised only if the
                // marker is higher than the bore line's own top.
                box.Max.Z = Math.Max(box.Max.Z, TransformedBorepoint.Vec3.Z + TopHeight);
            }
            return box;
        }

        /// <summary>
        /// The 1D texture the borehole shader colours the column with: the values of the texture
        /// column scaled to 0..1 over its (global or own) range, no data as -1.
        /// </summary>
        private void createDataTexture()
        {
            MiscHelpers.Dispose(ref dataTexture);
            // Without a valid texture column the texture stays null and render calls this again on
            // the next frame.
            if (string.IsNullOrEmpty(texture) || BoreholeData.Data == null || !BoreholeData.Data.ContainsKey(texture))
                return;

            var values = getBorderData(texture, out float min, out float range);
            var scaled = new float[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                // No-data becomes -1 so it lies outside the 0..1 range, and a zero range maps
                // every value to 0 instead of dividing by zero, e.g. min 10, range 20 turns 15
                // into 0.25.
                scaled[i] = values[i] == DataBorehole.DEFAULT_NO_DATA_VAL ? -1f : range > 0 ? (values[i] - min) / range : 0f;
            }
            View3DSession session = Main.View3dExtension.Session;
            dataTexture = TextureHelpers.createTexture1D(session.D3dDevice, scaled, scaled.Length, Vortice.DXGI.Format.R32_Float,
                QUARONEX.LibGo.Data.DirectXTex.TextureOptions.Simple, out _);
        }

        /// <summary>
        /// Offsets a vertex sideways along the view's right vector: left vertices (Normal.Y below
        /// 0.5) move to the left and the others to the right. The factor is (1 - MinRadius) *
        /// Normal.Z^pow + MinRadius, e.g. MinRadius 0.2, Normal.Z 0.5, pow 1 gives 0.6.
        /// </summary>
        private Vector3 getVec(VertexBorehole vert, Vector3 vRight)
        {
            var pos = vert.Position;
            var depth = vert.Normal.Z;
            if (vert.Normal.Y < 0.5f)
            {
                pos -= ((1f - MinRadius) * (float)System.Math.Pow(depth, LeftTransPow) + MinRadius) * vRight;
            }
            else
            {
                pos += ((1f - MinRadius) * (float)System.Math.Pow(depth, RightTransPow) + MinRadius) * vRight;
            }
            return pos;
        }

        public override bool IsIn3DExtent => isIn3DExtent;

        bool isIn3DExtent;

        public override void View3DStarted(View3DSession session)
        {
            // With clipping off every borehole counts as inside; otherwise the bore line must
            // touch the loaded world extent.
            isIn3DExtent = !session.Transform.ClipWithLoadedWorldExtent || TransformedBoreline.HitTest(session.Transform.LoadedWorldExtent);
        }

        bool isChecked;

        protected override void render(ViewSettings view, ID3D11DeviceContext context)
        {
            // Borehole geometry casts no shadows, so the shadow-map pass draws nothing.
            if (view.vpType == VPType.vpShadowMap) return;

            // The check state is cached in a field because RenderItem may run later from the
            // transparent-object pass and needs the same value.
            isChecked = Main.View3dExtension.Session.LayerNodeStates.IsChecked(this);
            if (isChecked)
            {
                // GPU resources are built lazily and only for checked layers; an unchecked layer
                // with AlwaysDrawTop draws just the top cylinder, which needs neither resource.
                if (vb == null)
                    createMesh();
                if (dataTexture == null)
                    createDataTexture();
            }

            // The culling box includes the top marker, so a borehole whose top is in view is not
            // culled even if its column is not.
            var box = view.Transform.getLocalFromWorld(view.vOrigin, WorldBBox);
            if (!Collision.FrustumIntersectsBox(view.Frustum, box))
                return;

            if (IsTransparent)
            {
                var center = view.Transform.getLocalFromWorld(view.vOrigin, WorldBBox.getCenter());

                // Transparent layers are queued with their local centre and drawn through
                // RenderItem from that queue instead of immediately.
                view.AddTransparentObject(this, center, view.EffectMode);
            }
            else
            {
                RenderItem(view, context, view.EffectMode);
            }
        }

        public void RenderItem(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode)
        {
            var vRight = view.vRight;
            var shared = view.Content.SharedShaderParameters;

            // All geometry is placed relative to the bore point, so the world matrix moves the
            // local sample positions and the top cylinder to the borehole.
            shared.SetWorldMatrix(context, view.Transform.getLocalFromWorld(view.vOrigin, TransformedBorepoint.Vec3));

            if (AlwaysDrawTop || isChecked)
            {
                if (IsSelected)
                {
                    material.AlbedoFactor = view.RenderOptions.SelectedColor;
                }
                else
                {
                    material.AlbedoFactor = topColor;
                }

                material.OpacityFactor = 1 - transparency3D;
                shared.Material.SetValue(context, material);

                var params2 = default(BoreholeTopShaderData);
                // The top height follows the vertical exaggeration so the marker keeps its
                // proportions in an exaggerated scene.
                float topHeight = TopHeight * view.Transform.Exaggeration;
                Vector3 vTop = new Vector3(0, 0, topHeight);
                Vector4 topPos = new Vector4(vTop.X, vTop.Y, vTop.Z, 0);

                float length;
                // A checked layer draws the top at half the marker height; an unchecked one with
                // AlwaysDrawTop uses the full height.
                if (isChecked)
                {
                    length = 0.5f * topHeight;
                }
                else
                {
                    length = topHeight;
                }

                params2.Radius = Radius;
                params2.topPosition = topPos;
                params2.topDepth = length;
                var eff0 = view.Content.EffectBoreholeTop;
                eff0.Data.SetValue(context, params2);
                // The top is drawn one-sided and without shadow or viewshed effects; alpha
                // blending is added only while transparency is set.
                eff0.SetShaders(context, PrimitiveTopology.TriangleList,
                    effectMode.AsOneSided().NoShadowOrViewshed().AddAlphaBlending(IsTransparent));
                view.Content.MeshCylinder.DrawMesh(context, eff0);
            }
            
            // The data column is skipped in the vpZ pass, so only the top marker is drawn there.
            if (isChecked && (view.vpType != VPType.vpZ))
            {
                // White albedo leaves the column colour to the colour ramp and data texture; only
                // the opacity follows Transparency3D.
                material.AlbedoFactor = Color3Ex.White3;
                material.OpacityFactor = 1 - transparency3D;
                shared.Material.SetValue(context, material);

                BoreholeShaderData params3;
                params3.isTransZero = isTransZero;
                params3.flipCM = false;
                params3.stretchCM = StretchCM;
                params3.colTransPow = ColTransPow;
                params3.leftTransPow = LeftTransPow;
                params3.rightTransPow = RightTransPow;
                params3.minRadius = MinRadius;
                // The view's right vector scaled by Radius is passed to the shader, so the column
                // widens across the screen from whatever side it is viewed.
                params3.vRight = new Vector4(Radius * vRight, 0);
                var eff = view.Content.EffectBorehole;
                eff.texColTrans.SetResource(context, view.Content.GetColorRampTexture(ColorRamp));
                eff.Data.SetValue(context, params3);
                eff.SetShaders(context, PrimitiveTopology.TriangleStrip,
                    effectMode.AsDoubleSided().NoShadowOrViewshed().AddAlphaBlending(IsTransparent));
                eff.texData.SetResource(context, dataTexture);
                eff.Draw(context, vb);
            }
            
        }

        /// <summary>
        /// Compares the unit directions first→mid and mid→end: identical directions give length 0,
        /// a right-angle turn about 1.41, a reversal 2. The points count as in line below the
        /// tolerance.
        /// </summary>
        private static bool AreInLine(Vector3 first, Vector3 mid, Vector3 end, float tolerance)
        {
            Vector3 diff = mid - first;
            Vector3 toMid = diff.NormalizedSafe();
            diff = end - mid;
            Vector3 toEnd = diff.NormalizedSafe();
            toMid -= toEnd;
            return toMid.Length() < tolerance;
        }

        /// <summary>
        /// Returns the columns.
        /// </summary>
        /// <returns></returns>
        public List<string> getColumns()
        {
            // Without data an empty list is returned, so the column dropdowns show no entries
            // instead of failing.
            if (BoreholeData.Data == null)
            {
                return new List<string>();
            }
            var ret = new List<string>(BoreholeData.Data.Count);
            foreach (var key in BoreholeData.Data.Keys)
            {
                ret.Add(key);
            }

            return ret;
        }
        /// <summary>
        /// Is this column available?
        /// </summary>
        /// <param name="key">column name</param>
        /// <returns></returns>
        public bool containsColumn(string key)
        {
            if (BoreholeData.Data == null) return false;
            return BoreholeData.Data.ContainsKey(key);
        }


        public override void LocalScalingChanged()
        {
            base.LocalScalingChanged();
            // Mesh positions are in local coordinates, so a change in local scaling requires a
            // rebuild.
            disposeVertexBuffer();
        }

        public class ColumnListConverter : TypeConverter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                // The manager comes from the attribute the constructor attached; without it no
                // standard values are offered.
                var mapAttr = (MapViewerManagerAttribute)context.PropertyDescriptor.Attributes[typeof(MapViewerManagerAttribute)];
                if (mapAttr != null)
                {
                    List<string> columns;
                    // The first selected borehole layer supplies its own columns; any other
                    // selection falls back to the column list from BoreholeColumns.
                    if (mapAttr.MapViewerManager.LayerSelection.GetFirstSelected() is BoreholeLayer bLayer)
                    {
                        columns = bLayer.getColumns();
                    }
                    else
                    {
                        columns = BoreholeColumns.getColumns();
                    }
                    return new StandardValuesCollection(columns);
                }
                return null;
            }
        }

        protected override bool isRendered(bool isChecked)
        {
            // The layer takes part in 3D rendering while checked or, if unchecked, when its top
            // marker is set to always draw.
            return isChecked || AlwaysDrawTop;
        }
    }
}
