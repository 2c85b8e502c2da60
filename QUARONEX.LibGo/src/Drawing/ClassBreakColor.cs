/*
 * One class break of a color classification: an upper bound, its color and an optional name. A
 * static helper builds interval labels from a list of such breaks.
 */
using System.Collections.Generic;

namespace QUARONEX.LibGo.Drawing;

public class ClassBreakColor
{
    private string name;
    /// <summary>
    /// Non-continuous labels take the previous break as the lower bound. With breaks 10, 20, 30,
    /// index 1 gives "]10; 20]" and index 2 gives "]20; ∞[".
    /// </summary>
    public static string GetClassLabel(List<ClassBreakColor> colors, int index, bool continuous)
    {
        if (index > colors.Count - 1) return null;
        if (continuous) return colors[index].ClassBreak.ToString();
        var lowerBound = index > 0 ? colors[index - 1].ClassBreak : double.NegativeInfinity;
        var upperBound = index == colors.Count - 1 ? double.PositiveInfinity : colors[index].ClassBreak;
        string s = lowerBound == double.NegativeInfinity ? "]-∞" : "]" + lowerBound.ToString();
        s += "; ";
        s += upperBound == double.PositiveInfinity ? "∞[" : upperBound.ToString() + ']';
        return s;
    }

    public ClassBreakColor(double classBreak, ARGB color, string name)
    {
        ClassBreak = classBreak;
        Color = color;
        this.name = name;
    }

    public double ClassBreak { get; set; }

    public ARGB Color { get; set; }

    public string Name
    {
        get => name;

        set => name = string.IsNullOrEmpty(value) ? null : value;
    }
}
