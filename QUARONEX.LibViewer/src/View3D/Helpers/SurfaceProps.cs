/*
 * Holds the display and mesh settings of a 3D terrain surface, which a property grid edits, and
 * turns the colour settings into a 1D lookup texture for the renderer. SetDemInfo supplies the
 * height range and statistics, and SetTextureInfo then tells which texture-dependent properties
 * UpdatePropertyVisibility may show. Colour-related setters drop the cached texture in colorTrans
 * so the next GetColorTrans call rebuilds it through CreateColorRamp and ColorRampHelpers. Mesh
 * and texture setters raise MeshSettingsChanged or TextureSettingsChanged, or notify the attached
 * SurfaceDrawable, when a value actually changes. ColorRampHelpers resamples a ramp to a target
 * width, overlays isoline bands and uploads the result as an sRGB texture.
 */
using System;
using System.Drawing;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using System.ComponentModel;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibViewer.UITypeEditors;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.View3D.Drawables;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;
using QUARONEX.LibGo.WinForms.UITypeEditors;
using System.Numerics;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.View3D.Enums;

namespace QUARONEX.LibViewer.View3D.Helpers
{
    using QUARONEX.LibGo.Raster;
    using ContentLoading;
    using Vortice.Direct3D11;

    public class SurfaceProps
    {
        #region Localized Categories
        public const string CategoryKeyDemTexture = "Common DEM Texture";
        #endregion

        public class LevelOfDetailConverter : TypeConverter
        {
            /// <summary>
            /// Formats level-of-detail values for the grid: int.MinValue is the dynamic marker and
            /// shows the localized dynamic label, and any other int shows the pyramid-level label
            /// followed by the number, e.g. 2 gives that label plus " 2".
            /// </summary>
            public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
            {
                if ( value is int intValue )
                {
                    if ( intValue == int.MinValue )
                        return ResView3DStrings.Dynamic_LOD;
                    else
                        return ResView3DStrings.Pyramid_Level + " " + intValue.ToString();
                }
                else if ( value == null )
                    return null;
                else
                    return value.ToString();
            }
        }

        public const string DEFAULT_COLORRAMP = "heights2";

        /// <summary>
        /// Last value chosen through the LevelOfDetail property; levelOfDetail can also be set from
        /// outside through SetLevelOfDetail without touching this one.
        /// </summary>
        private int preferredLevelOfDetail;
        private int levelOfDetail;
        private LocalizedList<int> localizedLevels = null;

        protected float contrast;
        protected float roughness;
        protected float metallic;
        private bool autoTextureResolution;
        private string autoTextureResolutionValue;
        private float textureResolution;
        private float symbolScale;
        private string textureMapScale;
        private bool drawSelections;

        private SurfaceColorMode colorMode;
        private Color color;
        [ PropGrid, Browsable ( false ), Editor ( typeof ( ColorPickerEditor ), typeof ( System.Drawing.Design.UITypeEditor ) ), TypeConverter ( typeof ( ColorPickerConverter ) ) ] public Color Color
        {
            get { return this.color; }
            set { this.color = value; this.releaseColorTrans ( ); }
        }
        private string colorRamp;
        private bool useCustomTransfer;
        private readonly RasterTransferFunctionsAttribute tfAttr;
        private RasterTransferFunctions transferFunction;

        private IsolineMode isolineMode;
        private Color isoColor;
        private double isoValue;
        private double isoStep;
        private double isoWidth;

        private float transparency;

        [PropGrid, Browsable ( false), Category(CategoryKeyDemTexture)] public bool CombineTexture { get; set; }
        private bool onlyShowOneRpcTexture;
        /// <summary>
        /// Vector form of rpcTopThresh, recomputed only in the RpcTopThresh setter.
        /// </summary>
        public Vector3 rpcTopThreshVec;
        private double rpcTopThresh;

        private bool simplifyMesh;
        private bool autoSimplifyMeshTolerance;
        private string autoSimplifyMeshToleranceValue;
        private string autoSimplifyMeshToleranceExponentValue;
        private float simplifyMeshTolerance;
        private float simplifyMeshToleranceExponent;
        private bool allowCracks;
        private bool applySimplificationToMorph;

