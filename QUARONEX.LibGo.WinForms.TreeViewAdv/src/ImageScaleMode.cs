/*
 * Lists five ways an image can be fitted to its bounds.
 */
namespace QUARONEX.LibGo.WinForms.TreeViewAdv
{
    public enum ImageScaleMode
    {
        Clip,
        Fit,
        ScaleDown,
        ScaleUp,
        AlwaysScale
    }
}
