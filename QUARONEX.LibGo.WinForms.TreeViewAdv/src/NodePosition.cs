/*
 * Positions relative to a node: inside, before or after it.
 */
namespace QUARONEX.LibGo.WinForms.TreeViewAdv
{
    public enum NodePosition
    {
        Inside,
        Before,
        After
    }
}
