using System;
using System.Windows.Forms;

namespace QUARONEX.LibGo.WinForms.Controls;

public class SelectedTabChangedEventArgs : EventArgs
{
    /// <summary>
    /// Event data holding the TabStripButton that became selected, fixed at construction.
    /// </summary>
    public readonly TabStripButton SelectedTab;

    public SelectedTabChangedEventArgs(TabStripButton tab)
    {
        SelectedTab = tab;
    }
}