        [PropGrid] public CullModeEx CullModeEx { get; set; }
        [PropGrid] public bool CastAndReceiveShadows { get; set; }
        [PropGrid] public bool ShowRenderInfo { get; set; }
        public event Action MeshSettingsChanged;
        public event Action TextureSettingsChanged;

        private readonly bool isSeparateSurface;

        /// <summary>
        /// Cached lookup texture built lazily by GetColorTrans; null means it must be rebuilt.
        /// </summary>
        private ShaderResourceView<ID3D11Texture1D> colorTrans;

        private SurfaceDrawable surface;

        /// <summary>
        /// Kept after RemoveDemInfo so the transfer-function editor still has the last statistics.
        /// </summary>
        private BandStats stats;
        /// <summary>
        /// Height range of the current DEM, taken from its band statistics in SetDemInfo.
        /// </summary>
        public double zMin;
        public double zMax;

        /// <summary>
        /// Range actually baked into the last built ramp; CreateColorRamp widens it to the custom
        /// transfer's end points.
        /// </summary>
        public double usedZMin;
        public double usedZMax;

        private bool hasTextures;
        private bool hasMultipleRpcTextures;

        /// <summary>
        /// Start settings of a surface: dynamic level of detail, automatic texture resolution,
        /// shading with the default colour ramp, no isolines, culling as configured.
        /// isSeparateSurface is set for the surface of a single raster layer (not the DEM mosaic);
        /// it has no texture settings of its own.
        /// </summary>
        public SurfaceProps ( View3DSessionConfig config, bool isSeparateSurface )
        {
            this.isSeparateSurface = isSeparateSurface;
            this.tfAttr = new RasterTransferFunctionsAttribute ( );
            // int.MinValue is the marker that LevelOfDetailConverter shows as dynamic level of
            // detail.
            this.preferredLevelOfDetail = this.levelOfDetail = int.MinValue;
            this.contrast = 1f;
            this.roughness = 0.35f;
            this.metallic = 0.10f;
            this.autoTextureResolution = true;
            this.textureResolution = 1f;
            this.symbolScale = 1f;
            this.drawSelections = true;
            this.colorMode = SurfaceColorMode.ColorRamp;
            this.color = Color.LightGray;
            // Goes through the property so the transfer attribute also receives the matching
            // ColorRamp.
            this.SurfaceColorRamp = DEFAULT_COLORRAMP;
            this.isolineMode = IsolineMode.Disabled;
            this.isoColor = Color.Black;
            this.isoStep = 10;
            this.isoWidth = 1;
            this.rpcTopThresh = 45;
            this.simplifyMeshTolerance = 1f;
            this.simplifyMeshToleranceExponent = 1f;
            this.autoSimplifyMeshTolerance = true;
            this.Shading = true;
            this.CastAndReceiveShadows = true;
            // With no config, or no configured default, the surface starts one-sided.
            this.CullModeEx = config?.DefaultDemCullMode ?? CullModeEx.OneSided;
        }

        #region Public Methods
        public void InitPropBag ( PropBag propBag )
        {
            // Registers the grid entries with localized names and limits the cull mode list to
            // three values; SetAttribute targets the same entry names that
            // UpdatePropertyVisibility switches on and off.
            propBag.Localize ( Layer.BaseLayer.LocalizedLayerProperties );

            propBag [ "TransferFunction" ].SetAttribute ( tfAttr );

            propBag [ "CullModeEx" ].setListConverter ( LocalizedEnums.Default.GetEnumLocalization<CullModeEx>().GetRestrictedList ( CullModeEx.DoubleSided, CullModeEx.OneSided, CullModeEx.DoubleSidedInconsistent ) );

            propBag[ "LevelOfDetail" ].SetAttribute ( new TypeConverterAttribute ( typeof ( LevelOfDetailConverter ) ) );
        }

