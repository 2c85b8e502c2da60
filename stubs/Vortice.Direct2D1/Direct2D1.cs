// Stand-in for Vortice.Direct2D1: factory, device context, brushes, path geometries and bitmaps the 3D viewer's heads-up display uses; drawing calls draw nothing.
using System.Numerics;
using Vortice.DCommon;
using Vortice.DirectWrite;
using Vortice.DXGI;
using Vortice.Mathematics;

namespace Vortice.Direct2D1;

public enum DrawTextOptions
{
    None = 0,
}

public enum FigureBegin
{
    Filled = 0,
    Hollow = 1,
}

public enum FigureEnd
{
    Open = 0,
    Closed = 1,
}

public enum AntialiasMode
{
    PerPrimitive = 0,
    Aliased = 1,
}

public enum TextAntialiasMode
{
    Default = 0,
    ClearType = 1,
    Grayscale = 2,
    Aliased = 3,
}

public class ID2D1Resource : IDisposable
{
    /// <summary>
    /// Dispose does nothing here, while Vortice's wrappers release their native COM object on
    /// Dispose; these objects hold none.
    /// </summary>
    public void Dispose()
    {
    }
}

public enum DeviceContextOptions
{
    None = 0,
}

public static class D2D1
{
    public static T D2D1CreateFactory<T>() where T : ID2D1Factory, new() => new();
}

public class ID2D1Factory : ID2D1Resource
{
    public ID2D1PathGeometry CreatePathGeometry() => new();

    /// <summary>
    /// The DXGI device argument is ignored, while the Direct2D factory builds its device on top of
    /// it.
    /// </summary>
    public ID2D1Device CreateDevice(IDXGIDevice dxgiDevice) => new();
}

public class ID2D1Device : ID2D1Resource
{
    public ID2D1DeviceContext CreateDeviceContext(DeviceContextOptions options) => new();
}

public class ID2D1Image : ID2D1Resource
{
}

public class ID2D1Bitmap1 : ID2D1Image
{
}

public class ID2D1Brush : ID2D1Resource
{
}

public class ID2D1SolidColorBrush : ID2D1Brush
{
}

public class ID2D1Geometry : ID2D1Resource
{
}

public class ID2D1PathGeometry : ID2D1Geometry
{
    public ID2D1GeometrySink Open() => new();
}

public class ID2D1GeometrySink : ID2D1Resource
{
    public void BeginFigure(Vector2 startPoint, FigureBegin figureBegin)
    {
    }

    public void AddLines(Vector2[] points)
    {
    }

    public void EndFigure(FigureEnd figureEnd)
    {
    }

    public void Close()
    {
    }
}

public class ID2D1RenderTarget : ID2D1Resource
{
    public Matrix3x2 Transform { get; set; } = Matrix3x2.Identity;

    public AntialiasMode AntialiasMode { get; set; }

    public TextAntialiasMode TextAntialiasMode { get; set; }

    public ID2D1SolidColorBrush CreateSolidColorBrush(Color4 color) => new();

    public void BeginDraw()
    {
    }

    public void EndDraw()
    {
    }

    public void PushAxisAlignedClip(Rect clipRect, AntialiasMode antialiasMode)
    {
    }

    public void PopAxisAlignedClip()
    {
    }

    public void DrawText(string text, IDWriteTextFormat textFormat, Rect layoutRect, ID2D1Brush defaultFillBrush, DrawTextOptions options, MeasuringMode measuringMode)
    {
    }

    public void DrawLine(Vector2 point0, Vector2 point1, ID2D1Brush brush)
    {
    }

    public void FillGeometry(ID2D1Geometry geometry, ID2D1Brush brush)
    {
    }
}

public class ID2D1DeviceContext : ID2D1RenderTarget
{
    public ID2D1Image? Target { get; set; }

    public ID2D1Bitmap1 CreateBitmapFromDxgiSurface(IDXGISurface surface) => new();
}
