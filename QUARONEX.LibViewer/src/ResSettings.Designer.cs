namespace QUARONEX.LibViewer {
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen Sie dann ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ResSettings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ResSettings() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("QUARONEX.LibViewer.ResSettings", typeof(ResSettings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzuordnungen, die diese stark typisierte Ressourcenklasse verwenden.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AbsoluteBrushSimplify_Description {
            get {
                return ResourceManager.GetString("AbsoluteBrushSimplify_Description", resourceCulture);
            }
        }
        
        public static string AbsoluteBrushSimplify_DisplayName {
            get {
                return ResourceManager.GetString("AbsoluteBrushSimplify_DisplayName", resourceCulture);
            }
        }
        
        public static string AbsoluteBrushSimplifyTolerance_Description {
            get {
                return ResourceManager.GetString("AbsoluteBrushSimplifyTolerance_Description", resourceCulture);
            }
        }
        
        public static string AbsoluteBrushSimplifyTolerance_DisplayName {
            get {
                return ResourceManager.GetString("AbsoluteBrushSimplifyTolerance_DisplayName", resourceCulture);
            }
        }
        
        public static string AbsoluteBrushSize_Description {
            get {
                return ResourceManager.GetString("AbsoluteBrushSize_Description", resourceCulture);
            }
        }
        
        public static string AbsoluteBrushSize_DisplayName {
            get {
                return ResourceManager.GetString("AbsoluteBrushSize_DisplayName", resourceCulture);
            }
        }
        
        public static string AdditionalStatusBarInfo_Description {
            get {
                return ResourceManager.GetString("AdditionalStatusBarInfo_Description", resourceCulture);
            }
        }
        
        public static string AdditionalStatusBarInfo_DisplayName {
            get {
                return ResourceManager.GetString("AdditionalStatusBarInfo_DisplayName", resourceCulture);
            }
        }
        
        public static string AdjustLabels_Description {
            get {
                return ResourceManager.GetString("AdjustLabels_Description", resourceCulture);
            }
        }
        
        public static string AdjustLabels_DisplayName {
            get {
                return ResourceManager.GetString("AdjustLabels_DisplayName", resourceCulture);
            }
        }
        
        public static string AlwaysCreateFullStats_Description {
            get {
                return ResourceManager.GetString("AlwaysCreateFullStats_Description", resourceCulture);
            }
        }
        
        public static string AlwaysCreateFullStats_DisplayName {
            get {
                return ResourceManager.GetString("AlwaysCreateFullStats_DisplayName", resourceCulture);
            }
        }
        
        public static string AlwaysCreatePyramids_Description {
            get {
                return ResourceManager.GetString("AlwaysCreatePyramids_Description", resourceCulture);
            }
        }
        
        public static string AlwaysCreatePyramids_DisplayName {
            get {
                return ResourceManager.GetString("AlwaysCreatePyramids_DisplayName", resourceCulture);
            }
        }
        
        public static string AlwaysKeepScaleWhenSwitchingFeatures_Description {
            get {
                return ResourceManager.GetString("AlwaysKeepScaleWhenSwitchingFeatures_Description", resourceCulture);
            }
        }
        
        public static string AlwaysKeepScaleWhenSwitchingFeatures_DisplayName {
            get {
                return ResourceManager.GetString("AlwaysKeepScaleWhenSwitchingFeatures_DisplayName", resourceCulture);
            }
        }
        
        public static string Ambient_Description {
            get {
                return ResourceManager.GetString("Ambient_Description", resourceCulture);
            }
        }
        
        public static string Ambient_DisplayName {
            get {
                return ResourceManager.GetString("Ambient_DisplayName", resourceCulture);
            }
        }
        
        public static string AnaglyphAreaOfView_Description {
            get {
                return ResourceManager.GetString("AnaglyphAreaOfView_Description", resourceCulture);
            }
        }
        
        public static string AnaglyphAreaOfView_DisplayName {
            get {
                return ResourceManager.GetString("AnaglyphAreaOfView_DisplayName", resourceCulture);
            }
        }
        
        public static string AnaglyphShift_Description {
            get {
                return ResourceManager.GetString("AnaglyphShift_Description", resourceCulture);
            }
        }
        
        public static string AnaglyphShift_DisplayName {
            get {
                return ResourceManager.GetString("AnaglyphShift_DisplayName", resourceCulture);
            }
        }
        
        public static string AntiAliasing_Description {
            get {
                return ResourceManager.GetString("AntiAliasing_Description", resourceCulture);
            }
        }
        
        public static string AntiAliasing_DisplayName {
            get {
                return ResourceManager.GetString("AntiAliasing_DisplayName", resourceCulture);
            }
        }
        
        public static string ApplyRenderer_Description {
            get {
                return ResourceManager.GetString("ApplyRenderer_Description", resourceCulture);
            }
        }
        
        public static string ApplyRenderer_DisplayName {
            get {
                return ResourceManager.GetString("ApplyRenderer_DisplayName", resourceCulture);
            }
        }
        
        public static string AreaUnit_Description {
            get {
                return ResourceManager.GetString("AreaUnit_Description", resourceCulture);
            }
        }
        
        public static string AreaUnit_DisplayName {
            get {
                return ResourceManager.GetString("AreaUnit_DisplayName", resourceCulture);
            }
        }
        
        public static string AutoApplyPredefinedAttributes_Description {
            get {
                return ResourceManager.GetString("AutoApplyPredefinedAttributes_Description", resourceCulture);
            }
        }
        
        public static string AutoApplyPredefinedAttributes_DisplayName {
            get {
                return ResourceManager.GetString("AutoApplyPredefinedAttributes_DisplayName", resourceCulture);
            }
        }
        
        public static string AutomaticStepSize_Description {
            get {
                return ResourceManager.GetString("AutomaticStepSize_Description", resourceCulture);
            }
        }
        
        public static string AutomaticStepSize_DisplayName {
            get {
                return ResourceManager.GetString("AutomaticStepSize_DisplayName", resourceCulture);
            }
        }
        
        public static string AutoSmooth_Description {
            get {
                return ResourceManager.GetString("AutoSmooth_Description", resourceCulture);
            }
        }
        
        public static string AutoSmooth_DisplayName {
            get {
                return ResourceManager.GetString("AutoSmooth_DisplayName", resourceCulture);
            }
        }
        
        public static string AutoSmoothTolerance_Description {
            get {
                return ResourceManager.GetString("AutoSmoothTolerance_Description", resourceCulture);
            }
        }
        
        public static string AutoSmoothTolerance_DisplayName {
            get {
                return ResourceManager.GetString("AutoSmoothTolerance_DisplayName", resourceCulture);
            }
        }
        
        public static string AutoSortPredefinedAttributes_Description {
            get {
                return ResourceManager.GetString("AutoSortPredefinedAttributes_Description", resourceCulture);
            }
        }
        
        public static string AutoSortPredefinedAttributes_DisplayName {
            get {
                return ResourceManager.GetString("AutoSortPredefinedAttributes_DisplayName", resourceCulture);
            }
        }
        
        public static string AutoUpdateRenderer_Description {
            get {
                return ResourceManager.GetString("AutoUpdateRenderer_Description", resourceCulture);
            }
        }
        
        public static string AutoUpdateRenderer_DisplayName {
            get {
                return ResourceManager.GetString("AutoUpdateRenderer_DisplayName", resourceCulture);
            }
        }
        
        public static string AutoValueExpression_Description {
            get {
                return ResourceManager.GetString("AutoValueExpression_Description", resourceCulture);
            }
        }
        
        public static string AutoValueExpression_DisplayName {
            get {
                return ResourceManager.GetString("AutoValueExpression_DisplayName", resourceCulture);
            }
        }
        
        public static string Azimuth_Description {
            get {
                return ResourceManager.GetString("Azimuth_Description", resourceCulture);
            }
        }
        
        public static string Azimuth_DisplayName {
            get {
                return ResourceManager.GetString("Azimuth_DisplayName", resourceCulture);
            }
        }
        
        public static string BackGroundColor_Description {
            get {
                return ResourceManager.GetString("BackGroundColor_Description", resourceCulture);
            }
        }
        
        public static string BackGroundColor_DisplayName {
            get {
                return ResourceManager.GetString("BackGroundColor_DisplayName", resourceCulture);
            }
        }
        
        public static string BaudRate_Description {
            get {
                return ResourceManager.GetString("BaudRate_Description", resourceCulture);
            }
        }
        
        public static string BaudRate_DisplayName {
            get {
                return ResourceManager.GetString("BaudRate_DisplayName", resourceCulture);
            }
        }
        
        public static string BigCrossSymbol_Description {
            get {
                return ResourceManager.GetString("BigCrossSymbol_Description", resourceCulture);
            }
        }
        
        public static string BigCrossSymbol_DisplayName {
            get {
                return ResourceManager.GetString("BigCrossSymbol_DisplayName", resourceCulture);
            }
        }
        
        public static string BoxBorderColor_Description {
            get {
                return ResourceManager.GetString("BoxBorderColor_Description", resourceCulture);
            }
        }
        
        public static string BoxBorderColor_DisplayName {
            get {
                return ResourceManager.GetString("BoxBorderColor_DisplayName", resourceCulture);
            }
        }
        
        public static string Category_Anaglyph {
            get {
                return ResourceManager.GetString("Category_Anaglyph", resourceCulture);
            }
        }
        
        public static string Category_attribute_helper {
            get {
                return ResourceManager.GetString("Category_attribute_helper", resourceCulture);
            }
        }
        
        public static string Category_Attributes {
            get {
                return ResourceManager.GetString("Category_Attributes", resourceCulture);
            }
        }
        
        public static string Category_AttributeTable {
            get {
                return ResourceManager.GetString("Category_AttributeTable", resourceCulture);
            }
        }
        
        public static string Category_brush {
            get {
                return ResourceManager.GetString("Category_brush", resourceCulture);
            }
        }
        
        public static string Category_CacheSettings {
            get {
                return ResourceManager.GetString("Category_CacheSettings", resourceCulture);
            }
        }
        
        public static string Category_centerline {
            get {
                return ResourceManager.GetString("Category_centerline", resourceCulture);
            }
        }
        
        public static string Category_Classes {
            get {
                return ResourceManager.GetString("Category_Classes", resourceCulture);
            }
        }
        
        public static string Category_coordinategrid {
            get {
                return ResourceManager.GetString("Category_coordinategrid", resourceCulture);
            }
        }
        
        public static string Category_CrossSection {
            get {
                return ResourceManager.GetString("Category_CrossSection", resourceCulture);
            }
        }
        
        public static string Category_Directories {
            get {
                return ResourceManager.GetString("Category_Directories", resourceCulture);
            }
        }
        
        public static string Category_General {
            get {
                return ResourceManager.GetString("Category_General", resourceCulture);
            }
        }
        
        public static string Category_GPS {
            get {
                return ResourceManager.GetString("Category_GPS", resourceCulture);
            }
        }
        
        public static string Category_graphicssymbology {
            get {
                return ResourceManager.GetString("Category_graphicssymbology", resourceCulture);
            }
        }
        
        public static string Category_Halo {
            get {
                return ResourceManager.GetString("Category_Halo", resourceCulture);
            }
        }
        
        public static string Category_handling {
            get {
                return ResourceManager.GetString("Category_handling", resourceCulture);
            }
        }
        
        public static string Category_labeling {
            get {
                return ResourceManager.GetString("Category_labeling", resourceCulture);
            }
        }
        
        public static string Category_labelingsettings {
            get {
                return ResourceManager.GetString("Category_labelingsettings", resourceCulture);
            }
        }
        
        public static string Category_Lighting {
            get {
                return ResourceManager.GetString("Category_Lighting", resourceCulture);
            }
        }
        
        public static string Category_Moving {
            get {
                return ResourceManager.GetString("Category_Moving", resourceCulture);
            }
        }
        
        public static string Category_MultiProfileSettings {
            get {
                return ResourceManager.GetString("Category_MultiProfileSettings", resourceCulture);
            }
        }
        
        public static string Category_notshown {
            get {
                return ResourceManager.GetString("Category_notshown", resourceCulture);
            }
        }
        
        public static string Category_predefined_attributes {
            get {
                return ResourceManager.GetString("Category_predefined_attributes", resourceCulture);
            }
        }
        
        public static string Category_Proxy {
            get {
                return ResourceManager.GetString("Category_Proxy", resourceCulture);
            }
        }
        
        public static string Category_raster_settings {
            get {
                return ResourceManager.GetString("Category_raster_settings", resourceCulture);
            }
        }
        
        public static string Category_Scalebar {
            get {
                return ResourceManager.GetString("Category_Scalebar", resourceCulture);
            }
        }
        
        public static string Category_Geocoding {
            get {
                return ResourceManager.GetString("Category_Geocoding", resourceCulture);
            }
        }
        
        public static string Category_Search {
            get {
                return ResourceManager.GetString("Category_Search", resourceCulture);
            }
        }
        
        public static string Category_settings {
            get {
                return ResourceManager.GetString("Category_settings", resourceCulture);
            }
        }
        
        public static string Category_show_attributes {
            get {
                return ResourceManager.GetString("Category_show_attributes", resourceCulture);
            }
        }
        
        public static string Category_Sketch {
            get {
                return ResourceManager.GetString("Category_Sketch", resourceCulture);
            }
        }
        
        public static string Category_Smoothing {
            get {
                return ResourceManager.GetString("Category_Smoothing", resourceCulture);
            }
        }
        
        public static string Category_Snapping {
            get {
                return ResourceManager.GetString("Category_Snapping", resourceCulture);
            }
        }
        
        public static string Category_StatusBar {
            get {
                return ResourceManager.GetString("Category_StatusBar", resourceCulture);
            }
        }
        
        public static string Category_Symbology {
            get {
                return ResourceManager.GetString("Category_Symbology", resourceCulture);
            }
        }
        
        public static string Category_symbology3d {
            get {
                return ResourceManager.GetString("Category_symbology3d", resourceCulture);
            }
        }
        
        public static string Category_Tolerances {
            get {
                return ResourceManager.GetString("Category_Tolerances", resourceCulture);
            }
        }
        
        public static string Category_Tracing {
            get {
                return ResourceManager.GetString("Category_Tracing", resourceCulture);
            }
        }
        
        public static string Category_viewsheds {
            get {
                return ResourceManager.GetString("Category_viewsheds", resourceCulture);
            }
        }
        
        public static string CentralProjectsDirectory_Description {
            get {
                return ResourceManager.GetString("CentralProjectsDirectory_Description", resourceCulture);
            }
        }
        
        public static string CentralProjectsDirectory_DisplayName {
            get {
                return ResourceManager.GetString("CentralProjectsDirectory_DisplayName", resourceCulture);
            }
        }
        
        public static string CheckForUpdate_Description {
            get {
                return ResourceManager.GetString("CheckForUpdate_Description", resourceCulture);
            }
        }
        
        public static string CheckForUpdate_DisplayName {
            get {
                return ResourceManager.GetString("CheckForUpdate_DisplayName", resourceCulture);
            }
        }
        
        public static string ClassCount_Description {
            get {
                return ResourceManager.GetString("ClassCount_Description", resourceCulture);
            }
        }
        
        public static string ClassCount_DisplayName {
            get {
                return ResourceManager.GetString("ClassCount_DisplayName", resourceCulture);
            }
        }
        
        public static string ClearSelectionBeforeSketchingNewFeature_Description {
            get {
                return ResourceManager.GetString("ClearSelectionBeforeSketchingNewFeature_Description", resourceCulture);
            }
        }
        
        public static string ClearSelectionBeforeSketchingNewFeature_DisplayName {
            get {
                return ResourceManager.GetString("ClearSelectionBeforeSketchingNewFeature_DisplayName", resourceCulture);
            }
        }
        
        public static string ClipFeatures_Description {
            get {
                return ResourceManager.GetString("ClipFeatures_Description", resourceCulture);
            }
        }
        
        public static string ClipFeatures_DisplayName {
            get {
                return ResourceManager.GetString("ClipFeatures_DisplayName", resourceCulture);
            }
        }
        
        public static string CloseToolWindowsOnSuccess_Description {
            get {
                return ResourceManager.GetString("CloseToolWindowsOnSuccess_Description", resourceCulture);
            }
        }
        
        public static string CloseToolWindowsOnSuccess_DisplayName {
            get {
                return ResourceManager.GetString("CloseToolWindowsOnSuccess_DisplayName", resourceCulture);
            }
        }
        
        public static string ColorRamp_Description {
            get {
                return ResourceManager.GetString("ColorRamp_Description", resourceCulture);
            }
        }
        
        public static string ColorRamp_DisplayName {
            get {
                return ResourceManager.GetString("ColorRamp_DisplayName", resourceCulture);
            }
        }
        
        public static string ColorRampStretch_Description {
            get {
                return ResourceManager.GetString("ColorRampStretch_Description", resourceCulture);
            }
        }
        
        public static string ColorRampStretch_DisplayName {
            get {
                return ResourceManager.GetString("ColorRampStretch_DisplayName", resourceCulture);
            }
        }
        
        public static string ComPort_Description {
            get {
                return ResourceManager.GetString("ComPort_Description", resourceCulture);
            }
        }
        
        public static string ComPort_DisplayName {
            get {
                return ResourceManager.GetString("ComPort_DisplayName", resourceCulture);
            }
        }
        
        public static string Compress_Description {
            get {
                return ResourceManager.GetString("Compress_Description", resourceCulture);
            }
        }
        
        public static string Compress_DisplayName {
            get {
                return ResourceManager.GetString("Compress_DisplayName", resourceCulture);
            }
        }
        
        public static string CompressionQuality_Description {
            get {
                return ResourceManager.GetString("CompressionQuality_Description", resourceCulture);
            }
        }
        
        public static string CompressionQuality_DisplayName {
            get {
                return ResourceManager.GetString("CompressionQuality_DisplayName", resourceCulture);
            }
        }
        
        public static string CompressPyramids_Description {
            get {
                return ResourceManager.GetString("CompressPyramids_Description", resourceCulture);
            }
        }
        
        public static string CompressPyramids_DisplayName {
            get {
                return ResourceManager.GetString("CompressPyramids_DisplayName", resourceCulture);
            }
        }
        
        public static string ConnectionInfoOnly_Description {
            get {
                return ResourceManager.GetString("ConnectionInfoOnly_Description", resourceCulture);
            }
        }
        
        public static string ConnectionInfoOnly_DisplayName {
            get {
                return ResourceManager.GetString("ConnectionInfoOnly_DisplayName", resourceCulture);
            }
        }
        
        public static string Continuous_Description {
            get {
                return ResourceManager.GetString("Continuous_Description", resourceCulture);
            }
        }
        
        public static string Continuous_DisplayName {
            get {
                return ResourceManager.GetString("Continuous_DisplayName", resourceCulture);
            }
        }
        
        public static string ControlKeyCutsArea_Description {
            get {
                return ResourceManager.GetString("ControlKeyCutsArea_Description", resourceCulture);
            }
        }
        
        public static string ControlKeyCutsArea_DisplayName {
            get {
                return ResourceManager.GetString("ControlKeyCutsArea_DisplayName", resourceCulture);
            }
        }
        
        public static string CoordinateDisplayFormat_Description {
            get {
                return ResourceManager.GetString("CoordinateDisplayFormat_Description", resourceCulture);
            }
        }
        
        public static string CoordinateDisplayFormat_DisplayName {
            get {
                return ResourceManager.GetString("CoordinateDisplayFormat_DisplayName", resourceCulture);
            }
        }
        
        public static string CreateGpsLog_Description {
            get {
                return ResourceManager.GetString("CreateGpsLog_Description", resourceCulture);
            }
        }
        
        public static string CreateGpsLog_DisplayName {
            get {
                return ResourceManager.GetString("CreateGpsLog_DisplayName", resourceCulture);
            }
        }
        
        public static string CreateLZWCompressedGeoTiffs_Description {
            get {
                return ResourceManager.GetString("CreateLZWCompressedGeoTiffs_Description", resourceCulture);
            }
        }
        
        public static string CreateLZWCompressedGeoTiffs_DisplayName {
            get {
                return ResourceManager.GetString("CreateLZWCompressedGeoTiffs_DisplayName", resourceCulture);
            }
        }
        
        public static string CreateTiledGeoTiffs_Description {
            get {
                return ResourceManager.GetString("CreateTiledGeoTiffs_Description", resourceCulture);
            }
        }
        
        public static string CreateTiledGeoTiffs_DisplayName {
            get {
                return ResourceManager.GetString("CreateTiledGeoTiffs_DisplayName", resourceCulture);
            }
        }
        
        public static string CustomSpatialReferenceString_Description {
            get {
                return ResourceManager.GetString("CustomSpatialReferenceString_Description", resourceCulture);
            }
        }
        
        public static string CustomSpatialReferenceString_DisplayName {
            get {
                return ResourceManager.GetString("CustomSpatialReferenceString_DisplayName", resourceCulture);
            }
        }
        
        public static string CutFillSymbol_Description {
            get {
                return ResourceManager.GetString("CutFillSymbol_Description", resourceCulture);
            }
        }
        
        public static string CutFillSymbol_DisplayName {
            get {
                return ResourceManager.GetString("CutFillSymbol_DisplayName", resourceCulture);
            }
        }
        
        public static string CutLineSymbol_Description {
            get {
                return ResourceManager.GetString("CutLineSymbol_Description", resourceCulture);
            }
        }
        
        public static string CutLineSymbol_DisplayName {
            get {
                return ResourceManager.GetString("CutLineSymbol_DisplayName", resourceCulture);
            }
        }
        
        public static string DefaultDataDirectory_Description {
            get {
                return ResourceManager.GetString("DefaultDataDirectory_Description", resourceCulture);
            }
        }
        
        public static string DefaultDataDirectory_DisplayName {
            get {
                return ResourceManager.GetString("DefaultDataDirectory_DisplayName", resourceCulture);
            }
        }
        
        public static string DefaultHeight_Description {
            get {
                return ResourceManager.GetString("DefaultHeight_Description", resourceCulture);
            }
        }
        
        public static string DefaultHeight_DisplayName {
            get {
                return ResourceManager.GetString("DefaultHeight_DisplayName", resourceCulture);
            }
        }
        
        public static string DefaultValue_Description {
            get {
                return ResourceManager.GetString("DefaultValue_Description", resourceCulture);
            }
        }
        
        public static string DefaultValue_DisplayName {
            get {
                return ResourceManager.GetString("DefaultValue_DisplayName", resourceCulture);
            }
        }
        
        public static string DefaultVectorFormat_Description {
            get {
                return ResourceManager.GetString("DefaultVectorFormat_Description", resourceCulture);
            }
        }
        
        public static string DefaultVectorFormat_DisplayName {
            get {
                return ResourceManager.GetString("DefaultVectorFormat_DisplayName", resourceCulture);
            }
        }
        
        public static string DeleteVertexSymbol_Description {
            get {
                return ResourceManager.GetString("DeleteVertexSymbol_Description", resourceCulture);
            }
        }
        
        public static string DeleteVertexSymbol_DisplayName {
            get {
                return ResourceManager.GetString("DeleteVertexSymbol_DisplayName", resourceCulture);
            }
        }
        
        public static string DigitizingHaloRadi_Description {
            get {
                return ResourceManager.GetString("DigitizingHaloRadi_Description", resourceCulture);
            }
        }
        
        public static string DigitizingHaloRadi_DisplayName {
            get {
                return ResourceManager.GetString("DigitizingHaloRadi_DisplayName", resourceCulture);
            }
        }
        
        public static string DoubleClickTolerance_Description {
            get {
                return ResourceManager.GetString("DoubleClickTolerance_Description", resourceCulture);
            }
        }
        
        public static string DoubleClickTolerance_DisplayName {
            get {
                return ResourceManager.GetString("DoubleClickTolerance_DisplayName", resourceCulture);
            }
        }
        
        public static string DragRectangleSymbol_Description {
            get {
                return ResourceManager.GetString("DragRectangleSymbol_Description", resourceCulture);
            }
        }
        
        public static string DragRectangleSymbol_DisplayName {
            get {
                return ResourceManager.GetString("DragRectangleSymbol_DisplayName", resourceCulture);
            }
        }
        
        public static string EditHelper_Description {
            get {
                return ResourceManager.GetString("EditHelper_Description", resourceCulture);
            }
        }
        
        public static string EditHelper_DisplayName {
            get {
                return ResourceManager.GetString("EditHelper_DisplayName", resourceCulture);
            }
        }
        
        public static string Elevation_Description {
            get {
                return ResourceManager.GetString("Elevation_Description", resourceCulture);
            }
        }
        
        public static string Elevation_DisplayName {
            get {
                return ResourceManager.GetString("Elevation_DisplayName", resourceCulture);
            }
        }
        
        public static string EmbedProperties_Description {
            get {
                return ResourceManager.GetString("EmbedProperties_Description", resourceCulture);
            }
        }
        
        public static string EmbedProperties_DisplayName {
            get {
                return ResourceManager.GetString("EmbedProperties_DisplayName", resourceCulture);
            }
        }
        
        public static string Exaggeration_Description {
            get {
                return ResourceManager.GetString("Exaggeration_Description", resourceCulture);
            }
        }
        
        public static string Exaggeration_DisplayName {
            get {
                return ResourceManager.GetString("Exaggeration_DisplayName", resourceCulture);
            }
        }
        
        public static string EyeHeight_Description {
            get {
                return ResourceManager.GetString("EyeHeight_Description", resourceCulture);
            }
        }
        
        public static string EyeHeight_DisplayName {
            get {
                return ResourceManager.GetString("EyeHeight_DisplayName", resourceCulture);
            }
        }
        
        public static string FillBrush_Description {
            get {
                return ResourceManager.GetString("FillBrush_Description", resourceCulture);
            }
        }
        
        public static string FillBrush_DisplayName {
            get {
                return ResourceManager.GetString("FillBrush_DisplayName", resourceCulture);
            }
        }
        
        public static string FlightLineSymbology_Description {
            get {
                return ResourceManager.GetString("FlightLineSymbology_Description", resourceCulture);
            }
        }
        
        public static string FlightLineSymbology_DisplayName {
            get {
                return ResourceManager.GetString("FlightLineSymbology_DisplayName", resourceCulture);
            }
        }
        
        public static string GeoTiffCompression_Description {
            get {
                return ResourceManager.GetString("GeoTiffCompression_Description", resourceCulture);
            }
        }
        
        public static string GeoTiffCompression_DisplayName {
            get {
                return ResourceManager.GetString("GeoTiffCompression_DisplayName", resourceCulture);
            }
        }
        
        public static string GpsHeightLabel_Description {
            get {
                return ResourceManager.GetString("GpsHeightLabel_Description", resourceCulture);
            }
        }
        
        public static string GpsHeightLabel_DisplayName {
            get {
                return ResourceManager.GetString("GpsHeightLabel_DisplayName", resourceCulture);
            }
        }
        
        public static string GpsLogDirectory_Description {
            get {
                return ResourceManager.GetString("GpsLogDirectory_Description", resourceCulture);
            }
        }
        
        public static string GpsLogDirectory_DisplayName {
            get {
                return ResourceManager.GetString("GpsLogDirectory_DisplayName", resourceCulture);
            }
        }
        
        public static string GpsPositionSymbol_Description {
            get {
                return ResourceManager.GetString("GpsPositionSymbol_Description", resourceCulture);
            }
        }
        
        public static string GpsPositionSymbol_DisplayName {
            get {
                return ResourceManager.GetString("GpsPositionSymbol_DisplayName", resourceCulture);
            }
        }
        
        public static string GpsPositionSymbol3D_Description {
            get {
                return ResourceManager.GetString("GpsPositionSymbol3D_Description", resourceCulture);
            }
        }
        
        public static string GpsPositionSymbol3D_DisplayName {
            get {
                return ResourceManager.GetString("GpsPositionSymbol3D_DisplayName", resourceCulture);
            }
        }
        
        public static string GraphicsFillBrush_Description {
            get {
                return ResourceManager.GetString("GraphicsFillBrush_Description", resourceCulture);
            }
        }
        
        public static string GraphicsFillBrush_DisplayName {
            get {
                return ResourceManager.GetString("GraphicsFillBrush_DisplayName", resourceCulture);
            }
        }
        
        public static string GraphicsLabeling_Description {
            get {
                return ResourceManager.GetString("GraphicsLabeling_Description", resourceCulture);
            }
        }
        
        public static string GraphicsLabeling_DisplayName {
            get {
                return ResourceManager.GetString("GraphicsLabeling_DisplayName", resourceCulture);
            }
        }
        
        public static string GraphicsLabelPlacement3D_Description {
            get {
                return ResourceManager.GetString("GraphicsLabelPlacement3D_Description", resourceCulture);
            }
        }
        
        public static string GraphicsLabelPlacement3D_DisplayName {
            get {
                return ResourceManager.GetString("GraphicsLabelPlacement3D_DisplayName", resourceCulture);
            }
        }
        
        public static string GraphicsLinePen_Description {
            get {
                return ResourceManager.GetString("GraphicsLinePen_Description", resourceCulture);
            }
        }
        
        public static string GraphicsLinePen_DisplayName {
            get {
                return ResourceManager.GetString("GraphicsLinePen_DisplayName", resourceCulture);
            }
        }
        
        public static string GraphicsPointSymbol_Description {
            get {
                return ResourceManager.GetString("GraphicsPointSymbol_Description", resourceCulture);
            }
        }
        
        public static string GraphicsPointSymbol_DisplayName {
            get {
                return ResourceManager.GetString("GraphicsPointSymbol_DisplayName", resourceCulture);
            }
        }
        
        public static string GraphicsPointSymbol3D_Description {
            get {
                return ResourceManager.GetString("GraphicsPointSymbol3D_Description", resourceCulture);
            }
        }
        
        public static string GraphicsPointSymbol3D_DisplayName {
            get {
                return ResourceManager.GetString("GraphicsPointSymbol3D_DisplayName", resourceCulture);
            }
        }
        
        public static string GraphicsShowLabel_Description {
            get {
                return ResourceManager.GetString("GraphicsShowLabel_Description", resourceCulture);
            }
        }
        
        public static string GraphicsShowLabel_DisplayName {
            get {
                return ResourceManager.GetString("GraphicsShowLabel_DisplayName", resourceCulture);
            }
        }
        
        public static string GraphicsShowLabel3D_Description {
            get {
                return ResourceManager.GetString("GraphicsShowLabel3D_Description", resourceCulture);
            }
        }
        
        public static string GraphicsShowLabel3D_DisplayName {
            get {
                return ResourceManager.GetString("GraphicsShowLabel3D_DisplayName", resourceCulture);
            }
        }
        
        public static string GraphicsSymbolScale_Description {
            get {
                return ResourceManager.GetString("GraphicsSymbolScale_Description", resourceCulture);
            }
        }
        
        public static string GraphicsSymbolScale_DisplayName {
            get {
                return ResourceManager.GetString("GraphicsSymbolScale_DisplayName", resourceCulture);
            }
        }
        
        public static string GraphicsTransparency_Description {
            get {
                return ResourceManager.GetString("GraphicsTransparency_Description", resourceCulture);
            }
        }
        
        public static string GraphicsTransparency_DisplayName {
            get {
                return ResourceManager.GetString("GraphicsTransparency_DisplayName", resourceCulture);
            }
        }
        
        public static string GridMode_Description {
            get {
                return ResourceManager.GetString("GridMode_Description", resourceCulture);
            }
        }
        
        public static string GridMode_DisplayName {
            get {
                return ResourceManager.GetString("GridMode_DisplayName", resourceCulture);
            }
        }
        
        public static string HaloLineSymbol_Description {
            get {
                return ResourceManager.GetString("HaloLineSymbol_Description", resourceCulture);
            }
        }
        
        public static string HaloLineSymbol_DisplayName {
            get {
                return ResourceManager.GetString("HaloLineSymbol_DisplayName", resourceCulture);
            }
        }
        
        public static string HelpLineSnapSymbol_Description {
            get {
                return ResourceManager.GetString("HelpLineSnapSymbol_Description", resourceCulture);
            }
        }
        
        public static string HelpLineSnapSymbol_DisplayName {
            get {
                return ResourceManager.GetString("HelpLineSnapSymbol_DisplayName", resourceCulture);
            }
        }
        
        public static string HiddenColumnHelper_Description {
            get {
                return ResourceManager.GetString("HiddenColumnHelper_Description", resourceCulture);
            }
        }
        
        public static string HiddenColumnHelper_DisplayName {
            get {
                return ResourceManager.GetString("HiddenColumnHelper_DisplayName", resourceCulture);
            }
        }
        
        public static string HighlightFillSymbol_Description {
            get {
                return ResourceManager.GetString("HighlightFillSymbol_Description", resourceCulture);
            }
        }
        
        public static string HighlightFillSymbol_DisplayName {
            get {
                return ResourceManager.GetString("HighlightFillSymbol_DisplayName", resourceCulture);
            }
        }
        
        public static string HighlightLabeling_Description {
            get {
                return ResourceManager.GetString("HighlightLabeling_Description", resourceCulture);
            }
        }
        
        public static string HighlightLabeling_DisplayName {
            get {
                return ResourceManager.GetString("HighlightLabeling_DisplayName", resourceCulture);
            }
        }
        
        public static string HighlightLineSymbol_Description {
            get {
                return ResourceManager.GetString("HighlightLineSymbol_Description", resourceCulture);
            }
        }
        
        public static string HighlightLineSymbol_DisplayName {
            get {
                return ResourceManager.GetString("HighlightLineSymbol_DisplayName", resourceCulture);
            }
        }
        
        public static string HighlightPointSymbol_Description {
            get {
                return ResourceManager.GetString("HighlightPointSymbol_Description", resourceCulture);
            }
        }
        
        public static string HighlightPointSymbol_DisplayName {
            get {
                return ResourceManager.GetString("HighlightPointSymbol_DisplayName", resourceCulture);
            }
        }
        
        public static string HighlightPointSymbol3D_Description {
            get {
                return ResourceManager.GetString("HighlightPointSymbol3D_Description", resourceCulture);
            }
        }
        
        public static string HighlightPointSymbol3D_DisplayName {
            get {
                return ResourceManager.GetString("HighlightPointSymbol3D_DisplayName", resourceCulture);
            }
        }
        
        public static string IgnoreExtent_Description {
            get {
                return ResourceManager.GetString("IgnoreExtent_Description", resourceCulture);
            }
        }
        
        public static string IgnoreExtent_DisplayName {
            get {
                return ResourceManager.GetString("IgnoreExtent_DisplayName", resourceCulture);
            }
        }
        
        public static string IgnoreSettingsSavedInProject_Description {
            get {
                return ResourceManager.GetString("IgnoreSettingsSavedInProject_Description", resourceCulture);
            }
        }
        
        public static string IgnoreSettingsSavedInProject_DisplayName {
            get {
                return ResourceManager.GetString("IgnoreSettingsSavedInProject_DisplayName", resourceCulture);
            }
        }
        
        public static string IncludeBackgroundInLayerSelect_Description {
            get {
                return ResourceManager.GetString("IncludeBackgroundInLayerSelect_Description", resourceCulture);
            }
        }
        
        public static string IncludeBackgroundInLayerSelect_DisplayName {
            get {
                return ResourceManager.GetString("IncludeBackgroundInLayerSelect_DisplayName", resourceCulture);
            }
        }
        
        public static string InsertVertexSymbol_Description {
            get {
                return ResourceManager.GetString("InsertVertexSymbol_Description", resourceCulture);
            }
        }
        
        public static string InsertVertexSymbol_DisplayName {
            get {
                return ResourceManager.GetString("InsertVertexSymbol_DisplayName", resourceCulture);
            }
        }
        
        public static string IntersectionSnapSymbol_Description {
            get {
                return ResourceManager.GetString("IntersectionSnapSymbol_Description", resourceCulture);
            }
        }
        
        public static string IntersectionSnapSymbol_DisplayName {
            get {
                return ResourceManager.GetString("IntersectionSnapSymbol_DisplayName", resourceCulture);
            }
        }
        
        public static string InvertMouseWheelZoom_Description {
            get {
                return ResourceManager.GetString("InvertMouseWheelZoom_Description", resourceCulture);
            }
        }
        
        public static string InvertMouseWheelZoom_DisplayName {
            get {
                return ResourceManager.GetString("InvertMouseWheelZoom_DisplayName", resourceCulture);
            }
        }
        
        public static string InvertShiftKeyCutExisting_Description {
            get {
                return ResourceManager.GetString("InvertShiftKeyCutExisting_Description", resourceCulture);
            }
        }
        
        public static string InvertShiftKeyCutExisting_DisplayName {
            get {
                return ResourceManager.GetString("InvertShiftKeyCutExisting_DisplayName", resourceCulture);
            }
        }
        
        public static string Labeling_Description {
            get {
                return ResourceManager.GetString("Labeling_Description", resourceCulture);
            }
        }
        
        public static string Labeling_DisplayName {
            get {
                return ResourceManager.GetString("Labeling_DisplayName", resourceCulture);
            }
        }
        
        public static string LabelMaxShift_Description {
            get {
                return ResourceManager.GetString("LabelMaxShift_Description", resourceCulture);
            }
        }
        
        public static string LabelMaxShift_DisplayName {
            get {
                return ResourceManager.GetString("LabelMaxShift_DisplayName", resourceCulture);
            }
        }
        
        public static string LabelPlacement3D_Description {
            get {
                return ResourceManager.GetString("LabelPlacement3D_Description", resourceCulture);
            }
        }
        
        public static string LabelPlacement3D_DisplayName {
            get {
                return ResourceManager.GetString("LabelPlacement3D_DisplayName", resourceCulture);
            }
        }
        
        public static string LabelShiftStepSize_Description {
            get {
                return ResourceManager.GetString("LabelShiftStepSize_Description", resourceCulture);
            }
        }
        
        public static string LabelShiftStepSize_DisplayName {
            get {
                return ResourceManager.GetString("LabelShiftStepSize_DisplayName", resourceCulture);
            }
        }
        
        public static string LabelsOnXAxis_Description {
            get {
                return ResourceManager.GetString("LabelsOnXAxis_Description", resourceCulture);
            }
        }
        
        public static string LabelsOnXAxis_DisplayName {
            get {
                return ResourceManager.GetString("LabelsOnXAxis_DisplayName", resourceCulture);
            }
        }
        
        public static string LabelsOnYAxis_Description {
            get {
                return ResourceManager.GetString("LabelsOnYAxis_Description", resourceCulture);
            }
        }
        
        public static string LabelsOnYAxis_DisplayName {
            get {
                return ResourceManager.GetString("LabelsOnYAxis_DisplayName", resourceCulture);
            }
        }
        
        public static string LabelSymbology_Description {
            get {
                return ResourceManager.GetString("LabelSymbology_Description", resourceCulture);
            }
        }
        
        public static string LabelSymbology_DisplayName {
            get {
                return ResourceManager.GetString("LabelSymbology_DisplayName", resourceCulture);
            }
        }
        
        public static string LayerCacheMBx64_Description {
            get {
                return ResourceManager.GetString("LayerCacheMBx64_Description", resourceCulture);
            }
        }
        
        public static string LayerCacheMBx64_DisplayName {
            get {
                return ResourceManager.GetString("LayerCacheMBx64_DisplayName", resourceCulture);
            }
        }
        
        public static string LayerCacheMBx86_Description {
            get {
                return ResourceManager.GetString("LayerCacheMBx86_Description", resourceCulture);
            }
        }
        
        public static string LayerCacheMBx86_DisplayName {
            get {
                return ResourceManager.GetString("LayerCacheMBx86_DisplayName", resourceCulture);
            }
        }
        
        public static string LayoutExportDefaultExtension_Description {
            get {
                return ResourceManager.GetString("LayoutExportDefaultExtension_Description", resourceCulture);
            }
        }
        
        public static string LayoutExportDefaultExtension_DisplayName {
            get {
                return ResourceManager.GetString("LayoutExportDefaultExtension_DisplayName", resourceCulture);
            }
        }
        
        public static string LayoutExportDpi_Description {
            get {
                return ResourceManager.GetString("LayoutExportDpi_Description", resourceCulture);
            }
        }
        
        public static string LayoutExportDpi_DisplayName {
            get {
                return ResourceManager.GetString("LayoutExportDpi_DisplayName", resourceCulture);
            }
        }
        
        public static string LengthUnit_Description {
            get {
                return ResourceManager.GetString("LengthUnit_Description", resourceCulture);
            }
        }
        
        public static string LengthUnit_DisplayName {
            get {
                return ResourceManager.GetString("LengthUnit_DisplayName", resourceCulture);
            }
        }
        
        public static string LinePen_Description {
            get {
                return ResourceManager.GetString("LinePen_Description", resourceCulture);
            }
        }
        
        public static string LinePen_DisplayName {
            get {
                return ResourceManager.GetString("LinePen_DisplayName", resourceCulture);
            }
        }
        
        public static string LineSnapColor_Description {
            get {
                return ResourceManager.GetString("LineSnapColor_Description", resourceCulture);
            }
        }
        
        public static string LineSnapColor_DisplayName {
            get {
                return ResourceManager.GetString("LineSnapColor_DisplayName", resourceCulture);
            }
        }
        
        public static string LineSnapSymbol_Description {
            get {
                return ResourceManager.GetString("LineSnapSymbol_Description", resourceCulture);
            }
        }
        
        public static string LineSnapSymbol_DisplayName {
            get {
                return ResourceManager.GetString("LineSnapSymbol_DisplayName", resourceCulture);
            }
        }
        
        public static string LineSymbol3D_Description {
            get {
                return ResourceManager.GetString("LineSymbol3D_Description", resourceCulture);
            }
        }
        
        public static string LineSymbol3D_DisplayName {
            get {
                return ResourceManager.GetString("LineSymbol3D_DisplayName", resourceCulture);
            }
        }
        
        public static string LineSymbology_Description {
            get {
                return ResourceManager.GetString("LineSymbology_Description", resourceCulture);
            }
        }
        
        public static string LineSymbology_DisplayName {
            get {
                return ResourceManager.GetString("LineSymbology_DisplayName", resourceCulture);
            }
        }
        
        public static string LoadDeactivated_Description {
            get {
                return ResourceManager.GetString("LoadDeactivated_Description", resourceCulture);
            }
        }
        
        public static string LoadDeactivated_DisplayName {
            get {
                return ResourceManager.GetString("LoadDeactivated_DisplayName", resourceCulture);
            }
        }
        
        public static string LoadKMLAsGraphics_Description {
            get {
                return ResourceManager.GetString("LoadKMLAsGraphics_Description", resourceCulture);
            }
        }
        
        public static string LoadKMLAsGraphics_DisplayName {
            get {
                return ResourceManager.GetString("LoadKMLAsGraphics_DisplayName", resourceCulture);
            }
        }
        
        public static string LocalProjectsDirectory_Description {
            get {
                return ResourceManager.GetString("LocalProjectsDirectory_Description", resourceCulture);
            }
        }
        
        public static string LocalProjectsDirectory_DisplayName {
            get {
                return ResourceManager.GetString("LocalProjectsDirectory_DisplayName", resourceCulture);
            }
        }
        
        public static string MaxPdop_Description {
            get {
                return ResourceManager.GetString("MaxPdop_Description", resourceCulture);
            }
        }
        
        public static string MaxPdop_DisplayName {
            get {
                return ResourceManager.GetString("MaxPdop_DisplayName", resourceCulture);
            }
        }
        
        public static string MaxResolution_Description {
            get {
                return ResourceManager.GetString("MaxResolution_Description", resourceCulture);
            }
        }
        
        public static string MaxResolution_DisplayName {
            get {
                return ResourceManager.GetString("MaxResolution_DisplayName", resourceCulture);
            }
        }
        
        public static string MultiCursorSymbol_Description {
            get {
                return ResourceManager.GetString("MultiCursorSymbol_Description", resourceCulture);
            }
        }
        
        public static string MultiCursorSymbol_DisplayName {
            get {
                return ResourceManager.GetString("MultiCursorSymbol_DisplayName", resourceCulture);
            }
        }
        
        public static string MultimediaSymbology_Description {
            get {
                return ResourceManager.GetString("MultimediaSymbology_Description", resourceCulture);
            }
        }
        
        public static string MultimediaSymbology_DisplayName {
            get {
                return ResourceManager.GetString("MultimediaSymbology_DisplayName", resourceCulture);
            }
        }
        
        public static string NotNullColumnHelper_Description {
            get {
                return ResourceManager.GetString("NotNullColumnHelper_Description", resourceCulture);
            }
        }
        
        public static string NotNullColumnHelper_DisplayName {
            get {
                return ResourceManager.GetString("NotNullColumnHelper_DisplayName", resourceCulture);
            }
        }
        
        public static string OnlyFeaturesInDefinitionQuery_Description {
            get {
                return ResourceManager.GetString("OnlyFeaturesInDefinitionQuery_Description", resourceCulture);
            }
        }
        
        public static string OnlyFeaturesInDefinitionQuery_DisplayName {
            get {
                return ResourceManager.GetString("OnlyFeaturesInDefinitionQuery_DisplayName", resourceCulture);
            }
        }
        
        public static string OnlySelectedFeatures_Description {
            get {
                return ResourceManager.GetString("OnlySelectedFeatures_Description", resourceCulture);
            }
        }
        
        public static string OnlySelectedFeatures_DisplayName {
            get {
                return ResourceManager.GetString("OnlySelectedFeatures_DisplayName", resourceCulture);
            }
        }
        
        public static string OnlyShowUsedBandsInPixelInfoRasterInspector_Description {
            get {
                return ResourceManager.GetString("OnlyShowUsedBandsInPixelInfoRasterInspector_Description", resourceCulture);
            }
        }
        
        public static string OnlyShowUsedBandsInPixelInfoRasterInspector_DisplayName {
            get {
                return ResourceManager.GetString("OnlyShowUsedBandsInPixelInfoRasterInspector_DisplayName", resourceCulture);
            }
        }
        
        public static string OpenFeatureAttributes_Description {
            get {
                return ResourceManager.GetString("OpenFeatureAttributes_Description", resourceCulture);
            }
        }
        
        public static string OpenFeatureAttributes_DisplayName {
            get {
                return ResourceManager.GetString("OpenFeatureAttributes_DisplayName", resourceCulture);
            }
        }
        
        public static string OpenIdentifyFromFeatureSearch_Description {
            get {
                return ResourceManager.GetString("OpenIdentifyFromFeatureSearch_Description", resourceCulture);
            }
        }
        
        public static string OpenIdentifyFromFeatureSearch_DisplayName {
            get {
                return ResourceManager.GetString("OpenIdentifyFromFeatureSearch_DisplayName", resourceCulture);
            }
        }
        
        public static string OpenProjectsTab_Description {
            get {
                return ResourceManager.GetString("OpenProjectsTab_Description", resourceCulture);
            }
        }
        
        public static string OpenProjectsTab_DisplayName {
            get {
                return ResourceManager.GetString("OpenProjectsTab_DisplayName", resourceCulture);
            }
        }
        
        public static string OrthoRectify_Description {
            get {
                return ResourceManager.GetString("OrthoRectify_Description", resourceCulture);
            }
        }
        
        public static string OrthoRectify_DisplayName {
            get {
                return ResourceManager.GetString("OrthoRectify_DisplayName", resourceCulture);
            }
        }
        
        public static string OverviewExtentColor_Description {
            get {
                return ResourceManager.GetString("OverviewExtentColor_Description", resourceCulture);
            }
        }
        
        public static string OverviewExtentColor_DisplayName {
            get {
                return ResourceManager.GetString("OverviewExtentColor_DisplayName", resourceCulture);
            }
        }
        
        public static string OverviewExtentLabel_Description {
            get {
                return ResourceManager.GetString("OverviewExtentLabel_Description", resourceCulture);
            }
        }
        
        public static string OverviewExtentLabel_DisplayName {
            get {
                return ResourceManager.GetString("OverviewExtentLabel_DisplayName", resourceCulture);
            }
        }
        
        public static string OverviewExtentSymbol_Description {
            get {
                return ResourceManager.GetString("OverviewExtentSymbol_Description", resourceCulture);
            }
        }
        
        public static string OverviewExtentSymbol_DisplayName {
            get {
                return ResourceManager.GetString("OverviewExtentSymbol_DisplayName", resourceCulture);
            }
        }
        
        public static string OverwriteDefaultValue_Description {
            get {
                return ResourceManager.GetString("OverwriteDefaultValue_Description", resourceCulture);
            }
        }
        
        public static string OverwriteDefaultValue_DisplayName {
            get {
                return ResourceManager.GetString("OverwriteDefaultValue_DisplayName", resourceCulture);
            }
        }
        
        public static string PanFactor_Description {
            get {
                return ResourceManager.GetString("PanFactor_Description", resourceCulture);
            }
        }
        
        public static string PanFactor_DisplayName {
            get {
                return ResourceManager.GetString("PanFactor_DisplayName", resourceCulture);
            }
        }
        
        public static string PointInsertDistance_Description {
            get {
                return ResourceManager.GetString("PointInsertDistance_Description", resourceCulture);
            }
        }
        
        public static string PointInsertDistance_DisplayName {
            get {
                return ResourceManager.GetString("PointInsertDistance_DisplayName", resourceCulture);
            }
        }
        
        public static string PointSymbol_Description {
            get {
                return ResourceManager.GetString("PointSymbol_Description", resourceCulture);
            }
        }
        
        public static string PointSymbol_DisplayName {
            get {
                return ResourceManager.GetString("PointSymbol_DisplayName", resourceCulture);
            }
        }
        
        public static string PointSymbol3D_Description {
            get {
                return ResourceManager.GetString("PointSymbol3D_Description", resourceCulture);
            }
        }
        
        public static string PointSymbol3D_DisplayName {
            get {
                return ResourceManager.GetString("PointSymbol3D_DisplayName", resourceCulture);
            }
        }
        
        public static string PointSymbology_Description {
            get {
                return ResourceManager.GetString("PointSymbology_Description", resourceCulture);
            }
        }
        
        public static string PointSymbology_DisplayName {
            get {
                return ResourceManager.GetString("PointSymbology_DisplayName", resourceCulture);
            }
        }
        
        public static string PolygonDensifyFactor_Description {
            get {
                return ResourceManager.GetString("PolygonDensifyFactor_Description", resourceCulture);
            }
        }
        
        public static string PolygonDensifyFactor_DisplayName {
            get {
                return ResourceManager.GetString("PolygonDensifyFactor_DisplayName", resourceCulture);
            }
        }
        
        public static string PolygonSymbology_Description {
            get {
                return ResourceManager.GetString("PolygonSymbology_Description", resourceCulture);
            }
        }
        
        public static string PolygonSymbology_DisplayName {
            get {
                return ResourceManager.GetString("PolygonSymbology_DisplayName", resourceCulture);
            }
        }
        
        public static string PolygonWidthVariance_Description {
            get {
                return ResourceManager.GetString("PolygonWidthVariance_Description", resourceCulture);
            }
        }
        
        public static string PolygonWidthVariance_DisplayName {
            get {
                return ResourceManager.GetString("PolygonWidthVariance_DisplayName", resourceCulture);
            }
        }
        
        public static string PolySketchFillColor_Description {
            get {
                return ResourceManager.GetString("PolySketchFillColor_Description", resourceCulture);
            }
        }
        
        public static string PolySketchFillColor_DisplayName {
            get {
                return ResourceManager.GetString("PolySketchFillColor_DisplayName", resourceCulture);
            }
        }
        
        public static string PolySketchTransparency_Description {
            get {
                return ResourceManager.GetString("PolySketchTransparency_Description", resourceCulture);
            }
        }
        
        public static string PolySketchTransparency_DisplayName {
            get {
                return ResourceManager.GetString("PolySketchTransparency_DisplayName", resourceCulture);
            }
        }
        
        public static string PositionAggregationTime_Description {
            get {
                return ResourceManager.GetString("PositionAggregationTime_Description", resourceCulture);
            }
        }
        
        public static string PositionAggregationTime_DisplayName {
            get {
                return ResourceManager.GetString("PositionAggregationTime_DisplayName", resourceCulture);
            }
        }
        
        public static string PositionCrossColor_Description {
            get {
                return ResourceManager.GetString("PositionCrossColor_Description", resourceCulture);
            }
        }
        
        public static string PositionCrossColor_DisplayName {
            get {
                return ResourceManager.GetString("PositionCrossColor_DisplayName", resourceCulture);
            }
        }
        
        public static string PositionCrossLinePen_Description {
            get {
                return ResourceManager.GetString("PositionCrossLinePen_Description", resourceCulture);
            }
        }
        
        public static string PositionCrossLinePen_DisplayName {
            get {
                return ResourceManager.GetString("PositionCrossLinePen_DisplayName", resourceCulture);
            }
        }
        
        public static string PositionCrossLineWidth_Description {
            get {
                return ResourceManager.GetString("PositionCrossLineWidth_Description", resourceCulture);
            }
        }
        
        public static string PositionCrossLineWidth_DisplayName {
            get {
                return ResourceManager.GetString("PositionCrossLineWidth_DisplayName", resourceCulture);
            }
        }
        
        public static string PositionCrossSize_Description {
            get {
                return ResourceManager.GetString("PositionCrossSize_Description", resourceCulture);
            }
        }
        
        public static string PositionCrossSize_DisplayName {
            get {
                return ResourceManager.GetString("PositionCrossSize_DisplayName", resourceCulture);
            }
        }
        
        public static string PositionUpdateFrequency_Description {
            get {
                return ResourceManager.GetString("PositionUpdateFrequency_Description", resourceCulture);
            }
        }
        
        public static string PositionUpdateFrequency_DisplayName {
            get {
                return ResourceManager.GetString("PositionUpdateFrequency_DisplayName", resourceCulture);
            }
        }
        
        public static string PredefinedAttributesComboboxWidth_Description {
            get {
                return ResourceManager.GetString("PredefinedAttributesComboboxWidth_Description", resourceCulture);
            }
        }
        
        public static string PredefinedAttributesComboboxWidth_DisplayName {
            get {
                return ResourceManager.GetString("PredefinedAttributesComboboxWidth_DisplayName", resourceCulture);
            }
        }
        
        public static string PreferredComputeDevice_Description {
            get {
                return ResourceManager.GetString("PreferredComputeDevice_Description", resourceCulture);
            }
        }
        
        public static string PreferredComputeDevice_DisplayName {
            get {
                return ResourceManager.GetString("PreferredComputeDevice_DisplayName", resourceCulture);
            }
        }
        
        public static string PreventLabelOverlaps_Description {
            get {
                return ResourceManager.GetString("PreventLabelOverlaps_Description", resourceCulture);
            }
        }
        
        public static string PreventLabelOverlaps_DisplayName {
            get {
                return ResourceManager.GetString("PreventLabelOverlaps_DisplayName", resourceCulture);
            }
        }
        
        public static string PreventValueCopying_Description {
            get {
                return ResourceManager.GetString("PreventValueCopying_Description", resourceCulture);
            }
        }
        
        public static string PreventValueCopying_DisplayName {
            get {
                return ResourceManager.GetString("PreventValueCopying_DisplayName", resourceCulture);
            }
        }
        
        public static string PromptGraphicsLayerName_Description {
            get {
                return ResourceManager.GetString("PromptGraphicsLayerName_Description", resourceCulture);
            }
        }
        
        public static string PromptGraphicsLayerName_DisplayName {
            get {
                return ResourceManager.GetString("PromptGraphicsLayerName_DisplayName", resourceCulture);
            }
        }
        
        public static string ProviderType_Description {
            get {
                return ResourceManager.GetString("ProviderType_Description", resourceCulture);
            }
        }
        
        public static string ProviderType_DisplayName {
            get {
                return ResourceManager.GetString("ProviderType_DisplayName", resourceCulture);
            }
        }
        
        public static string ProxyAddress_Description {
            get {
                return ResourceManager.GetString("ProxyAddress_Description", resourceCulture);
            }
        }
        
        public static string ProxyAddress_DisplayName {
            get {
                return ResourceManager.GetString("ProxyAddress_DisplayName", resourceCulture);
            }
        }
        
        public static string ProxyBypassOnLocal_Description {
            get {
                return ResourceManager.GetString("ProxyBypassOnLocal_Description", resourceCulture);
            }
        }
        
        public static string ProxyBypassOnLocal_DisplayName {
            get {
                return ResourceManager.GetString("ProxyBypassOnLocal_DisplayName", resourceCulture);
            }
        }
        
        public static string ProxyCredentials_Description {
            get {
                return ResourceManager.GetString("ProxyCredentials_Description", resourceCulture);
            }
        }
        
        public static string ProxyCredentials_DisplayName {
            get {
                return ResourceManager.GetString("ProxyCredentials_DisplayName", resourceCulture);
            }
        }
        
        public static string ProxyPassword_Description {
            get {
                return ResourceManager.GetString("ProxyPassword_Description", resourceCulture);
            }
        }
        
        public static string ProxyPassword_DisplayName {
            get {
                return ResourceManager.GetString("ProxyPassword_DisplayName", resourceCulture);
            }
        }
        
        public static string ProxyUsage_Description {
            get {
                return ResourceManager.GetString("ProxyUsage_Description", resourceCulture);
            }
        }
        
        public static string ProxyUsage_DisplayName {
            get {
                return ResourceManager.GetString("ProxyUsage_DisplayName", resourceCulture);
            }
        }
        
        public static string ProxyUseCredentials_Description {
            get {
                return ResourceManager.GetString("ProxyUseCredentials_Description", resourceCulture);
            }
        }
        
        public static string ProxyUseCredentials_DisplayName {
            get {
                return ResourceManager.GetString("ProxyUseCredentials_DisplayName", resourceCulture);
            }
        }
        
        public static string ProxyUserName_Description {
            get {
                return ResourceManager.GetString("ProxyUserName_Description", resourceCulture);
            }
        }
        
        public static string ProxyUserName_DisplayName {
            get {
                return ResourceManager.GetString("ProxyUserName_DisplayName", resourceCulture);
            }
        }
        
        public static string PyramidResampleType_Description {
            get {
                return ResourceManager.GetString("PyramidResampleType_Description", resourceCulture);
            }
        }
        
        public static string PyramidResampleType_DisplayName {
            get {
                return ResourceManager.GetString("PyramidResampleType_DisplayName", resourceCulture);
            }
        }
        
        public static string RasterCacheMBx64_Description {
            get {
                return ResourceManager.GetString("RasterCacheMBx64_Description", resourceCulture);
            }
        }
        
        public static string RasterCacheMBx64_DisplayName {
            get {
                return ResourceManager.GetString("RasterCacheMBx64_DisplayName", resourceCulture);
            }
        }
        
        public static string RasterCacheMBx86_Description {
            get {
                return ResourceManager.GetString("RasterCacheMBx86_Description", resourceCulture);
            }
        }
        
        public static string RasterCacheMBx86_DisplayName {
            get {
                return ResourceManager.GetString("RasterCacheMBx86_DisplayName", resourceCulture);
            }
        }
        
        public static string ReadonlyColumnHelper_Description {
            get {
                return ResourceManager.GetString("ReadonlyColumnHelper_Description", resourceCulture);
            }
        }
        
        public static string ReadonlyColumnHelper_DisplayName {
            get {
                return ResourceManager.GetString("ReadonlyColumnHelper_DisplayName", resourceCulture);
            }
        }
        
        public static string Regex_Description {
            get {
                return ResourceManager.GetString("Regex_Description", resourceCulture);
            }
        }
        
        public static string Regex_DisplayName {
            get {
                return ResourceManager.GetString("Regex_DisplayName", resourceCulture);
            }
        }
        
        public static string ReloadBeforeStartEditing_Description {
            get {
                return ResourceManager.GetString("ReloadBeforeStartEditing_Description", resourceCulture);
            }
        }
        
        public static string ReloadBeforeStartEditing_DisplayName {
            get {
                return ResourceManager.GetString("ReloadBeforeStartEditing_DisplayName", resourceCulture);
            }
        }
        
        public static string SaveEditsReminder_Description {
            get {
                return ResourceManager.GetString("SaveEditsReminder_Description", resourceCulture);
            }
        }
        
        public static string SaveEditsReminder_DisplayName {
            get {
                return ResourceManager.GetString("SaveEditsReminder_DisplayName", resourceCulture);
            }
        }
        
        public static string ScalebarBackgroundColor_Description {
            get {
                return ResourceManager.GetString("ScalebarBackgroundColor_Description", resourceCulture);
            }
        }
        
        public static string ScalebarBackgroundColor_DisplayName {
            get {
                return ResourceManager.GetString("ScalebarBackgroundColor_DisplayName", resourceCulture);
            }
        }
        
        public static string ScalebarColor_Description {
            get {
                return ResourceManager.GetString("ScalebarColor_Description", resourceCulture);
            }
        }
        
        public static string ScalebarColor_DisplayName {
            get {
                return ResourceManager.GetString("ScalebarColor_DisplayName", resourceCulture);
            }
        }
        
        public static string ScalebarLabeling_Description {
            get {
                return ResourceManager.GetString("ScalebarLabeling_Description", resourceCulture);
            }
        }
        
        public static string ScalebarLabeling_DisplayName {
            get {
                return ResourceManager.GetString("ScalebarLabeling_DisplayName", resourceCulture);
            }
        }
        
        public static string ScalebarLineStyle_Description {
            get {
                return ResourceManager.GetString("ScalebarLineStyle_Description", resourceCulture);
            }
        }
        
        public static string ScalebarLineStyle_DisplayName {
            get {
                return ResourceManager.GetString("ScalebarLineStyle_DisplayName", resourceCulture);
            }
        }
        
        public static string SelectedFeaturesColumn_Description {
            get {
                return ResourceManager.GetString("SelectedFeaturesColumn_Description", resourceCulture);
            }
        }
        
        public static string SelectedFeaturesColumn_DisplayName {
            get {
                return ResourceManager.GetString("SelectedFeaturesColumn_DisplayName", resourceCulture);
            }
        }
        
        public static string SelectedFeaturesCountColumn_Description {
            get {
                return ResourceManager.GetString("SelectedFeaturesCountColumn_Description", resourceCulture);
            }
        }
        
        public static string SelectedFeaturesCountColumn_DisplayName {
            get {
                return ResourceManager.GetString("SelectedFeaturesCountColumn_DisplayName", resourceCulture);
            }
        }
        
        public static string SelectionAfterCut_Description {
            get {
                return ResourceManager.GetString("SelectionAfterCut_Description", resourceCulture);
            }
        }
        
        public static string SelectionAfterCut_DisplayName {
            get {
                return ResourceManager.GetString("SelectionAfterCut_DisplayName", resourceCulture);
            }
        }
        
        public static string SelectionAfterExplodeDissolveRemoveInnerRings_Description {
            get {
                return ResourceManager.GetString("SelectionAfterExplodeDissolveRemoveInnerRings_Description", resourceCulture);
            }
        }
        
        public static string SelectionAfterExplodeDissolveRemoveInnerRings_DisplayName {
            get {
                return ResourceManager.GetString("SelectionAfterExplodeDissolveRemoveInnerRings_DisplayName", resourceCulture);
            }
        }
        
        public static string SelectionColor_Description {
            get {
                return ResourceManager.GetString("SelectionColor_Description", resourceCulture);
            }
        }
        
        public static string SelectionColor_DisplayName {
            get {
                return ResourceManager.GetString("SelectionColor_DisplayName", resourceCulture);
            }
        }
        
        public static string SetHeightsToDem_Description {
            get {
                return ResourceManager.GetString("SetHeightsToDem_Description", resourceCulture);
            }
        }
        
        public static string SetHeightsToDem_DisplayName {
            get {
                return ResourceManager.GetString("SetHeightsToDem_DisplayName", resourceCulture);
            }
        }
        
        public static string ShadingContrast_Description {
            get {
                return ResourceManager.GetString("ShadingContrast_Description", resourceCulture);
            }
        }
        
        public static string ShadingContrast_DisplayName {
            get {
                return ResourceManager.GetString("ShadingContrast_DisplayName", resourceCulture);
            }
        }
        
        public static string Shininess_Description {
            get {
                return ResourceManager.GetString("Shininess_Description", resourceCulture);
            }
        }
        
        public static string Shininess_DisplayName {
            get {
                return ResourceManager.GetString("Shininess_DisplayName", resourceCulture);
            }
        }
        
        public static string ShowBLOBFields_Description {
            get {
                return ResourceManager.GetString("ShowBLOBFields_Description", resourceCulture);
            }
        }
        
        public static string ShowBLOBFields_DisplayName {
            get {
                return ResourceManager.GetString("ShowBLOBFields_DisplayName", resourceCulture);
            }
        }
        
        public static string ShowCopyFeaturesDialog_Description {
            get {
                return ResourceManager.GetString("ShowCopyFeaturesDialog_Description", resourceCulture);
            }
        }
        
        public static string ShowCopyFeaturesDialog_DisplayName {
            get {
                return ResourceManager.GetString("ShowCopyFeaturesDialog_DisplayName", resourceCulture);
            }
        }
        
        public static string ShowCutMeasurement_Description {
            get {
                return ResourceManager.GetString("ShowCutMeasurement_Description", resourceCulture);
            }
        }
        
        public static string ShowCutMeasurement_DisplayName {
            get {
                return ResourceManager.GetString("ShowCutMeasurement_DisplayName", resourceCulture);
            }
        }
        
        public static string ShowGpsHeightLabel_Description {
            get {
                return ResourceManager.GetString("ShowGpsHeightLabel_Description", resourceCulture);
            }
        }
        
        public static string ShowGpsHeightLabel_DisplayName {
            get {
                return ResourceManager.GetString("ShowGpsHeightLabel_DisplayName", resourceCulture);
            }
        }
        
        public static string ShowGrid_Description {
            get {
                return ResourceManager.GetString("ShowGrid_Description", resourceCulture);
            }
        }
        
        public static string ShowGrid_DisplayName {
            get {
                return ResourceManager.GetString("ShowGrid_DisplayName", resourceCulture);
            }
        }
        
        public static string ShowLabel_Description {
            get {
                return ResourceManager.GetString("ShowLabel_Description", resourceCulture);
            }
        }
        
        public static string ShowLabel_DisplayName {
            get {
                return ResourceManager.GetString("ShowLabel_DisplayName", resourceCulture);
            }
        }
        
        public static string ShowLabel3D_Description {
            get {
                return ResourceManager.GetString("ShowLabel3D_Description", resourceCulture);
            }
        }
        
        public static string ShowLabel3D_DisplayName {
            get {
                return ResourceManager.GetString("ShowLabel3D_DisplayName", resourceCulture);
            }
        }
        
        public static string ShowLayerSelectionCount_Description {
            get {
                return ResourceManager.GetString("ShowLayerSelectionCount_Description", resourceCulture);
            }
        }
        
        public static string ShowLayerSelectionCount_DisplayName {
            get {
                return ResourceManager.GetString("ShowLayerSelectionCount_DisplayName", resourceCulture);
            }
        }
        
        public static string ShowMeasurement_Description {
            get {
                return ResourceManager.GetString("ShowMeasurement_Description", resourceCulture);
            }
        }
        
        public static string ShowMeasurement_DisplayName {
            get {
                return ResourceManager.GetString("ShowMeasurement_DisplayName", resourceCulture);
            }
        }
        
        public static string ShowMessageDialogOnRasterError_Description {
            get {
                return ResourceManager.GetString("ShowMessageDialogOnRasterError_Description", resourceCulture);
            }
        }
        
        public static string ShowMessageDialogOnRasterError_DisplayName {
            get {
                return ResourceManager.GetString("ShowMessageDialogOnRasterError_DisplayName", resourceCulture);
            }
        }
        
        public static string ShowRecentProjects_Description {
            get {
                return ResourceManager.GetString("ShowRecentProjects_Description", resourceCulture);
            }
        }
        
        public static string ShowRecentProjects_DisplayName {
            get {
                return ResourceManager.GetString("ShowRecentProjects_DisplayName", resourceCulture);
            }
        }
        
        public static string ShowSnapHintLabel_Description {
            get {
                return ResourceManager.GetString("ShowSnapHintLabel_Description", resourceCulture);
            }
        }
        
        public static string ShowSnapHintLabel_DisplayName {
            get {
                return ResourceManager.GetString("ShowSnapHintLabel_DisplayName", resourceCulture);
            }
        }
        
        public static string ShowVerticalCursor_Description {
            get {
                return ResourceManager.GetString("ShowVerticalCursor_Description", resourceCulture);
            }
        }
        
        public static string ShowVerticalCursor_DisplayName {
            get {
                return ResourceManager.GetString("ShowVerticalCursor_DisplayName", resourceCulture);
            }
        }
        
        public static string ShowVertices_Description {
            get {
                return ResourceManager.GetString("ShowVertices_Description", resourceCulture);
            }
        }
        
        public static string ShowVertices_DisplayName {
            get {
                return ResourceManager.GetString("ShowVertices_DisplayName", resourceCulture);
            }
        }
        
        public static string ShowWarningWhenIgnoringProjectSettings_Description {
            get {
                return ResourceManager.GetString("ShowWarningWhenIgnoringProjectSettings_Description", resourceCulture);
            }
        }
        
        public static string ShowWarningWhenIgnoringProjectSettings_DisplayName {
            get {
                return ResourceManager.GetString("ShowWarningWhenIgnoringProjectSettings_DisplayName", resourceCulture);
            }
        }
        
        public static string ShowZCoordinate_Description {
            get {
                return ResourceManager.GetString("ShowZCoordinate_Description", resourceCulture);
            }
        }
        
        public static string ShowZCoordinate_DisplayName {
            get {
                return ResourceManager.GetString("ShowZCoordinate_DisplayName", resourceCulture);
            }
        }
        
        public static string SideMaterial3D_Description {
            get {
                return ResourceManager.GetString("SideMaterial3D_Description", resourceCulture);
            }
        }
        
        public static string SideMaterial3D_DisplayName {
            get {
                return ResourceManager.GetString("SideMaterial3D_DisplayName", resourceCulture);
            }
        }
        
        public static string SignalInvalidationTime_Description {
            get {
                return ResourceManager.GetString("SignalInvalidationTime_Description", resourceCulture);
            }
        }
        
        public static string SignalInvalidationTime_DisplayName {
            get {
                return ResourceManager.GetString("SignalInvalidationTime_DisplayName", resourceCulture);
            }
        }
        
        public static string SignalTimeoutTime_Description {
            get {
                return ResourceManager.GetString("SignalTimeoutTime_Description", resourceCulture);
            }
        }
        
        public static string SignalTimeoutTime_DisplayName {
            get {
                return ResourceManager.GetString("SignalTimeoutTime_DisplayName", resourceCulture);
            }
        }
        
        public static string SketchColor_Description {
            get {
                return ResourceManager.GetString("SketchColor_Description", resourceCulture);
            }
        }
        
        public static string SketchColor_DisplayName {
            get {
                return ResourceManager.GetString("SketchColor_DisplayName", resourceCulture);
            }
        }
        
        public static string SketchFillSymbol_Description {
            get {
                return ResourceManager.GetString("SketchFillSymbol_Description", resourceCulture);
            }
        }
        
        public static string SketchFillSymbol_DisplayName {
            get {
                return ResourceManager.GetString("SketchFillSymbol_DisplayName", resourceCulture);
            }
        }
        
        public static string SketchLineSymbol_Description {
            get {
                return ResourceManager.GetString("SketchLineSymbol_Description", resourceCulture);
            }
        }
        
        public static string SketchLineSymbol_DisplayName {
            get {
                return ResourceManager.GetString("SketchLineSymbol_DisplayName", resourceCulture);
            }
        }
        
        public static string SkipFirstPyramidLevel_Description {
            get {
                return ResourceManager.GetString("SkipFirstPyramidLevel_Description", resourceCulture);
            }
        }
        
        public static string SkipFirstPyramidLevel_DisplayName {
            get {
                return ResourceManager.GetString("SkipFirstPyramidLevel_DisplayName", resourceCulture);
            }
        }
        
        public static string SmallCrossSymbol_Description {
            get {
                return ResourceManager.GetString("SmallCrossSymbol_Description", resourceCulture);
            }
        }
        
        public static string SmallCrossSymbol_DisplayName {
            get {
                return ResourceManager.GetString("SmallCrossSymbol_DisplayName", resourceCulture);
            }
        }
        
        public static string SmoothingMode_Description {
            get {
                return ResourceManager.GetString("SmoothingMode_Description", resourceCulture);
            }
        }
        
        public static string SmoothingMode_DisplayName {
            get {
                return ResourceManager.GetString("SmoothingMode_DisplayName", resourceCulture);
            }
        }
        
        public static string SnapDistPixel_Description {
            get {
                return ResourceManager.GetString("SnapDistPixel_Description", resourceCulture);
            }
        }
        
        public static string SnapDistPixel_DisplayName {
            get {
                return ResourceManager.GetString("SnapDistPixel_DisplayName", resourceCulture);
            }
        }
        
        public static string SnapHintLabeling_Description {
            get {
                return ResourceManager.GetString("SnapHintLabeling_Description", resourceCulture);
            }
        }
        
        public static string SnapHintLabeling_DisplayName {
            get {
                return ResourceManager.GetString("SnapHintLabeling_DisplayName", resourceCulture);
            }
        }
        
        public static string SnapLines_Description {
            get {
                return ResourceManager.GetString("SnapLines_Description", resourceCulture);
            }
        }
        
        public static string SnapLines_DisplayName {
            get {
                return ResourceManager.GetString("SnapLines_DisplayName", resourceCulture);
            }
        }
        
        public static string Snapping_Description {
            get {
                return ResourceManager.GetString("Snapping_Description", resourceCulture);
            }
        }
        
        public static string Snapping_DisplayName {
            get {
                return ResourceManager.GetString("Snapping_DisplayName", resourceCulture);
            }
        }
        
        public static string SnapSketch_Description {
            get {
                return ResourceManager.GetString("SnapSketch_Description", resourceCulture);
            }
        }
        
        public static string SnapSketch_DisplayName {
            get {
                return ResourceManager.GetString("SnapSketch_DisplayName", resourceCulture);
            }
        }
        
        public static string SpatialReferenceString_Description {
            get {
                return ResourceManager.GetString("SpatialReferenceString_Description", resourceCulture);
            }
        }
        
        public static string SpatialReferenceString_DisplayName {
            get {
                return ResourceManager.GetString("SpatialReferenceString_DisplayName", resourceCulture);
            }
        }
        
        public static string SpecificMapScale_Description {
            get {
                return ResourceManager.GetString("SpecificMapScale_Description", resourceCulture);
            }
        }
        
        public static string SpecificMapScale_DisplayName {
            get {
                return ResourceManager.GetString("SpecificMapScale_DisplayName", resourceCulture);
            }
        }
        
        public static string Specular_Description {
            get {
                return ResourceManager.GetString("Specular_Description", resourceCulture);
            }
        }
        
        public static string Specular_DisplayName {
            get {
                return ResourceManager.GetString("Specular_DisplayName", resourceCulture);
            }
        }
        
        public static string StepSize_Description {
            get {
                return ResourceManager.GetString("StepSize_Description", resourceCulture);
            }
        }
        
        public static string StepSize_DisplayName {
            get {
                return ResourceManager.GetString("StepSize_DisplayName", resourceCulture);
            }
        }
        
        public static string StepSizeX_Description {
            get {
                return ResourceManager.GetString("StepSizeX_Description", resourceCulture);
            }
        }
        
        public static string StepSizeX_DisplayName {
            get {
                return ResourceManager.GetString("StepSizeX_DisplayName", resourceCulture);
            }
        }
        
        public static string StepSizeY_Description {
            get {
                return ResourceManager.GetString("StepSizeY_Description", resourceCulture);
            }
        }
        
        public static string StepSizeY_DisplayName {
            get {
                return ResourceManager.GetString("StepSizeY_DisplayName", resourceCulture);
            }
        }
        
        public static string StickyMoveTolerance_Description {
            get {
                return ResourceManager.GetString("StickyMoveTolerance_Description", resourceCulture);
            }
        }
        
        public static string StickyMoveTolerance_DisplayName {
            get {
                return ResourceManager.GetString("StickyMoveTolerance_DisplayName", resourceCulture);
            }
        }
        
        public static string SuggestedBrowseLocation_Description {
            get {
                return ResourceManager.GetString("SuggestedBrowseLocation_Description", resourceCulture);
            }
        }
        
        public static string SuggestedBrowseLocation_DisplayName {
            get {
                return ResourceManager.GetString("SuggestedBrowseLocation_DisplayName", resourceCulture);
            }
        }
        
        public static string SwitchFeatureAttributesToSelection_Description {
            get {
                return ResourceManager.GetString("SwitchFeatureAttributesToSelection_Description", resourceCulture);
            }
        }
        
        public static string SwitchFeatureAttributesToSelection_DisplayName {
            get {
                return ResourceManager.GetString("SwitchFeatureAttributesToSelection_DisplayName", resourceCulture);
            }
        }
        
        public static string SymbolScale_Description {
            get {
                return ResourceManager.GetString("SymbolScale_Description", resourceCulture);
            }
        }
        
        public static string SymbolScale_DisplayName {
            get {
                return ResourceManager.GetString("SymbolScale_DisplayName", resourceCulture);
            }
        }
        
        public static string TargetHeight_Description {
            get {
                return ResourceManager.GetString("TargetHeight_Description", resourceCulture);
            }
        }
        
        public static string TargetHeight_DisplayName {
            get {
                return ResourceManager.GetString("TargetHeight_DisplayName", resourceCulture);
            }
        }
        
        public static string TempDirectory_Description {
            get {
                return ResourceManager.GetString("TempDirectory_Description", resourceCulture);
            }
        }
        
        public static string TempDirectory_DisplayName {
            get {
                return ResourceManager.GetString("TempDirectory_DisplayName", resourceCulture);
            }
        }
        
        public static string ThickLines_Description {
            get {
                return ResourceManager.GetString("ThickLines_Description", resourceCulture);
            }
        }
        
        public static string ThickLines_DisplayName {
            get {
                return ResourceManager.GetString("ThickLines_DisplayName", resourceCulture);
            }
        }
        
        public static string Ticks_Description {
            get {
                return ResourceManager.GetString("Ticks_Description", resourceCulture);
            }
        }
        
        public static string Ticks_DisplayName {
            get {
                return ResourceManager.GetString("Ticks_DisplayName", resourceCulture);
            }
        }
        
        public static string TickSize_Description {
            get {
                return ResourceManager.GetString("TickSize_Description", resourceCulture);
            }
        }
        
        public static string TickSize_DisplayName {
            get {
                return ResourceManager.GetString("TickSize_DisplayName", resourceCulture);
            }
        }
        
        public static string TmsCacheDirectory_Description {
            get {
                return ResourceManager.GetString("TmsCacheDirectory_Description", resourceCulture);
            }
        }
        
        public static string TmsCacheDirectory_DisplayName {
            get {
                return ResourceManager.GetString("TmsCacheDirectory_DisplayName", resourceCulture);
            }
        }
        
        public static string ToggleTracingForAllTools_Description {
            get {
                return ResourceManager.GetString("ToggleTracingForAllTools_Description", resourceCulture);
            }
        }
        
        public static string ToggleTracingForAllTools_DisplayName {
            get {
                return ResourceManager.GetString("ToggleTracingForAllTools_DisplayName", resourceCulture);
            }
        }
        
        public static string TopMaterial3D_Description {
            get {
                return ResourceManager.GetString("TopMaterial3D_Description", resourceCulture);
            }
        }
        
        public static string TopMaterial3D_DisplayName {
            get {
                return ResourceManager.GetString("TopMaterial3D_DisplayName", resourceCulture);
            }
        }
        
        public static string TracingAcrossMultipleFeatures_Description {
            get {
                return ResourceManager.GetString("TracingAcrossMultipleFeatures_Description", resourceCulture);
            }
        }
        
        public static string TracingAcrossMultipleFeatures_DisplayName {
            get {
                return ResourceManager.GetString("TracingAcrossMultipleFeatures_DisplayName", resourceCulture);
            }
        }
        
        public static string TracingHintLabeling_Description {
            get {
                return ResourceManager.GetString("TracingHintLabeling_Description", resourceCulture);
            }
        }
        
        public static string TracingHintLabeling_DisplayName {
            get {
                return ResourceManager.GetString("TracingHintLabeling_DisplayName", resourceCulture);
            }
        }
        
        public static string TracingMaxLineCount_Description {
            get {
                return ResourceManager.GetString("TracingMaxLineCount_Description", resourceCulture);
            }
        }
        
        public static string TracingMaxLineCount_DisplayName {
            get {
                return ResourceManager.GetString("TracingMaxLineCount_DisplayName", resourceCulture);
            }
        }
        
        public static string Transparency_Description {
            get {
                return ResourceManager.GetString("Transparency_Description", resourceCulture);
            }
        }
        
        public static string Transparency_DisplayName {
            get {
                return ResourceManager.GetString("Transparency_DisplayName", resourceCulture);
            }
        }
        
        public static string UseGGADilution_Description {
            get {
                return ResourceManager.GetString("UseGGADilution_Description", resourceCulture);
            }
        }
        
        public static string UseGGADilution_DisplayName {
            get {
                return ResourceManager.GetString("UseGGADilution_DisplayName", resourceCulture);
            }
        }
        
        public static string UseGlobalBrowseRestoreKey_Description {
            get {
                return ResourceManager.GetString("UseGlobalBrowseRestoreKey_Description", resourceCulture);
            }
        }
        
        public static string UseGlobalBrowseRestoreKey_DisplayName {
            get {
                return ResourceManager.GetString("UseGlobalBrowseRestoreKey_DisplayName", resourceCulture);
            }
        }
        
        public static string UseHandle_Description {
            get {
                return ResourceManager.GetString("UseHandle_Description", resourceCulture);
            }
        }
        
        public static string UseHandle_DisplayName {
            get {
                return ResourceManager.GetString("UseHandle_DisplayName", resourceCulture);
            }
        }
        
        public static string UseMapSpatialReference_Description {
            get {
                return ResourceManager.GetString("UseMapSpatialReference_Description", resourceCulture);
            }
        }
        
        public static string UseMapSpatialReference_DisplayName {
            get {
                return ResourceManager.GetString("UseMapSpatialReference_DisplayName", resourceCulture);
            }
        }
        
        public static string UseNameInToc_Description {
            get {
                return ResourceManager.GetString("UseNameInToc_Description", resourceCulture);
            }
        }
        
        public static string UseNameInToc_DisplayName {
            get {
                return ResourceManager.GetString("UseNameInToc_DisplayName", resourceCulture);
            }
        }
        
        public static string ValueFormatting_Description {
            get {
                return ResourceManager.GetString("ValueFormatting_Description", resourceCulture);
            }
        }
        
        public static string ValueFormatting_DisplayName {
            get {
                return ResourceManager.GetString("ValueFormatting_DisplayName", resourceCulture);
            }
        }
        
        public static string VertexSnapColor_Description {
            get {
                return ResourceManager.GetString("VertexSnapColor_Description", resourceCulture);
            }
        }
        
        public static string VertexSnapColor_DisplayName {
            get {
                return ResourceManager.GetString("VertexSnapColor_DisplayName", resourceCulture);
            }
        }
        
        public static string VertexSnapSymbol_Description {
            get {
                return ResourceManager.GetString("VertexSnapSymbol_Description", resourceCulture);
            }
        }
        
        public static string VertexSnapSymbol_DisplayName {
            get {
                return ResourceManager.GetString("VertexSnapSymbol_DisplayName", resourceCulture);
            }
        }
        
        public static string VertexSymbol_Description {
            get {
                return ResourceManager.GetString("VertexSymbol_Description", resourceCulture);
            }
        }
        
        public static string VertexSymbol_DisplayName {
            get {
                return ResourceManager.GetString("VertexSymbol_DisplayName", resourceCulture);
            }
        }
        
        public static string VerticalLabeling_Description {
            get {
                return ResourceManager.GetString("VerticalLabeling_Description", resourceCulture);
            }
        }
        
        public static string VerticalLabeling_DisplayName {
            get {
                return ResourceManager.GetString("VerticalLabeling_DisplayName", resourceCulture);
            }
        }
        
        public static string ViewshedPointSymbology_Description {
            get {
                return ResourceManager.GetString("ViewshedPointSymbology_Description", resourceCulture);
            }
        }
        
        public static string ViewshedPointSymbology_DisplayName {
            get {
                return ResourceManager.GetString("ViewshedPointSymbology_DisplayName", resourceCulture);
            }
        }
        
        public static string ViewshedQuality_Description {
            get {
                return ResourceManager.GetString("ViewshedQuality_Description", resourceCulture);
            }
        }
        
        public static string ViewshedQuality_DisplayName {
            get {
                return ResourceManager.GetString("ViewshedQuality_DisplayName", resourceCulture);
            }
        }
        
        public static string Wgs84EllipsoidHeight_Description {
            get {
                return ResourceManager.GetString("Wgs84EllipsoidHeight_Description", resourceCulture);
            }
        }
        
        public static string Wgs84EllipsoidHeight_DisplayName {
            get {
                return ResourceManager.GetString("Wgs84EllipsoidHeight_DisplayName", resourceCulture);
            }
        }
        
        public static string ZfpTolerance_Description {
            get {
                return ResourceManager.GetString("ZfpTolerance_Description", resourceCulture);
            }
        }
        
        public static string ZfpTolerance_DisplayName {
            get {
                return ResourceManager.GetString("ZfpTolerance_DisplayName", resourceCulture);
            }
        }
        
        public static string ZoomFactor_Description {
            get {
                return ResourceManager.GetString("ZoomFactor_Description", resourceCulture);
            }
        }
        
        public static string ZoomFactor_DisplayName {
            get {
                return ResourceManager.GetString("ZoomFactor_DisplayName", resourceCulture);
            }
        }
        
        public static string ZoomToFlightTime_Description {
            get {
                return ResourceManager.GetString("ZoomToFlightTime_Description", resourceCulture);
            }
        }
        
        public static string ZoomToFlightTime_DisplayName {
            get {
                return ResourceManager.GetString("ZoomToFlightTime_DisplayName", resourceCulture);
            }
        }
    }
}