        public void SetLevelOfDetail ( int value, LocalizedList<int> localizedList )
        {
            // Writes the field directly, so no MeshSettingsChanged is raised and
            // preferredLevelOfDetail keeps the user's last choice.
            levelOfDetail = value;
            localizedLevels = localizedList;
        }

        public void UpdateLevelOfDetails ( PropBag propBag )
        {
            // Uses the list stored by SetLevelOfDetail; before that call it is still null.
            propBag[ "LevelOfDetail" ].setListConverter ( localizedLevels );
        }

        public void UpdatePropertyVisibility ( PropBag propBag, bool has3D )
        {
            // DEM Texture
            propBag["AutoTextureResolution"].Browsable = has3D && !isSeparateSurface;
            // The auto value is a read-only display, so it shows only in automatic mode, while the
            // manual TextureResolution shows only when automatic mode is off.
            propBag["AutoTextureResolutionValue"].Browsable = has3D && !isSeparateSurface && autoTextureResolution;
            propBag["TextureResolution"].Browsable = has3D && !isSeparateSurface && !autoTextureResolution;
            propBag["SymbolScale"].Browsable = has3D && !isSeparateSurface;
            propBag["DrawSelections"].Browsable = has3D && !isSeparateSurface;
            propBag["CombineTexture"].Browsable = has3D && !isSeparateSurface;
            // Colour and isoline settings apply only when the surface is coloured by itself: with
            // textures loaded and CombineTexture off, e.g. hasTextures true and CombineTexture
            // false, all of them are hidden.
            bool isSurface = has3D && ( !hasTextures || CombineTexture );
            propBag["ColorMode"].Browsable = isSurface;
            propBag["Color"].Browsable = isSurface && colorMode == SurfaceColorMode.ConstantColor;
            propBag["SurfaceColorRamp"].Browsable = isSurface && colorMode == SurfaceColorMode.ColorRamp;
            propBag["UseCustomTransfer"].Browsable = isSurface && colorMode == SurfaceColorMode.ColorRamp;
            propBag["TransferFunction"].Browsable = isSurface && useCustomTransfer && colorMode == SurfaceColorMode.ColorRamp;
            propBag["IsolineMode"].Browsable = isSurface;
            propBag["IsoColor"].Browsable = isSurface && isolineMode != IsolineMode.Disabled;
            // IsoValue belongs to single-line mode and IsoStep to multiple-line mode, so each
            // shows only in its own mode.
            propBag["IsoValue"].Browsable = isSurface && isolineMode != IsolineMode.Disabled && isolineMode == IsolineMode.SingleLine;
            propBag["IsoStep"].Browsable = isSurface && isolineMode != IsolineMode.Disabled && isolineMode == IsolineMode.MultipleLines;
            propBag["IsoWidth"].Browsable = isSurface && isolineMode != IsolineMode.Disabled;

            // Rendering
            propBag["SurfaceTransparency"].Browsable = has3D;
            // RPC texture options matter only when several RPC textures exist; the threshold is
            // hidden once a single texture is forced.
            propBag["OnlyShowOneRpcTexture"].Browsable = has3D && hasMultipleRpcTextures;
            propBag["RpcTopThresh"].Browsable = has3D && !OnlyShowOneRpcTexture && hasMultipleRpcTextures;

            propBag["Shading"].Browsable = has3D;
            // The material values feed the shading, so they are hidden when Shading is off.
            propBag["Contrast"].Browsable = has3D && Shading;
            propBag["Roughness"].Browsable = has3D && Shading;
            propBag["Metallic"].Browsable = has3D && Shading;


            propBag["CastAndReceiveShadows"].Browsable = has3D;

            propBag["LevelOfDetail"].Browsable = has3D;
            propBag["SimplifyMesh"].Browsable = has3D;
            propBag["AutoSimplifyMeshTolerance"].Browsable = has3D && SimplifyMesh;
            // The auto tolerance values are read-only results and the manual tolerance values are
            // inputs, so exactly one pair shows while SimplifyMesh is on.
            propBag["AutoSimplifyMeshToleranceValue"].Browsable = has3D && SimplifyMesh && AutoSimplifyMeshTolerance;
            propBag["AutoSimplifyMeshToleranceExponentValue"].Browsable = has3D && SimplifyMesh && AutoSimplifyMeshTolerance;
            propBag["SimplifyMeshTolerance"].Browsable = has3D && SimplifyMesh && !AutoSimplifyMeshTolerance;
            propBag["SimplifyMeshToleranceExponent"].Browsable = has3D && SimplifyMesh && !AutoSimplifyMeshTolerance;

            propBag["CullModeEx"].Browsable = has3D;

            propBag["ShowRenderInfo"].Browsable = has3D;
        }

