/*
 * Owns one 3D viewer session: the constructor acquires shared Direct3D content and builds the
 * form, viewer, swap chain, render output and the streaming, shadow, viewshed, HUD, viewport and
 * input helpers, and Dispose tears them down and releases that content in a finally block.
 * RecreateSwapChain and ResizeRenderTarget rebuild the rendering output when stereo, fullscreen or
 * VR settings change. They move the viewer between its docked form and a borderless fullscreen
 * form, and create or drop the VR system to match. Before drawing, PrepareRender and
 * CheckShadowMapsAndViewsheds refresh the scene and regenerate shadow and viewshed maps over a
 * scene bounding box gathered from the DEM and the layer tree. Performance rating, label update
 * throttling and multi-user client state are kept here for the rest of the viewer to query.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Numerics;
using System.Threading;
using System.Windows.Forms;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapTools;
using QUARONEX.LibViewer.View3D;
using QUARONEX.LibViewer.View3D.Animation;
using QUARONEX.LibViewer.View3D.Controls;
using QUARONEX.LibViewer.View3D.Drawables;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Forms;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Helpers.CoordTransformation;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Helpers.UserInput;
using QUARONEX.LibViewer.View3D.MultiUser;
using Vortice.Direct3D11;
using Vortice.DXGI;
using static QUARONEX.LibViewer.View3D.Helpers.DrawNodes;
using static QUARONEX.LibViewer.View3D.Helpers.VRSystemHelpers;
using TreeViewAdv = QUARONEX.LibGo.WinForms.TreeViewAdv.TreeViewAdv;

namespace QUARONEX.LibViewer.View3D
{
  public sealed class View3DSession : IDisposable
  {
    public const string CheckedAttributeName = "Checked";
    public const string ExpandedAttributeName = "Expanded";
    public readonly MapViewerManager Main;
    public readonly View3DExtension   Extension;
    public readonly View3DSessionConfig Config;
    public readonly ContentLoaderControl ContentLoader;
    public readonly Vortice.Direct3D11.ID3D11Device D3dDevice;
    public readonly DXContent Content;
    public readonly DXContentStreamer Streaming;
    public readonly ShadowMaps ShadowMaps;
    public readonly Viewsheds Viewsheds;
    public readonly HeadsUpDisplay HUD;
    public readonly OnScreenInfoRenderer OnScreenInfo;
    public readonly ViewportManager Views;
    public readonly UserInputHandler UserInput;
    public readonly HiddenRootLayer HiddenRoot;
    public readonly SceneProps Prop;
    public readonly SurfaceDrawableMosaic DemMosaic;
    public readonly GlobalCoordTransform Transform;
    public readonly LayerSelection Selection;
    public readonly Layer3DNodeStates LayerNodeStates;
    public readonly LayerTextureStates TextureNodeStates;
    public readonly DockableView3DForm DockableView3DForm;
    public readonly View3DForm View3DForm;
    public readonly ViewerControl Viewer;
    public readonly TreeViewAdv Tree;
    /// <summary>
    /// The technique the current vrSystem was created for; ResizeRenderTarget compares it with the
    /// scene setting to tell when the VR system must be rebuilt.
    /// </summary>
    private Enums.StereoTechnique vrSystemType;
    private VirtualRealitySystem vrSystem;
    /// <summary>
    /// Borderless maximized form that hosts the viewer while fullscreen; it is created once in the
    /// constructor and reused for every fullscreen switch.
    /// </summary>
    private WinForm viewerForm;

    /// <summary>
    /// True only when both the session-computed flag (see UpdateUseViewDependentStreaming) and the
    /// user's scene property allow view-dependent streaming.
    /// </summary>
    public bool UseViewDependentStreaming
    {
      get { return useViewDependentStreaming && Prop.ViewDependentStreaming; }
    }
    private bool useViewDependentStreaming = true;

    public int PerfRatingFactor
    {
      get { return 1; }
    }

    /// <summary>
    /// Only valid after calling Initialize.
    /// </summary>
    public int StreamPerfRatingFactor
    {
      get { return (UseViewDependentStreaming ? 1 : 4) * PerfRatingFactor;  }
    } 

    public int UsedPerformanceRating { get; private set; }

    /// <summary>
    /// Values below 1 are raised to 1, and values below 100 are squeezed into 20..99 by 20 + 80 %,
    /// truncated: 1 gives 20, 50 gives 60, 99 gives 99 (79.2 truncates to 79). Values of 100 and
    /// more are kept unchanged.
    /// </summary>
    public void SetUsedPerformanceRating(int val)
    {
      if (val < 1)
        val = 1;
      if (val < 100)
        val = 20 + (int) (val*0.8);
      UsedPerformanceRating = val;
    }

    public void ResetUsedPerformanceRating()
    {
      // Any stereo technique quarters the configured rating before mapping, e.g. a configured 200
      // becomes 50 and then 60.
      SetUsedPerformanceRating(Prop.StereoTechnique == StereoTechnique.Disabled ? Config.PerformanceRating : Config.PerformanceRating/4);
    }

    public void UpdateUseViewDependentStreaming()
    {
      // View-dependent streaming is turned off whenever VR output, shadows, viewsheds or the
      // viewshed tool is active.
      useViewDependentStreaming = !VRSystemHelpers.IsVR(RenderOutput.StereoTechnique) && !Prop.Shadows && !Prop.Viewshed &&
        !(Main.ActiveTool is GraphicsViewShedTool);
    }

    /// <summary>
    /// Does nothing when the value is unchanged; otherwise old shadow maps are invalidated before
    /// listeners, the form and the project are told and a new frame is requested.
    /// </summary>
    public void SetShadows(bool enabled)
    {
      if (Prop.Shadows != enabled)
      {
        Prop.Shadows = enabled;
        ShadowMaps.InvalidateShadowMaps();
        Extension.OnScenePropsChanged();
        View3DForm.OnMainStatesChanged();
        Main.ProjectWasChanged();
        Viewer.RequestRender();
      }
    }

    /// <summary>
    /// Tick count of the last full label plan; int.MinValue marks that the next call must update.
    /// </summary>
    private int lastLabelPlanUpdate = int.MinValue;

    public void ForceLabelUpdate()
    {
      lastLabelPlanUpdate = int.MinValue;
    }

    /// <summary>
    /// With label optimization, a full label pass and an overlap plan are produced together, at
    /// most once per OptimizeLabelDelay milliseconds while the user is moving, and on every call
    /// once movement stops. Without it, every label is processed and no overlap plan is made.
    /// </summary>
    public void GetUpdateLabelPlan(out bool processAllLabels, out bool makeLabelOverlapPlan)
    {
      if (Prop.OptimizeLabels)
      {
        var now = Environment.TickCount;
        // In the default unchecked arithmetic, a positive tick count minus int.MinValue wraps to a
        // negative number, as does a tick count that wrapped since the last update; both are
        // clamped to int.MaxValue so the update happens. For example, now = 1000 after
        // ForceLabelUpdate gives a negative diff, hence an update.
        var diff = now - lastLabelPlanUpdate;
        if (diff < 0)
          diff = int.MaxValue;

        bool doUpdate = (diff >= Prop.OptimizeLabelDelay || !UserInput.Moving);
        if (doUpdate)
          lastLabelPlanUpdate = now;
        processAllLabels = doUpdate;
        makeLabelOverlapPlan = doUpdate;
      }
      else
      {
        processAllLabels = true;
        makeLabelOverlapPlan = false;
      }
    }

    public VirtualRealitySystem VRSystem
    {
      get { return vrSystem; }
    }

    public View3DClient Client { get; private set; }

    /// <summary>
    /// With no client, a connect dialog is shown and, only on OK, its client is adopted, registered
    /// with the coordinate transform and announced; with a client already present, its own form is
    /// shown instead.
    /// </summary>
    public void StartMultiUser()
    {
      if (Client == null)
      {
        using (var frm = new ConnectMultiUserForm(this))
        {
          if (GuiHelpers.ShowDialogEx(frm) == DialogResult.OK)
          {
            Client = frm.Client;

            Transform.RegisterAdditionalObject(Client);
            OnMultiUserChanged();
            View3DForm.UpdateMultiUserButtons();
            Viewer.RequestRender();
          }
        }
      }
      else
        Client.ShowForm();
    }

    /// <summary>
    /// Client is cleared before the client is disposed and before MultiUserChanged fires, so
    /// handlers already see no client. This method expects a client to be present.
    /// </summary>
    public void DisableMultiUser()
    {
      var client = Client;
      Transform.UnregisterAdditionalObject(client);
      Client = null;
      client.Dispose();
      OnMultiUserChanged();
      View3DForm.UpdateMultiUserButtons();
      Viewer.RequestRender();
    }

    public event Action MultiUserChanged;

    public void OnMultiUserChanged()
    {
      if (MultiUserChanged != null)
        MultiUserChanged();
    }

    private bool multiUserAutoHideModels = true;

    /// <summary>
    /// MultiUserAutoHideChanged fires only when the value actually changes.
    /// </summary>
    public bool MultiUserAutoHideModels
    {
      get { return multiUserAutoHideModels; }
      set
      {
        if (multiUserAutoHideModels != value)
        {
          multiUserAutoHideModels = value;
          if (MultiUserAutoHideChanged != null)
            MultiUserAutoHideChanged();
        }
      }
    }

    public event Action MultiUserAutoHideChanged;

    public SwapChainWrap SwapChainWrap { get; private set; }

    public RenderOutput RenderOutput { get; }

    /// <summary>
    /// Returns the layer of type T at zero-based position id among all such layers in the recursive
    /// traversal of the root layer, or null when there are fewer.
    /// </summary>
    public T GetLayer<T>(int id) where T : BaseLayer
    {
      return Main.RootLayer.NodeAndSubNodesRecursive.OfType<T>().Skip(id).FirstOrDefault();
    }

    /// <summary>
    /// A null layer or a layer without an animator leaves selection and rendering untouched;
    /// otherwise the layer is selected in the selection and the tree before its animation starts.
    /// </summary>
    public void StartAnimation(BaseLayer layer)
    {
      var animator = layer?.GetAnimator(false);
      if (animator != null)
      {
        Selection.SetSelectedLayer(layer);
        Tree.SetCurrentNodeByTag(layer);
        animator.StartAnimation();
        Viewer.RequestRender();
      }
    }

    /// <summary>
    /// Casts a vertical ray at the given world XY, from half the world's Z extent above its top
    /// down past its bottom: with origin Z 100 and diagonal Z 50, it starts at 175 with direction
    /// (0, 0, -100). The DEM mosaic is tried first, then rendered raster and model layers in
    /// traversal order; the first hit found is used, not the nearest one.
    /// </summary>
    public bool TryGetApproxHeightGround(ViewSettings view, DVector2 wpos, out double heightGround)
    {
      var minz = Transform.WorldOrigin.Z;
      var dz = Transform.WorldDiagonal.Z;

      var dray = new DRay(new DVector3(wpos, minz + dz * 1.5), new DVector3(0, 0, -2 * dz));
      IntersectInformation dummy;
      var dem = DemMosaic.Intersect(view, dray, IntersectMode.Approx, out dummy);
      if (dem != null)
      {
        heightGround = dummy.isec.Z;
        return true;
      }
      foreach (var node in HiddenRoot.NodeAndSubNodesRecursive)
      {
        if ((node is RasterLayer || node is ModelLayer) && node.IsRendered(LayerNodeStates))
        {
          var result = node.Intersect(view, dray, IntersectMode.Approx, out dummy);
          if (result != null)
          {
            heightGround = dummy.isec.Z;
            return true;
          }
        }
      }
      // No hit anywhere: the out value is 0 and the caller must rely on the false result.
      heightGround = 0;
      return false;
    }

    #region Init

    /// <summary>
    /// The shared content is obtained first so that the catch block can hand it back if any later
    /// step throws. The swap chain needs the viewer's handle and size, so the form and viewer come
    /// before it, and the helpers that take this session are built only after the swap chain and
    /// render output exist.
    /// </summary>
    public View3DSession(MapViewerManager main, ContentLoaderControl _contentLoader,
      DockableView3DForm dockableView3DForm)
    {
      Main = main;
      Extension = Main.View3dExtension;
      DockableView3DForm = dockableView3DForm;
      try
      {
        Content = Extension.DeviceCreator.GetOrCreateContent();
        ContentLoader = _contentLoader;
        Config = Extension.Config;
        Transform = new GlobalCoordTransform();
        HiddenRoot = Main.HiddenRootLayer;
        Selection = Main.LayerSelection;
        LayerNodeStates = Main.View3dExtension.Layer3DNodeStates;
        TextureNodeStates = Main.View3dExtension.LayerTextureStates;
        DemMosaic = new SurfaceDrawableMosaic(Main);


        D3dDevice = Content.Device;

        View3DForm = new View3DForm(dockableView3DForm);
        Viewer = View3DForm.GetViewer();
        Tree = View3DForm.TreeViewAdv;
        viewerForm = new WinForm(this);
        // The render output starts with stereo disabled; ResizeRenderTarget later applies the
        // scene's stereo technique.
        RenderOutput = new RenderOutput(Content);

        Prop = Extension.SceneProps;
        Prop.SetSession(this);
        Prop.SetLightDir();

        SwapChainWrap = new SwapChainWrap(Content, Viewer.Handle, 
          false, null, Viewer.ClientSize.Width, Viewer.ClientSize.Height, false, Config.FrameLimit);
        ResetUsedPerformanceRating();
        RenderOutput.SetRenderOutput(Viewer.ClientSize.Width, Viewer.ClientSize.Height,
          (int) Config.MultiSample, SwapChainWrap.RenderTargetFormat, StereoTechnique.Disabled, SwapChainWrap);

        Prop.RenderOptions.IsVR = VRSystemHelpers.IsVR(RenderOutput.StereoTechnique);

        Streaming = new DXContentStreamer(this);
        ShadowMaps = new ShadowMaps(Content, Transform, Prop.RenderOptions);
        Viewsheds = new Viewsheds(Content, Transform, Prop.RenderOptions);
        HUD = new HeadsUpDisplay(this);
        OnScreenInfo = new OnScreenInfoRenderer(this);
        Views = new ViewportManager(this);
        UserInput = new UserInputHandler(this);
        
        
        View3DForm.Init(this);
        View3DForm.SetStereoButtons();
        View3DForm.SetFirstPersonButton();
        View3DForm.OnMainStatesChanged();
#pragma warning disable 0168
      }
      catch {
        // Balances GetOrCreateContent above; the exception is rethrown unchanged.
        Extension.DeviceCreator.ReleaseContent();
        throw;
      }

#pragma warning restore 0168
    }

    #endregion

    #region Global Transform Changes

    /// <summary>
    /// A null change set is ignored. Scene-dependent reactions run only once the scene properties
    /// exist, and cached shadow maps and viewsheds are dropped on any change.
    /// </summary>
    public void HandleGlobalTransformChanges(GlobalTransformChanges transformChanges)
    {
      if (transformChanges != null)
      {
        if (Prop != null)
        {
          if (transformChanges.LoadedWorldBBoxChanged)
            VRSystem?.LoadedWorldExtentChanged();

          if (transformChanges.ScaleChanged)
          {
            HiddenRoot.LocalScalingChanged();
          }
          InvalidateShadowMapsAndViewsheds();
        }

        // The look direction is moved from the old local scale to the new one and renormalized,
        // and up is recomputed from look and right so the view frame stays consistent before the
        // view matrix is rebuilt.
        if (transformChanges.ScaleChanged)
        {
          ViewSettings view = Views[3];
          DVector3 tmp;
          tmp = view.vLook.ToDVector().InvScale(transformChanges.OldScaleToLocal);
          tmp = tmp.Scale(transformChanges.NewScaleToLocal);
          view.vLook = tmp.ToVector().NormalizedSafe();
          view.vUp = Vector3.Cross(view.vLook, view.vRight);
          view.updateViewmatrix();
        }
      }
    }

    #endregion

    public void InvalidateShadowMapsAndViewsheds()
    {
      ShadowMaps.InvalidateShadowMaps();
      Viewsheds.InvalidateViewsheds();
    }

    public bool IsDisposed { get; private set; }

    /// <summary>
    /// IsDisposed is set first so a second call returns at once. Each teardown step runs in order,
    /// and the shared content is always released in the finally block even if a step throws.
    /// </summary>
    public void Dispose()
    {
      if (IsDisposed) return;
      try
      {
        IsDisposed = true;

        // Any non-null value suspends painting and makes RecreateSwapChain return at once, so
        // closing the fullscreen form below cannot rebuild a swap chain during teardown.
        Viewer.paintSuspended = "";
        Viewer.ActiveAnimator?.StopAnimation();

        if (Client != null)
        {
          var client = Client;
          Transform.UnregisterAdditionalObject(client);
          Client = null;
          client.Dispose();
        }

        Streaming.TerminateLoading();

        // Input and multi-user settings are saved in separate try blocks so a failure is only
        // logged and the teardown continues.
        try
        {
          Config.TurnSpeed = (float) UserInput.TurnSpeed;
          Config.SaveInputConfig();
        }
        catch (Exception ex)
        {
          GlobalLog.LogWarning(ex, @"Exception while trying to save InputConfig");
        }

        try
        {
          Config.SaveMultiUserConfig();
        }
        catch (Exception ex)
        {
          GlobalLog.LogWarning(ex, "Exception while trying to save MultiUserConfig");
        }

        View3DStopped(HiddenRoot.SubNodes);
        Main.View3dExtension.Viewer3dWasClosed();

        DemMosaic.Dispose();
        Views.ClearHistory();
        // Taken before the swap chain and helpers are released so that the pipeline state can be
        // cleared and flushed after them.
        var ctx = D3dDevice.ImmediateContext;

        if (viewerForm != null)
        {
          viewerForm.Dispose();
          viewerForm = null; // to prevent a double dispose when recreating the swapchain while fullscreen is enabled
        }
        Streaming.Dispose();
        ShadowMaps.Dispose();
        Viewsheds.Dispose();
        HUD.Dispose();
        OnScreenInfo.Dispose();
        UserInput.Dispose();
        View3DForm.Dispose();

        if (vrSystem != null)
        {
          vrSystem.Dispose();
          vrSystem = null;
          Views[3].FieldOfView = 45;
        }
        RenderOutput.DisposeResources();
        if (SwapChainWrap != null)
          SwapChainWrap.Dispose();
        
        ctx.ClearState();
        ctx.Flush();
        // Restores the display's stereo setting if this session switched it on.
        ResetStereoFlag();
        Views.Dispose();
        // A full collection is queued on a pool thread rather than run on the calling thread.
        ThreadPool.QueueUserWorkItem(_ => GC.Collect());
      }
      finally
      {
        Content.Creator.ReleaseContent();
      }
    }
    #region Create SwapChain
    /// <summary>
    /// Whether the current swap chain was created for DirectX stereo.
    /// </summary>
    private bool swapChainIsStereo;
    /// <summary>
    /// The display's stereo-enabled state seen the first time a stereo swap chain was created; null
    /// until then, and never overwritten afterwards.
    /// </summary>
    private bool? initialStereoEnabledFlag;

    #region Fullscreen Form
    /// <summary>
    /// Borderless maximized host form for fullscreen output; its handle is created in the
    /// constructor so a swap chain can target it before it is ever shown.
    /// </summary>
    public class WinForm : Form
    {
      private readonly View3DSession session;

      public WinForm(View3DSession session)
      {
        this.session = session;
        Margin = new Padding(0);
        Padding = new Padding(0);
        Text = "Fullscreen 3D Viewer";
        WindowState = FormWindowState.Maximized;
        FormBorderStyle = FormBorderStyle.None;
        Icon = ResLibViewerImages.DEM;
        CreateHandle();
      }

      #region Events
      /// <summary>
      /// Closing is always cancelled so the form survives for reuse; closing instead leaves
      /// fullscreen.
      /// </summary>
      protected override void OnFormClosing(FormClosingEventArgs e)
      {
        e.Cancel = true;
        base.OnFormClosing(e);
        closeFullscreen();
      }

      /// <summary>
      /// Escape leaves fullscreen only while fullscreen is on, and the key still goes on to normal
      /// processing.
      /// </summary>
      protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
      {
        if (keyData == Keys.Escape && session.Prop.Fullscreen)
          closeFullscreen();
        return base.ProcessCmdKey(ref msg, keyData);
      }
      #endregion

      /// <summary>
      /// The fullscreen flag must be cleared before the rebuild, because RecreateSwapChain reads it
      /// to decide where the viewer goes.
      /// </summary>
      protected void closeFullscreen()
      {
        session.Prop.SetFullscreen(false);
        session.RecreateSwapChain();
      }
    }

    #endregion

    /// <summary>
    /// System stereo is switched off only when a stereo swap chain is in use and stereo was off
    /// before this session first turned it on. Failures are logged, not thrown.
    /// </summary>
    private void ResetStereoFlag()
    {
      try
      {
        if (swapChainIsStereo && initialStereoEnabledFlag.HasValue && !initialStereoEnabledFlag.Value)
        {
          using (var displayControl = Content.DxgiFactory.QueryInterface<IDXGIDisplayControl>())
            displayControl.SetStereoEnabled(false);
        }
      }
      catch (Exception ex)
      {
        GlobalLog.LogWarning(ex);
      }
    }

    /// <summary>
    /// Returns at once while painting is suspended, which also blocks re-entry since the method
    /// suspends painting itself. If a build throws, the loop first drops stereo and retries, then
    /// drops fullscreen and retries, and only then rethrows: fullscreen DirectX stereo that keeps
    /// failing is tried three times.
    /// </summary>
    public void RecreateSwapChain()
    {
      if (Viewer.paintSuspended != null) return;
      bool retry;
      do
      {
        retry = false;
        try
        {
          Viewer.paintSuspended = "Recreating SwapChain...";
          RenderOutput.DisposeResources();
          if (SwapChainWrap != null)
          {
            SwapChainWrap.Dispose();
            SwapChainWrap = null;
            var ctx = Content.Device.ImmediateContext;
            ctx.ClearState();
            ctx.Flush();
            // The display's stereo flag is restored only when the new swap chain's stereo mode
            // differs from the old one.
            if (swapChainIsStereo != (Prop.StereoTechnique == StereoTechnique.DirectXStereo))
              ResetStereoFlag();
          }

          swapChainIsStereo = Prop.StereoTechnique == StereoTechnique.DirectXStereo;

          if (swapChainIsStereo)
          {
            try
            {
              using (var displayControl = Content.DxgiFactory.QueryInterface<IDXGIDisplayControl>())
              {
                bool ist=displayControl.IsStereoEnabled;
                // Only the first observed state is kept, so ResetStreoFlag later restores what the
                // display had before any change by this session.
                if (!initialStereoEnabledFlag.HasValue)
                  initialStereoEnabledFlag = ist;
                if (!ist)
                  displayControl.SetStereoEnabled(true);
              }
            }
            catch (Exception ex)
            {
              GlobalLog.LogWarning(ex);
            }
          }
          
          // Zero leaves the frame rate unlimited; VR output always gets zero, and so does a config
          // limit of zero or less.
          var frameLimit = 0;
          if (Config.FrameLimit > 0 && !VRSystemHelpers.IsVR(Prop.StereoTechnique))
            frameLimit = Config.FrameLimit;

          if (Prop.Fullscreen)
          {
            // The viewer's size is the fallback; the chosen monitor's desktop rectangle replaces
            // it only when that monitor is attached to the desktop. Errors while querying the
            // output are ignored, leaving the fallback size.
            int width = Viewer.ClientSize.Width;
            int height = Viewer.ClientSize.Height;
            IDXGIOutput output = null;
            try
            {
              output = Content.UsedAdapter.Outputs[Config.FullscreenMonitor];
              if (output.Description.AttachedToDesktop)
              {
                var rect = output.Description.DesktopCoordinates;
                width = rect.Right - rect.Left;
                height = rect.Bottom - rect.Top;
              }
            }
            catch
            {
            }
            View3DForm.FullScreenChanged();

            // The viewer control is moved into the fullscreen form so the swap chain is bound to
            // that form's handle.
            viewerForm.Controls.Add(Viewer);
            Viewer.Dock = DockStyle.Fill;
            viewerForm.Show();
            viewerForm.Activate();
            SwapChainWrap = new SwapChainWrap(Content ,
              viewerForm.Handle, true, output, width, height, swapChainIsStereo, frameLimit);
          }
          else
          {
            // Leaving fullscreen hides the host form and takes the viewer back out of it before
            // the windowed swap chain is built on the viewer's own handle.
            viewerForm.Hide();
            viewerForm.Controls.Remove(Viewer);
            View3DForm.FullScreenChanged();
            DockableView3DForm.ActivateEx();

            SwapChainWrap = new SwapChainWrap(Content,
              Viewer.Handle, false, null, Viewer.ClientSize.Width, Viewer.ClientSize.Height, swapChainIsStereo, frameLimit);
          }


          // Render targets are resized with errors not handled there, so a VR failure reaches the
          // retry logic below. Painting resumes only after a successful build.
          ResizeRenderTarget(false);
          Viewer.paintSuspended = null;
          Viewer.Focus();
          Streaming.RequestResources();
        }
        catch
        {
          if (Prop.StereoTechnique != StereoTechnique.Disabled)
          {
            Prop.SetStereoTechnique(StereoTechnique.Disabled);
            retry = true;
          }
          else if (Prop.Fullscreen)
          {
            Prop.SetFullscreen(false);
            retry = true;
          }
          if (!retry)
            throw;
        }
      } while (retry);
    }

    #endregion

    #region Config Changed

    /// <summary>
    /// Loading is paused for the whole change and resumed in the finally block even if a step
    /// throws.
    /// </summary>
    public void ConfigChangedWrapped(ConfigChangeConsequences consequences)
    {
      Streaming.TerminateLoading();
      try
      {
        if (consequences.RecreateSwapChain)
        {
          // The VR system is dropped before the rebuild so that ResizeRenderTarget creates a fresh
          // one for the new settings.
          if (vrSystem != null)
          {
            MiscHelpers.Dispose(ref vrSystem);
            Views[3].FieldOfView = 45;
          }
          RecreateSwapChain();
          Content.EffectEyeDomeLighting.DisposeEdlTexture();
        }
        if (consequences.DisposeStreamedResources)
        {
          Streaming.DisposeStreamedResources();
          // After streamed resources are discarded, the DEM mosaic is told to check texture layers
          // again.
          DemMosaic.SetCheckTextureLayers(true);
        }
        ResetUsedPerformanceRating();
        Extension.UpdateSupportedStereoTechniques();
        Main.ProjectWasChanged();
        Viewer.RequestRender();
      }
      finally
      {
        Streaming.ResumeLoading();
      }
    }

    #endregion

    /// <summary>
    /// Uses the viewer's current client size and the swap chain's format, and also resizes the swap
    /// chain.
    /// </summary>
    public void ResizeRenderTarget(bool handleException)
    {
      ResizeRenderTarget(Viewer.ClientSize.Width, Viewer.ClientSize.Height,
        SwapChainWrap.RenderTargetFormat, true, handleException);
    }

    /// <summary>
    /// In a VR mode, a VR system of the wrong kind is replaced. OculusRift and OpenXR get their own
    /// helpers, and every other VR technique gets the SteamVR helper. If creation fails and
    /// handleException is set, stereo is disabled and the method returns without resizing anything;
    /// otherwise the error is rethrown.
    /// </summary>
    public void ResizeRenderTarget(int backBufferWidth, int backBufferHeight, Format renderTargetFormat, bool resizeSwapChain, bool handleException)
    {
      if (VRSystemHelpers.IsVR(Prop.StereoTechnique))
      {
        if (Prop.StereoTechnique != vrSystemType && vrSystem != null)
        {
          vrSystem.Dispose();
          vrSystem = null;
          Views[3].FieldOfView = 45;
        }
        if (vrSystem == null)
        {
          try
          {
            if (Prop.StereoTechnique == StereoTechnique.OculusRift)
              vrSystem = new OculusHelper(this);
            else if (Prop.StereoTechnique == StereoTechnique.OpenXR)
              vrSystem = new OpenXRHelper(this);
            else
              vrSystem = new SteamVRHelper(this);
          }
          catch (Exception ex)
          {
            GlobalLog.LogError(ex);
            if (handleException)
            {
              Prop.StereoTechnique = StereoTechnique.Disabled;
              return;
            }
            throw;
          }
          // Recorded only after a successful creation, so a failed attempt is tried again next
          // time.
          vrSystemType = Prop.StereoTechnique;
        }
      }

      // The swap chain is passed only when it should be resized too; otherwise null is passed.
      RenderOutput.SetRenderOutput(backBufferWidth, backBufferHeight,
        (int) Config.MultiSample, renderTargetFormat, Prop.StereoTechnique, resizeSwapChain ? SwapChainWrap : null);
      Prop.RenderOptions.IsVR = VRSystemHelpers.IsVR(RenderOutput.StereoTechnique);
      // The VR system is initialized with the final render target size and supplies the field of
      // view; a VR system left over from an earlier mode is disposed and the field of view goes
      // back to 45.
      if (VRSystemHelpers.IsVR(RenderOutput.StereoTechnique))
      {
        vrSystem.Initialize(D3dDevice, RenderOutput.RenderTargetWidth, RenderOutput.RenderTargetHeight);
        Views[3].FieldOfView = vrSystem.FieldOfView;
      }
      else if (vrSystem != null)
      {
        vrSystem.Dispose();
        vrSystem = null;
        Views[3].FieldOfView = 45;
      }

      UpdateUseViewDependentStreaming();
      Views.InitViewports();
    }

    /// <summary>
    /// Both branches start from an inverted bounding box (max corner at double.MinValue, min corner
    /// at double.MaxValue) and a preferred resolution of float.MaxValue, so the first included
    /// extent defines the box.
    /// </summary>
    public void CheckShadowMapsAndViewsheds(ID3D11DeviceContext context, ViewSettings view)
    {
      if (Prop.Shadows)
      {
        float shadowBoxPrefResolution = float.MaxValue;
        DBoundingBox shadowBox = new DBoundingBox(new DVector3(double.MaxValue), new DVector3(double.MinValue));
        bool generateShadowMapsNeeded = false;
        DetermineShadowMapBBox(ref shadowBox, ref shadowBoxPrefResolution, ref generateShadowMapsNeeded);
        ShadowMaps.GenerateShadowMaps(context, view, view.RenderOptions.LightDir, shadowBox, shadowBoxPrefResolution,
          generateShadowMapsNeeded, Viewer.RenderObjectsEx);
      }
      if (Prop.Viewshed)
      {
        try
        {
          float prefRes = float.MaxValue;
          DBoundingBox bbox = new DBoundingBox(new DVector3(double.MaxValue), new DVector3(double.MinValue));
          bool genNeeded = false;
          DetermineShadowMapBBox(ref bbox, ref prefRes, ref genNeeded);
          List<PointLayer> exceedingPoints;
          // Only checked point layers marked for viewshed use are passed; points beyond the
          // capacity come back in exceedingPoints.
          bool viewshedMapsUpdated =
            Viewsheds.SetViewshedPoints(
              HiddenRoot.NodeAndSubNodes.OfType<PointLayer>()
                .Where(n => LayerNodeStates.IsChecked(n) && n.UseForViewShed), bbox, out exceedingPoints);
          // Points beyond the capacity are unchecked in the layer states, the tree and form are
          // refreshed, and the user sees a timed message.
          if (exceedingPoints != null)
          {
            exceedingPoints.ForEach(d => LayerNodeStates.SetChecked(d, false));
            Viewer.TreeViewAdv.UpdateView();
            View3DForm.OnDrawableChecked();
            View3DForm.ShowMessage(
              string.Format(ResView3DStrings.Viewsheds_checkResources_Only__0__viewshed_points_can_be_used_at_the_same_time_, 8), true, 2000);
          }
          if (Viewsheds.TextureCount > 0)
          {
            // Maps are regenerated when the point set changed or the scene reported that
            // regeneration is needed.
            viewshedMapsUpdated |= genNeeded;
            Viewsheds.Generate(context, view, bbox, viewshedMapsUpdated, Viewer.RenderObjectsEx);
          }
        }
        catch (Exception ex)
        {
          // Any viewshed failure turns viewsheds off and logs the error, so rendering goes on
          // without them.
          Prop.Viewshed = false;
          Extension.OnScenePropsChanged();
          GlobalLog.LogError(ex, @"Problem initializing Viewshed Textures.");
        }
      }
    }

    public void PrepareRender()
    {
      DemMosaic.CheckDem();
      HiddenRoot.PrepareRender(this);
    }

    /// <summary>
    /// Collects the scene bounding box, preferred resolution and regeneration flag first from the
    /// DEM surface, if there is one, and then from the checked layer tree. With the horizontal
    /// plane shown, a flat box at the plane height over the full world extent is added.
    /// </summary>
    private void DetermineShadowMapBBox(ref DBoundingBox sceneBBox, ref float preferredResolution, ref bool generateNeeded)
    {
      DemMosaic.DemSurface?.DetermineShadowMapBBox(ref sceneBBox, ref preferredResolution, ref generateNeeded);
      DrawNodes.DetermineShadowMapBBox(HiddenRoot.SubNodes, Main.View3dExtension.Session.LayerNodeStates,
        ref sceneBBox, ref preferredResolution, ref generateNeeded);

      if (Prop.ShowHorizontalPlane)
      {
        var full = Transform.FullWorldBBox;
        DBoundingBox rings = new DBoundingBox(full.getExtent(), Prop.HorizontalPlaneHeight, Prop.HorizontalPlaneHeight);
        sceneBBox.Include(ref rings);
      }
    }

    public void StopAnimation()
    {
      if (Viewer.ActiveAnimator != null)
      {
        Viewer.ActiveAnimator.StopAnimation();
        Viewer.RequestRender();
      }
    }

    /// <summary>
    /// Toggles pause of a running animation. With none running, it starts the animator of the
    /// selected layer, but only when exactly one layer is selected and that layer has an animator.
    /// </summary>
    public void StartPauseAnimation()
    {
      if (Viewer.ActiveAnimator != null)
        View3DForm.PauseResumeActiveAnimator();
      else if (Selection.SelectedLayers.Count == 1)
      {
        var an = Selection.GetFirstSelected().GetAnimator(false);
        if (an != null)
        {
          an.StartAnimation();
          Viewer.RequestRender();
        }
      }
    }

    /// <summary>
    /// Sends nothing, and shows no message, unless a client is connected, the selection is not
    /// empty and every selected layer is sendable.
    /// </summary>
    public void SendSelectedLayers()
    {
      if (Client != null && Selection.Count > 0 )
      {
        if (Selection.SelectedLayers.All(d=>d.IsSendable))
        {
          View3DForm.ShowMessage(string.Format(ResView3DStrings.Sent_the__0__selected_layer_s__to_the_other_users_, Selection.Count), true, 3000);
          Client.SendLayers(Selection.SelectedLayers.ToArray());
        }
      }
    }
  }
}
