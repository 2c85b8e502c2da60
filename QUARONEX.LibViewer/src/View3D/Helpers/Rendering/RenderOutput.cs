using System;
using System.Drawing;
using System.Drawing.Imaging;
using Vortice.Direct3D;
using Vortice.Direct3D11;
using Vortice.DXGI;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Enums;
using SharpGen.Runtime;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibViewer.View3D.Helpers.Rendering
{
  /// <summary>
  /// Holds for one RenderPipeline, a target of render-targets and copies to a 
  /// swap-chain without to recreate for each swap
  /// </summary>
  public sealed class RenderOutput
  {
    /// <summary>
    /// Owned by the caller; every device resource here is created through Content.Device, so the
    /// content must outlive this output.
    /// </summary>
    public readonly DXContent Content;
    public StereoTechnique StereoTechnique { get; private set; }

    //Device-Functions
    private ID3D11Texture2D swapChainBuffer;
    /// <summary>
    /// Taken from the swap chain in SetRenderOutput; it decides whether a multisampled frame can be
    /// resolved straight into the swap-chain buffer or must go through the resolved target first.
    /// </summary>
    private Format swapChainFormat;

    ///The RenderTarget may multisampled, While the swapChain
    ///is not multisampled. Then we have to resolve it, when copying
    private bool isMultiSampleRenderTarget;

    /// <summary>
    /// RenderTarget for actual graphic rendering.
    /// Combined with depthStencil Buffer for 3D Rendering
    /// </summary>
    private CombinedRenderTarget renderTarget;

    public int RenderTargetWidth { get; private set; }

    public int RenderTargetHeight { get; private set; }

    public ID3D11Texture2D RenderTargetBuffer { get; private set; }

    public Format RenderTargetFormat { get; private set; }

    public ID3D11RenderTargetView RenderTargetView { get; private set; }



    /// <summary>
    /// Resolved Render target, which is not Multisampled.
    /// Only validin case of multisampling.
    /// </summary>
    private ID3D11Texture2D resolvedRenderTarget;

    /// <summary>
    /// //Staging Render Target for copying to System Memory
    /// </summary>
    private ID3D11Texture2D stagingBuffer;

    /// <summary>
    /// Texture for creating a side by side stereo rendering data array 
    /// </summary>
    private ID3D11Texture2D sideBySideStereoTexture;
    /// <summary>
    /// Stays null until GetSideBySideStereoTexture is first called, so SideBySideStereoTextureView
    /// reads as null before that call.
    /// </summary>
    private ShaderResourceView<ID3D11Texture2D> sideBySideStereoTextureView;

    public ShaderResourceView<ID3D11Texture2D> SideBySideStereoTextureView => sideBySideStereoTextureView;

    public ID3D11Texture2D GetSideBySideStereoTexture(ID3D11DeviceContext context)
    {
      // The view, not the texture, is the lazy-creation flag; both are released in
      // DisposeResources and then rebuilt on the next call after SetRenderOutput.
      if (sideBySideStereoTextureView == null)
        createSideBySideStereoTexture(context);

      return sideBySideStereoTexture;
    }

    private void createSideBySideStereoTexture(ID3D11DeviceContext context)
    {
      // Twice as wide as the render target so both eyes fit side by side; a 1920x1080 target gives
      // a 3840x1080 texture. It is single-sampled, so each eye must be resolved or copied in.
      sideBySideStereoTexture = Content.Device.CreateTexture2D(
        new Texture2DDescription()
        {
          Format = RenderTargetFormat,
          ArraySize = 1,
          MipLevels = 1,
          Width = (uint)(2 * RenderTargetWidth),
          Height = (uint)RenderTargetHeight,
          SampleDescription = new SampleDescription(1, 0),
          Usage = ResourceUsage.Default,
          BindFlags = BindFlags.ShaderResource, //will be copied later
          CPUAccessFlags = CpuAccessFlags.None,
          MiscFlags = ResourceOptionFlags.None
        });

      sideBySideStereoTextureView = new ShaderResourceView<ID3D11Texture2D>(Content.Device, sideBySideStereoTexture);
    }

    public ID3D11Texture2D GetResolvedRenderTarget(ID3D11DeviceContext context)
    {
      // A multisampled buffer cannot be copied or read by the CPU directly, so it is resolved into
      // a single-sampled texture of the same size and format on every call.
      if (isMultiSampleRenderTarget)
      {
        if (resolvedRenderTarget == null)
        {
          //Resolved Render target is always the same, but we have to create it lazy, since we may not have access to Content.Device later
          resolvedRenderTarget = Content.Device.CreateTexture2D(
            new Texture2DDescription()
            {
              Format = RenderTargetFormat,
              ArraySize = 1,
              MipLevels = 1,
              Width = (uint)RenderTargetWidth,
              Height = (uint)RenderTargetHeight,
              SampleDescription = new SampleDescription(1, 0),  //No Multisampling, since copy
              Usage = ResourceUsage.Default,
              BindFlags = BindFlags.None,
              CPUAccessFlags = CpuAccessFlags.None,
              MiscFlags = ResourceOptionFlags.None
            });
        }

        // Resolves on every call, so each call costs one GPU resolve even if the frame has not
        // changed.
        context.ResolveSubresource(resolvedRenderTarget, 0, RenderTargetBuffer, 0, RenderTargetFormat);
        return resolvedRenderTarget;
      }
      else
      {
        // Without multisampling the render target itself is returned, and callers read or copy it
        // directly.
        return RenderTargetBuffer;
      }
    }


    public RenderOutput(DXContent content)
    {
      Content = content;
    }

    /// <summary>
    /// set dimension of render-target and of swap-chain via interface to Swap-Chain 
    /// </summary>
    /// <param name="renderTargetWidth"></param>
    /// <param name="renderTargetHeight"></param>
    /// <param name="sampleCount"></param>
    /// <param name="swapChain"></param>
    public void SetRenderOutput(int renderTargetWidth, int renderTargetHeight, int sampleCount, Format renderTargetFormat, StereoTechnique stereoTechnique, SwapChainWrap swapChain)
    {
      // Releases every buffer of the previous size first; lazily created targets (resolved,
      // staging, side-by-side) come back at the new size on their next use.
      DisposeResources();
      var device = Content.Device;

      RenderTargetFormat = renderTargetFormat;
      StereoTechnique = stereoTechnique;
      RenderTargetWidth = renderTargetWidth;
      RenderTargetHeight = renderTargetHeight;

      // In VR mode the sample count asked for is ignored and forced to 1, so
      // isMultiSampleRenderTarget stays false.
      if (VRSystemHelpers.IsVR(StereoTechnique))
      {
        //VR Resolved targetts are directly copied to the stereo swap chain array. So sample count is always 1
        sampleCount = 1;
      }

      if (swapChain != null)
      {
        // Resizes the swap chain to the render-target size so that a whole-subresource copy fits.
        // The format is kept (Unknown) and the buffer count is kept.
        swapChain.SwapChain.ResizeBuffers((uint)swapChain.SwapChainBufferCount, (uint)RenderTargetWidth, (uint)RenderTargetHeight, Format.Unknown, 0);
        // The buffer reference must be released before the next ResizeBuffers, which
        // DisposeResources does at the start of this method.
        swapChainBuffer = swapChain.SwapChain.GetBuffer<ID3D11Texture2D>(0);
        swapChainFormat = swapChain.SwapChainFormat;
      }

      SampleDescription sampleDescription = new SampleDescription((uint)sampleCount, 0);

      //Render-Target:
      RenderTargetBuffer = device.CreateTexture2D(
      new Texture2DDescription()
      {
        Format = RenderTargetFormat,
        ArraySize = 1,
        MipLevels = 1,
        Width = (uint)RenderTargetWidth,
        Height = (uint)RenderTargetHeight,
        SampleDescription = sampleDescription,
        Usage = ResourceUsage.Default,
        BindFlags = BindFlags.RenderTarget,
        CPUAccessFlags = CpuAccessFlags.None,
        MiscFlags = ResourceOptionFlags.None
      });
      // Set here, after the buffer is made; the copy and resolve paths branch on this flag.
      isMultiSampleRenderTarget = sampleCount > 1;

      RenderTargetView = device.CreateRenderTargetView(RenderTargetBuffer);

      //Depth-Buffer-Res.
      ID3D11Texture2D depthStencilBuffer;
      ID3D11DepthStencilView depthStencilView;
      ShaderResourceView<ID3D11Texture2D> depthStencilResView;

      // The plain D32 buffer can only be bound as depth-stencil. The typeless variant below also
      // lets shaders read depth through an R32_Float view.
      if (!View3DSessionConfig.UseDepthReading)
      {
        depthStencilBuffer = device.CreateTexture2D(
             new Texture2DDescription()
             {
               Format = Format.D32_Float,
               ArraySize = 1,
               MipLevels = 1,
               Width = (uint)RenderTargetWidth,
               Height = (uint)RenderTargetHeight,
               SampleDescription = sampleDescription,
               Usage = ResourceUsage.Default,
               BindFlags = BindFlags.DepthStencil,
               CPUAccessFlags = CpuAccessFlags.None,
               MiscFlags = ResourceOptionFlags.None
             });

        depthStencilView = device.CreateDepthStencilView(depthStencilBuffer);
        depthStencilResView = null;
      }
      else
      {
        // The typeless format is what allows one buffer to have both a D32_Float depth view and an
        // R32_Float shader-resource view.
        depthStencilBuffer = device.CreateTexture2D(
             new Texture2DDescription()
             {
               Format = Format.R32_Typeless,
               ArraySize = 1,
               MipLevels = 1,
               Width = (uint)RenderTargetWidth,
               Height = (uint)RenderTargetHeight,
               SampleDescription = sampleDescription,
               Usage = ResourceUsage.Default,
               BindFlags = BindFlags.DepthStencil | BindFlags.ShaderResource,
               CPUAccessFlags = CpuAccessFlags.None,
               MiscFlags = ResourceOptionFlags.None
             });

        // The view dimension must match the sample count of the buffer, or view creation fails.
        depthStencilView = device.CreateDepthStencilView(depthStencilBuffer, new DepthStencilViewDescription()
        {
          ViewDimension = sampleCount > 1 ? DepthStencilViewDimension.Texture2DMultisampled : DepthStencilViewDimension.Texture2D,
          Format = Format.D32_Float
        });

        depthStencilResView = new ShaderResourceView<ID3D11Texture2D>(device, depthStencilBuffer
          , new ShaderResourceViewDescription()
          {
            ViewDimension = sampleCount > 1 ? Vortice.Direct3D.ShaderResourceViewDimension.Texture2DMultisampled : Vortice.Direct3D.ShaderResourceViewDimension.Texture2D,
            Format = Format.R32_Float,
            Texture2D = new Texture2DShaderResourceView() { MipLevels = 1, MostDetailedMip = 0 }
          });

      }
      // The final true marks the targets as newly created; this combined target is what
      // DisposeResources releases through renderTarget.
      renderTarget = new(Content
        , RenderTargetWidth
        , RenderTargetHeight
        , RenderTargetBuffer
        , RenderTargetView
        , null
        , depthStencilBuffer, depthStencilView, depthStencilResView
        , true); // = new combined render targets
    }

    /// <summary>
    /// Safe to call more than once: each field is released by reference, and the shown usage resets
    /// it, so SetRenderOutput can call this again.
    /// </summary>
    public void DisposeResources()
    {
      MiscHelpers.Dispose(ref swapChainBuffer);
      MiscHelpers.Dispose(ref resolvedRenderTarget);
      MiscHelpers.Dispose(ref stagingBuffer);
      MiscHelpers.Dispose(ref renderTarget);
      MiscHelpers.Dispose(ref sideBySideStereoTexture);
      MiscHelpers.Dispose(ref sideBySideStereoTextureView);
    }

    /// <summary>
    /// Before starting rendering of a frame, rendertarget is set as active.
    /// usage as   :
    /// using (rendering = _output.BeginFrame(context))
    ///   render(rendering);
    ///   ... maybe something following 
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public CombinedRenderTarget BeginFrameDefault(ID3D11DeviceContext context)
    {
      // Binds the colour and depth targets on the context; the caller draws into the returned
      // target until it copies the frame out.
      renderTarget.SetActive(context);
      return renderTarget;
    }

    /// <summary>
    /// Copies resolved render-target surface to swap-chain array
    /// </summary>
    /// <param name="context"></param>
    public void CopyToSwapChainArray(ID3D11DeviceContext context, int subIndex)
    {
      // subIndex picks the array slice of the stereo swap chain, for example 0 for one eye and 1
      // for the other.
      if (isMultiSampleRenderTarget)
      {
        // ResolveSubresource needs source and destination to share the resolve format, so with
        // differing formats the resolved copy is copied across instead.
        if (swapChainFormat != RenderTargetFormat)
        {
          //On Format Difference, copying does not work, but only resolving
          var resolved = GetResolvedRenderTarget(context);
          context.CopySubresourceRegion(swapChainBuffer, subIndex, 0, 0, 0, resolved, 0);
        }
        else
        {
          //Copy is possible with resolve
          context.ResolveSubresource(swapChainBuffer, subIndex, RenderTargetBuffer, 0, RenderTargetFormat);
        }
      }
      else
      {
        context.CopySubresourceRegion(swapChainBuffer, subIndex, 0, 0, 0, RenderTargetBuffer, 0);
      }
    }

    /// <summary>
    /// Copies resolved render-target surface to swap-chain
    /// </summary>
    /// <param name="context"></param>
    public void CopyToSwapChain(ID3D11DeviceContext context)
    {
      // With DirectXStereo the eyes go through CopyToSwapChainArray, so this method does nothing
      // for that technique.
      if (StereoTechnique != StereoTechnique.DirectXStereo)
      {
        if (isMultiSampleRenderTarget)
        {
          if (swapChainFormat != RenderTargetFormat)
          {
            //On Format Difference, copying does not work, but only resolving
            var resolved = GetResolvedRenderTarget(context);
            context.CopySubresourceRegion(swapChainBuffer, 0, 0, 0, 0, resolved, 0);
          }
          else
          {
            //Copy is possible with resolve
            context.ResolveSubresource(swapChainBuffer, 0, RenderTargetBuffer, 0, RenderTargetFormat);
          }
        }
        else
        {
          context.CopySubresourceRegion(swapChainBuffer, 0, 0, 0, 0, RenderTargetBuffer, 0);
        }
      }
    }


    /// <summary>
    /// using(var img = TextureLock lock = _view.GetRenderTargetData(context)){
    ///   img.Box.Data
    /// }
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public TextureLock GetRenderTargetData(ID3D11DeviceContext context)
    {
      // The staging buffer is sized on first use; SetRenderOutput disposes it, so a resize
      // rebuilds it at the new size.
      int width = RenderTargetWidth;
      int height = RenderTargetHeight;
      //Staging Render Target for double Buffering  (in case of GPU to CPU Copy)
      if (stagingBuffer == null)
      {
        //Staging render target is always the same, but we have to create it lazy, since we may not have access to Content.Device later
        stagingBuffer = Content.Device.CreateTexture2D(
          new Texture2DDescription()
          {
            Format = Format.B8G8R8A8_UNorm_SRgb,
            ArraySize = 1,
            MipLevels = 1,
            Width = (uint)width,
            Height = (uint)height,
            SampleDescription = new SampleDescription(1, 0),
            Usage = ResourceUsage.Staging,
            BindFlags = BindFlags.None,
            CPUAccessFlags = CpuAccessFlags.Read,
            MiscFlags = ResourceOptionFlags.None
          });
      }

      //Resolve
      var resolvedRT = GetResolvedRenderTarget(context);
      // CopyResource needs equal size and a compatible format; the staging texture is fixed to
      // B8G8R8A8 sRGB, so the render target must match that family.
      context.CopyResource(stagingBuffer, resolvedRT);

      // The map stays open until the returned lock is disposed; the caller must dispose it before
      // the next frame uses the staging buffer.
      return new TextureLock(context, stagingBuffer, mapMode: MapMode.Read);
    }


    /// <summary>
    /// Create a suitable bitmap, usable as an argument for <see cref="SaveRenderTargetToBitmap(ID3D11DeviceContext, Bitmap)"/>
    /// </summary>
    /// <returns></returns>
    public Bitmap CreateBitmap()
    {
      // The 32bpp ARGB layout matches B8G8R8A8 byte order in memory, so rows copy over byte for
      // byte.
      return new Bitmap(RenderTargetWidth, RenderTargetHeight, PixelFormat.Format32bppArgb);
    }

    public Bitmap SaveRenderTargetToBitmap(ID3D11DeviceContext context)
    {
      var bitmap = CreateBitmap();
      SaveRenderTargetToBitmap(context, bitmap);
      return bitmap;
    }


    public unsafe void SaveRenderTargetToBitmap(ID3D11DeviceContext context, Bitmap bmp)
    {
      int width = RenderTargetWidth;
      int height = RenderTargetHeight;

      using (var box = GetRenderTargetData(context))
      {
        var bitmapFormat = PixelFormat.Format32bppArgb;

        // Prepare Bitmap

        BitmapData data = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, bitmapFormat);
        try
        {
          // Copy pixels from the source texture and the destination bitmap directly (bypassing the driver, since we have full control and we are using the exact same pixel format).
          // NOTES:
          //   1) Since RowPitch and Width are not 100% equals, a check for this must be done.
          //   2) When RowPitch matches the rowLength, we make a fast copy
          if (data.Stride == box.Box.RowPitch)
          {
            // One block copy is only valid when both row pitches are equal, because padding is
            // then laid out the same on both sides.
            UnsafeDataCopier.CopyBytes(data.Scan0.ToPointer(), box.Box.DataPointer.ToPointer(), (int)box.Box.RowPitch * height);
          }
          else
          {
            // Copies only the visible bytes of each row, 4 per pixel (1000 px gives 4000 bytes),
            // and skips the differing padding of each pitch.
            int rowLength = width * 4;

            for (int y = 0; y < height; y++)
            {
              UnsafeDataCopier.CopyBytes((data.Scan0 + y * data.Stride).ToPointer(), (box.Box.DataPointer + y * (int)box.Box.RowPitch).ToPointer(), rowLength);
            }
          }
        }
        finally
        {
          // Unlocks even if the copy throws; the staging map is released afterwards, when box is
          // disposed.
          bmp.UnlockBits(data);
        }
      }
    }


  }
}