        public void SetDemInfo ( SurfaceDrawable surface, BandStats stats, DataRaster fullRaster )
        {
            this.surface = surface;
            this.stats = stats;
            // The ramp's height range comes from these statistics, so the cached texture is
            // released right after.
            this.zMin = stats.min;
            this.zMax = stats.max;

            this.releaseColorTrans();

            // The transfer-function editor reads statistics of the full raster while a DEM is
            // attached.
            this.tfAttr.Stats = new RasterStatsProvider(fullRaster, null);

            // Texture flags reset with each new DEM; SetTextureInfo must be called afterwards to
            // show the texture-dependent properties again.
            this.hasTextures = false;
            this.hasMultipleRpcTextures = false;
        }

        public void SetTextureInfo ( bool hasTextures, bool hasMultipleRpcTextures )
        {
            this.hasTextures = hasTextures;
            this.hasMultipleRpcTextures = hasMultipleRpcTextures;
        }

        public void RemoveDemInfo ( )
        {
            // Clears the values shown for the detached DEM; zMin and zMax keep their last values.
            this.autoSimplifyMeshToleranceValue = null;
            this.autoTextureResolutionValue = null;
            this.surface = null;

            this.releaseColorTrans();

            // Wraps the last band statistics so the transfer editor keeps a value range without a
            // raster.
            this.tfAttr.Stats = new SimpleRasterStatsProvider ( new SimpleStatsProvider ( this.stats, true ) );
        }

        public ShaderResourceView<ID3D11Texture1D> GetColorTrans ( DXContent content )
        {
            // Built once and reused until a setter or DEM change releases it; builds use
            // content.Config for the minimum ramp sizes.
            if ( this.colorTrans == null )
            {
                var ramp = this.CreateColorRamp(content.Config);
                // -1 is passed through as the mip level count for the 1D texture.
                this.colorTrans = ColorRampHelpers.CreateTexture(content.Device, ramp, -1);
            }
            return this.colorTrans;
        }

        public void SetTextureMapScale ( string value )
        {
            this.textureMapScale = value;
        }

        public void SetAutoTextureResolutionValue ( string value )
        {
            this.autoTextureResolutionValue = value;
        }

        public void SetAutoSimplifyMeshToleranceValue ( string value )
        {
            this.autoSimplifyMeshToleranceValue = value;
        }

        public void SetAutoSimplifyMeshToleranceExponentValue ( string value )
        {
            this.autoSimplifyMeshToleranceExponentValue = value;
        }
        #endregion

        #region Properties
        // DEM Texture
        [PropGrid, Category(CategoryKeyDemTexture)] public bool AutoTextureResolution { get { return this.autoTextureResolution; } set { if ( this.autoTextureResolution != value ) { this.autoTextureResolution = value; this.invalidateTextures ( ); } } }
        [PropGrid, Category(CategoryKeyDemTexture)] public string AutoTextureResolutionValue { get { return this.autoTextureResolutionValue; } }
        [PropGrid, Category(CategoryKeyDemTexture)] public float TextureResolution { get { return this.textureResolution; } set { if ( this.textureResolution != value ) { this.textureResolution = value; this.invalidateTextures ( ); } } }
        /// <summary>
        /// The check uses the unclamped value, and the stored value never drops below 0.1, e.g.
        /// 0.05 is stored as 0.1; the surface redraws its texture rather than raising
        /// TextureSettingsChanged.
        /// </summary>
        [PropGrid, Category(CategoryKeyDemTexture)] public float SymbolScale { get { return this.symbolScale; } set { if ( this.symbolScale != value ) { this.symbolScale = Math.Max ( value, 0.1f ); this.renderedTextureSettingsChanged ( ); } } }
        [PropGrid, Category(CategoryKeyDemTexture)] public string TextureMapScale { get { return this.textureMapScale; } }        
        [PropGrid, Category(CategoryKeyDemTexture)] public bool DrawSelections { get { return this.drawSelections; } set { if ( this.drawSelections != value ) { this.drawSelections = value; this.renderedTextureSettingsChanged ( ); } } }

