using System;
using System.IO;
using System.Xml;
using Vortice.DXGI;

using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.MultiUser;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.View3D.Enums;

namespace QUARONEX.LibViewer.View3D
{
  #region Result

  /// <summary>
  /// Whether to reconfigure the engine and whether to reset the Gra cache.
  /// </summary>
  public readonly struct ConfigChangeConsequences
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    public ConfigChangeConsequences (bool recreateSwapChain, bool disposeStreamedResources)
    {
      RecreateSwapChain = recreateSwapChain;
      DisposeStreamedResources = disposeStreamedResources;
    }


    /// <summary>
    /// Must swap chain be recreated?
    /// </summary>
    public bool RecreateSwapChain { get; }


    /// <summary>
    /// Must all streamed GPU resources be disposed?
    /// </summary>
    public bool DisposeStreamedResources { get; }
  }

  #endregion




  /// <summary>
  /// The 3D world session configuration class exports the configuration
  /// to the user configuration folder LocalConfigFile.
  /// </summary>    
  public class View3DSessionConfig
  {
    #region Standard values

    /// <summary>
    /// The format of input color textures.
    /// </summary>
    public const Format InputTextureFormatColor = Format.B8G8R8A8_UNorm_SRgb;


    /// <summary>
    /// This formats unlike all the others is never affected by HDR graphics,
    /// because the geometrical PV formats A8R8G8B8Tiff, B8G8R8Tiff are from analogue photos and not HDR
    /// </summary>
    public const Format BitmapFormat = Format.B8G8R8A8_UNorm_SRgb;


    /// <summary>
    /// Environment model name.
    /// </summary>
    public const string DefaultModelName = "[default]";


    /// <summary>
    /// The maximum anisotropic filter level ( 0-16 )
    /// </summary>
    public const int MaxAnisotropy = 8;


    /// <summary>
    /// The mipmap lod bias is used for anisotropic filtering with a value smaller than 0 to ensure that the mipmapping texture filter effect 
    /// of anisotropic filtering is undone, otherwise for values larger than 0 the texture filter effect of anisotropic filtering 
    /// is emphazised and the mipmapping texture filter effect is reduced.
    /// </summary>    
    public const float MipMapLodBias = -0.5f;


    /// <summary>
    /// Whether or not depth should be read
    /// </summary>
    public static readonly bool UseDepthReading;


    /// <summary>
    /// Format of the DX11 depth buffer = 32 bit float
    /// </summary>
    public const Format DepthBufferFormat = Format.D32_Float;


    /// <summary>
    /// DX11 depth buffer typeless format = 32 bit typeless
    /// </summary>
    public const Format DepthBufferTypelessFormat = Format.R32_Typeless;


    /// <summary>
    /// DX11 Depth Resource Format V = 32 bit floats
    /// </summary>
    public const Format DepthResourceViewFormat = Format.R32_Float;


    /// <summary>
    /// This value limits the maximum amount of main memory which will be used by the graphics cache for x86 environments.
    /// </summary>
    public const int DefaultGraCacheMBx86 = 200;


    /// <summary>
    /// This value limits the maximum amount of main memory which will be used by the graphics cache for x64 environments.
    /// </summary>
    public const int DefaultGraCacheMBx64 = 400;

    #endregion




    #region General.

    /// <summary>
    /// Whether this is the demo version of QUARONEX.View3D
    /// </summary>
    public readonly bool IsDemoVersion;


    /// <summary>
    /// Whether drawables may be dragged and dropped.
    /// </summary>
    public readonly bool AllowDrawableDragDrop;


    /// <summary>
    /// Information about the local user in multi-user sessions.
    /// </summary>    
    public readonly UserInfo UserInfo;


    /// <summary>
    /// Returns whether HDR will be applied.
    /// </summary>
    public bool IsHdrEnabled { get; private set; }


    /// <summary>
    /// Returns the render target format to be used.
    /// </summary>    
    public Format RenderTargetFormat { get; private set; }


    /// <summary>
    /// Returns the render target format to be used.
    /// </summary>    
    public Format RenderTargetTypelessFormat { get; private set; }


    /// <summary>
    /// Returns the swap chain format to be used.
    /// </summary>    
    public Format SwapChainFormat { get; private set; }


    /// <summary>
    /// Settings may have changed by a call to <see cref="SetLocalConfig"/>, which is accessed by the
    /// Settings tab in overview: If the flag is true, the 3D engine needs reconfiguration
    /// </summary>
    public bool RecreateDeviceIfPossible { get; set; }


    /// <summary>
    /// Root folder of skyboxes.
    /// </summary>
    public readonly string SkyBoxesRootFolder;


    /// <summary>
    /// Maximum texture size.
    /// </summary>
    public readonly int MaxTexSize = 8192;


    /// <summary>
    /// The file system name of the local configuration file.
    /// </summary>
    public readonly string LocalConfigFile = "3D11_Config.xml";


    /// <summary>
    /// The file system name of the roaming configuration file.
    /// </summary>
    public readonly string RoamingConfigFile = "3D11_InputConfig.xml";


    /// <summary>
    /// The file system name of the multiuser configuration file.
    /// </summary>
    public readonly string MultiUserConfigFile = "MultiUser3DConfig.xml";


    /// <summary>
    /// Local user folder
    /// </summary>
    private string localUserFolder;


    /// <summary>
    /// Roaming user folder
    /// </summary>
    private string roamingUserFolder;


    /// <summary>
    /// Minimum size of color ramps.
    /// </summary>
    public readonly int MinColorRampSize = 1024;


    /// <summary>
    /// Minimum size of color ramps in iso mode. In that case the color ramp must not roughen.
    /// </summary>
    public readonly int MinColorRampSizeIso = 4096;


    private string gpuDescr = "NA";


    private int fullscreenMonitor = 0;


    private bool useHdrOutput = false;


    private bool supportsDirectXStereo = false;


    private bool supportsOculusRift = false;


    private float ovrPixelDensity = 1.0f;


    private bool ovrUseMipMaps = false;


    private OvrMirrorMode ovrMirrorMode = OvrMirrorMode.SingleEye;


    private bool supportsSteamVR = false;


    private bool supportsOpenXR = false;


    /// <summary>
    /// Bigger is faster
    /// </summary>
    private int performanceRating = 50;


    private int frameLimit = 0;


    private float flightRecordingInterval = 0.25f;


    private int maxGraCacheMBx86 = DefaultGraCacheMBx86;


    private int maxGraCacheMBx64 = DefaultGraCacheMBx64;


    private MultiSampleMode multiSample = MultiSampleMode.FourSamples;


    private ShadowMapQuality shadowMapQuality = ShadowMapQuality.Medium;


    private PresentInterval presentInterval = PresentInterval.One;


    private CullModeEx defaultDemCullMode = CullModeEx.OneSided;


    private float defaultExaggeration = 1.0f;


    /// <summary>
    /// Whether to compress surface textures into dds format.
    /// </summary>
    private bool compressSurfaceTextures = false;


    /// <summary>
    /// Whether to compress model textures into dds format.
    /// </summary>
    private bool compressModelTextures = false;

    #endregion




    #region Input

    private bool showFps = true;


    private bool firstPersonMode = false;


    private bool horizontalTouchMovement = true;


    private bool twoFingerPanUpIsForward = true;


    private bool controllerHorizontalMovement = true;


    private bool controllerSwapForwardUpMovement = true;


    /// <summary>
    /// The dead-zone for a controller with the shape of a rectangular square (-32768 to 32768)
    /// </summary>
    private short xInputThumbAxisDeadZone = 6000;


    /// <summary>
    /// The dead-zone of the triggers (0 to 255)
    /// </summary>
    private byte xInputTriggerDeadZone = (byte) (byte.MaxValue * 0.08);


    private bool controllerInvertVerticalTurn = false;


    /// <summary>
    /// Turn speed.
    /// </summary>
    private float turnSpeed = 100.0f;


    /// <summary>
    /// Whether to use snap turn.
    /// </summary>
    private bool vrUseSnapTurn = true;


    /// <summary>
    /// Linear movement speed for all non-FP modes (1-100)
    /// </summary>   
    private float vrMoveSpeed = 100.0f;


    /// <summary>
    /// Rotational movement speed for all non-FP modes (1-100)
    /// </summary>    
    private float vrTurnSpeed = 100.0f;

    #endregion




    #region Constructor

    /// <summary>
    /// Constructor.
    /// </summary>
    public View3DSessionConfig (string _localUserFolder, string _roamingUserFolder, bool isDemo)
    {
      SkyBoxesRootFolder = Path.Combine (MiscHelpers.ProgramFolder, "Extensions", "View3D", "SkyBoxTextures");

      // The folders get a final backslash because file paths are built by plain string
      // concatenation with the file names.
      localUserFolder = FileHelpers.FolderNameWithFinalBSlash (_localUserFolder);
      roamingUserFolder = FileHelpers.FolderNameWithFinalBSlash (_roamingUserFolder);
      IsDemoVersion = isDemo;

      // Defaults come from the Windows user name and the default model name, and stay in effect
      // for any element the multi-user file lacks.
      UserInfo = new UserInfo ()
      {
        UserName = Environment.UserName,
        HeadModel = DefaultModelName,
        LeftHandModel = DefaultModelName,
        RightHandModel = DefaultModelName,
      };

      // Both folders are created up front so that the later saves, which write straight into them,
      // find an existing directory.
      if (!Directory.Exists (localUserFolder))
      {
        Directory.CreateDirectory (localUserFolder);
      }

      if (!Directory.Exists (roamingUserFolder))
      {
        Directory.CreateDirectory (roamingUserFolder);
      }

      // All reads run before updateFormats so the formats reflect the loaded HDR setting; each
      // read simply returns false when its file does not exist, leaving defaults.
      ReadLocalConfig ();
      ReadInputConfig ();
      ReadMultiUserConfig ();
      updateFormats ();
    }

    #endregion
    

  
    #region View3D config read /write
        
    public string GpuDescr { get { return gpuDescr; } }

    
    public ShadowMapQuality ShadowMapQuality { get { return shadowMapQuality; } }


    public MultiSampleMode MultiSample { get { return multiSample; } }


    public PresentInterval PresentInterval { get { return presentInterval; } }


    public int FrameLimit { get { return frameLimit; } }


    public CullModeEx DefaultDemCullMode { get { return defaultDemCullMode; } }


    public float DefaultExaggeration { get { return defaultExaggeration; } }


    public bool ShowFps
    {
      get { return showFps; }
      set { showFps = value; }
    }


    public bool FirstPersonMode
    {
      set { firstPersonMode = value; }
      get { return firstPersonMode; }
    }


    public bool HorizontalTouchMovement
    {
      get { return horizontalTouchMovement; }
    }


    public bool TwoFingerPanUpIsForward
    {
      get { return twoFingerPanUpIsForward; }
    }


    public bool ControllerHorizontalMovement
    {
      get { return controllerHorizontalMovement; }
    }


    public bool ControllerSwapForwardUpMovement
    {
      get { return controllerSwapForwardUpMovement; }
    }


    public bool ControllerInvertVerticalTurn
    {
      get { return controllerInvertVerticalTurn; }
    }


    public Int16 XInputThumbAxisDeadZone { get { return xInputThumbAxisDeadZone; } }


    public byte XInputTriggerDeadZone { get { return xInputTriggerDeadZone; } }


    public float TurnSpeed
    {
      set { turnSpeed = value; }
      get { return turnSpeed; }
    }


    public bool VrUseSnapTurn
    {
      set { vrUseSnapTurn = value; }
      get { return vrUseSnapTurn; }
    }


    public float VrMoveSpeed
    {
      set { vrMoveSpeed = value; }
      get { return vrMoveSpeed; }
    }


    public float VrTurnSpeed
    {
      set { vrTurnSpeed = value; }
      get { return vrTurnSpeed; }
    }


    /// <summary>
    /// Returns the flight recording interval in seconds.
    /// </summary>
    public float FlightRecordingInterval { get { return flightRecordingInterval; } }

    #endregion




    #region ADDITIONAL VIEW3D DIAGNOSTICS

    public int PerformanceRating { get { return performanceRating; } }


    public bool CreateMipMaps { get { return true; } }

    #endregion




    #region DirectX and OpenVR and OpenXR relaated

    /// <summary>
    /// Returns the DirectX fullscreen monitor.
    /// </summary>
    public int FullscreenMonitor { get { return fullscreenMonitor; } }


    /// <summary>
    /// Tells if HDR output formats should be used. DirectX.
    /// </summary>    
    public bool UseHdrOutput { get { return useHdrOutput; } }


    /// <summary>
    /// Supports DirectX SetStereoParameters.
    /// </summary>    
    public bool SupportsDirectXStereo { get { return supportsDirectXStereo; } }


    /// <summary>
    /// Supports Oculus Rift.
    /// </summary>   
    public bool SupportsOculusRift { get { return supportsOculusRift; } }


    /// <summary>
    /// Returns the pixel density of the targets.
    /// </summary>
    public float OvrPixelDensity { get { return ovrPixelDensity; } }


    /// <summary>
    /// If true, then mipmaps will be used with OVR.
    /// </summary>
    public bool OvrUseMipMaps { get { return ovrUseMipMaps; } }


    /// <summary>
    /// Returns the kind of mirroring.
    /// </summary>
    public OvrMirrorMode OvrMirrorMode { get { return ovrMirrorMode; } }


    /// <summary>
    /// Whether to use OpenVR.
    /// </summary>
    public bool SupportsSteamVR { get { return supportsSteamVR; } }


    /// <summary>
    /// True if OpenXR support should be used.
    /// </summary>
    public bool SupportsOpenXR { get { return supportsOpenXR; } }

    #endregion




    #region x86 and x64 RAM cache

    /// <summary>
    /// Maximum graphics cache in MB for the current architecture (x86 or x64)
    /// </summary>
    public int MaxGraCacheMB { get { return Environment.Is64BitProcess ? maxGraCacheMBx64 : maxGraCacheMBx86; } }


    /// <summary>
    /// Maximum textures cache RAM size for 32bit systems.
    /// </summary>
    public int MaxGraCacheMBx86 { get { return maxGraCacheMBx86; } }


    /// <summary>
    /// Maximum textures cache RAM size for 64bit systems.
    /// </summary>
    public int MaxGraCacheMBx64 { get { return maxGraCacheMBx64; } }


    /// <summary>
    /// Whether to compress surface textures.
    /// </summary>
    public bool CompressSurfaceTextures
    {
      get { return compressSurfaceTextures; }
      set { compressSurfaceTextures = value; }
    }


    /// <summary>
    /// Whether to compress model textures.
    /// </summary>
    public bool CompressModelTextures
    {
      get { return compressModelTextures; }
      set { compressModelTextures = value; }
    }

    #endregion




    #region Local config read/write to locaL user folder

    /// <summary>
    /// This sets the render target and swap chain formats depending on whether HDR output is used.
    /// </summary>
    private void updateFormats ()
    {
      if (this.useHdrOutput)
      {
        IsHdrEnabled = true;
        RenderTargetFormat = Format.R16G16B16A16_Float;
        RenderTargetTypelessFormat = Format.R16G16B16A16_Typeless;
        SwapChainFormat = Format.R16G16B16A16_Float;
      }
      else
      {
        IsHdrEnabled = false;
        RenderTargetFormat = Format.B8G8R8A8_UNorm_SRgb;
        RenderTargetTypelessFormat = Format.B8G8R8A8_Typeless;
        SwapChainFormat = Format.B8G8R8A8_UNorm;
      }
    }


    public bool ReadLocalConfig ()
    {
      string confFile = this.localUserFolder + LocalConfigFile;
      // A missing file keeps the field defaults and returns false; the constructor still calls
      // updateFormats afterwards, so the formats are valid either way.
      if (!File.Exists (confFile)) return false;

      var importLogger = new ImportErrorLogger ();
      try
      {
        ExportImportSettings exImSettings;
        // SelectSingleNode yields null when the root is not "Config"; any exception thrown while
        // reading is logged and turns into a false result, and values read before the failure stay
        // applied.
        XmlNode configNode = XmlHelper.LoadFromFile (confFile, out exImSettings).SelectSingleNode ("Config");

        XmlHelper.importOptionalValue (exImSettings, configNode, "GpuDescr", ref gpuDescr, importLogger);
        XmlHelper.importOptionalValue (exImSettings, configNode, "FullscreenMonitor", ref fullscreenMonitor, importLogger);

        // value 4,4.5,5,5.5,6.14.5 must be upgraded
        int performancex = -1;
        if (XmlHelper.importOptionalValue (exImSettings, configNode, "PerformanceRating", ref performancex, importLogger))
        {
          if (performancex <= 4) performanceRating = 50;
          else performanceRating = Math.Min (9999, 10 * performancex);
        }
        // PerformanceScore is read after the upgraded PerformanceRating, so when a file holds
        // both, the score wins. Save writes only PerformanceScore, so a saved file takes this path
        // next time.
        XmlHelper.importOptionalValue (exImSettings, configNode, "PerformanceScore", ref performanceRating, importLogger);

        XmlHelper.importOptionalValue (exImSettings, configNode, "SupportsDirectXStereo", ref supportsDirectXStereo, importLogger);
        XmlHelper.importOptionalValue (exImSettings, configNode, "SupportsOculusRift", ref supportsOculusRift, importLogger);
        XmlHelper.importOptionalValue (exImSettings, configNode, "OvrPixelDensity", ref ovrPixelDensity, importLogger);
        XmlHelper.importOptionalValue (exImSettings, configNode, "OvrUseMipMaps", ref ovrUseMipMaps, importLogger);
        XmlHelper.importOptionalValue (exImSettings, configNode, "OvrMirrorMode", ref ovrMirrorMode, importLogger);
        XmlHelper.importOptionalValue (exImSettings, configNode, "SupportsSteamVR", ref supportsSteamVR, importLogger);
        XmlHelper.importOptionalValue (exImSettings, configNode, "SupportsOpenXR", ref supportsOpenXR, importLogger);
        XmlHelper.importOptionalValue (exImSettings, configNode, "MaxGraphicsCacheMBx86", ref maxGraCacheMBx86, importLogger);
        XmlHelper.importOptionalValue (exImSettings, configNode, "MaxGraphicsCacheMBx64", ref maxGraCacheMBx64, importLogger);
        XmlHelper.importOptionalValue (exImSettings, configNode, "MultiSample", ref multiSample, importLogger);
        XmlHelper.importOptionalValue (exImSettings, configNode, "ShadowMapQuality", ref shadowMapQuality, importLogger);
        XmlHelper.importOptionalValue (exImSettings, configNode, "PresentInterval", ref presentInterval, importLogger);
        XmlHelper.importOptionalValue (exImSettings, configNode, "FrameLimit", ref frameLimit, importLogger);
        XmlHelper.importOptionalValue (exImSettings, configNode, "ShowFps", ref showFps, importLogger);
        XmlHelper.importOptionalValue (exImSettings, configNode, "FlightRecordingInterval", ref flightRecordingInterval, importLogger);
        XmlHelper.importOptionalValue (exImSettings, configNode, "CompressSurfaceTextures", ref compressSurfaceTextures, importLogger);
        XmlHelper.importOptionalValue (exImSettings, configNode, "CompressModelTextures", ref compressModelTextures, importLogger);
        XmlHelper.importOptionalValue (exImSettings, configNode, "DefaultExaggeration", ref defaultExaggeration, importLogger);
        XmlHelper.importOptionalValue (exImSettings, configNode, "DefaultDemCullMode", ref defaultDemCullMode, importLogger);

        return true;
      }
      catch (Exception ex)
      {
        importLogger.LogException (ex);
        return false;
      }
      finally
      {
        // Formats are refreshed in finally so that the render and swap chain formats match
        // whatever HDR flag is held, even when the file failed halfway. No element read here sets
        // useHdrOutput, so after a read it keeps its field value.
        updateFormats ();
        importLogger.GlobalLogErrorIfAny (null);
      }
    }


    public bool SaveLocalConfig ()
    {
      string confFile = this.localUserFolder + LocalConfigFile;

      // must remove a previous file, since otherwise some settings may be inconsistent
      if (File.Exists (confFile))
      {
        File.Delete (confFile);
      }

      ExportImportSettings exImSettings = new ExportImportSettings (Path.GetDirectoryName (confFile));
      XmlNode configNode;
      XmlDocument xc = XmlHelper.CreateEmptyDoc ();
      configNode = xc.CreateElement ("Config");
      xc.AppendChild (configNode);

      XmlHelper.exportValue (exImSettings, xc, configNode, "GpuDescr", gpuDescr);
      XmlHelper.exportValue (exImSettings, xc, configNode, "FullscreenMonitor", fullscreenMonitor);
      XmlHelper.exportValue (exImSettings, xc, configNode, "PerformanceScore", performanceRating);
      // UseDXGIFlipModel is always written as true and is never read back by this class.
      XmlHelper.exportValue (exImSettings, xc, configNode, "UseDXGIFlipModel", true);
      XmlHelper.exportValue (exImSettings, xc, configNode, "SupportsDirectXStereo", supportsDirectXStereo);
      XmlHelper.exportValue (exImSettings, xc, configNode, "SupportsOculusRift", supportsOculusRift);
      XmlHelper.exportValue (exImSettings, xc, configNode, "OvrPixelDensity", ovrPixelDensity);
      XmlHelper.exportValue (exImSettings, xc, configNode, "OvrUseMipMaps", ovrUseMipMaps);
      XmlHelper.exportValue (exImSettings, xc, configNode, "OvrMirrorMode", ovrMirrorMode);
      XmlHelper.exportValue (exImSettings, xc, configNode, "SupportsSteamVR", supportsSteamVR);
      XmlHelper.exportValue (exImSettings, xc, configNode, "SupportsOpenXR", supportsOpenXR);
      XmlHelper.exportValue (exImSettings, xc, configNode, "MaxGraphicsCacheMBx86", maxGraCacheMBx86);
      XmlHelper.exportValue (exImSettings, xc, configNode, "MaxGraphicsCacheMBx64", maxGraCacheMBx64);
      XmlHelper.exportValue (exImSettings, xc, configNode, "MultiSample", multiSample);
      XmlHelper.exportValue (exImSettings, xc, configNode, "ShadowMapQuality", shadowMapQuality);
      XmlHelper.exportValue (exImSettings, xc, configNode, "PresentInterval", presentInterval);
      XmlHelper.exportValue (exImSettings, xc, configNode, "FrameLimit", frameLimit);
      XmlHelper.exportValue (exImSettings, xc, configNode, "ShowFps", showFps);
      XmlHelper.exportValue (exImSettings, xc, configNode, "FlightRecordingInterval", flightRecordingInterval);
      XmlHelper.exportValue (exImSettings, xc, configNode, "CompressSurfaceTextures", compressSurfaceTextures);
      XmlHelper.exportValue (exImSettings, xc, configNode, "CompressModelTextures", compressModelTextures);
      XmlHelper.exportValue (exImSettings, xc, configNode, "DefaultExaggeration", defaultExaggeration);
      XmlHelper.exportValue (exImSettings, xc, configNode, "DefaultDemCullMode", defaultDemCullMode);

      xc.Save (confFile);

      return true;
    }


    /// <summary>
    /// Set the workspace specific display settings
    /// </summary>   
    public ConfigChangeConsequences SetLocalConfig (
      string gpuDescr,
      int fullscreenMonitor,
      int performanceRating,
      bool useHdrOutput,
      bool supportsDirectXStereo,
      bool supportsOculusRift,
      float ovrPixelDensity,
      bool ovrUseMipMaps,
      OvrMirrorMode ovrMirrorMode,
      bool supportsSteamVR,
      bool supportsOpenXR,
      int maxGraCacheMBx86,
      int maxGraCacheMBx64,
      MultiSampleMode multiSample,
      ShadowMapQuality shadowMapQuality,
      PresentInterval presentInterval,
      int frameLimit,
      float flightRecordingInterval,
      bool showFps,
      bool compressSurfaceTextures,
      bool compressModelTextures,
      float defaultExaggeration,
      CullModeEx defaultDemCullMode)
    {
      // A new swap chain is needed when output monitor, HDR, VR target density, mip use, mirror
      // mode, multisampling or frame limit differ from the values held so far. The comparison must
      // run before the fields are overwritten below, otherwise every flag compares a value with
      // itself and comes out false.
      bool recreateSwapChain = fullscreenMonitor != this.fullscreenMonitor ||
        useHdrOutput != this.useHdrOutput ||
        ovrPixelDensity != this.ovrPixelDensity ||
        ovrUseMipMaps != this.ovrUseMipMaps ||
        ovrMirrorMode != this.ovrMirrorMode ||
        multiSample != this.multiSample ||
        frameLimit != this.frameLimit;

      // Streamed GPU resources are dropped when the performance score, either cache limit or
      // texture compression changes, since those decide how much is streamed and in what form.
      // Like the swap chain flag, this must be computed from the old field values.
      bool disposeResources =
        performanceRating != this.performanceRating ||
        maxGraCacheMBx86 != this.maxGraCacheMBx86 ||
        maxGraCacheMBx64 != this.maxGraCacheMBx64 ||
        compressSurfaceTextures != this.compressSurfaceTextures ||
        compressModelTextures != this.compressModelTextures;

      this.gpuDescr = gpuDescr;
      this.fullscreenMonitor = fullscreenMonitor;
      this.performanceRating = performanceRating;
      this.useHdrOutput = useHdrOutput;
      this.supportsDirectXStereo = supportsDirectXStereo;
      this.supportsOculusRift = supportsOculusRift;
      this.ovrPixelDensity = ovrPixelDensity;
      this.ovrUseMipMaps = ovrUseMipMaps;
      this.ovrMirrorMode = ovrMirrorMode;
      this.supportsSteamVR = supportsSteamVR;
      this.supportsOpenXR = supportsOpenXR;
      this.maxGraCacheMBx64 = maxGraCacheMBx64;
      this.maxGraCacheMBx86 = maxGraCacheMBx86;
      this.multiSample = multiSample;
      this.shadowMapQuality = shadowMapQuality;
      this.presentInterval = presentInterval;
      this.frameLimit = frameLimit;
      this.flightRecordingInterval = flightRecordingInterval;
      this.showFps = showFps;
      this.compressSurfaceTextures = compressSurfaceTextures;
      this.compressModelTextures = compressModelTextures;
      this.defaultExaggeration = defaultExaggeration;
      this.defaultDemCullMode = defaultDemCullMode;

      // Formats must follow the new HDR flag before the caller acts on RecreateSwapChain, since a
      // recreated swap chain reads SwapChainFormat and RenderTargetFormat.
      updateFormats ();
      // Every call saves, even when nothing changed; the boolean result of the save is not
      // checked.
      SaveLocalConfig ();

      var result = new ConfigChangeConsequences (recreateSwapChain, disposeResources);
      return result;
    }

    #endregion




    #region Roaming config read/write roaming and user folder 

    private bool ReadMultiUserConfig ()
    {
      string confFile = this.roamingUserFolder + MultiUserConfigFile;
      if (!File.Exists (confFile)) return false;

      var importLogger = new ImportErrorLogger ();
      try
      {
        ExportImportSettings exImSettings;
        XmlNode configNode = XmlHelper.LoadFromFile (confFile, out exImSettings).SelectSingleNode ("Config");

        // The reads write straight into the UserInfo fields by reference, so values replace the
        // defaults set in the constructor only where an element exists.
        XmlHelper.importOptionalValue<string> (exImSettings, configNode, "UserName", ref UserInfo.UserName, importLogger);
        XmlHelper.importOptionalValue (exImSettings, configNode, "HeadModel", ref UserInfo.HeadModel, importLogger);
        XmlHelper.importOptionalValue (exImSettings, configNode, "LeftHandModel", ref UserInfo.LeftHandModel, importLogger);
        XmlHelper.importOptionalValue (exImSettings, configNode, "RightHandModel", ref UserInfo.RightHandModel, importLogger);

        return true;
      }
      catch (Exception ex)
      {
        importLogger.LogException (ex);
        return false;
      }
      finally
      {
        importLogger.GlobalLogErrorIfAny (null);
      }
    }


    public bool SaveMultiUserConfig ()
    {
      string confFile = this.roamingUserFolder + MultiUserConfigFile;

      // must remove a previous file, since otherwise some settings may be inconsistent
      if (File.Exists (confFile)) File.Delete (confFile);

      ExportImportSettings exImSettings = new ExportImportSettings (Path.GetDirectoryName (confFile));
      XmlNode configNode;
      XmlDocument xc = XmlHelper.CreateEmptyDoc ();
      configNode = xc.CreateElement ("Config");
      xc.AppendChild (configNode);

      XmlHelper.exportValue (exImSettings, xc, configNode, "UserName", UserInfo.UserName);
      XmlHelper.exportValue (exImSettings, xc, configNode, "HeadModel", UserInfo.HeadModel);
      XmlHelper.exportValue (exImSettings, xc, configNode, "LeftHandModel", UserInfo.LeftHandModel);
      XmlHelper.exportValue (exImSettings, xc, configNode, "RightHandModel", UserInfo.RightHandModel);

      xc.Save (confFile);
      return true;
    }


    public bool ReadInputConfig ()
    {
      string confFile = this.roamingUserFolder + RoamingConfigFile;
      if (!File.Exists (confFile)) return false;

      var importLogger = new ImportErrorLogger ();
      try
      {
        ExportImportSettings exImSettings;
        XmlNode configNode = XmlHelper.LoadFromFile (confFile, out exImSettings).SelectSingleNode ("Config");

        XmlHelper.importOptionalValue (exImSettings, configNode, "FirstPersonMode", ref firstPersonMode, importLogger);
        XmlHelper.importOptionalValue (exImSettings, configNode, "TurnSpeed", ref turnSpeed, importLogger);
        XmlHelper.importOptionalValue (exImSettings, configNode, "HorizontalTouchMovement", ref horizontalTouchMovement, importLogger);
        XmlHelper.importOptionalValue (exImSettings, configNode, "TwoFingerPanUpIsForward", ref twoFingerPanUpIsForward, importLogger);
        XmlHelper.importOptionalValue (exImSettings, configNode, "ControllerHorizontalMovement", ref controllerHorizontalMovement, importLogger);
        XmlHelper.importOptionalValue (exImSettings, configNode, "ControllerSwapForwardUpMovement", ref controllerSwapForwardUpMovement, importLogger);
        XmlHelper.importOptionalValue (exImSettings, configNode, "ControllerInvertVerticalTurn", ref controllerInvertVerticalTurn, importLogger);
        XmlHelper.importOptionalValue (exImSettings, configNode, "XInputThumbAxisDeadZone", ref xInputThumbAxisDeadZone, importLogger);
        XmlHelper.importOptionalValue (exImSettings, configNode, "XInputTriggerDeadZone", ref xInputTriggerDeadZone, importLogger);
        XmlHelper.importOptionalValue (exImSettings, configNode, "VrUseSnapTurn", ref vrUseSnapTurn, importLogger);
        XmlHelper.importOptionalValue (exImSettings, configNode, "VrMoveSpeed", ref vrMoveSpeed, importLogger);
        XmlHelper.importOptionalValue (exImSettings, configNode, "VrTurnSpeed", ref vrTurnSpeed, importLogger);

        return true;
      }
      catch (Exception ex)
      {
        importLogger.LogException (ex);
        return false;
      }
      finally
      {
        importLogger.GlobalLogErrorIfAny (null);
      }
    }


    public bool SaveInputConfig ()
    {
      string confFile = this.roamingUserFolder + RoamingConfigFile;

      // must remove a previous file, since otherwise some settings may be inconsistent
      if (File.Exists (confFile))
      {
        File.Delete (confFile);
      }

      ExportImportSettings exImSettings = new ExportImportSettings (Path.GetDirectoryName (confFile));
      XmlNode configNode;
      XmlDocument xc = XmlHelper.CreateEmptyDoc ();
      configNode = xc.CreateElement ("Config");
      xc.AppendChild (configNode);

      XmlHelper.exportValue (exImSettings, xc, configNode, "FirstPersonMode", firstPersonMode);
      XmlHelper.exportValue (exImSettings, xc, configNode, "TurnSpeed", turnSpeed);
      XmlHelper.exportValue (exImSettings, xc, configNode, "HorizontalTouchMovement", horizontalTouchMovement);
      XmlHelper.exportValue (exImSettings, xc, configNode, "TwoFingerPanUpIsForward", twoFingerPanUpIsForward);
      XmlHelper.exportValue (exImSettings, xc, configNode, "ControllerHorizontalMovement", controllerHorizontalMovement);
      XmlHelper.exportValue (exImSettings, xc, configNode, "ControllerSwapForwardUpMovement", controllerSwapForwardUpMovement);
      XmlHelper.exportValue (exImSettings, xc, configNode, "ControllerInvertVerticalTurn", controllerInvertVerticalTurn);
      XmlHelper.exportValue (exImSettings, xc, configNode, "XInputThumbAxisDeadZone", xInputThumbAxisDeadZone);
      XmlHelper.exportValue (exImSettings, xc, configNode, "XInputTriggerDeadZone", xInputTriggerDeadZone);
      XmlHelper.exportValue (exImSettings, xc, configNode, "VrUseSnapTurn", vrUseSnapTurn);
      XmlHelper.exportValue (exImSettings, xc, configNode, "VrMoveSpeed", vrMoveSpeed);
      XmlHelper.exportValue (exImSettings, xc, configNode, "VrTurnSpeed", vrTurnSpeed);

      xc.Save (confFile);
      return true;
    }


    /// <summary>
    /// Set the input settings
    /// </summary>   
    public void SetInputConfig (
      float turnSpeed,
      bool horizontalTouchMovement,
      bool twoFingerPanUpIsForward,
      bool controllerHorizontalMovement,
      bool controllerSwapForwardUpMovement,
      bool controllerInvertVerticalTurn)
    {
      this.turnSpeed = turnSpeed;
      this.horizontalTouchMovement = horizontalTouchMovement;
      this.twoFingerPanUpIsForward = twoFingerPanUpIsForward;
      this.controllerHorizontalMovement = controllerHorizontalMovement;
      this.controllerSwapForwardUpMovement = controllerSwapForwardUpMovement;
      this.controllerInvertVerticalTurn = controllerInvertVerticalTurn;
      // Input changes are persisted immediately; FirstPersonMode, dead zones and the VR speeds are
      // not set here but are still written with their current values.
      SaveInputConfig ();
    }

    #endregion




    #region Misc 

    /// <summary>
    /// Given the width and height of an original picture and the maximum texture size allowed by the 
    /// current graphics subsystem, this function finds a good pair of texture sizes.
    /// </summary>
    /// <param name="origWidth">Width of texture.</param>
    /// <param name="origHeight">Height of texture.</param>
    /// <param name="tWidth">Width of texture.</param>
    /// <param name="tHeight">Height of texture.</param>
    public void GoodTexSize (int origWidth, int origHeight, out int tWidth, out int tHeight)
    {
      // The aspect ratio is computed before any clamping so both steps keep the original
      // proportions. A zero height gives an infinite or NaN aspect, and the casts then give
      // undefined-looking sizes.
      double aspect = (double) origWidth / origHeight;
      tWidth = origWidth;
      tHeight = origHeight;

      // With MaxTexSize 8192, a 16384 x 4096 picture becomes 8192 x 2048 here and the height step
      // is skipped.
      if (tWidth > MaxTexSize)
      {
        // picture is too wide
        tWidth = MaxTexSize;
        tHeight = (int) (tWidth / aspect);
      }

      // The height step runs second and can shrink a width already clamped; for a 4096 x 16384
      // picture it yields 2048 x 8192. Math.Min keeps rounding from pushing the width past the
      // limit.
      if (tHeight > MaxTexSize)
      {
        // picture is too high
        tHeight = MaxTexSize;
        tWidth = Math.Min (MaxTexSize, (int) (aspect * tHeight));
      }
    }

    #endregion
  }
}
