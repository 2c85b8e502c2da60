/*
 * Pairs a feature layer with an ordered, duplicate-free list of its selected feature rows, which
 * starts empty.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
namespace QUARONEX.LibViewer.Layer;

public sealed class FeatureLayerSelection {
    public readonly FeatureLayer Layer;
    public readonly OrderedUniqueLinkedList<FeatureRow> Selected;

    public FeatureLayerSelection(FeatureLayer layer) {
        this.Layer = layer;
        Selected = new OrderedUniqueLinkedList<FeatureRow>();
    }
}