        // Rendering
        [PropGrid] public SurfaceColorMode ColorMode
        {
            get
            {
                return this.colorMode;
            }
            set
            {
                // Only a real change releases the ramp texture, since constant colour and ramp
                // mode build different ramps.
                if ( this.colorMode != value )
                {
                    this.colorMode = value;
                    this.releaseColorTrans ( );
                }
            }
        }

        [PropGrid, Editor ( typeof ( RasterTransferFunctionsEditor ), typeof ( System.Drawing.Design.UITypeEditor ) ), Browsable ( false )]
        [ NotCombineable ]
        public RasterTransferFunctions TransferFunction
        {
            get
            {
                return this.transferFunction;
            }
            set
            {
                // Compared by reference: assigning a new object releases the ramp, while setting
                // the same instance again leaves the cached texture as it is.
                if ( !ReferenceEquals ( this.transferFunction, value ) )
                {
                    this.transferFunction = value;
                    this.releaseColorTrans ( );
                }
            }
        }
        [PropGrid, Editor(typeof(ColorRampGridEditor), typeof(System.Drawing.Design.UITypeEditor)), TypeConverter(typeof(QUARONEX.LibViewer.Helpers.ColorRampStringConverter))]
        public string SurfaceColorRamp
        {
            get
            {
                return this.colorRamp;
            }
            set
            {
                // No equality check, so every assignment looks up the ramp again and releases the
                // texture.
                this.colorRamp = value;
                this.tfAttr.ColorRamp = ColorRampManager.Default.getColorRamp ( this.colorRamp );
                this.releaseColorTrans ( );
            }
        }
        [PropGrid] public bool UseCustomTransfer
        {
            get
            {
                return this.useCustomTransfer;
            }
            set
            {
                if ( this.useCustomTransfer != value )
                {
                    this.useCustomTransfer = value;
                    this.releaseColorTrans ( );
                }
            }
        }
        /// <summary>
        /// The isoline setters release the texture on every assignment because isolines are painted
        /// into the ramp itself.
        /// </summary>
        [PropGrid] public IsolineMode IsolineMode { get { return this.isolineMode; } set { this.isolineMode = value; this.releaseColorTrans ( ); } }
        [PropGrid, Browsable ( false ), Category(CategoryKeyDemTexture)] public bool OnlyShowOneRpcTexture { get { return this.onlyShowOneRpcTexture; } set { this.onlyShowOneRpcTexture = value; } }
        /// <summary>
        /// The constructor writes rpcTopThresh directly, so rpcTopThreshVec is only computed once
        /// this setter receives a different value.
        /// </summary>
        [PropGrid, Browsable ( false ), NumberEditorInfo(0.0, 90.0, 2), Category(CategoryKeyDemTexture)] public double RpcTopThresh { get { return this.rpcTopThresh; } set { if ( value != this.rpcTopThresh ) { this.rpcTopThresh = value; this.rpcTopThreshVec = VectorConversion.ToVecF(GeometryHelpers.AnglesToVector2 ( 1, 90 - this.rpcTopThresh, 0 )); } } }
        [PropGrid, Browsable ( false ), Editor ( typeof ( ColorPickerEditor ), typeof ( System.Drawing.Design.UITypeEditor ) ), TypeConverter ( typeof ( ColorPickerConverter ) ) ] public Color IsoColor { get { return this.isoColor; } set { this.isoColor = value; this.releaseColorTrans ( ); } }
        [PropGrid, Browsable ( false ) ] public double IsoValue { get { return this.isoValue; } set { this.isoValue = value; this.releaseColorTrans ( ); } }
        [PropGrid, Browsable ( false ) ] public double IsoStep { get { return this.isoStep; } set { this.isoStep = value; this.releaseColorTrans ( ); } }
        [PropGrid, Browsable ( false ) ] public double IsoWidth { get { return this.isoWidth; } set { this.isoWidth = value; this.releaseColorTrans ( ); } }

