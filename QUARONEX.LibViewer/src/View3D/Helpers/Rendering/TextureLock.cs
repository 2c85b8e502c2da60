using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Helpers.Rendering
{
  /// <summary>
  /// Map a texture and unmaps it at the end of the lifecycle
  /// Usually, used for loading. But is also used for Copy to CPU :
  /// RenderOutput.GetRenderTargetData-Method (to Bitmap)
  /// View3DSession.GetMap
  /// 
  /// Also usable for single texture Render-Targets.
  /// With this it is CPU Accessable
  /// code usage example:
  /// using var img = new TextureLock(context, renderTargetTexture);
  /// 
  /// </summary>
  public readonly ref struct TextureLock
  {
    /// <summary>
    /// A ref struct cannot be boxed or stored on the heap, so the map can only live within one
    /// stack scope, normally a using.
    /// </summary>
    private readonly ID3D11DeviceContext context;
    private readonly ID3D11Texture2D texture;
    private readonly int subresource;
    public readonly MappedSubresource Box;

    public TextureLock(ID3D11DeviceContext context, ID3D11Texture2D texture, int subresource = 0
      , MapMode mapMode = MapMode.Read, MapFlags mapFlags = MapFlags.None)
    {
      this.context = context;
      this.texture = texture;
      this.subresource = subresource;
      // Mapping a texture with no CPU access for the map mode fails here, so read maps need a
      // staging texture.
      Box = this.context.Map(this.texture, (uint)subresource, mapMode, mapFlags);
    }

    public void Dispose()
    {
      // Dispose must run exactly once, with the same subresource that was mapped.
      context.Unmap(texture, (uint)subresource);
    }
  }
}
