/*
 * Shows a tree of IDataNode objects in a WinForms ListView that runs in virtual mode. TreeListData
 * holds the root nodes, the column definitions and one LevelFields per tree depth. Each
 * LevelFields maps every column to a property of that depth's node type; TreeListData uses these
 * to build ListViewItems and to sort the tree recursively. VirtualTreeListView flattens the
 * expanded part of the tree into a row list, sets VirtualListSize from its length, and hands each
 * node's cached item to the control on request. Clicks on the indent area toggle expansion and
 * column clicks sort; after either, the row list is rebuilt with createTreeNodes.
 */
namespace QUARONEX.LibGo.WinForms.Helpers;

using System.ComponentModel;
using System.Drawing;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;

public abstract class BaseDataNode : IDataNode
{
    protected List<IDataNode>? children;
    protected bool expanded;
    protected ListViewItem? cachedItem;

    public List<IDataNode>? Children { get => children; set => children = value; }

    public bool Expanded { get => expanded; set => expanded = value; }

    public ListViewItem? CachedItem { get => cachedItem; set => cachedItem = value; }

    /// <summary>
    /// Indexes into the image list of TreeListData. A node with at least one child gets 1 when
    /// expanded and 0 when collapsed. A node whose children are null or empty gets 2.
    /// </summary>
    public virtual int ImageIndex
    {
        get
        {
            const int OpenedIconIndex = 1;
            const int ClosedIconIndex = 0;
            const int LeafIconIndex = 2;

            if (Children is { Count: > 0 })
            {
                if (expanded) { return OpenedIconIndex; }
                else { return ClosedIconIndex; }
            }
            else
            {
                return LeafIconIndex;
            }
        }
    }
}

/// <summary>
/// Describes one tree depth: the node type expected at that depth and, after computeFields, one
/// property descriptor per column.
/// </summary>
public class LevelFields
{
    public readonly Type EntryType;
    public PropertyDescriptor?[] Fields;
    private readonly IStringProvider nameProvider;

    public LevelFields(IStringProvider nameProvider, Type type)
    {
        this.nameProvider = nameProvider;
        EntryType = type;
    }

    /// <summary>
    /// Fields has one slot per column at the same index as in the columns array, visible or not. A
    /// column with an empty DataPropertyName, or with no property matching it (the lookup ignores
    /// case), keeps a null slot. A null slot gives an empty cell and disables sorting on that
    /// column for this depth.
    /// </summary>
    public void computeFields(LVColumnBase[] columns)
    {
        Fields = new PropertyDescriptor[columns.Length];
        var index = 0;
        var properties = TypeDescriptor.GetProperties(EntryType);
        foreach (var column in columns)
        {
            var sortProp = column.DataPropertyName;
            if (!string.IsNullOrEmpty(sortProp))
            {
                var propDesc = properties.Find(sortProp, true);
                Fields[index] = propDesc;
            }
            index++;
        }
    }

    public string Name => nameProvider.ToString();
}

/// <summary>
/// Base class for a virtual TreeList Column
/// </summary>
public abstract class LVColumnBase
{
    public bool PrintColumn;
    public string DataPropertyName;
    public int Width;
    public HorizontalAlignment Alignment;

    protected LVColumnBase(string dataPropertyName, int width, bool printColumn)
    {
        DataPropertyName = dataPropertyName;
        Width = width;
        PrintColumn = printColumn;
    }

    public abstract string Header { get; }

    public override string ToString()
    {
        return Header;
    }
}

/// <summary>
/// A virtual TreeList Column that uses a string provider for the header value
/// </summary>
public class LVColumnML : LVColumnBase
{
    private readonly IStringProvider stringProvider;

    public LVColumnML(StringProvider.getStringDel getHeaderDelegate, string dataPropertyName, int width) : this(getHeaderDelegate, dataPropertyName, width, true) { }

    public LVColumnML(StringProvider.getStringDel getHeaderDelegate, string dataPropertyName, int width, bool printColumn) : base(dataPropertyName, width, printColumn)
    {
        this.stringProvider = new StringProvider(getHeaderDelegate);
    }

    public LVColumnML(IStringProvider stringProvider, string dataPropertyName, int width) : this(stringProvider, dataPropertyName, width, true) { }

    public LVColumnML(IStringProvider stringProvider, string dataPropertyName, int width, bool printColumn) : base(dataPropertyName, width, printColumn)
    {
        this.stringProvider = stringProvider;
    }

    public override string Header => stringProvider.ToString();
}

/// <summary>
/// A virtual TreeList Column that uses a string as the header value
/// </summary>
public class LVColumnStr : LVColumnBase
{
    private readonly string header;