        public int PreferredLevelOfDetail { get { return this.preferredLevelOfDetail; } }
        /// <summary>
        /// Stored as a percentage, clamped to 0..100, e.g. 150 becomes 100.
        /// </summary>
        [PropGrid, NumberEditorInfo(0.0, 100.0, 2)] public float SurfaceTransparency { get { return this.transparency; } set { this.transparency = MiscHelpers.Clamp ( value, 0f, 100f ); } }
        [PropGrid] public bool Shading { get; set; }
        /// <summary>
        /// Contrast is not clamped; only the editor hint limits it to 0.001..20.
        /// </summary>
        [PropGrid, NumberEditorInfo(0.001, 20.0 ), DefaultValue(1f)] public float Contrast { get { return this.contrast; } set { this.contrast = value; } }
        /// <summary>
        /// Roughness and Metallic are limited through MiscHelpers.ClampZeroOne, matching their 0..1
        /// editor range.
        /// </summary>
        [PropGrid, NumberEditorInfo(0.0, 1.0, 2), DefaultValue(0.35f)] public float Roughness { get { return this.roughness; } set { this.roughness = MiscHelpers.ClampZeroOne ( value ); } }
        [PropGrid, NumberEditorInfo(0.0, 1.0, 2), DefaultValue(0.10f)] public float Metallic { get { return this.metallic; } set { this.metallic = MiscHelpers.ClampZeroOne ( value ); } }

        /// <summary>
        /// preferredLevelOfDetail is set to value first, so only the comparison with levelOfDetail
        /// decides: if SetLevelOfDetail made it 3, choosing 3 records the preference without a mesh
        /// rebuild, while choosing int.MinValue rebuilds.
        /// </summary>
        [PropGrid] public int LevelOfDetail { get { return levelOfDetail; } set { preferredLevelOfDetail = value; if ( preferredLevelOfDetail != value || preferredLevelOfDetail != levelOfDetail ) { preferredLevelOfDetail = value; levelOfDetail = value; this.invalidateMesh ( ); } } }
        [PropGrid] public bool SimplifyMesh { get { return this.simplifyMesh; } set { if ( this.simplifyMesh != value ) { this.simplifyMesh = value; this.invalidateMesh ( ); } } }
        [PropGrid] public bool AutoSimplifyMeshTolerance { get { return this.autoSimplifyMeshTolerance; } set { if ( this.autoSimplifyMeshTolerance != value ) { this.autoSimplifyMeshTolerance = value; this.invalidateMesh ( ); } } }
        [PropGrid] public string AutoSimplifyMeshToleranceValue { get { return this.autoSimplifyMeshToleranceValue; } }
        [PropGrid] public string AutoSimplifyMeshToleranceExponentValue { get { return this.autoSimplifyMeshToleranceExponentValue; } }
        [PropGrid, NumberEditorInfo(0.0, 100.0, 2)] public float SimplifyMeshTolerance { get { return this.simplifyMeshTolerance; } set { if ( this.simplifyMeshTolerance != value ) { this.simplifyMeshTolerance = value; this.invalidateMesh ( ); } } }
        [PropGrid, NumberEditorInfo(0.0, 2.0, 2)] public float SimplifyMeshToleranceExponent { get { return this.simplifyMeshToleranceExponent; } set { if ( this.simplifyMeshToleranceExponent != value ) { this.simplifyMeshToleranceExponent = value; this.invalidateMesh ( ); } } }
        /// <summary>
        /// Not shown in the grid but still raises MeshSettingsChanged on change, like the other
        /// mesh settings.
        /// </summary>
        public bool AllowCracks { get { return this.allowCracks; } set { if ( this.allowCracks != value ) { this.allowCracks = value; this.invalidateMesh ( ); } } }
        public bool ApplySimplificationToMorph { get { return this.applySimplificationToMorph; } set { if ( this.applySimplificationToMorph != value ) { this.applySimplificationToMorph = value; this.invalidateMesh ( ); } } }
        #endregion

