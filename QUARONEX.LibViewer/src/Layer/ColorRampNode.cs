/*
 * Draws a color ramp bitmap as a tree-node legend icon, optionally with min and max value labels
 * kept separately for each tree view that shows the node. SetMinMax stores the pair for a tree and
 * repaints that tree; DrawIcon reads it under the same lock. When a pair exists the ramp moves to
 * the top of the icon and the labels go below it. Otherwise the ramp is drawn lower down with no
 * labels.
 */
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.WinForms.TreeViewAdv;

namespace QUARONEX.LibViewer.Layer;

public class ColorRampNode : DummyLayerNode, IconDrawing.IIconDrawer {
    /// <summary>
    /// Ramp image drawn stretched into the icon; this node owns the reference and never replaces
    /// it.
    /// </summary>
    protected readonly Bitmap ColorRamp;
    /// <summary>
    /// Whole bitmap as source, shifted half a pixel to match the half-pixel shift applied to the
    /// destination in DrawIcon.
    /// </summary>
    protected readonly RectangleF srcRect;

    /// <summary>
    /// Returns false with a default pair when the tree is null or no pair has been set for it.
    /// </summary>
    public bool TryGetMinMax(TreeViewAdv? treeView, out MinMax minMax) {
        if (treeView == null) {
            minMax = default;
            return false;
        }

        lock (minMaxDict) {
            return minMaxDict.TryGetValue(treeView, out minMax);
        }
    }

    /// <summary>
    /// Repaints only when the stored pair is new or its Min or Max differs, so repeated identical
    /// calls cost nothing; a null tree is ignored.
    /// </summary>
    public void SetMinMax(TreeViewAdv? treeView, MinMax minMax) {
        if (treeView == null) return;

        lock (minMaxDict) {
            if (minMaxDict.TryGetValue(treeView, out var existing)) {
                if (existing.Min != minMax.Min || existing.Max != minMax.Max) {
                    minMaxDict[treeView] = minMax;
                    treeView.Invalidate();
                }

                return;
            }

            minMaxDict.Add(treeView, minMax);
            treeView.Invalidate();
        }
    }

    /// <summary>
    /// Keyed by tree view because the same node can appear in several trees with different ranges;
    /// every access locks on this dictionary.
    /// </summary>
    protected readonly Dictionary<TreeViewAdv, MinMax> minMaxDict = new();

    public ColorRampNode(MapViewerManager main, string name, Bitmap colorRamp) : base(main, name, false) {
        ColorRamp = colorRamp;
        srcRect = new RectangleF(-0.5f, -0.5f, colorRamp.Width, colorRamp.Height);
        NodeIcon = this;
    }

    public Size IconSize {
        // Wide fixed-width strip: 96 scaled by DPI, e.g. 144 pixels at 1.5 scaling.
        get { return new Size((int)(Symbology.DpiScaling * 96f), Symbology.DefaultIconSize); }
    }

    public void DrawIcon(TreeNodeAdv treeNode, Graphics graphics, Rectangle bounds, ImageScaleMode scaleMode) {
        lock (minMaxDict) {
            // Default layout without labels: a 12-unit (scaled) ramp pushed down by 6 scaled
            // units.
            var adjustedBounds = new RectangleF(
                    bounds.X - 0.5f, bounds.Y - 0.5f + (int)(Symbology.DpiScaling * 6f),
                    bounds.Width, (int)(Symbology.DpiScaling * 12f));

            // "0.#" keeps at most one decimal, so 12.34 shows as "12.3" and 5.0 as "5"; the min
            // label is left-aligned below the ramp.
            if (treeNode?.Tree != null && minMaxDict.TryGetValue(treeNode.Tree, out var minMax)) {
                graphics.DrawString(minMax.Min.ToString("0.#"), treeNode.Tree.Font,
                        Brushes.Black, bounds.X, bounds.Y + (int)(Symbology.DpiScaling * 12f));

                var maxSz = graphics
                        .MeasureString(minMax.Max.ToString("0.#"), treeNode.Tree.Font);

                // Right-aligned by subtracting the measured text width from the right edge.
                graphics.DrawString(minMax.Max.ToString("0.#"), treeNode.Tree.Font,
                        Brushes.Black, bounds.X + bounds.Width - maxSz.Width,
                        bounds.Y + (int)(Symbology.DpiScaling * 12f));

                // With labels present, the ramp moves to the top so the labels fit in the lower
                // half.
                adjustedBounds = new RectangleF(
                        bounds.X - 0.5f, bounds.Y - 0.5f, bounds.Width, (int)(Symbology.DpiScaling * 12f));
            }

            graphics.DrawImage(ColorRamp, adjustedBounds, srcRect, GraphicsUnit.Pixel);
        }
    }

}
