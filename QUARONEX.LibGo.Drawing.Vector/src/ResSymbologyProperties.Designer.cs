namespace QUARONEX.LibGo.Drawing.Vector {
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Nachschlagen lokalisierter Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die ResX-Datei und führen Sie ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ResSymbologyProperties {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ResSymbologyProperties() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("QUARONEX.LibGo.Drawing.Vector.ResSymbologyProperties", typeof(ResSymbologyProperties).Assembly);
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
        
        public static string AlbedoColor_Description {
            get {
                return ResourceManager.GetString("AlbedoColor_Description", resourceCulture);
            }
        }
        
        public static string AlbedoColor_DisplayName {
            get {
                return ResourceManager.GetString("AlbedoColor_DisplayName", resourceCulture);
            }
        }
        
        public static string AlbedoFactor_Description {
            get {
                return ResourceManager.GetString("AlbedoFactor_Description", resourceCulture);
            }
        }
        
        public static string AlbedoFactor_DisplayName {
            get {
                return ResourceManager.GetString("AlbedoFactor_DisplayName", resourceCulture);
            }
        }
        
        public static string AlbedoTexture_Description {
            get {
                return ResourceManager.GetString("AlbedoTexture_Description", resourceCulture);
            }
        }
        
        public static string AlbedoTexture_DisplayName {
            get {
                return ResourceManager.GetString("AlbedoTexture_DisplayName", resourceCulture);
            }
        }
        
        public static string Alignment_Description {
            get {
                return ResourceManager.GetString("Alignment_Description", resourceCulture);
            }
        }
        
        public static string Alignment_DisplayName {
            get {
                return ResourceManager.GetString("Alignment_DisplayName", resourceCulture);
            }
        }
        
        public static string AlphaClipOff_Description {
            get {
                return ResourceManager.GetString("AlphaClipOff_Description", resourceCulture);
            }
        }
        
        public static string AlphaClipOff_DisplayName {
            get {
                return ResourceManager.GetString("AlphaClipOff_DisplayName", resourceCulture);
            }
        }
        
        public static string AlphaMode_Description {
            get {
                return ResourceManager.GetString("AlphaMode_Description", resourceCulture);
            }
        }
        
        public static string AlphaMode_DisplayName {
            get {
                return ResourceManager.GetString("AlphaMode_DisplayName", resourceCulture);
            }
        }
        
        public static string AnchorEnd_Description {
            get {
                return ResourceManager.GetString("AnchorEnd_Description", resourceCulture);
            }
        }
        
        public static string AnchorEnd_DisplayName {
            get {
                return ResourceManager.GetString("AnchorEnd_DisplayName", resourceCulture);
            }
        }
        
        public static string AnchorStart_Description {
            get {
                return ResourceManager.GetString("AnchorStart_Description", resourceCulture);
            }
        }
        
        public static string AnchorStart_DisplayName {
            get {
                return ResourceManager.GetString("AnchorStart_DisplayName", resourceCulture);
            }
        }
        
        public static string BackColor_Description {
            get {
                return ResourceManager.GetString("BackColor_Description", resourceCulture);
            }
        }
        
        public static string BackColor_DisplayName {
            get {
                return ResourceManager.GetString("BackColor_DisplayName", resourceCulture);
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
        
        public static string BoxColor_Description {
            get {
                return ResourceManager.GetString("BoxColor_Description", resourceCulture);
            }
        }
        
        public static string BoxColor_DisplayName {
            get {
                return ResourceManager.GetString("BoxColor_DisplayName", resourceCulture);
            }
        }
        
        public static string CastAndReceiveShadows_Description {
            get {
                return ResourceManager.GetString("CastAndReceiveShadows_Description", resourceCulture);
            }
        }
        
        public static string CastAndReceiveShadows_DisplayName {
            get {
                return ResourceManager.GetString("CastAndReceiveShadows_DisplayName", resourceCulture);
            }
        }
        
        public static string Category_Classes {
            get {
                return ResourceManager.GetString("Category_Classes", resourceCulture);
            }
        }
        
        public static string Category_labeling {
            get {
                return ResourceManager.GetString("Category_labeling", resourceCulture);
            }
        }
        
        public static string Category_labelplacement3d {
            get {
                return ResourceManager.GetString("Category_labelplacement3d", resourceCulture);
            }
        }
        
        public static string Category_linesymbol {
            get {
                return ResourceManager.GetString("Category_linesymbol", resourceCulture);
            }
        }
        
        public static string Category_Symbology {
            get {
                return ResourceManager.GetString("Category_Symbology", resourceCulture);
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
        
        public static string ClipBorder_Description {
            get {
                return ResourceManager.GetString("ClipBorder_Description", resourceCulture);
            }
        }
        
        public static string ClipBorder_DisplayName {
            get {
                return ResourceManager.GetString("ClipBorder_DisplayName", resourceCulture);
            }
        }
        
        public static string ClipLine_Description {
            get {
                return ResourceManager.GetString("ClipLine_Description", resourceCulture);
            }
        }
        
        public static string ClipLine_DisplayName {
            get {
                return ResourceManager.GetString("ClipLine_DisplayName", resourceCulture);
            }
        }
        
        public static string Color_Description {
            get {
                return ResourceManager.GetString("Color_Description", resourceCulture);
            }
        }
        
        public static string Color_DisplayName {
            get {
                return ResourceManager.GetString("Color_DisplayName", resourceCulture);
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
        
        public static string CompoundArray_Description {
            get {
                return ResourceManager.GetString("CompoundArray_Description", resourceCulture);
            }
        }
        
        public static string CompoundArray_DisplayName {
            get {
                return ResourceManager.GetString("CompoundArray_DisplayName", resourceCulture);
            }
        }
        
        public static string DashCap_Description {
            get {
                return ResourceManager.GetString("DashCap_Description", resourceCulture);
            }
        }
        
        public static string DashCap_DisplayName {
            get {
                return ResourceManager.GetString("DashCap_DisplayName", resourceCulture);
            }
        }
        
        public static string DashOffset_Description {
            get {
                return ResourceManager.GetString("DashOffset_Description", resourceCulture);
            }
        }
        
        public static string DashOffset_DisplayName {
            get {
                return ResourceManager.GetString("DashOffset_DisplayName", resourceCulture);
            }
        }
        
        public static string DashPattern_Description {
            get {
                return ResourceManager.GetString("DashPattern_Description", resourceCulture);
            }
        }
        
        public static string DashPattern_DisplayName {
            get {
                return ResourceManager.GetString("DashPattern_DisplayName", resourceCulture);
            }
        }
        
        public static string DashStyle_Description {
            get {
                return ResourceManager.GetString("DashStyle_Description", resourceCulture);
            }
        }
        
        public static string DashStyle_DisplayName {
            get {
                return ResourceManager.GetString("DashStyle_DisplayName", resourceCulture);
            }
        }
        
        public static string DepthTest_Description {
            get {
                return ResourceManager.GetString("DepthTest_Description", resourceCulture);
            }
        }
        
        public static string DepthTest_DisplayName {
            get {
                return ResourceManager.GetString("DepthTest_DisplayName", resourceCulture);
            }
        }
        
        public static string EmissiveColor_Description {
            get {
                return ResourceManager.GetString("EmissiveColor_Description", resourceCulture);
            }
        }
        
        public static string EmissiveColor_DisplayName {
            get {
                return ResourceManager.GetString("EmissiveColor_DisplayName", resourceCulture);
            }
        }
        
        public static string EmissiveFactor_Description {
            get {
                return ResourceManager.GetString("EmissiveFactor_Description", resourceCulture);
            }
        }
        
        public static string EmissiveFactor_DisplayName {
            get {
                return ResourceManager.GetString("EmissiveFactor_DisplayName", resourceCulture);
            }
        }
        
        public static string EmissiveTexture_Description {
            get {
                return ResourceManager.GetString("EmissiveTexture_Description", resourceCulture);
            }
        }
        
        public static string EmissiveTexture_DisplayName {
            get {
                return ResourceManager.GetString("EmissiveTexture_DisplayName", resourceCulture);
            }
        }
        
        public static string EndCap_Description {
            get {
                return ResourceManager.GetString("EndCap_Description", resourceCulture);
            }
        }
        
        public static string EndCap_DisplayName {
            get {
                return ResourceManager.GetString("EndCap_DisplayName", resourceCulture);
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
        
        public static string FillBrushType_Description {
            get {
                return ResourceManager.GetString("FillBrushType_Description", resourceCulture);
            }
        }
        
        public static string FillBrushType_DisplayName {
            get {
                return ResourceManager.GetString("FillBrushType_DisplayName", resourceCulture);
            }
        }
        
        public static string FillColor_Description {
            get {
                return ResourceManager.GetString("FillColor_Description", resourceCulture);
            }
        }
        
        public static string FillColor_DisplayName {
            get {
                return ResourceManager.GetString("FillColor_DisplayName", resourceCulture);
            }
        }
        
        public static string Font_Description {
            get {
                return ResourceManager.GetString("Font_Description", resourceCulture);
            }
        }
        
        public static string Font_DisplayName {
            get {
                return ResourceManager.GetString("Font_DisplayName", resourceCulture);
            }
        }
        
        public static string FontColor_Description {
            get {
                return ResourceManager.GetString("FontColor_Description", resourceCulture);
            }
        }
        
        public static string FontColor_DisplayName {
            get {
                return ResourceManager.GetString("FontColor_DisplayName", resourceCulture);
            }
        }
        
        public static string FontSize_Description {
            get {
                return ResourceManager.GetString("FontSize_Description", resourceCulture);
            }
        }
        
        public static string FontSize_DisplayName {
            get {
                return ResourceManager.GetString("FontSize_DisplayName", resourceCulture);
            }
        }
        
        public static string FontStyle_Description {
            get {
                return ResourceManager.GetString("FontStyle_Description", resourceCulture);
            }
        }
        
        public static string FontStyle_DisplayName {
            get {
                return ResourceManager.GetString("FontStyle_DisplayName", resourceCulture);
            }
        }
        
        public static string FontSymbol_Description {
            get {
                return ResourceManager.GetString("FontSymbol_Description", resourceCulture);
            }
        }
        
        public static string FontSymbol_DisplayName {
            get {
                return ResourceManager.GetString("FontSymbol_DisplayName", resourceCulture);
            }
        }
        
        public static string ForeColor_Description {
            get {
                return ResourceManager.GetString("ForeColor_Description", resourceCulture);
            }
        }
        
        public static string ForeColor_DisplayName {
            get {
                return ResourceManager.GetString("ForeColor_DisplayName", resourceCulture);
            }
        }
        
        public static string HaloColor_Description {
            get {
                return ResourceManager.GetString("HaloColor_Description", resourceCulture);
            }
        }
        
        public static string HaloColor_DisplayName {
            get {
                return ResourceManager.GetString("HaloColor_DisplayName", resourceCulture);
            }
        }
        
        public static string HaloWidth_Description {
            get {
                return ResourceManager.GetString("HaloWidth_Description", resourceCulture);
            }
        }
        
        public static string HaloWidth_DisplayName {
            get {
                return ResourceManager.GetString("HaloWidth_DisplayName", resourceCulture);
            }
        }
        
        public static string HatchStyle_Description {
            get {
                return ResourceManager.GetString("HatchStyle_Description", resourceCulture);
            }
        }
        
        public static string HatchStyle_DisplayName {
            get {
                return ResourceManager.GetString("HatchStyle_DisplayName", resourceCulture);
            }
        }
        
        public static string Heading_Description {
            get {
                return ResourceManager.GetString("Heading_Description", resourceCulture);
            }
        }
        
        public static string Heading_DisplayName {
            get {
                return ResourceManager.GetString("Heading_DisplayName", resourceCulture);
            }
        }
        
        public static string Height_Description {
            get {
                return ResourceManager.GetString("Height_Description", resourceCulture);
            }
        }
        
        public static string Height_DisplayName {
            get {
                return ResourceManager.GetString("Height_DisplayName", resourceCulture);
            }
        }
        
        public static string HotSpotX_Description {
            get {
                return ResourceManager.GetString("HotSpotX_Description", resourceCulture);
            }
        }
        
        public static string HotSpotX_DisplayName {
            get {
                return ResourceManager.GetString("HotSpotX_DisplayName", resourceCulture);
            }
        }
        
        public static string HotSpotY_Description {
            get {
                return ResourceManager.GetString("HotSpotY_Description", resourceCulture);
            }
        }
        
        public static string HotSpotY_DisplayName {
            get {
                return ResourceManager.GetString("HotSpotY_DisplayName", resourceCulture);
            }
        }
        
        public static string Image_Description {
            get {
                return ResourceManager.GetString("Image_Description", resourceCulture);
            }
        }
        
        public static string Image_DisplayName {
            get {
                return ResourceManager.GetString("Image_DisplayName", resourceCulture);
            }
        }
        
        public static string ImageDPI_Description {
            get {
                return ResourceManager.GetString("ImageDPI_Description", resourceCulture);
            }
        }
        
        public static string ImageDPI_DisplayName {
            get {
                return ResourceManager.GetString("ImageDPI_DisplayName", resourceCulture);
            }
        }
        
        public static string ImageSize_Description {
            get {
                return ResourceManager.GetString("ImageSize_Description", resourceCulture);
            }
        }
        
        public static string ImageSize_DisplayName {
            get {
                return ResourceManager.GetString("ImageSize_DisplayName", resourceCulture);
            }
        }
        
        public static string LabelAlignment_Description {
            get {
                return ResourceManager.GetString("LabelAlignment_Description", resourceCulture);
            }
        }
        
        public static string LabelAlignment_DisplayName {
            get {
                return ResourceManager.GetString("LabelAlignment_DisplayName", resourceCulture);
            }
        }
        
        public static string LabelBgColor_Description {
            get {
                return ResourceManager.GetString("LabelBgColor_Description", resourceCulture);
            }
        }
        
        public static string LabelBgColor_DisplayName {
            get {
                return ResourceManager.GetString("LabelBgColor_DisplayName", resourceCulture);
            }
        }
        
        public static string LabelBoard_Description {
            get {
                return ResourceManager.GetString("LabelBoard_Description", resourceCulture);
            }
        }
        
        public static string LabelBoard_DisplayName {
            get {
                return ResourceManager.GetString("LabelBoard_DisplayName", resourceCulture);
            }
        }
        
        public static string LabelBorderColor_Description {
            get {
                return ResourceManager.GetString("LabelBorderColor_Description", resourceCulture);
            }
        }
        
        public static string LabelBorderColor_DisplayName {
            get {
                return ResourceManager.GetString("LabelBorderColor_DisplayName", resourceCulture);
            }
        }
        
        public static string LabelHandle_Description {
            get {
                return ResourceManager.GetString("LabelHandle_Description", resourceCulture);
            }
        }
        
        public static string LabelHandle_DisplayName {
            get {
                return ResourceManager.GetString("LabelHandle_DisplayName", resourceCulture);
            }
        }
        
        public static string LabelMonitorAligned_Description {
            get {
                return ResourceManager.GetString("LabelMonitorAligned_Description", resourceCulture);
            }
        }
        
        public static string LabelMonitorAligned_DisplayName {
            get {
                return ResourceManager.GetString("LabelMonitorAligned_DisplayName", resourceCulture);
            }
        }
        
        public static string LabelOffsetMeter_Description {
            get {
                return ResourceManager.GetString("LabelOffsetMeter_Description", resourceCulture);
            }
        }
        
        public static string LabelOffsetMeter_DisplayName {
            get {
                return ResourceManager.GetString("LabelOffsetMeter_DisplayName", resourceCulture);
            }
        }
        
        public static string LabelOffsetPixel_Description {
            get {
                return ResourceManager.GetString("LabelOffsetPixel_Description", resourceCulture);
            }
        }
        
        public static string LabelOffsetPixel_DisplayName {
            get {
                return ResourceManager.GetString("LabelOffsetPixel_DisplayName", resourceCulture);
            }
        }
        
        public static string LabelOffsetScene_Description {
            get {
                return ResourceManager.GetString("LabelOffsetScene_Description", resourceCulture);
            }
        }
        
        public static string LabelOffsetScene_DisplayName {
            get {
                return ResourceManager.GetString("LabelOffsetScene_DisplayName", resourceCulture);
            }
        }
        
        public static string LabelOffsetUnit_Description {
            get {
                return ResourceManager.GetString("LabelOffsetUnit_Description", resourceCulture);
            }
        }
        
        public static string LabelOffsetUnit_DisplayName {
            get {
                return ResourceManager.GetString("LabelOffsetUnit_DisplayName", resourceCulture);
            }
        }
        
        public static string LabelSizeMeterFactor_Description {
            get {
                return ResourceManager.GetString("LabelSizeMeterFactor_Description", resourceCulture);
            }
        }
        
        public static string LabelSizeMeterFactor_DisplayName {
            get {
                return ResourceManager.GetString("LabelSizeMeterFactor_DisplayName", resourceCulture);
            }
        }
        
        public static string LabelSizePixelFactor_Description {
            get {
                return ResourceManager.GetString("LabelSizePixelFactor_Description", resourceCulture);
            }
        }
        
        public static string LabelSizePixelFactor_DisplayName {
            get {
                return ResourceManager.GetString("LabelSizePixelFactor_DisplayName", resourceCulture);
            }
        }
        
        public static string LabelSizeSceneFactor_Description {
            get {
                return ResourceManager.GetString("LabelSizeSceneFactor_Description", resourceCulture);
            }
        }
        
        public static string LabelSizeSceneFactor_DisplayName {
            get {
                return ResourceManager.GetString("LabelSizeSceneFactor_DisplayName", resourceCulture);
            }
        }
        
        public static string LabelSizeUnit_Description {
            get {
                return ResourceManager.GetString("LabelSizeUnit_Description", resourceCulture);
            }
        }
        
        public static string LabelSizeUnit_DisplayName {
            get {
                return ResourceManager.GetString("LabelSizeUnit_DisplayName", resourceCulture);
            }
        }
        
        public static string LabelType_Description {
            get {
                return ResourceManager.GetString("LabelType_Description", resourceCulture);
            }
        }
        
        public static string LabelType_DisplayName {
            get {
                return ResourceManager.GetString("LabelType_DisplayName", resourceCulture);
            }
        }
        
        public static string Line3DColor_Description {
            get {
                return ResourceManager.GetString("Line3DColor_Description", resourceCulture);
            }
        }
        
        public static string Line3DColor_DisplayName {
            get {
                return ResourceManager.GetString("Line3DColor_DisplayName", resourceCulture);
            }
        }
        
        public static string Line3DSizeMeter_Description {
            get {
                return ResourceManager.GetString("Line3DSizeMeter_Description", resourceCulture);
            }
        }
        
        public static string Line3DSizeMeter_DisplayName {
            get {
                return ResourceManager.GetString("Line3DSizeMeter_DisplayName", resourceCulture);
            }
        }
        
        public static string Line3DSizeScene_Description {
            get {
                return ResourceManager.GetString("Line3DSizeScene_Description", resourceCulture);
            }
        }
        
        public static string Line3DSizeScene_DisplayName {
            get {
                return ResourceManager.GetString("Line3DSizeScene_DisplayName", resourceCulture);
            }
        }
        
        public static string Line3DSizeUnit_Description {
            get {
                return ResourceManager.GetString("Line3DSizeUnit_Description", resourceCulture);
            }
        }
        
        public static string Line3DSizeUnit_DisplayName {
            get {
                return ResourceManager.GetString("Line3DSizeUnit_DisplayName", resourceCulture);
            }
        }
        
        public static string Line3DStyle_Description {
            get {
                return ResourceManager.GetString("Line3DStyle_Description", resourceCulture);
            }
        }
        
        public static string Line3DStyle_DisplayName {
            get {
                return ResourceManager.GetString("Line3DStyle_DisplayName", resourceCulture);
            }
        }
        
        public static string LineColor_Description {
            get {
                return ResourceManager.GetString("LineColor_Description", resourceCulture);
            }
        }
        
        public static string LineColor_DisplayName {
            get {
                return ResourceManager.GetString("LineColor_DisplayName", resourceCulture);
            }
        }
        
        public static string LinePattern_Description {
            get {
                return ResourceManager.GetString("LinePattern_Description", resourceCulture);
            }
        }
        
        public static string LinePattern_DisplayName {
            get {
                return ResourceManager.GetString("LinePattern_DisplayName", resourceCulture);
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
        
        public static string LineWidth_Description {
            get {
                return ResourceManager.GetString("LineWidth_Description", resourceCulture);
            }
        }
        
        public static string LineWidth_DisplayName {
            get {
                return ResourceManager.GetString("LineWidth_DisplayName", resourceCulture);
            }
        }
        
        public static string Margin_Description {
            get {
                return ResourceManager.GetString("Margin_Description", resourceCulture);
            }
        }
        
        public static string Margin_DisplayName {
            get {
                return ResourceManager.GetString("Margin_DisplayName", resourceCulture);
            }
        }
        
        public static string Material3DStyle_Description {
            get {
                return ResourceManager.GetString("Material3DStyle_Description", resourceCulture);
            }
        }
        
        public static string Material3DStyle_DisplayName {
            get {
                return ResourceManager.GetString("Material3DStyle_DisplayName", resourceCulture);
            }
        }
        
        public static string MaxDistanceMeter_Description {
            get {
                return ResourceManager.GetString("MaxDistanceMeter_Description", resourceCulture);
            }
        }
        
        public static string MaxDistanceMeter_DisplayName {
            get {
                return ResourceManager.GetString("MaxDistanceMeter_DisplayName", resourceCulture);
            }
        }
        
        public static string MaxPixelFactor_Description {
            get {
                return ResourceManager.GetString("MaxPixelFactor_Description", resourceCulture);
            }
        }
        
        public static string MaxPixelFactor_DisplayName {
            get {
                return ResourceManager.GetString("MaxPixelFactor_DisplayName", resourceCulture);
            }
        }
        
        public static string Metallic_Description {
            get {
                return ResourceManager.GetString("Metallic_Description", resourceCulture);
            }
        }
        
        public static string Metallic_DisplayName {
            get {
                return ResourceManager.GetString("Metallic_DisplayName", resourceCulture);
            }
        }
        
        public static string MetallicChannel_Description {
            get {
                return ResourceManager.GetString("MetallicChannel_Description", resourceCulture);
            }
        }
        
        public static string MetallicChannel_DisplayName {
            get {
                return ResourceManager.GetString("MetallicChannel_DisplayName", resourceCulture);
            }
        }
        
        public static string MetallicFactor_Description {
            get {
                return ResourceManager.GetString("MetallicFactor_Description", resourceCulture);
            }
        }
        
        public static string MetallicFactor_DisplayName {
            get {
                return ResourceManager.GetString("MetallicFactor_DisplayName", resourceCulture);
            }
        }
        
        public static string MetallicTexture_Description {
            get {
                return ResourceManager.GetString("MetallicTexture_Description", resourceCulture);
            }
        }
        
        public static string MetallicTexture_DisplayName {
            get {
                return ResourceManager.GetString("MetallicTexture_DisplayName", resourceCulture);
            }
        }
        
        public static string MinDistanceMeter_Description {
            get {
                return ResourceManager.GetString("MinDistanceMeter_Description", resourceCulture);
            }
        }
        
        public static string MinDistanceMeter_DisplayName {
            get {
                return ResourceManager.GetString("MinDistanceMeter_DisplayName", resourceCulture);
            }
        }
        
        public static string MinPixelFactor_Description {
            get {
                return ResourceManager.GetString("MinPixelFactor_Description", resourceCulture);
            }
        }
        
        public static string MinPixelFactor_DisplayName {
            get {
                return ResourceManager.GetString("MinPixelFactor_DisplayName", resourceCulture);
            }
        }
        
        public static string ModelFilePath_Description {
            get {
                return ResourceManager.GetString("ModelFilePath_Description", resourceCulture);
            }
        }
        
        public static string ModelFilePath_DisplayName {
            get {
                return ResourceManager.GetString("ModelFilePath_DisplayName", resourceCulture);
            }
        }
        
        public static string NewColor1_Description {
            get {
                return ResourceManager.GetString("NewColor1_Description", resourceCulture);
            }
        }
        
        public static string NewColor1_DisplayName {
            get {
                return ResourceManager.GetString("NewColor1_DisplayName", resourceCulture);
            }
        }
        
        public static string NewColor2_Description {
            get {
                return ResourceManager.GetString("NewColor2_Description", resourceCulture);
            }
        }
        
        public static string NewColor2_DisplayName {
            get {
                return ResourceManager.GetString("NewColor2_DisplayName", resourceCulture);
            }
        }
        
        public static string NormalMapConvention_Description {
            get {
                return ResourceManager.GetString("NormalMapConvention_Description", resourceCulture);
            }
        }
        
        public static string NormalMapConvention_DisplayName {
            get {
                return ResourceManager.GetString("NormalMapConvention_DisplayName", resourceCulture);
            }
        }
        
        public static string NormalMapScale_Description {
            get {
                return ResourceManager.GetString("NormalMapScale_Description", resourceCulture);
            }
        }
        
        public static string NormalMapScale_DisplayName {
            get {
                return ResourceManager.GetString("NormalMapScale_DisplayName", resourceCulture);
            }
        }
        
        public static string NormalMapTexture_Description {
            get {
                return ResourceManager.GetString("NormalMapTexture_Description", resourceCulture);
            }
        }
        
        public static string NormalMapTexture_DisplayName {
            get {
                return ResourceManager.GetString("NormalMapTexture_DisplayName", resourceCulture);
            }
        }
        
        public static string OcclusionChannel_Description {
            get {
                return ResourceManager.GetString("OcclusionChannel_Description", resourceCulture);
            }
        }
        
        public static string OcclusionChannel_DisplayName {
            get {
                return ResourceManager.GetString("OcclusionChannel_DisplayName", resourceCulture);
            }
        }
        
        public static string OcclusionFactor_Description {
            get {
                return ResourceManager.GetString("OcclusionFactor_Description", resourceCulture);
            }
        }
        
        public static string OcclusionFactor_DisplayName {
            get {
                return ResourceManager.GetString("OcclusionFactor_DisplayName", resourceCulture);
            }
        }
        
        public static string OcclusionTexture_Description {
            get {
                return ResourceManager.GetString("OcclusionTexture_Description", resourceCulture);
            }
        }
        
        public static string OcclusionTexture_DisplayName {
            get {
                return ResourceManager.GetString("OcclusionTexture_DisplayName", resourceCulture);
            }
        }
        
        public static string Offset_Description {
            get {
                return ResourceManager.GetString("Offset_Description", resourceCulture);
            }
        }
        
        public static string Offset_DisplayName {
            get {
                return ResourceManager.GetString("Offset_DisplayName", resourceCulture);
            }
        }
        
        public static string OffsetX_Description {
            get {
                return ResourceManager.GetString("OffsetX_Description", resourceCulture);
            }
        }
        
        public static string OffsetX_DisplayName {
            get {
                return ResourceManager.GetString("OffsetX_DisplayName", resourceCulture);
            }
        }
        
        public static string OffsetY_Description {
            get {
                return ResourceManager.GetString("OffsetY_Description", resourceCulture);
            }
        }
        
        public static string OffsetY_DisplayName {
            get {
                return ResourceManager.GetString("OffsetY_DisplayName", resourceCulture);
            }
        }
        
        public static string OffsetZ_Description {
            get {
                return ResourceManager.GetString("OffsetZ_Description", resourceCulture);
            }
        }
        
        public static string OffsetZ_DisplayName {
            get {
                return ResourceManager.GetString("OffsetZ_DisplayName", resourceCulture);
            }
        }
        
        public static string Opacity_Description {
            get {
                return ResourceManager.GetString("Opacity_Description", resourceCulture);
            }
        }
        
        public static string Opacity_DisplayName {
            get {
                return ResourceManager.GetString("Opacity_DisplayName", resourceCulture);
            }
        }
        
        public static string OpacityChannel_Description {
            get {
                return ResourceManager.GetString("OpacityChannel_Description", resourceCulture);
            }
        }
        
        public static string OpacityChannel_DisplayName {
            get {
                return ResourceManager.GetString("OpacityChannel_DisplayName", resourceCulture);
            }
        }
        
        public static string OpacityFactor_Description {
            get {
                return ResourceManager.GetString("OpacityFactor_Description", resourceCulture);
            }
        }
        
        public static string OpacityFactor_DisplayName {
            get {
                return ResourceManager.GetString("OpacityFactor_DisplayName", resourceCulture);
            }
        }
        
        public static string OpacityTexture_Description {
            get {
                return ResourceManager.GetString("OpacityTexture_Description", resourceCulture);
            }
        }
        
        public static string OpacityTexture_DisplayName {
            get {
                return ResourceManager.GetString("OpacityTexture_DisplayName", resourceCulture);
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
        
        public static string PointSymbolDistance_Description {
            get {
                return ResourceManager.GetString("PointSymbolDistance_Description", resourceCulture);
            }
        }
        
        public static string PointSymbolDistance_DisplayName {
            get {
                return ResourceManager.GetString("PointSymbolDistance_DisplayName", resourceCulture);
            }
        }
        
        public static string PointSymbolOffset_Description {
            get {
                return ResourceManager.GetString("PointSymbolOffset_Description", resourceCulture);
            }
        }
        
        public static string PointSymbolOffset_DisplayName {
            get {
                return ResourceManager.GetString("PointSymbolOffset_DisplayName", resourceCulture);
            }
        }
        
        public static string PointType_Description {
            get {
                return ResourceManager.GetString("PointType_Description", resourceCulture);
            }
        }
        
        public static string PointType_DisplayName {
            get {
                return ResourceManager.GetString("PointType_DisplayName", resourceCulture);
            }
        }
        
        public static string ReplaceColor1_Description {
            get {
                return ResourceManager.GetString("ReplaceColor1_Description", resourceCulture);
            }
        }
        
        public static string ReplaceColor1_DisplayName {
            get {
                return ResourceManager.GetString("ReplaceColor1_DisplayName", resourceCulture);
            }
        }
        
        public static string ReplaceColor2_Description {
            get {
                return ResourceManager.GetString("ReplaceColor2_Description", resourceCulture);
            }
        }
        
        public static string ReplaceColor2_DisplayName {
            get {
                return ResourceManager.GetString("ReplaceColor2_DisplayName", resourceCulture);
            }
        }
        
        public static string ReplaceColors_Description {
            get {
                return ResourceManager.GetString("ReplaceColors_Description", resourceCulture);
            }
        }
        
        public static string ReplaceColors_DisplayName {
            get {
                return ResourceManager.GetString("ReplaceColors_DisplayName", resourceCulture);
            }
        }
        
        public static string RestrictMaxSize_Description {
            get {
                return ResourceManager.GetString("RestrictMaxSize_Description", resourceCulture);
            }
        }
        
        public static string RestrictMaxSize_DisplayName {
            get {
                return ResourceManager.GetString("RestrictMaxSize_DisplayName", resourceCulture);
            }
        }
        
        public static string RestrictMinSize_Description {
            get {
                return ResourceManager.GetString("RestrictMinSize_Description", resourceCulture);
            }
        }
        
        public static string RestrictMinSize_DisplayName {
            get {
                return ResourceManager.GetString("RestrictMinSize_DisplayName", resourceCulture);
            }
        }
        
        public static string Roll_Description {
            get {
                return ResourceManager.GetString("Roll_Description", resourceCulture);
            }
        }
        
        public static string Roll_DisplayName {
            get {
                return ResourceManager.GetString("Roll_DisplayName", resourceCulture);
            }
        }
        
        public static string RotateSymbolMode_Description {
            get {
                return ResourceManager.GetString("RotateSymbolMode_Description", resourceCulture);
            }
        }
        
        public static string RotateSymbolMode_DisplayName {
            get {
                return ResourceManager.GetString("RotateSymbolMode_DisplayName", resourceCulture);
            }
        }
        
        public static string Rotation_Description {
            get {
                return ResourceManager.GetString("Rotation_Description", resourceCulture);
            }
        }
        
        public static string Rotation_DisplayName {
            get {
                return ResourceManager.GetString("Rotation_DisplayName", resourceCulture);
            }
        }
        
        public static string Roughness_Description {
            get {
                return ResourceManager.GetString("Roughness_Description", resourceCulture);
            }
        }
        
        public static string Roughness_DisplayName {
            get {
                return ResourceManager.GetString("Roughness_DisplayName", resourceCulture);
            }
        }
        
        public static string RoughnessChannel_Description {
            get {
                return ResourceManager.GetString("RoughnessChannel_Description", resourceCulture);
            }
        }
        
        public static string RoughnessChannel_DisplayName {
            get {
                return ResourceManager.GetString("RoughnessChannel_DisplayName", resourceCulture);
            }
        }
        
        public static string RoughnessFactor_Description {
            get {
                return ResourceManager.GetString("RoughnessFactor_Description", resourceCulture);
            }
        }
        
        public static string RoughnessFactor_DisplayName {
            get {
                return ResourceManager.GetString("RoughnessFactor_DisplayName", resourceCulture);
            }
        }
        
        public static string RoughnessTexture_Description {
            get {
                return ResourceManager.GetString("RoughnessTexture_Description", resourceCulture);
            }
        }
        
        public static string RoughnessTexture_DisplayName {
            get {
                return ResourceManager.GetString("RoughnessTexture_DisplayName", resourceCulture);
            }
        }
        
        public static string ScaleMeter_Description {
            get {
                return ResourceManager.GetString("ScaleMeter_Description", resourceCulture);
            }
        }
        
        public static string ScaleMeter_DisplayName {
            get {
                return ResourceManager.GetString("ScaleMeter_DisplayName", resourceCulture);
            }
        }
        
        public static string ScaleMeterX_Description {
            get {
                return ResourceManager.GetString("ScaleMeterX_Description", resourceCulture);
            }
        }
        
        public static string ScaleMeterX_DisplayName {
            get {
                return ResourceManager.GetString("ScaleMeterX_DisplayName", resourceCulture);
            }
        }
        
        public static string ScaleMeterY_Description {
            get {
                return ResourceManager.GetString("ScaleMeterY_Description", resourceCulture);
            }
        }
        
        public static string ScaleMeterY_DisplayName {
            get {
                return ResourceManager.GetString("ScaleMeterY_DisplayName", resourceCulture);
            }
        }
        
        public static string ScaleObjectX_Description {
            get {
                return ResourceManager.GetString("ScaleObjectX_Description", resourceCulture);
            }
        }
        
        public static string ScaleObjectX_DisplayName {
            get {
                return ResourceManager.GetString("ScaleObjectX_DisplayName", resourceCulture);
            }
        }
        
        public static string ScaleObjectY_Description {
            get {
                return ResourceManager.GetString("ScaleObjectY_Description", resourceCulture);
            }
        }
        
        public static string ScaleObjectY_DisplayName {
            get {
                return ResourceManager.GetString("ScaleObjectY_DisplayName", resourceCulture);
            }
        }
        
        public static string ScaleUnit_Description {
            get {
                return ResourceManager.GetString("ScaleUnit_Description", resourceCulture);
            }
        }
        
        public static string ScaleUnit_DisplayName {
            get {
                return ResourceManager.GetString("ScaleUnit_DisplayName", resourceCulture);
            }
        }
        
        public static string ScaleUnitX_Description {
            get {
                return ResourceManager.GetString("ScaleUnitX_Description", resourceCulture);
            }
        }
        
        public static string ScaleUnitX_DisplayName {
            get {
                return ResourceManager.GetString("ScaleUnitX_DisplayName", resourceCulture);
            }
        }
        
        public static string ScaleUnitY_Description {
            get {
                return ResourceManager.GetString("ScaleUnitY_Description", resourceCulture);
            }
        }
        
        public static string ScaleUnitY_DisplayName {
            get {
                return ResourceManager.GetString("ScaleUnitY_DisplayName", resourceCulture);
            }
        }
        
        public static string Shading_Description {
            get {
                return ResourceManager.GetString("Shading_Description", resourceCulture);
            }
        }
        
        public static string Shading_DisplayName {
            get {
                return ResourceManager.GetString("Shading_DisplayName", resourceCulture);
            }
        }
        
        public static string SinglePenType_Description {
            get {
                return ResourceManager.GetString("SinglePenType_Description", resourceCulture);
            }
        }
        
        public static string SinglePenType_DisplayName {
            get {
                return ResourceManager.GetString("SinglePenType_DisplayName", resourceCulture);
            }
        }
        
        public static string SizePixel_Description {
            get {
                return ResourceManager.GetString("SizePixel_Description", resourceCulture);
            }
        }
        
        public static string SizePixel_DisplayName {
            get {
                return ResourceManager.GetString("SizePixel_DisplayName", resourceCulture);
            }
        }
        
        public static string SizeScene_Description {
            get {
                return ResourceManager.GetString("SizeScene_Description", resourceCulture);
            }
        }
        
        public static string SizeScene_DisplayName {
            get {
                return ResourceManager.GetString("SizeScene_DisplayName", resourceCulture);
            }
        }
        
        public static string StartCap_Description {
            get {
                return ResourceManager.GetString("StartCap_Description", resourceCulture);
            }
        }
        
        public static string StartCap_DisplayName {
            get {
                return ResourceManager.GetString("StartCap_DisplayName", resourceCulture);
            }
        }
        
        public static string StretchX_Description {
            get {
                return ResourceManager.GetString("StretchX_Description", resourceCulture);
            }
        }
        
        public static string StretchX_DisplayName {
            get {
                return ResourceManager.GetString("StretchX_DisplayName", resourceCulture);
            }
        }
        
        public static string StretchY_Description {
            get {
                return ResourceManager.GetString("StretchY_Description", resourceCulture);
            }
        }
        
        public static string StretchY_DisplayName {
            get {
                return ResourceManager.GetString("StretchY_DisplayName", resourceCulture);
            }
        }
        
        public static string StretchZ_Description {
            get {
                return ResourceManager.GetString("StretchZ_Description", resourceCulture);
            }
        }
        
        public static string StretchZ_DisplayName {
            get {
                return ResourceManager.GetString("StretchZ_DisplayName", resourceCulture);
            }
        }
        
        public static string SymbolHeight_Description {
            get {
                return ResourceManager.GetString("SymbolHeight_Description", resourceCulture);
            }
        }
        
        public static string SymbolHeight_DisplayName {
            get {
                return ResourceManager.GetString("SymbolHeight_DisplayName", resourceCulture);
            }
        }
        
        public static string SymbolSize_Description {
            get {
                return ResourceManager.GetString("SymbolSize_Description", resourceCulture);
            }
        }
        
        public static string SymbolSize_DisplayName {
            get {
                return ResourceManager.GetString("SymbolSize_DisplayName", resourceCulture);
            }
        }
        
        public static string SymbolType_Description {
            get {
                return ResourceManager.GetString("SymbolType_Description", resourceCulture);
            }
        }
        
        public static string SymbolType_DisplayName {
            get {
                return ResourceManager.GetString("SymbolType_DisplayName", resourceCulture);
            }
        }
        
        public static string SymbolWidth_Description {
            get {
                return ResourceManager.GetString("SymbolWidth_Description", resourceCulture);
            }
        }
        
        public static string SymbolWidth_DisplayName {
            get {
                return ResourceManager.GetString("SymbolWidth_DisplayName", resourceCulture);
            }
        }
        
        public static string TextAlignment_Description {
            get {
                return ResourceManager.GetString("TextAlignment_Description", resourceCulture);
            }
        }
        
        public static string TextAlignment_DisplayName {
            get {
                return ResourceManager.GetString("TextAlignment_DisplayName", resourceCulture);
            }
        }
        
        public static string Tilt_Description {
            get {
                return ResourceManager.GetString("Tilt_Description", resourceCulture);
            }
        }
        
        public static string Tilt_DisplayName {
            get {
                return ResourceManager.GetString("Tilt_DisplayName", resourceCulture);
            }
        }
        
        public static string UseBox_Description {
            get {
                return ResourceManager.GetString("UseBox_Description", resourceCulture);
            }
        }
        
        public static string UseBox_DisplayName {
            get {
                return ResourceManager.GetString("UseBox_DisplayName", resourceCulture);
            }
        }
        
        public static string UseHalo_Description {
            get {
                return ResourceManager.GetString("UseHalo_Description", resourceCulture);
            }
        }
        
        public static string UseHalo_DisplayName {
            get {
                return ResourceManager.GetString("UseHalo_DisplayName", resourceCulture);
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
        
        public static string VertexCount_Description {
            get {
                return ResourceManager.GetString("VertexCount_Description", resourceCulture);
            }
        }
        
        public static string VertexCount_DisplayName {
            get {
                return ResourceManager.GetString("VertexCount_DisplayName", resourceCulture);
            }
        }
        
        public static string Width_Description {
            get {
                return ResourceManager.GetString("Width_Description", resourceCulture);
            }
        }
        
        public static string Width_DisplayName {
            get {
                return ResourceManager.GetString("Width_DisplayName", resourceCulture);
            }
        }
        
        public static string WrapMode_Description {
            get {
                return ResourceManager.GetString("WrapMode_Description", resourceCulture);
            }
        }
        
        public static string WrapMode_DisplayName {
            get {
                return ResourceManager.GetString("WrapMode_DisplayName", resourceCulture);
            }
        }
    }
}