        #region Virtual Methods
        public virtual void releaseColorTrans ( )
        {
            // The field is passed by reference so it can be cleared; GetColorTrans rebuilds only
            // when it is null.
            MiscHelpers.Dispose ( ref this.colorTrans );
        }

        public virtual void invalidateMesh ( )
        {
            // Raised only from setters that saw a change; with no subscriber nothing happens.
            this.MeshSettingsChanged?.Invoke ( );
        }

        public virtual void invalidateTextures ( )
        {
            this.TextureSettingsChanged?.Invoke ( );
        }

        public virtual void renderedTextureSettingsChanged ( )
        {
            // Does nothing while no surface is attached, e.g. after RemoveDemInfo.
            this.surface?.RenderedTextureSettingsChanged ( );
        }
        #endregion

        public ColorRamp CreateColorRamp ( View3DSessionConfig config )
        {
            var crEntry = this.tfAttr.ColorRamp;

            // The ramp gets at least config.MinColorRampSize texels, and more for isolines so thin
            // lines still cover a texel; constant colour without isolines needs just one.
            int colorCount = Math.Max ( crEntry.ColorCount, config.MinColorRampSize );

            var isolines = this.isolineMode != IsolineMode.Disabled;
            if ( isolines )
                colorCount = Math.Max ( colorCount, config.MinColorRampSizeIso );
            else if ( this.colorMode == SurfaceColorMode.ConstantColor )
                colorCount = 1;

            // Only the first transfer is used, and the range is widened to its end points: zMin
            // 100, zMax 500 and points from X 0 to 400 give a used range of 0..500.
            if ( this.colorMode == SurfaceColorMode.ColorRamp && this.useCustomTransfer && this.transferFunction != null )
            {
                var transfer = this.transferFunction.Transfers[0];
                this.usedZMin = Math.Min(this.zMin, transfer.points[0].X);
                this.usedZMax = Math.Max(this.zMax, transfer.points[transfer.points.Length - 1].X);
                crEntry = transfer.Transform ( this.usedZMin, this.usedZMax, colorCount, crEntry );
            }
            else
            {
                this.usedZMin = this.zMin;
                this.usedZMax = this.zMax;
            }

            // usedZMin and usedZMax are left in the public fields so they match the range baked
            // into the ramp.
            return ColorRampHelpers.createColorRamp ( this.colorMode == SurfaceColorMode.ConstantColor, colorCount, crEntry,
                this.color, this.isolineMode, this.isoColor, this.isoValue, this.isoStep, this.isoWidth, this.usedZMin, this.usedZMax - this.usedZMin );
        }

        #region Disposable
        public void DisposeResources ( )
        {
            this.releaseColorTrans ( );
        }
        #endregion
    }

