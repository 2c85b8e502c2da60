using System.Windows.Forms;

namespace QUARONEX.LibGo.WinForms.Controls;

/// <summary>
/// A tool strip of <see cref="TabStripButton"/>s of which one is selected (checked) at a time;
/// clicking a tab selects it.
/// </summary>
public class TabStrip : ToolStrip
{
    private TabStripButton selectedTab;

    public event EventHandler<SelectedTabChangedEventArgs> SelectedTabChanged;

    public TabStripButton SelectedTab
    {
        get => selectedTab;
        set
        {
            if (selectedTab == value)
                return;
            selectedTab = value;
            foreach (ToolStripItem item in Items)
            {
                if (item is TabStripButton tab)
                    tab.Checked = tab == value;
            }
            SelectedTabChanged?.Invoke(this, new SelectedTabChangedEventArgs(value));
        }
    }

    protected override void OnItemClicked(ToolStripItemClickedEventArgs e)
    {
        if (e.ClickedItem is TabStripButton tab)
            SelectedTab = tab;
        base.OnItemClicked(e);
    }
}
