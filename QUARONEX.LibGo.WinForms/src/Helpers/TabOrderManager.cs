using System.Windows.Forms;

namespace QUARONEX.LibGo.WinForms.Helpers;

/// <summary>
/// Sets the TabIndex of all controls of a container, recursively, from their positions.
/// </summary>
public class TabOrderManager
{
    public enum TabScheme
    {
        /// <summary>Leaves the tab order as it is.</summary>
        None,
        /// <summary>Row by row, top to bottom, each row left to right.</summary>
        AcrossFirst,
        /// <summary>Same as <see cref="AcrossFirst"/>.</summary>
        AcrossLeftToRight,
        /// <summary>Same as <see cref="AcrossFirst"/>.</summary>
        LeftRightTopBottom,
        /// <summary>Same as <see cref="AcrossFirst"/>.</summary>
        RightThenDown,
        /// <summary>Same as <see cref="AcrossFirst"/>.</summary>
        RightDown,
        /// <summary>Row by row, top to bottom, each row right to left.</summary>
        RightToLeft,
        /// <summary>Column by column, left to right, each column top to bottom.</summary>
        ColumnWise,
    }

    private readonly Control container;

    public TabOrderManager(Control container)
    {
        this.container = container;
    }

    public void SetTabOrder(TabScheme scheme)
    {
        if (scheme == TabScheme.None)
            return;
        setTabOrder(container, scheme);
    }

    private static void setTabOrder(Control parent, TabScheme scheme)
    {
        var controls = parent.Controls.Cast<Control>().ToList();
        controls.Sort((a, b) => compare(a, b, scheme));
        for (int i = 0; i < controls.Count; i++)
        {
            controls[i].TabIndex = i;
            if (controls[i].Controls.Count > 0)
                setTabOrder(controls[i], scheme);
        }
    }

    private static int compare(Control a, Control b, TabScheme scheme)
    {
        switch (scheme)
        {
            case TabScheme.ColumnWise:
                return a.Left != b.Left ? a.Left.CompareTo(b.Left) : a.Top.CompareTo(b.Top);
            case TabScheme.RightToLeft:
                return a.Top != b.Top ? a.Top.CompareTo(b.Top) : b.Right.CompareTo(a.Right);
            default:
                return a.Top != b.Top ? a.Top.CompareTo(b.Top) : a.Left.CompareTo(b.Left);
        }
    }
}
