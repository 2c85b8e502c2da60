using System.Drawing.Drawing2D;
using System.Linq;

namespace QUARONEX.LibGo.Drawing.Vector;

public class GdiSymbology
{
    public readonly SymbolSettings CurrentSettings;

    /// <summary>
    /// The pens should be in drawing-order, from the bottom-most looks like the first one.
    /// As of now, we'll say that the bottom-most pen is the one that's the thickest.
    /// </summary>
    public readonly GdiMultiPen LinePen;
    public readonly bool IsFilled;
    public readonly GdiFillBrush FillBrush;
    public readonly GdiMultiPointSymbol PointSymbol;

    public readonly bool ShowLabel;
    public readonly GdiLabeling Labeling;

    public GdiSymbology(SymbolSettings settings,
        GdiMultiPen linePen,
        GdiFillBrush fillBrush,
        GdiMultiPointSymbol pointSymbol,
        bool showLabel,
        GdiLabeling labeling)
    {
        this.CurrentSettings = settings;
        this.LinePen = linePen;
        this.FillBrush = fillBrush;
        this.PointSymbol = pointSymbol;
        this.ShowLabel = showLabel;
        this.Labeling = labeling;

        // A missing pen or labeling is swapped for the Empty instances, so callers never need a
        // null check on these.
        if (this.LinePen is null)
            this.LinePen = GdiMultiPen.Empty;

        if (this.Labeling is null)
            this.Labeling = GdiLabeling.Empty;

        // Whether it is filled depends only on a brush being present.
        this.IsFilled = this.FillBrush is not null;
    }
}
