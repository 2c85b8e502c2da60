namespace QUARONEX.LibGo.SatelliteSceneSearch {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ResLibGoSatelliteSceneSearchSettings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ResLibGoSatelliteSceneSearchSettings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("QUARONEX.LibGo.SatelliteSceneSearch.ResLibGoSatelliteSceneSearchSettings", typeof(ResLibGoSatelliteSceneSearchSettings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string Category_searchsettings {
            get {
                return ResourceManager.GetString("Category_searchsettings", resourceCulture);
            }
        }
        
        internal static string EndDate_DisplayName {
            get {
                return ResourceManager.GetString("EndDate_DisplayName", resourceCulture);
            }
        }
        
        internal static string EndMonth_DisplayName {
            get {
                return ResourceManager.GetString("EndMonth_DisplayName", resourceCulture);
            }
        }
        
        internal static string MaxCloudCover_DisplayName {
            get {
                return ResourceManager.GetString("MaxCloudCover_DisplayName", resourceCulture);
            }
        }
        
        internal static string MaxSatelliteAzimuth_DisplayName {
            get {
                return ResourceManager.GetString("MaxSatelliteAzimuth_DisplayName", resourceCulture);
            }
        }
        
        internal static string MaxSatelliteElevation_DisplayName {
            get {
                return ResourceManager.GetString("MaxSatelliteElevation_DisplayName", resourceCulture);
            }
        }
        
        internal static string MaxSunAzimuth_DisplayName {
            get {
                return ResourceManager.GetString("MaxSunAzimuth_DisplayName", resourceCulture);
            }
        }
        
        internal static string MaxSunElevation_DisplayName {
            get {
                return ResourceManager.GetString("MaxSunElevation_DisplayName", resourceCulture);
            }
        }
        
        internal static string MinAOICover_DisplayName {
            get {
                return ResourceManager.GetString("MinAOICover_DisplayName", resourceCulture);
            }
        }
        
        internal static string MinSatelliteAzimuth_DisplayName {
            get {
                return ResourceManager.GetString("MinSatelliteAzimuth_DisplayName", resourceCulture);
            }
        }
        
        internal static string MinSatelliteElevation_DisplayName {
            get {
                return ResourceManager.GetString("MinSatelliteElevation_DisplayName", resourceCulture);
            }
        }
        
        internal static string MinSunAzimuth_DisplayName {
            get {
                return ResourceManager.GetString("MinSunAzimuth_DisplayName", resourceCulture);
            }
        }
        
        internal static string MinSunElevation_DisplayName {
            get {
                return ResourceManager.GetString("MinSunElevation_DisplayName", resourceCulture);
            }
        }
        
        internal static string OnlyWithStereoMate_DisplayName {
            get {
                return ResourceManager.GetString("OnlyWithStereoMate_DisplayName", resourceCulture);
            }
        }
        
        internal static string SimultaneousConnections_DisplayName {
            get {
                return ResourceManager.GetString("SimultaneousConnections_DisplayName", resourceCulture);
            }
        }
        
        internal static string StartDate_DisplayName {
            get {
                return ResourceManager.GetString("StartDate_DisplayName", resourceCulture);
            }
        }
        
        internal static string StartMonth_DisplayName {
            get {
                return ResourceManager.GetString("StartMonth_DisplayName", resourceCulture);
            }
        }
    }
}
