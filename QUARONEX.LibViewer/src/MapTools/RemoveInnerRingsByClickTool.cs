/*
 * Removes the holes of polygon features that contain a clicked map point. It acts on the selected
 * features of the edited layer or, when nothing is selected, on every feature of that layer.
 * ActivateInternal captures the edited layer that the click and key handlers use, and GetStatus
 * deactivates the tool once that layer stops editing or is no longer the edited one. A left click
 * rebuilds each hit multipolygon without the holes around the point, repairs it and writes it back
 * inside one BeginUpdate/EndUpdate pair, then reports how many features changed. A right click
 * opens the feature-edit context menu, and Delete asks to delete the selection.
 */
using System.Collections.Immutable;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.MapTools;

public sealed class RemoveInnerRingsByClickTool : BaseTool
{
    /// <summary>
    /// Puts the tool in the Feature_Editing category and passes the "AdvancedFeatureEditTools"
    /// group name to the base.
    /// </summary>
    public RemoveInnerRingsByClickTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button,
        ToolStripMenuItem _menuItem) : base(_main, ResLibViewerStrings.Remove_Inner_Rings_by_Click,
        ResLibViewerImages.island_delete_by_click, arrangeable, _button, _menuItem, false,
        "AdvancedFeatureEditTools")
    {
        Category = ResLibViewerStrings.Feature_Editing;
    }

    public override Cursor? MapCursor => Cursors.Cross;

    public override void OnMouseUp(MapControl mapControl, MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Left)
        {
            // Converts the click from screen pixels to map coordinates, the space in which extents
            // and rings are tested.
            var position = mapControl.MapInfo.PixelToMap(e.X, e.Y);
            // Counts features changed, not holes removed: a feature that loses three holes adds
            // one.
            var selectedCount = 0;
            // Records that the search was limited to the selection, which decides which "nothing
            // found" message appears.
            var foundFeature = false;

            main.BeginUpdate();
            try
            {
                // Without a selection the layer itself is enumerated, so every feature is a
                // candidate.
                var features = (IEnumerable<FeatureRow>)layer;
                if (layer.SelectedFeatures.Count > 0)
                {
                    features = layer.SelectedFeatures;
                    foundFeature = true;
                }

                // Snapshots the sequence so the loop runs over a fixed list even though geometries
                // are replaced inside it.
                foreach (var featureRow in features.ToImmutableArray())
                {
                    if (featureRow.IsValid() && featureRow.Geometry != null)
                    {
                        // The bounding-box test rejects features whose extent does not contain the
                        // point before any ring is examined.
                        if (featureRow.Geometry.Extent.isPointInside(ref position))
                        {
                            var success = false;
                            List<DSinglePolygon> newPolygons = [];
                            // Each part keeps its outer ring; only its holes are filtered.
                            foreach (var singlePolygon in ((DMultiPolygon)featureRow.Geometry).Polygons)
                            {
                                var found = false;
                                List<DRing> newInRings = [];
                                foreach (var inRing in singlePolygon.InRings)
                                {
                                    // Every hole containing the point is dropped, not just the
                                    // first, so all nested or overlapping holes at the point go.
                                    if (inRing.IsInsideSimple(position))
                                    {
                                        success = found = true;
                                    }
                                    else
                                    {
                                        newInRings.Add(inRing);
                                    }
                                }

                                // Parts with no hit are reused as they are. Hit parts get a new
                                // polygon with the same exterior and the remaining holes; for
                                // example, holes A and B, with only B at the point, become the
                                // exterior plus A.
                                newPolygons.Add(found
                                    ? new DSinglePolygon(singlePolygon.ExRing,
                                        newInRings.ToImmutableArray())
                                    : singlePolygon);
                            }

                            // Only features that actually lost a hole are rewritten; the others
                            // keep their geometry object.
                            if (success)
                            {
                                // The rebuilt multipolygon passes through GetValidMultiPolygon
                                // before it is stored.
                                featureRow.Geometry =
                                    new DMultiPolygon(newPolygons.ToImmutableArray()).GetValidMultiPolygon(null);
                                selectedCount++;
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // An exception stops the loop and is logged. Features changed before it keep their
                // new geometry, and the count so far is still reported below.
                GlobalLog.LogError(exception);
            }
            finally
            {
                // Runs even on failure, so the BeginUpdate above is always balanced.
                main.EndUpdate();
            }

            if (selectedCount == 0)
            {
                if (foundFeature)
                {
                    MessageBoxEx.Show(
                        ResLibViewerStrings.No_selected_feature_has_an_inner_ring_at_the_position_, Text,
                        icon: MessageBoxExIcon.Information);
                }
                else
                {
                    MessageBoxEx.Show(ResLibViewerStrings.No_feature_has_an_inner_ring_at_the_position_, Text,
                        icon: MessageBoxExIcon.Information);
                }
            }
            else
            {
                // Success is reported through the status message rather than a dialog.
                main.ShowMessage(string.Format(ResLibViewerStrings._0__inner_rings_removed_, selectedCount), 2000);
            }
        }
        else if (e.Button == MouseButtons.Right)
        {
            ShowContextMenu(mapControl, e);
        }
    }

    /// <summary>
    /// Set on activation from the edited layer; the click and key handlers dereference it.
    /// </summary>
    private FeatureLayer? layer;
    private readonly FeatureEditToolContext featureEditToolContext = new();

    protected override void ActivateInternal()
    {
        // Captured here so the handlers work on the layer that was being edited when the tool
        // started; GetStatus drops the tool if that changes.
        layer = main.EditedFeatureLayer;
        base.ActivateInternal();
    }

    public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
    {
        // Delete is taken over only when something is selected; otherwise the key goes to the base
        // handler.
        if (e.KeyCode == Keys.Delete && layer!.SelectedFeatures.Count > 0)
        {
            // The key is marked handled even when the layer forbids deletion, so it is consumed
            // without effect.
            e.Handled = true;
            if (layer.AllowDeleteFeatures)
            {
                layer.AskAndDeleteFeatures(layer.SelectedFeatures.ToArray());
            }
        }
        else
        {
            base.OnKeyDown(mapControl, e);
        }
    }

    public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
    {
        base.GetStatus(out licensed, out available, out visible, out enabled);
        // Deactivates when the captured layer is missing, no longer editing, or replaced as the
        // edited layer.
        if (layer == null || !layer.Editing || main.EditedFeatureLayer != layer)
        {
            Deactivate();
        }

        // The base result is kept and further limited to an edited polygon layer that is editing.
        enabled = enabled && main.EditedFeatureLayer is { Editing: true, ShapeType: GeometryType.Polygon };
    }

    private void ShowContextMenu(MapControl mapControl, MouseEventArgs e)
    {
        var contextMenuStrip = new LargeIconContextMenuStrip();
        // The menu is filled for the edited layer alone.
        featureEditToolContext.FillContextMenu(contextMenuStrip, [main.EditedFeatureLayer!]);

        // An empty menu is disposed instead of shown; a shown menu is disposed when it closes.
        if (contextMenuStrip.Items.Count > 0)
        {
            contextMenuStrip.Show(mapControl, e.X, e.Y);
            contextMenuStrip.DisposeContextMenuWhenClosed();
        }
        else
        {
            contextMenuStrip.Dispose();
        }
    }
}
