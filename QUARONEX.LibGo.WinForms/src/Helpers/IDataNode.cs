namespace QUARONEX.LibGo.WinForms.Helpers;

/// <summary>
/// A row of a <see cref="TreeListData"/> tree: its child rows, whether they are shown, the list
/// view item made for it and its icon.
/// </summary>
public interface IDataNode
{
    List<IDataNode>? Children { get; set; }
    bool Expanded { get; set; }
    ListViewItem? CachedItem { get; set; }
    int ImageIndex { get; }
}