    public LVColumnStr(string header, string dataPropertyName, int width, bool printColumn) : base(dataPropertyName, width, printColumn)
    {
        this.header = header;
    }

    public override string Header => header;
}


public class TreeListData
{
    public List<IDataNode> nodes;
    public ImageList? imageList;

    public readonly LVColumnBase[] columns;
    public readonly LevelFields[] levels;

    /// <summary>
    /// A sortColumn of -1 means no sort has been chosen yet. sortOrder is handed to the comparer as
    /// the direction and flips between -1 and 1.
    /// </summary>
    private int sortColumn = -1;
    private int sortOrder = -1;

    public TreeListData(List<IDataNode> nodes, ImageList? imageList, LVColumnBase[] columns, LevelFields[] levels)
    {
        if (levels == null || levels.Length == 0)
        {
            throw new Exception("At least one level of dataNode Types needs to be specified.");
        }
        if (columns == null || columns.Length == 0)
        {
            throw new Exception("At least one column needs to be specified.");
        }
        this.nodes = nodes;
        this.imageList = imageList;
        this.columns = columns;
        this.levels = levels;
        // Every level is resolved against the full columns array, so Fields indexes match column
        // indexes rather than visible positions.
        for (var i = 0; i < levels.Length; i++)
        {
            this.levels[i].computeFields(columns);
        }
    }

    /// <summary>
    /// Null objects and null ToString results both become an empty string. Otherwise each '&amp;'
    /// is doubled, so "A&amp;B" becomes "A&amp;&amp;B".
    /// </summary>
    private static string getStr(object? obj)
    {
        if (obj == null)
        {
            return string.Empty;
        }
        var rstr = obj.ToString();
        if (rstr == null)
        {
            return string.Empty;
        }
        else
        {
            return rstr.Replace("&", "&&");
        }
    }

    /// <summary>
    /// usedCols lists, in display order, the indexes of the visible columns within columns and
    /// Fields. The first one supplies the item text and the rest supply subitems in order. For
    /// example, usedCols [0, 2] takes the text from Fields[0] and one subitem from Fields[2].
    /// </summary>
    public ListViewItem MakeListViewItem(IDataNode dn, int level, int[] usedCols)
    {
        var myItem = new ListViewItem();

        var propDescriptors = levels[level].Fields;
        var sortCol0 = usedCols[0];
        var propDesc = propDescriptors[sortCol0];
        if (propDesc != null)
        {
            myItem.Text = getStr(propDesc.GetValue(dn));
        }

        for (var i = 1; i < usedCols.Length; i++)
        {
            var item = new ListViewItem.ListViewSubItem();
            var sortCol = usedCols[i];
            propDesc = propDescriptors[sortCol];
            if (propDesc != null)
            {
                item.Text = getStr(propDesc.GetValue(dn));
            }
            myItem.SubItems.Add(item);
        }

        // The node's depth is kept in IndentCount, which the click handling and the drawing code
        // read back to place the expand zone and the icon.
        myItem.IndentCount = level; // we use Indent to store Level
        return myItem;
    }

    /// <summary>
    /// Clicking a new column starts at direction -1; clicking the same column again multiplies the
    /// direction by -1. The whole tree is then re-sorted from the roots.
    /// </summary>
    public void setSorting(int column)
    {
        // Check if sorting by col
        if (sortColumn != column)
        {
            sortColumn = column;
            sortOrder = -1;
        }
        else
        {
            sortOrder *= -1; // toggle
        }

        // go sort recursively
        sortNodes(0, nodes);
    }

    /// <summary>
    /// Sorts each sibling list with the descriptor of its own depth, then recurses into every node
    /// that has children, whether expanded or not. This way collapsed subtrees are already in order
    /// when they are opened.
    /// </summary>
    private void sortNodes(int level, List<IDataNode> list)
    {
        if (sortColumn >= 0 && sortColumn < levels[level].Fields.Length)
        {
            var propDesc = levels[level].Fields[sortColumn];
            if (propDesc != null)
            {
                var cc = new PropertyDescriptorComparer<IDataNode>(propDesc, sortOrder);
                list.Sort(cc);
            }
        }

        foreach (var dn in list)
        {
            if (dn.Children != null)
            {
                sortNodes(level + 1, dn.Children);
            }
        }
    }

    /// <summary>
    /// Drops the cached item of every node in the tree. The next RetrieveVirtualItem then rebuilds
    /// each item through MakeListViewItem.
    /// </summary>
    public void ClearCache()
    {
        ClearCache(nodes);
    }

