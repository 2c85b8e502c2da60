/*
 * Vertical alignment choices: top, bottom or center.
 */
namespace QUARONEX.LibGo.WinForms.TreeViewAdv
{
    public enum VerticalAlignment
    {
        Top,
        Bottom,
        Center
    }
}
