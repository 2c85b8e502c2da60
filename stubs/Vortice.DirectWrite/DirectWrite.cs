// Stand-in for Vortice.DirectWrite: a factory and text formats that hold their settings; the 3D viewer's heads-up display text is not drawn.
namespace Vortice.DirectWrite;

public enum FontWeight
{
    Normal = 400,
}

public enum FontStyle
{
    Normal = 0,
}

public enum FontStretch
{
    Normal = 5,
}

public enum WordWrapping
{
    Wrap = 0,
    NoWrap = 1,
}

public enum TextAlignment
{
    Leading = 0,
    Trailing = 1,
    Center = 2,
}

public enum ParagraphAlignment
{
    Near = 0,
    Far = 1,
    Center = 2,
}

public static class DWrite
{
    public static T DWriteCreateFactory<T>() where T : IDWriteFactory, new() => new();
}

public class IDWriteFactory : IDisposable
{
    public IDWriteTextFormat CreateTextFormat(string fontFamilyName, FontWeight fontWeight, FontStyle fontStyle, FontStretch fontStretch, float fontSize)
    {
        // Font family, weight, style, stretch and size are dropped, while a DirectWrite text
        // format keeps and reports them.
        return new IDWriteTextFormat();
    }

    public void Dispose()
    {
    }
}

public class IDWriteTextFormat : IDisposable
{
    public WordWrapping WordWrapping { get; set; }

    public TextAlignment TextAlignment { get; set; }

    public ParagraphAlignment ParagraphAlignment { get; set; }

    public void Dispose()
    {
    }
}
