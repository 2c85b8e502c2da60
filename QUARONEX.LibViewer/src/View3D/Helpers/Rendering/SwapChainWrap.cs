/*
 * Creates and owns a DXGI flip-model swap chain for a window handle, can switch it to fullscreen,
 * and presents frames with or without vertical sync. It also turns a frame-rate limit into a
 * minimum number of Stopwatch ticks between presents.
 */
using System;
using System.Diagnostics;
using Vortice.DXGI;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using Vortice.DXGI.Debug;

namespace QUARONEX.LibViewer.View3D.Helpers.Rendering;

public sealed class SwapChainWrap : IDisposable
{
  readonly DXContent Content;
  readonly View3DSessionConfig Config;

  private IDXGISwapChain1 swapChain1;
  private PresentParameters presentParameters;

  public IDXGISwapChain SwapChain { get; private set; }

  public int SwapChainBufferCount { get; private set; }

  public Format RenderTargetFormat { get; private set; }
  public Format SwapChainFormat { get; private set; }

  public long MinTicksBetweenPresents { get; private set; }

  public SwapChainWrap(DXContent content, nint outputHandle, bool fullscreen, IDXGIOutput output,
    int backBufferWidth, int backBufferHeight, bool stereo, int frameLimit)
  {
    try
    {
      this.Content = content;
      Config = content.Config;

      RenderTargetFormat = Config.RenderTargetFormat;
      SwapChainFormat = Config.SwapChainFormat;
      // Two buffers is the minimum for the flip-sequential swap effect set below.
      SwapChainBufferCount = 2;

      SwapChainDescription1 swapChainDescription1 = new SwapChainDescription1()
      {
        Format = SwapChainFormat,
        Stereo = stereo,
        SampleDescription = new SampleDescription(1, 0),
        BufferUsage = Usage.RenderTargetOutput,
        BufferCount = (uint)SwapChainBufferCount,
        Scaling = Scaling.None,
        SwapEffect = SwapEffect.FlipSequential,
        AlphaMode = AlphaMode.Unspecified,
        Flags = SwapChainFlags.None,
        Width = (uint)backBufferWidth,
        Height = (uint)backBufferHeight,
      };

      // Both properties hold the same object; Present prefers the IDXGISwapChain1 reference
      // whenever it is set.
      SwapChain = swapChain1 = Content.DxgiFactory.CreateSwapChainForHwnd(
        Content.Device, outputHandle, swapChainDescription1);

      if (fullscreen)
      {
        SwapChain.SetFullscreenState(true, output);
      }

      // With a Stopwatch.Frequency of 10,000,000 and a limit of 60, the interval is 166,666 ticks;
      // a limit of zero or below means no minimum.
      if (frameLimit > 0)
      {
        MinTicksBetweenPresents = Stopwatch.Frequency / frameLimit;
      }
      else
      {
        MinTicksBetweenPresents = 0;
      }
    }
    catch
    {
      // Releases a swap chain that was already created, for example when entering fullscreen
      // throws, then rethrows the original exception.
      SwapChain?.Dispose();
      throw;
    }
  }

  public void Dispose()
  {
    // A DXGI swap chain must leave fullscreen before it is released, so this step comes before
    // Dispose.
    SwapChain.SetFullscreenState(false, null);
    SwapChain.Dispose();
  }

  public void Present(PresentInterval present)
  {
    if (swapChain1 != null)
    {
      // Sync interval 1 waits for one vertical blank; any other PresentInterval presents at once.
      swapChain1.Present1(present == PresentInterval.One ? 1u : 0u, PresentFlags.None, presentParameters);
    }
    else
    {
      SwapChain.Present(present == PresentInterval.One ? 1u : 0u, PresentFlags.None);
    }
  }
}