    public static class ColorRampHelpers
    {
        public static unsafe ColorRamp createColorRamp ( bool useConstColor, int dstWidth, ColorRamp crEntry, Color color, IsolineMode isolineMode, Color isoColor, double isoValue, double isoStep, double isoWidth, double zMin, double zRange )
        {
            // With a custom transfer the range can be negative.
            if ( zRange < 0 )
            {
                // Turns a reversed range into a forward one, e.g. zMin 500 and zRange -400 become
                // zMin 100 and zRange 400.
                zMin += zRange;
                zRange *= -1;
            }

            // use const color as color ramp
            int colorCount = 1;
            // For a constant colour bytes stays null; pColors is then a null pointer, but it is
            // read only in the interpolation branch, which constant colour skips.
            byte[]? bytes = null;

            if ( !useConstColor )
            {
                bytes = crEntry.Data;
                colorCount = crEntry.ColorCount;
            }

            fixed ( byte* pColors = bytes )
            {
                double fVal = 0;
                double fInc = 0;
                int iVal = 0;
                int iRng = 0;
                if ( isolineMode != IsolineMode.Disabled )
                {
                    if ( isolineMode == IsolineMode.MultipleLines )
                        isoValue = (int)( zMin / isoStep ) * isoStep;

                    // Line width in texels, at least 1: isoWidth 1 over a range of 400 at 256
                    // texels gives round(0.64), which is 1.
                    iRng = Math.Max ( 1, (int)Math.Round ( isoWidth / zRange * ( dstWidth - 1 ) ) );
                    // Normalized start of the band, half a width below the line: (120 - 123 - 0.5)
                    // / 400 = -0.00875, which is texel round(-2.23) = -2.
                    fVal = ( isoValue - zMin - 0.5 * isoWidth ) / zRange;
                    iVal = (int)Math.Round ( fVal * ( dstWidth - 1 ) );
                    // Distance between lines in normalized units, e.g. 10 / 400 = 0.025, about 6.4
                    // texels at 256.
                    fInc = isoStep / zRange;
                }
                int di = 0;

                var dataBytes = new byte[dstWidth * 4];

                int ic = isoColor.ToArgb ( );
                // The int is read byte by byte; on a little-endian machine that gives B, G, R, A,
                // the order of the B8G8R8A8 texture.
                byte* pIC = (byte*)&ic;

                int c = color.ToArgb ( );
                byte* pC = (byte*)&c; // in ARGB
                // Byte 3 is alpha on little-endian, so the constant colour is always opaque while
                // the isoline colour keeps its own alpha.
                pC [ 3 ] = 255;
                for ( int i = 0; i < dstWidth; i++ )
                {
                    if ( isolineMode != IsolineMode.Disabled )
                    {
                        // Once a texel lies past the current band, the next line is computed; with
                        // iVal -2 and width 1, texel 0 moves on to 0.01625, i.e. texel 4.
                        if ( isolineMode == IsolineMode.MultipleLines && i >= iVal + iRng )
                        {
                            fVal += fInc;
                            iVal = (int)Math.Round ( fVal * ( dstWidth - 1 ) );
                        }
                        // Isoline texels take the isoline colour and skip the ramp.
                        if ( i >= iVal && i < ( iVal + iRng ) )
                        {
                            for ( int x = 0; x < 4; x++ )
                                dataBytes [ di++ ] = pIC [ x ];
                            continue;
                        }
                    }

                    if ( useConstColor )
                    {
                        for ( int x = 0; x < 4; x++ )
                            dataBytes [ di++ ] = pC [ x ];
                        continue;
                    }

                    // Maps texel i across the ramp entries and blends the two neighbours: 256
                    // texels over 8 colours put i=128 at 3.51, so colours 3 and 4 mix with weight
                    // 0.51; the last texel lands on the last colour exactly because siNext is
                    // capped.
                    double sx = i / (double)( dstWidth - 1 ) * ( colorCount - 1 );
                    int si = (int)sx;
                    int siNext = Math.Min ( colorCount - 1, si + 1 );
                    double dt = sx - si;

                    for ( int x = 0; x < 4; x++ )
                        dataBytes [ di++ ] = (byte)( ( 1 - dt ) * pColors [ 4 * si + x ] + dt * pColors [ 4 * siNext + x ] );
                }
                return new ColorRamp ( dataBytes );
            }
        }

        public static ShaderResourceView<ID3D11Texture1D> CreateTexture(ID3D11Device device, ColorRamp ramp, int mipMapLevelCount)
        {
            // Uploads the four bytes per texel as a 1D B8G8R8A8 sRGB texture, ramp.ColorCount
            // texels wide, with sRGB forced; the second result of the helper is discarded.
            return TextureHelpers.createTexture1D(device, ramp.Data, ramp.ColorCount,
                Vortice.DXGI.Format.B8G8R8A8_UNorm_SRgb,
                new QUARONEX.LibGo.Data.DirectXTex.TextureOptions(mipMapLevelCount, QUARONEX.LibGo.Data.DirectXTex.TextureFlags.ForceSRGB), out var _);
        }
    }
}