    private void ClearCache(List<IDataNode> nodes)
    {
        foreach (var dn in nodes)
        {
            dn.CachedItem = null;
            if (dn.Children != null)
            {
                ClearCache(dn.Children);
            }
        }
    }
}

public class VirtualTreeListView
{
    public readonly struct TreeListNode(int level, IDataNode node)
    {
        public readonly int Level = level;
        public readonly IDataNode DataNode = node;
    }

    /// <summary>
    /// Holds one entry per visible row, in display order, so a ListView item index is also an index
    /// into this list.
    /// </summary>
    private readonly List<TreeListNode> m_Mapper = [];
    private readonly TreeListData data;
    private readonly int[] usedCols;
    private readonly ListView listView1;
    private readonly bool isRightToLeft;
    private const TextFormatFlags MTff = TextFormatFlags.Left
        | TextFormatFlags.VerticalCenter
        | TextFormatFlags.EndEllipsis
        | TextFormatFlags.WordEllipsis
        | TextFormatFlags.SingleLine;

    /// <summary>
    /// Must run after any change to expansion or ordering; otherwise the row indexes and
    /// VirtualListSize no longer match the tree.
    /// </summary>
    private void createTreeNodes()
    {
        m_Mapper.Clear();
        createTreeNodes(0, data.nodes);
        listView1.VirtualListSize = m_Mapper.Count;
    }

    /// <summary>
    /// Walks the tree depth-first, adding each parent before its children. The children of
    /// collapsed nodes are skipped.
    /// </summary>
    private void createTreeNodes(int level, List<IDataNode> nodes)
    {
        foreach (var dn in nodes)
        {
            m_Mapper.Add(new TreeListNode(level, dn));
            if (dn.Children != null && dn.Expanded)
            {
                createTreeNodes(level + 1, dn.Children);
            }
        }
    }

    public VirtualTreeListView(ListView listView1, TreeListData data)
    {
        this.listView1 = listView1;
        this.data = data;
        // Mirrored drawing is used only when RightToLeftLayout is on and RightToLeft is Yes.
        this.isRightToLeft = this.listView1.RightToLeftLayout && listView1.RightToLeft == RightToLeft.Yes;
        // The TreeListView will be in virtual mode, supplying the required info
        // when/if the control asks for it...
        listView1.Clear();
        listView1.ShowGroups = false;
        listView1.VirtualListSize = 0;
        listView1.VirtualMode = true;
        listView1.Sorting = SortOrder.None;

        // Create Columns
        var usedCols = new List<int>();
        var index = 0;
        foreach (var column in data.columns)
        {
            // Columns with a width of 0 or less are not shown. For example, widths [100, 0, 80]
            // give usedCols [0, 2].
            if (column.Width > 0)
            {
                // add column
                usedCols.Add(index);
                listView1.Columns.Add(column.Header, column.Width, column.Alignment);
            }
            index++;
        }
        this.usedCols = usedCols.ToArray();

        // Virtual Mode
        listView1.RetrieveVirtualItem += Handle_RetrieveVirtualItem;
        // For expanded collapsing, we handle ourselves by watching mouse-ups
        listView1.MouseClick += Handle_MouseClick;
        listView1.MouseDoubleClick += Handle_MouseDoubleClick;
        // Custom drawing
        listView1.DrawItem += Handle_DrawItem;
        listView1.DrawSubItem += Handle_DrawSubItem;
        listView1.DrawColumnHeader += Handle_DrawColumnHeader;
        // Sorting
        listView1.ColumnClick += Handle_ColumnClick;

        // recreate the tree
        createTreeNodes();

        listView1.Invalidate();
    }

