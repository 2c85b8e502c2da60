/*
 * Edits a View3DSessionConfig through a fixed-size dialog. The constructor copies the config's
 * values into the controls and falls back to defaults for any selection the lists cannot hold.
 * setSettings reads the controls back into one SetLocalConfig call and keeps its result in
 * Consequences. btnAutoDetect_Click fills the controls from a per-adapter XML preset if one
 * exists; otherwise it uses a short GPU benchmark and the adapter's memory sizes, and
 * right-clicking the adapter label writes the current values as such a preset. The selected
 * adapter drives the monitor list, the logo colours and the preset file name.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibGo.Data.DirectXTex;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Numerics;
using System.Windows.Forms;
using static Vortice.Direct3D11.D3D11;

namespace QUARONEX.LibViewer.View3D.Forms
{
  public partial class EditConfigForm : Form
  {
    /// <summary>
    /// Read in the constructor and written by setSettings; Accept's changes reach the caller
    /// through this same object.
    /// </summary>
    private readonly View3DSessionConfig config;
    private readonly AdapterWrap[] adapters;
    /// <summary>
    /// When true, choosing a different adapter from the one shown at start only warns the user and
    /// flags the device for recreation on Accept.
    /// </summary>
    private readonly bool deviceAlreadyCreated;
    /// <summary>
    /// Adapter name shown once the constructor has chosen the first adapter; btnAccept_Click
    /// compares the label against it to detect a change.
    /// </summary>
    private readonly string origAdapterName;
    /// <summary>
    /// Set only by setAdapter; auto-detect and preset saving use its name and description.
    /// </summary>
    private AdapterWrap selectedAdapter;
    /// <summary>
    /// Cache limits in MB for 32-bit and 64-bit processes. Only the one matching the running
    /// process is shown in numMaxGraphicsCache; the other is carried along so SetLocalConfig and
    /// saved presets still get both.
    /// </summary>
    private int maxGraCacheMBx86;
    private int maxGraCacheMBx64;

    /// <summary>
    /// Result of the last config.SetLocalConfig call; it keeps its default unless Accept is pressed
    /// or auto-detect runs at start.
    /// </summary>
    public ConfigChangeConsequences Consequences;

    /// <summary>
    /// A null preferredAdapter falls back to the first entry, so _adapters must hold at least one
    /// adapter.
    /// </summary>
    public EditConfigForm(View3DSessionConfig _config, AdapterWrap[] _adapters, AdapterWrap preferredAdapter, bool performAutoDetectAtStart, bool deviceAlreadyCreated)
    {
      if (preferredAdapter == null)
        preferredAdapter = _adapters[0];
      config = _config;
      adapters = _adapters;
      this.deviceAlreadyCreated = deviceAlreadyCreated;

      InitializeComponent();
      GuiHelpers.FixDpiScalingIssues(this);

      // With several adapters the list is bound, and selecting preferredAdapter reaches setAdapter
      // through comboBoxAdapter_SelectedIndexChanged. With one adapter the combo is hidden and
      // setAdapter is called directly. Either way the monitor list is filled before the next check
      // reads its count.
      if (adapters.Length > 1)
      {
        comboBoxAdapter.DataSource = adapters;
        comboBoxAdapter.DisplayMember = nameof(AdapterWrap.AdapterName);
        comboBoxAdapter.SelectedItem = preferredAdapter;
      }
      else
      {
        comboBoxAdapter.Visible = false;
        setAdapter(preferredAdapter);
      }
      // An index beyond the adapter's outputs, e.g. monitor 2 on a one-output adapter, keeps the
      // first monitor that setAdapter selected.
      if (_config.FullscreenMonitor < comboBoxMonitor.Items.Count)
        comboBoxMonitor.SelectedIndex = _config.FullscreenMonitor;

      origAdapterName = lblGPUInfo.Text;

      // Only these four sample counts can be chosen; a stored MultiSample outside them leaves no
      // selection and falls back to None below.
      cbMultiSample.Items.Add(MultiSampleMode.None);
      cbMultiSample.Items.Add(MultiSampleMode.TwoSamples);
      cbMultiSample.Items.Add(MultiSampleMode.FourSamples);
      cbMultiSample.Items.Add(MultiSampleMode.EightSamples);

      cmbOvrMirrorMode.Items.Add(OvrMirrorMode.Disabled);
      cmbOvrMirrorMode.Items.Add(OvrMirrorMode.SingleEye);
      cmbOvrMirrorMode.Items.Add(OvrMirrorMode.WarpedBothEyes);

      // Binding by Name and Value makes the list show localized names while SelectedValue holds
      // the CullModeEx itself; only three culling modes are offered.
      comboBoxDefaultDemCulling.DisplayMember = nameof(LocVal<CullModeEx>.Name);
      comboBoxDefaultDemCulling.ValueMember = nameof(LocVal<CullModeEx>.Value);
      comboBoxDefaultDemCulling.DataSource = LocalizedEnums.Default.GetEnumLocalization<CullModeEx>().GetSomeLocVals(
        CullModeEx.DoubleSided, CullModeEx.OneSided, CullModeEx.DoubleSidedInconsistent);

      // The stored HDR flag is overwritten at once and the box is hidden, so setSettings hands
      // false to SetLocalConfig.
      checkBoxUseHdrOutput.Checked = _config.UseHdrOutput;
      checkBoxUseHdrOutput.Checked = false;
      checkBoxUseHdrOutput.Visible = false; //new version does not support it anymore

      checkBoxDirectXStereo.Checked = _config.SupportsDirectXStereo;
      chkOculusRift.Checked = _config.SupportsOculusRift;
      numOvrPixelDensity.Value = (decimal)_config.OvrPixelDensity;
      chkOvrUseMipMaps.Checked = _config.OvrUseMipMaps;
      chkSteamVR.Checked = _config.SupportsSteamVR;
      chkOpenXR.Checked = _config.SupportsOpenXR;

      chkCompSurfaceTextures.Checked = _config.CompressSurfaceTextures;
      chkCompModelTextures.Checked = _config.CompressModelTextures;

      // Only these two intervals are offered; any other stored interval falls back to One below.
      cbPresentInterval.Items.Add(PresentInterval.One);
      cbPresentInterval.Items.Add(PresentInterval.Immediate);

      foreach (var value in Enum.GetValues<ShadowMapQuality>())
        cbShadowMapQuality.Items.Add(value);

      // Each selection is tried with the stored value and replaced by a default when the list does
      // not contain it. NumericUpDown throws for values outside its Minimum..Maximum, so a stored
      // value out of range ends this block early. That logs a warning and leaves the later
      // controls at their designer defaults.
      try
      {
        cmbOvrMirrorMode.SelectedItem = config.OvrMirrorMode;
        if (cmbOvrMirrorMode.SelectedItem == null)
          cmbOvrMirrorMode.SelectedItem = OvrMirrorMode.SingleEye;

        cbMultiSample.SelectedItem = config.MultiSample;
        if (cbMultiSample.SelectedItem == null)
          cbMultiSample.SelectedItem = MultiSampleMode.None;

        cbShadowMapQuality.SelectedItem = config.ShadowMapQuality;
        if(cbShadowMapQuality.SelectedItem == null)
          cbShadowMapQuality.SelectedItem = ShadowMapQuality.Medium;

        cbPresentInterval.SelectedItem = config.PresentInterval;
        if (cbPresentInterval.SelectedItem == null)
          cbPresentInterval.SelectedItem = PresentInterval.One;

        comboBoxDefaultDemCulling.SelectedValue = config.DefaultDemCullMode;
        if (comboBoxDefaultDemCulling.SelectedValue == null)
          comboBoxDefaultDemCulling.SelectedValue = CullModeEx.OneSided;

        numDefaultExaggeration.Value = (decimal)config.DefaultExaggeration;

        numFrameLimit.Value = _config.FrameLimit;
        chkShowFPS.Checked = config.ShowFps;
        numPerformanceRating.Value = config.PerformanceRating;
        numMaxGraphicsCache.Value = config.MaxGraCacheMB;
        // These two limits are kept in fields, not controls; setSettings overwrites only the one
        // for the current process.
        maxGraCacheMBx86 = config.MaxGraCacheMBx86;
        maxGraCacheMBx64 = config.MaxGraCacheMBx64;

        numRecordInterval.Value = (decimal)config.FlightRecordingInterval;
      }
      catch (Exception ex)
      {
        GlobalLog.LogWarning(ex, "Problem with initializing EditConfigForm.");
      }

      // Auto-detect at start also writes straight into config through setSettings, so Consequences
      // is set without Accept being pressed.
      if (performAutoDetectAtStart)
      {
        btnAutoDetect_Click(null, null);
        setSettings();
      }
      // Setting Checked above raises the handler only on a change, so it is called once here to
      // match the headset controls' enabled state to the box.
      chkOculusRift_CheckedChanged(null, null);

      HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
    }

    /// <summary>
    /// Makes adapter the current one. It updates the name label that Accept and setSettings use,
    /// recolours the headers through setLogo, and rebuilds the monitor list as Monitor 1..N from
    /// the adapter's outputs, selecting the first. With no outputs the list is empty and
    /// SelectedIndex stays -1.
    /// </summary>
    private void setAdapter(AdapterWrap adapter)
    {
      selectedAdapter = adapter;
      lblGPUInfo.Text = adapter.AdapterName;
      setLogo(adapter.AdapterName);

      string[] monitors = new string[adapter.Outputs.Count];
      for (int i = 0; i < monitors.Length; i++)
      {
        monitors[i] = "Monitor " + (i + 1);
      }
      comboBoxMonitor.DataSource = monitors;
      if (monitors.Length > 0)
      {
        comboBoxMonitor.SelectedIndex = 0;
      }
    }

    /// <summary>
    /// A change of adapter is detected by comparing the label with origAdapterName. When a device
    /// already exists the user is warned and the config is flagged to recreate it; otherwise the
    /// new name is simply saved.
    /// </summary>
    private void btnAccept_Click(object sender, EventArgs e)
    {
      if (deviceAlreadyCreated && lblGPUInfo.Text != origAdapterName)
      {
        MessageBoxEx.Show(ResView3DStrings.Changed_Adapter_Message, Text, MessageBoxExButtons.Ok, MessageBoxExIcon.Warning);
        config.RecreateDeviceIfPossible = true;
      }

      setSettings();

      DialogResult = DialogResult.OK;
      Close();
    }

    /// <summary>
    /// Reads every control into one SetLocalConfig call. The four casts need a non-null selection
    /// in each list, which the constructor and auto-detect provide through their fallbacks.
    /// </summary>
    private void setSettings()
    {
      var ms = (MultiSampleMode)cbMultiSample.SelectedItem;
      var queryQuality = (ShadowMapQuality)cbShadowMapQuality.SelectedItem;
      var presentInterval = (PresentInterval)cbPresentInterval.SelectedItem;
      var ovrMirrorMode = (OvrMirrorMode)cmbOvrMirrorMode.SelectedItem;

      // The box edits the limit for the running bitness, and the other limit is adjusted so the
      // 32-bit one never exceeds the 64-bit one. Example: a 64-bit process with box 1000 and
      // stored x86 1200 gives x64 1000 and x86 1000; a 32-bit process with box 600 and x64 400
      // raises x64 to 600.
      if (Environment.Is64BitProcess)
      {
        maxGraCacheMBx64 = (int)numMaxGraphicsCache.Value;
        if (maxGraCacheMBx86 > maxGraCacheMBx64)
          maxGraCacheMBx86 = maxGraCacheMBx64;
      }
      else
      {
        maxGraCacheMBx86 = (int)numMaxGraphicsCache.Value;
        if (maxGraCacheMBx64 < maxGraCacheMBx86)
          maxGraCacheMBx64 = maxGraCacheMBx86;
      }

      // The adapter is passed by its display name and the monitor by its index in comboBoxMonitor.
      Consequences = config.SetLocalConfig(lblGPUInfo.Text, comboBoxMonitor.SelectedIndex, (int)numPerformanceRating.Value,
        checkBoxUseHdrOutput.Checked, checkBoxDirectXStereo.Checked, chkOculusRift.Checked, (float)numOvrPixelDensity.Value,
        chkOvrUseMipMaps.Checked, ovrMirrorMode, chkSteamVR.Checked, chkOpenXR.Checked, maxGraCacheMBx86, maxGraCacheMBx64, ms, queryQuality,
        presentInterval, (int)numFrameLimit.Value, (float)numRecordInterval.Value, chkShowFPS.Checked, chkCompSurfaceTextures.Checked,
        chkCompModelTextures.Checked, (float)numDefaultExaggeration.Value, (CullModeEx)comboBoxDefaultDemCulling.SelectedValue);
    }
    /// <summary>
    /// Fills the controls with suggested values without touching config; Accept or the
    /// constructor's setSettings writes them. The performance rating comes from a matching preset
    /// file, else from a benchmark, else from memory size, and it then chooses the shadow quality.
    /// </summary>
    private void btnAutoDetect_Click(object sender, EventArgs e)
    {
      // -1 marks that no rating is known yet; any value at or below zero lets the next source try.
      int performanceRating = -1;
      View3DConfigPreset fileConfig = null;

      //there may already be a file with data for the specific hardware
      try
      {
        var fileNameId = FileHelpers.CleanFileName(selectedAdapter.AdapterName, true);
        // The preset is looked up by the adapter name made file-safe, the same name
        // savePreset_MouseClick offers when saving.
        var autoConfPath = Path.Combine(MiscHelpers.ProgramFolder, "Extensions", "View3D", "HardwareConfigs", fileNameId + ".xml");
        if (File.Exists(autoConfPath))
        {
          fileConfig = View3DConfigPreset.LoadFromFile(autoConfPath);
          performanceRating = fileConfig.PerformanceScore;
        }
      }
      catch (Exception ex)
      {
        GlobalLog.LogError(ex);
      }

      if (performanceRating <= 0)
      {
        //determine performance rating with a bad algorithm
        try
        {
          using var process = ProcessInfo.Create(out var process_handler, Text, false);
          using var stepCtx = process_handler.Pbc?.Create(ResView3DStrings.Estimating_Performance_Rating___);
          // A 242 by 242 vertex grid gives 58564 vertices, so every index fits the 16-bit ushort
          // range (at most 65535) used by the index buffer.
          const int VERTEX_COUNT = 242, UVCOUNT_Y = 242;
          var vcs = new VertexPositionNormalTexture[VERTEX_COUNT * UVCOUNT_Y];
          for (int y = 0; y < UVCOUNT_Y; y++)
          {
            for (int x = 0; x < VERTEX_COUNT; x++)
            {
              var index = y * VERTEX_COUNT + x;
              vcs[index].Position.X = (float)x / VERTEX_COUNT;
              vcs[index].Position.Y = (float)y / UVCOUNT_Y;
              vcs[index].Position.Z = 0;
              vcs[index].TextureCoordinate.X = (float)x / VERTEX_COUNT;
              vcs[index].TextureCoordinate.Y = (float)y / UVCOUNT_Y;
              vcs[index].Normal.X = 0;
              vcs[index].Normal.Y = 0;
              vcs[index].Normal.Z = 1;
            }
          }
          // Two triangles per grid cell: 241 * 241 cells * 6 indices = 348486 entries, filled in
          // order through count.
          var indices = new ushort[(VERTEX_COUNT - 1) * (UVCOUNT_Y - 1) * 2 * 3];
          int count = 0;
          for (int y = 1; y < UVCOUNT_Y; y++)
          {
            for (int x = 1; x < VERTEX_COUNT; x++)
            {
              indices[count++] = (ushort)(y * VERTEX_COUNT + x);
              indices[count++] = (ushort)((y - 1) * VERTEX_COUNT + x);
              indices[count++] = (ushort)(y * VERTEX_COUNT + (x - 1));
              indices[count++] = (ushort)((y - 1) * VERTEX_COUNT + (x - 1));
              indices[count++] = (ushort)((y - 1) * VERTEX_COUNT + x);
              indices[count++] = (ushort)(y * VERTEX_COUNT + (x - 1));
            }
          }
          // The grid is drawn into a 2048 x 2048 offscreen target with one sample per pixel;
          // nothing is shown on screen.
          int tex2dWidth = 2048, tex2dHeight = 2048;
          int sampleCount = 1;

          // A device is created for selectedAdapter only for this measurement and disposed with
          // the other resources when the test ends; the blank 1024 x 1024 bitmap becomes the
          // albedo texture.
          using (var device = DeviceCreator.CreateGraphicsDevice(selectedAdapter))
          using (var bitmap = new Bitmap(1024, 1024, PixelFormat.Format32bppArgb))
          using (var texture = TextureHelpers.createTexture2D(device, bitmap,
            new TextureOptions(1, flags: TextureFlags.ForceRGBA), out int textureSizeInBytes))
          using (var vertexBuf = VertexBuffer.New(device, vcs))
          using (var indexBuffer = IndexBuffer.New(device, indices))
          using (var uberCommon = new SharedShaderParameters(device, config))
          using (var effect = new PerfTestEffect(device, uberCommon))
          {
            using var rtTexture = device.CreateTexture2D(new Vortice.Direct3D11.Texture2DDescription()
            {
              Format = Vortice.DXGI.Format.B8G8R8A8_UNorm_SRgb,
              ArraySize = 1,
              MipLevels = 1,
              Width = (uint)tex2dWidth,
              Height = (uint)tex2dHeight,
              SampleDescription = new Vortice.DXGI.SampleDescription((uint)sampleCount, 0),
              Usage = Vortice.Direct3D11.ResourceUsage.Default,
              BindFlags = Vortice.Direct3D11.BindFlags.RenderTarget,
              CPUAccessFlags = Vortice.Direct3D11.CpuAccessFlags.None,
              MiscFlags = Vortice.Direct3D11.ResourceOptionFlags.None,
            });
            using var rtView = device.CreateRenderTargetView(rtTexture);

            using var depthTexture = device.CreateTexture2D(new Vortice.Direct3D11.Texture2DDescription
            {
              Format = Vortice.DXGI.Format.D32_Float,
              ArraySize = 1,
              MipLevels = 1,
              Width = (uint)tex2dWidth,
              Height = (uint)tex2dHeight,
              SampleDescription = new Vortice.DXGI.SampleDescription((uint)sampleCount, 0),
              Usage = Vortice.Direct3D11.ResourceUsage.Default,
              BindFlags = Vortice.Direct3D11.BindFlags.DepthStencil,
              CPUAccessFlags = Vortice.Direct3D11.CpuAccessFlags.None,
              MiscFlags = Vortice.Direct3D11.ResourceOptionFlags.None
            });
            using var depthView = device.CreateDepthStencilView(depthTexture);

            var context = device.ImmediateContext;
            using var cycleDone = device.CreateQuery(new Vortice.Direct3D11.QueryDescription(Vortice.Direct3D11.QueryType.Event));
            var bgColor = ColorConversions.ToColor4(Color.Maroon);

            // The first 500 ms count as warm-up. The first cycle ending after them sets msStart
            // and resets cycles, and the loop stops at the first cycle ending more than 2000 ms
            // after msStart, so the rate covers slightly over two seconds.
            var stopwatch = Stopwatch.StartNew();
            Int64 msStart = 0, msEnd = 0, cycles = 0, msLast;
            while (true)
            {
              context.OMSetRenderTargets(rtView, depthView);
              context.RSSetViewport(0, 0, tex2dWidth, tex2dHeight);
              context.ClearRenderTargetView(rtView, bgColor);
              context.ClearDepthStencilView(depthView, Vortice.Direct3D11.DepthStencilClearFlags.Depth | Vortice.Direct3D11.DepthStencilClearFlags.Stencil, 1f, 0);

              // Identity view-projection and world matrices with white material; constant buffers,
              // samplers, shaders and the texture are bound again in every cycle.
              uberCommon.CommonData.SetValue(context, new CommonShaderData()
              {
                ViewProj = System.Numerics.Matrix4x4.Identity
              });
              uberCommon.SetWorldMatrixToIdentity(context);
              uberCommon.SetMaterialParametersToWhite(context);
              uberCommon.SetConstantBufferBindings(context);
              uberCommon.SetSamplers(context);

              effect.SetShaders(context, Vortice.Direct3D.PrimitiveTopology.TriangleList, EffectMode.Light.AsDoubleSided());
              effect.AlbedoTexture.SetResource(context, texture, uberCommon.SamplerStateAnisotropicWrap);

              // Each timed cycle is ten indexed draws of the whole grid. Flush submits them and
              // the cycle waits for their completion: a driver that holds back no flushes (DXVK)
              // otherwise queues work for hours, which the device's disposal waits for.
              for (int i = 0; i < 10; i++)
              {
                effect.DrawIndexed(context, vertexBuf, indexBuffer);
              }
              context.End(cycleDone);
              context.Flush();
              while (!context.IsDataAvailable(cycleDone))
                System.Threading.Thread.Sleep(1);

              cycles++;
              msLast = stopwatch.ElapsedMilliseconds;
              if (msLast > 500)
              {
                if (msStart == 0)
                {
                  msStart = msLast;
                  cycles = 0;
                }
                else if (msLast - msStart > 2000)
                {
                  msEnd = msLast;
                  break;
                }
              }
            }
            // Cycles per millisecond, scaled by 82 and rounded up. Example: 120 cycles in 2010 ms
            // give ceil(82 * 120 / 2010) = ceil(4.9) = 5.
            performanceRating = (int)Math.Ceiling((double)82 * cycles / (msEnd - msStart));
          }
        }
        catch (Exception ex)
        {
          GlobalLog.LogError(ex, "Could not determine Performance Rating automatically.");
        }
      }

      //determine shadow mapping quality as combination of estimated performance rating and graphics memory
      long gfxMem = (long)(nuint)selectedAdapter.Description.DedicatedVideoMemory;
      // A 32-bit process replaces a zero dedicated memory size with Int32.MaxValue, just under
      // 2048 MB, which also skips the shared-memory addition below.
      if (!Environment.Is64BitProcess && gfxMem <= 0)
        gfxMem = Int32.MaxValue;
      // Example: 512 MB dedicated plus 4096 MB shared counts as 4608 MB; at 1500 MB dedicated or
      // more, shared memory is ignored.
      if (gfxMem < 1500 * 1024 * 1024) //if not at least 1500MB are available, try to add some shared mem
      {
        var gfxMemSys = (long)(nuint)selectedAdapter.Description.SharedSystemMemory;
        if (!Environment.Is64BitProcess && gfxMemSys <= 0)
          gfxMemSys = Int32.MaxValue;
        gfxMem += gfxMemSys;
      }

      var gfxMemMB = (int)(gfxMem / 1024 / 1024);
      // Fallback when neither the file nor the benchmark gave a rating. Example: 4096 MB gives
      // max(5, 4096 / 25) = 163, while 800 MB or less gives 15.
      if (performanceRating <= 0)
      {
        if (gfxMemMB <= 0)
          performanceRating = 50;
        else if (gfxMemMB <= 800)
          performanceRating = 15; //only basic GFX with limited memory
        else
          performanceRating = Math.Max(5, gfxMemMB / 25);
      }

      // Rating bands: 400 and up is Ultra, 150 High, 50 Medium, 10 Low, and below that VeryLow;
      // the 163 above maps to High.
      ShadowMapQuality sqm;
      if (performanceRating >= 400)
        sqm = ShadowMapQuality.Ultra;
      else if (performanceRating >= 150)
        sqm = ShadowMapQuality.High;
      else if (performanceRating >= 50)
        sqm = ShadowMapQuality.Medium;
      else if (performanceRating >= 10)
        sqm = ShadowMapQuality.Low;
      else
        sqm = ShadowMapQuality.VeryLow;

      // Clamped to the box's designer range of 1..9999 so that setting Value cannot throw.
      numPerformanceRating.Value = Math.Max(numPerformanceRating.Minimum, Math.Min(numPerformanceRating.Maximum, performanceRating));
      // Auto-detect never enables a VR runtime; the user must tick one again afterwards.
      chkOculusRift.Checked = false;
      chkSteamVR.Checked = false;
      chkOpenXR.Checked = false;

      // The 64-bit cache is the smaller of 80% and total minus 100 MB, rounded down to whole
      // hundreds, at least 200 and at most the box maximum. Example: 4096 MB gives min(3276, 3996)
      // = 3276, which rounds to 3200; the 32-bit limit becomes min(3200, 400) = 400.
      maxGraCacheMBx64 = Math.Min((int)numMaxGraphicsCache.Maximum, Math.Max(200, Math.Min((int)(gfxMemMB * 0.8), gfxMemMB - 100) / 100 * 100));
      maxGraCacheMBx86 = Math.Min(maxGraCacheMBx64, 400);

      cbShadowMapQuality.SelectedItem = sqm;
      cbMultiSample.SelectedItem = MultiSampleMode.FourSamples;
      cbPresentInterval.SelectedItem = PresentInterval.One;
      numRecordInterval.Value = 0.5m;
      chkShowFPS.Checked = true;
      chkCompSurfaceTextures.Checked = true;
      chkCompModelTextures.Checked = true;
      comboBoxDefaultDemCulling.SelectedValue = CullModeEx.OneSided;
      numDefaultExaggeration.Value = 1;
      //reset some values just in case
      numOvrPixelDensity.Value = 1.2m;
      chkOvrUseMipMaps.Checked = true;
      cmbOvrMirrorMode.SelectedItem = OvrMirrorMode.SingleEye;

      // Preset values at or below zero mean unset and keep the values computed above.
      // OvrUseMipMaps is the exception: 0 means off, 1 or more means on, and negative means unset.
      if (fileConfig != null)
      {
        //override some values based on file config
        if (fileConfig.OvrPixelDensity > 0)
          numOvrPixelDensity.Value = Math.Min(numOvrPixelDensity.Maximum, (decimal)fileConfig.OvrPixelDensity);
        if (fileConfig.OvrUseMipMaps >= 0)
          chkOvrUseMipMaps.Checked = fileConfig.OvrUseMipMaps > 0;

        if (fileConfig.MaxGraphicsCacheMBx86 > 0)
          maxGraCacheMBx86 = Math.Min((int)numMaxGraphicsCache.Maximum, fileConfig.MaxGraphicsCacheMBx86);
        if (fileConfig.MaxGraphicsCacheMBx64 > 0)
          maxGraCacheMBx64 = Math.Min((int)numMaxGraphicsCache.Maximum, fileConfig.MaxGraphicsCacheMBx64);

        if (fileConfig.MultiSample > 0)
          cbMultiSample.SelectedItem = (MultiSampleMode)fileConfig.MultiSample;
        if (fileConfig.ShadowMapQuality > 0)
          cbShadowMapQuality.SelectedItem = (ShadowMapQuality)fileConfig.ShadowMapQuality;
      }

      // The box shows the limit for the running bitness; the other limit stays in its field for
      // setSettings.
      numMaxGraphicsCache.Value = Environment.Is64BitProcess ? maxGraCacheMBx64 : maxGraCacheMBx86;

      //safety check if stored presets content got corrupt
      if (cbMultiSample.SelectedItem == null)
        cbMultiSample.SelectedItem = MultiSampleMode.None;
      if (cbShadowMapQuality.SelectedItem == null)
        cbShadowMapQuality.SelectedItem = ShadowMapQuality.Medium;
    }

    /// <summary>
    /// Chooses the logo and header colours by a case-insensitive substring match on the adapter
    /// name, testing amd/ati, then intel, then nvidia. The first hit wins, and any other name gets
    /// the generic card image with system colours. The same colours go to all three header labels.
    /// </summary>
    private void setLogo(string description)
    {
      var descLower = description.ToLower();
      Image logo;
      Color back, fore;
      if (descLower.Contains("amd") || descLower.Contains("ati"))
      {
        logo = ResLibViewerImages.logo_amd;
        back = Color.FromArgb(0, 146, 93);
        fore = SystemColors.HighlightText;
      }
      else if (descLower.Contains("intel"))
      {
        logo = ResLibViewerImages.logo_intel;
        back = Color.FromArgb(15, 125, 194);
        fore = SystemColors.HighlightText;
      }
      else if (descLower.Contains("nvidia"))
      {
        logo = ResLibViewerImages.logo_nvidia;
        back = Color.FromArgb(140, 198, 63);
        fore = SystemColors.HighlightText;
      }
      else
      {
        logo = ResLibViewerImages.logo_grafic_card;
        back = SystemColors.ControlLight;
        fore = SystemColors.InactiveCaptionText;
      }

      pictureBox_logo.Image = logo;
      lblGPUInfo.ForeColor = fore;
      lblCacheOptionsNew.ForeColor = fore;
      lblOtherOptionsNew.ForeColor = fore;
      lblGPUInfo.BackColor = back;
      lblCacheOptionsNew.BackColor = back;
      lblOtherOptionsNew.BackColor = back;
    }

    /// <summary>
    /// Closes with Cancel; config is left unchanged unless auto-detect ran at start and already
    /// wrote to it.
    /// </summary>
    private void btnCancel_Click(object sender, EventArgs e)
    {
      DialogResult = DialogResult.Cancel;
      Close();
    }

    /// <summary>
    /// Each adapter selection rebuilds the monitor list and logo; performance values are not
    /// recomputed until auto-detect is pressed.
    /// </summary>
    private void comboBoxAdapter_SelectedIndexChanged(object sender, EventArgs e)
    {
      setAdapter((AdapterWrap)comboBoxAdapter.SelectedItem);
    }

    /// <summary>
    /// The pixel density, mipmap and mirror controls are enabled only while Oculus support is
    /// checked; setSettings still passes their values when they are disabled.
    /// </summary>
    private void chkOculusRift_CheckedChanged(object sender, EventArgs e)
    {
      chkOvrUseMipMaps.Enabled = lblOvrPixelDensity.Enabled
        = numOvrPixelDensity.Enabled = lblOvrMirrorMode.Enabled = cmbOvrMirrorMode.Enabled = chkOculusRift.Checked;
    }

    /// <summary>
    /// Right-clicking the adapter label writes the current choices to an XML preset in the form
    /// btnAutoDetect_Click reads, with the file-safe adapter name as the default file name. Other
    /// mouse buttons do nothing, and errors are only logged.
    /// </summary>
    private void savePreset_MouseClick(object sender, MouseEventArgs e)
    {
      //right-click
      if (e.Button == MouseButtons.Right)
      {
        try
        {
          var fileNameId = FileHelpers.CleanFileName(selectedAdapter.AdapterName, true);
          var file = GuiHelpers.BrowseSaveFile("XML Preset|*.xml", null, null, null, fileNameId, false, true, "Hardware Preset File.");
          if (file != null)
          {
            var conf = new View3DConfigPreset() { PerformanceScore = (int)numPerformanceRating.Value };
            // Headset values are written only when Oculus support is checked; otherwise the preset
            // keeps whatever a new View3DConfigPreset starts with.
            if (chkOculusRift.Checked)
            {
              conf.OvrPixelDensity = (float)numOvrPixelDensity.Value;
              conf.OvrUseMipMaps = chkOvrUseMipMaps.Checked ? 1 : 0;
            }

            // Both cache limits are saved. The one for the running bitness comes from the box,
            // because its field changes only in setSettings or auto-detect.
            conf.MaxGraphicsCacheMBx86 = maxGraCacheMBx86;
            conf.MaxGraphicsCacheMBx64 = maxGraCacheMBx64;
            if (Environment.Is64BitProcess)
              conf.MaxGraphicsCacheMBx64 = (int)numMaxGraphicsCache.Value;
            else
              conf.MaxGraphicsCacheMBx86 = (int)numMaxGraphicsCache.Value;

            var ms = (MultiSampleMode)cbMultiSample.SelectedItem;
            var sq = (ShadowMapQuality)cbShadowMapQuality.SelectedItem;

            // Stored as ints; auto-detect casts them back to the enums only when they are above
            // zero.
            conf.MultiSample = (int)ms;
            conf.ShadowMapQuality = (int)sq;

            conf.SaveToFile(file);
          }
        }
        catch (Exception ex)
        {
          GlobalLog.LogError(ex);
        }
      }
    }
  }
}
