/*
 * Holds, unchanged after construction, a text together with the image resources shown alongside
 * it.
 */
using QUARONEX.LibGo.Drawing.Vector;

namespace QUARONEX.LibViewer;

public class OnScreenInfo
{
    public OnScreenInfo(string text, ImageResource[] logos)
    {
        Text = text;
        Logos = logos;
    }

    public readonly string Text;
    public readonly ImageResource[] Logos;
}
