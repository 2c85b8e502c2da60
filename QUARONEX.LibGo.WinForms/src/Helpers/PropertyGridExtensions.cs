namespace QUARONEX.LibGo.WinForms.Helpers;

using System.Reflection;

/// <summary>
/// Reads and moves the splitter between the label and value columns of a PropertyGrid. WinForms
/// keeps both in its internal PropertyGridView (the grid's child control), so they are reached by
/// reflection; a grid without that view is left unchanged and reports a width of 0.
/// </summary>
public static class PropertyGridExtensions
{
    /// <summary>Moves the splitter so that the label column is <paramref name="x"/> pixels wide.</summary>
    public static void MoveSplitterTo(this PropertyGrid grid, int x)
    {
        var view = getGridView(grid);
        view?.GetType().GetMethod("MoveSplitterTo", BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(view, new object[] { x });
    }

    /// <summary>The current width of the label column in pixels.</summary>
    public static int GetInternalLabelWidth(this PropertyGrid grid)
    {
        var view = getGridView(grid);
        var value = view?.GetType().GetProperty("LabelWidth", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(view);
        return value is int width ? width : 0;
    }

    private static Control? getGridView(PropertyGrid grid)
    {
        foreach (Control child in grid.Controls)
        {
            if (child.GetType().Name == "PropertyGridView")
            {
                return child;
            }
        }

        return null;
    }
}
