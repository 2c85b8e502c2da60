/*
 * Draws a 2D overlay in the 3D view: a text block and a column of logos. Each is drawn once with
 * GDI+ into a bitmap, uploaded as a Direct3D 11 texture and drawn as a screen-aligned quad.
 * RenderOnScreenInfo is the per-frame entry point. After Invalidate it calls CheckOnScreenInfo,
 * which reads text, labeling, string format and logos from the session and rebuilds a texture only
 * when they differ from the last build. The public Text, Labeling, Alignment, LineAlignment and
 * LogoResources fields hold the inputs of that last build and serve as the keys for the
 * comparison.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Numerics;
using QUARONEX.LibGo.Data.DirectXTex;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.View3D.Effects;
using Vortice.Direct3D;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Helpers.Rendering;

public class OnScreenInfoRenderer : IDisposable
{
  /// <summary>
  /// Padding in pixels around and between logos in the logo bitmap.
  /// </summary>
  private const int LogoMargin = 3;
  /// <summary>
  /// Screen-space depth handed to view.Unproject for each quad corner; depth testing is off while
  /// drawing, so it only positions the vertices.
  /// </summary>
  private const float ScreenDepth = 0.95f;

  public string Text;
  public Labeling Labeling;
  public StringAlignment Alignment;
  public StringAlignment LineAlignment;

  private Size size;
  private ShaderResourceView<ID3D11Texture2D> texture;
  private Size logoSize;
  private ShaderResourceView<ID3D11Texture2D> logoTexture;
  private readonly View3DSession session;

  public ImageResource[] LogoResources = Array.Empty<ImageResource>();

  /// <summary>
  /// Starts true so the first RenderOnScreenInfo call builds the textures.
  /// </summary>
  private bool invalid = true;

  public OnScreenInfoRenderer(View3DSession session)
  {
    this.session = session;
  }

  public void Invalidate()
  {
    invalid = true;
  }

  /// <summary>
  /// Records the new inputs first, so a later check treats them as current even when the text is
  /// blank and no texture is built. Otherwise it measures the text, draws it into a tightly sized
  /// 32-bit ARGB bitmap and uploads that bitmap.
  /// </summary>
  private void createTexture(SymbolCacheInstance cacheInstance, ID3D11Device device, string text, Labeling labeling, StringFormat format)
  {
    MiscHelpers.Dispose(ref texture);

    Text = text;
    Labeling = labeling;
    Alignment = format.Alignment;
    LineAlignment = format.LineAlignment;

    if (string.IsNullOrWhiteSpace(Text))
      return;

    SymbolSettings symbolSettings = new SymbolSettings(cacheInstance, GuiHelpers.DisplayDpi);
    GdiLabeling gdiLabeling = Labeling.GetGdiLabeling(symbolSettings, 0f);

    SizeF textSize = GdiStringMeasurer.MeasureString(Text, gdiLabeling.Font);
    // A halo stroke extends past the glyphs, so its width is added to both dimensions to keep it
    // from being clipped.
    if (gdiLabeling.HaloPen != null)
    {
      textSize.Width += gdiLabeling.HaloPenWidth;
      textSize.Height += gdiLabeling.HaloPenWidth;
    }

    // Rounded up so a fractional measurement never cuts off the last pixel, e.g. 120.2 x 17.6
    // becomes 121 x 18.
    size = new Size((int)Math.Ceiling(textSize.Width), (int)Math.Ceiling(textSize.Height));

    Bitmap bitmap = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
    using (Graphics graphics = Graphics.FromImage(bitmap))
    {
      Symbology.SetPreviewMode(graphics);
      graphics.Clear(Color.Black);
      graphics.Clear(Color.Transparent);
      gdiLabeling.DrawTextBlock(graphics, new Rectangle(default(Point), size), format, Text);
    }

    TextureOptions options = new TextureOptions(0, TextureFlags.ForceSRGB | TextureFlags.AlphaFull | TextureFlags.CompressionAllowed, -1f);
    texture = TextureHelpers.createTexture2D(device, bitmap, options, out _);
  }

  private void createLogoTexture(ID3D11Device device, ImageResource[] logos)
  {
    MiscHelpers.Dispose(ref logoTexture);

    LogoResources = logos;
    if (logos.Length == 0)
      return;

    // Width is the widest logo plus a margin on each side; height is every logo plus a margin
    // above each and one final margin, so logos of 40x20 then 60x30 give 66 x 59.
    logoSize = new Size(0, 0);
    foreach (ImageResource logo in logos)
    {
      if (logo.Width > logoSize.Width)
        logoSize.Width = logo.Width;
      logoSize.Height += LogoMargin + logo.Height;
    }
    logoSize.Height += LogoMargin;
    logoSize.Width += 2 * LogoMargin;

    Bitmap bitmap = new Bitmap(logoSize.Width, logoSize.Height, PixelFormat.Format32bppArgb);
    using (Graphics graphics = Graphics.FromImage(bitmap))
    using (Renderer renderer = session.Main.RenderingCore.StartRendering(SymbolCacheInstance.DefaultSymbolCacheInstance, graphics, false, default(RendererFlag)))
    {
      Symbology.SetPreviewMode(graphics);
      graphics.Clear(Color.Black);
      graphics.Clear(Color.Transparent);

      // logos are stacked bottom-up in the order given
      int y = logoSize.Height - LogoMargin;
      // In the 66 x 59 example y starts at 56, so the first logo is drawn at y 36 (the bottom) and
      // the second at y 3, both at x = LogoMargin.
      foreach (ImageResource logo in logos)
      {
        using (GDIDrawableBitmap drawable = new GDIDrawableBitmap(logo.Image, false, true))
        {
          y -= logo.Height;
          drawable.DrawImageUnscaled(renderer, LogoMargin, y, ImageInterpolationMode.Bicubic);
          y -= LogoMargin;
        }
      }
    }

    TextureOptions options = new TextureOptions(0, TextureFlags.ForceSRGB | TextureFlags.AlphaFull | TextureFlags.CompressionAllowed, -1f);
    logoTexture = TextureHelpers.createTexture2D(device, bitmap, options, out _);
  }

  public void CheckOnScreenInfo()
  {
    // Only a map root layer supplies the labeling and string format for the text; for any other
    // root layer both textures are left as they are.
    if (session.Main.RootLayer is not MapLayer mapLayer)
      return;

    OnScreenInfo info = session.Main.GetOnScreenInfo(session.Viewer);

    if (info != null && !string.IsNullOrWhiteSpace(info.Text))
    {
      Labeling labeling = mapLayer.OnScreenInfoLabeling;
      StringFormat format = mapLayer.OnScreenInfoStringFormat;
      // Rebuilds only when the text or its styling changed since the last build, so an unchanged
      // overlay keeps its texture.
      if (texture == null || Text != info.Text || Labeling != labeling ||
          Alignment != format.Alignment || LineAlignment != format.LineAlignment)
      {
        createTexture(SymbolCacheInstance.DefaultSymbolCacheInstance, session.D3dDevice, info.Text, labeling, format);
      }
    }
    else
    {
      MiscHelpers.Dispose(ref texture);
    }

    if (info != null && info.Logos.Length != 0)
    {
      // SequenceEqual compares element by element, so a new array holding the same resources does
      // not trigger a rebuild.
      if (logoTexture == null || !LogoResources.SequenceEqual(info.Logos))
        createLogoTexture(session.D3dDevice, info.Logos);
    }
    else
    {
      MiscHelpers.Dispose(ref logoTexture);
    }
  }

  public void RenderOnScreenInfo(ViewSettings view, ID3D11DeviceContext context)
  {
    // The flag is cleared here, so session state is read again once per Invalidate call, not on
    // every frame.
    if (invalid)
    {
      invalid = false;
      CheckOnScreenInfo();
    }

    if (texture != null)
      renderOnScreenInfo(view, context);

    if (logoTexture != null)
      renderOnScreenLogos(view, context);
  }

  private void renderOnScreenInfo(ViewSettings view, ID3D11DeviceContext context)
  {
    int viewWidth = (int)view.viewport.Width;
    int viewHeight = (int)view.viewport.Height;

    // Near and Far keep 3 and 5 pixel insets from the edges. The centered case uses integer
    // division, e.g. an 801-wide viewport and 101-wide text give x = 400 - 50 = 350.
    float x = Alignment switch
    {
      StringAlignment.Near => 3f,
      StringAlignment.Far => viewWidth - 5 - size.Width,
      _ => viewWidth / 2 - size.Width / 2,
    };

    float y = LineAlignment switch
    {
      StringAlignment.Near => 3f,
      StringAlignment.Far => viewHeight - 5 - size.Height,
      _ => viewHeight / 2 - size.Height / 2,
    };

    drawScreenQuad(view, context, texture, x, y, size);
  }

  private void renderOnScreenLogos(ViewSettings view, ID3D11DeviceContext context)
  {
    int viewHeight = (int)view.viewport.Height;

    float x = 0f;
    // Places the logos in the lower-left corner, two pixels above the bottom edge.
    float y = viewHeight - 2 - logoSize.Height;

    drawScreenQuad(view, context, logoTexture, x, y, logoSize);
  }

  /// <summary>
  /// Unprojects the four pixel corners into world positions, so that, with an identity world
  /// matrix, the quad covers exactly that screen rectangle and the texture is mapped 0..1 across
  /// it.
  /// </summary>
  private static void drawScreenQuad(ViewSettings view, ID3D11DeviceContext context, ShaderResourceView<ID3D11Texture2D> quadTexture, float x, float y, Size quadSize)
  {
    // Depth testing is turned off so scene geometry cannot hide the overlay; the finally block
    // turns it back on even if drawing throws.
    context.OMSetDepthStencilState(view.Content.DisabledDepthState, 0);
    try
    {
      // Corners are in triangle-strip order (top-left, top-right, bottom-left, bottom-right),
      // giving two triangles.
      Span<VertexPositionTexture> vertices = stackalloc VertexPositionTexture[4];
      vertices[0] = new VertexPositionTexture(view.Unproject(new Vector3(x, y, ScreenDepth)), new Vector2(0f, 0f));
      vertices[1] = new VertexPositionTexture(view.Unproject(new Vector3(x + quadSize.Width, y, ScreenDepth)), new Vector2(1f, 0f));
      vertices[2] = new VertexPositionTexture(view.Unproject(new Vector3(x, y + quadSize.Height, ScreenDepth)), new Vector2(0f, 1f));
      vertices[3] = new VertexPositionTexture(view.Unproject(new Vector3(x + quadSize.Width, y + quadSize.Height, ScreenDepth)), new Vector2(1f, 1f));

      SharedShaderParameters shared = view.Content.SharedShaderParameters;
      shared.SetWorldMatrixToIdentity(context);
      shared.SetMaterialParametersToWhite(context);

      PositionTextureEffect effect = view.Content.EffectPositionTexture;
      // Alpha blending lets the scene show through the transparent background of the bitmap.
      // Double-sided mode keeps the quad from being culled, and shadows and viewshed are left out.
      effect.SetShaders(context, PrimitiveTopology.TriangleStrip,
        EffectModeHelpers.NoShadowOrViewshed(EffectModeHelpers.AsDoubleSided(EffectModeHelpers.WithAlphaBlending(EffectMode.WithColors))));
      effect.AlbedoTexture.SetResource(context, quadTexture, shared.SamplerStateAnisotropicWrap);
      // Clears any emissive texture left bound by an earlier draw.
      effect.EmissiveTexture.SetResource(context, null, null);
      effect.DrawUserPrimitives(context, vertices);
    }
    finally
    {
      context.OMSetDepthStencilState(view.Content.EnabledDepthState, 0);
    }
  }

  public void Dispose()
  {
    MiscHelpers.Dispose(ref texture);
    MiscHelpers.Dispose(ref logoTexture);
  }
}
