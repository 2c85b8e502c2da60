/*
 * Incremental search options: none, standard or continuous.
 */
namespace QUARONEX.LibGo.WinForms.TreeViewAdv
{
    public enum IncrementalSearchMode
    {
        None,
        Standard,
        Continuous
    }
}