    // Even mouse up will give chance for mouse downs required by dragging
    // or other operations to not be hijacked if any
    private void ExpandCollapseNodes(object? sender, MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Left)
        {
            var lvx = (ListView)sender!;
            var item = lvx.GetItemAt(e.X, e.Y);
            if (item != null)
            {
                var tln = m_Mapper[item.Index];
                // Each depth indents 16 pixels, and the toggle zone is the next 16 pixels, where
                // the icon is drawn. At depth 2, clicks with X from 32 to 48 toggle the node. A
                // click with more than one click count toggles the node from anywhere on the row.
                // Nodes with null Children never toggle.
                var indent = (item.IndentCount * 16);
                var indentnext = indent + 16;
                if ((e.X >= indent && e.X <= indentnext) || e.Clicks > 1)
                {
                    if (tln.DataNode.Children != null)
                    {
                        tln.DataNode.Expanded = !tln.DataNode.Expanded;
                        createTreeNodes();
                    }
                }
            }
        }
    }

    private void Handle_RetrieveVirtualItem(object? sender, RetrieveVirtualItemEventArgs e)
    {
        var tln = m_Mapper[e.ItemIndex];
        // Items are built once per node and reused until ClearCache drops them.
        if (tln.DataNode.CachedItem == null)
        {
            tln.DataNode.CachedItem = data.MakeListViewItem(tln.DataNode, tln.Level, usedCols);
        }
        e.Item = tln.DataNode.CachedItem;
    }

    private void Handle_MouseClick(object? sender, MouseEventArgs e)
    {
        ExpandCollapseNodes(sender, e);
    }

    private void Handle_MouseDoubleClick(object? sender, MouseEventArgs e)
    {
        ExpandCollapseNodes(sender, e);
    }

    private void Handle_DrawItem(object? sender, DrawListViewItemEventArgs e)
    {
        // All painting is done per cell in Handle_DrawSubItem.
        e.DrawDefault = false;
    }

    private void Handle_DrawSubItem(object? sender, DrawListViewSubItemEventArgs e)
    {
        e.DrawDefault = false;

        var bounds = e.Bounds;

        // The text in the first column starts after the indent plus the 16-pixel icon.
        var indent = (e.Item.IndentCount * 16);
        var textbegin = bounds.X + indent + 16;
        var selidx = -1;
        // Only the first selected index is drawn as highlighted.
        if (listView1.SelectedIndices.Count > 0)
        {
            selidx = listView1.SelectedIndices[0];
        }

        Brush brush;
        Color textColor;

        if (e.ItemIndex == selidx)
        {
            textColor = Color.FromKnownColor(KnownColor.HighlightText);
            brush = SystemBrushes.Highlight;
        }
        else
        {
            textColor = Color.FromKnownColor(KnownColor.WindowText);
            brush = SystemBrushes.Window;
        }

        var backrect = bounds;
        var bmprect = bounds;
        // The background is one pixel shorter than the cell, which leaves a line between rows.
        backrect.Height -= 1;

        if (isRightToLeft)
        {
            // In mirrored layout, the X position is measured from the right edge of the client
            // area.
            backrect.X = listView1.ClientSize.Width - backrect.Width - backrect.X;
        }

        e.Graphics.FillRectangle(brush, backrect);

        // With bounds.X at 0, a width of 200 and depth 1, the icon covers X from 16 to 32. The
        // text rectangle then starts at 32 and is 168 wide. In other columns the text uses the
        // full cell bounds.
        if (e.ColumnIndex == 0)
        {
            var tln = m_Mapper[e.ItemIndex];
            var bmpr = bounds;
            bmpr.Height = 16;
            bmpr.Width = 16;
            bmpr.X = bounds.X + indent;
            if (isRightToLeft)
            {
                bmpr.X = (listView1.ClientSize.Width - bounds.X - indent - bmpr.Width);
            }
            bmpr.Y = bounds.Y;
            var imglist = data.imageList;
            // Requires imageList to be set whenever the first column is drawn. The image is chosen
            // by the node's ImageIndex.
            e.Graphics.DrawImage(imglist!.Images[tln.DataNode.ImageIndex], bmpr);

            bmprect.Height = bounds.Height;
            bmprect.Width = bounds.Width - textbegin;
            bmprect.X = textbegin;
            bmprect.Y = bounds.Y;
        }

        TextRenderer.DrawText(e.Graphics, e.SubItem!.Text, e.Item.Font, bmprect, textColor, MTff);
    }

    private void Handle_DrawColumnHeader(object? sender, DrawListViewColumnHeaderEventArgs e)
    {
        e.DrawDefault = true;
    }

    private void Handle_ColumnClick(object? sender, ColumnClickEventArgs e)
    {
        try
        {
            // do Sort
            Cursor.Current = Cursors.WaitCursor;
            // e.Column is a visible position, so it is translated through usedCols into a data
            // column index.
            var col = usedCols[e.Column];
            data.setSorting(col);

            createTreeNodes();
        }
        catch (Exception) { }
        finally
        {
            // Any exception from sorting or rebuilding is dropped by the empty catch. This line
            // and the cursor reset still run either way.
            listView1.Invalidate();

            Cursor.Current = Cursors.Default;
        }
    }

    /// <summary>
    /// Header positions in the ListView follow usedCols. Clearing the cache makes every cell's text
    /// be read again the next time its row is requested.
    /// </summary>
    public void ReloadLocalizable()
    {
        // reload headers in the current language
        for (var i = 0; i < usedCols.Length; i++)
        {
            var column = data.columns[usedCols[i]];
            listView1.Columns[i].Text = column.Header;
        }

        // cache clear -> makelistviewitem will do the rest
        data.ClearCache();
    }
}
