/*
 * Supplies comparers that order draw items: primitives opaque before transparent, and nodes
 * opaque-only, then mixed, then transparent-only.
 */
using QUARONEX.LibViewer.View3D.Helpers;
using System;

namespace QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel;

public static class ModelNodeSorting
{
    internal static bool NeedsAlphaBlending(this ModelPrimitives primitives)
    {
        return (primitives.Material.AdditionalEffectFlags & EffectMode.AlphaBlending) == EffectMode.AlphaBlending;
    }

    public static int ComparePrimitives(ModelPrimitives a, ModelPrimitives b)
    {
        return NeedsAlphaBlending(a).CompareTo(NeedsAlphaBlending(b));
    }

    /// <summary>
    /// Unknown and any other value map to 0, so such nodes sort ahead of every classified one.
    /// </summary>
    private static int toOrder(ModelNodeOrder order) => order switch
    {
        ModelNodeOrder.OpaqueOnly => 1,
        ModelNodeOrder.Mixed => 2,
        ModelNodeOrder.TransparentOnly => 3,
        _ => 0
    };

    public static int Compare(ModelNode a, ModelNode b)
    {
        return toOrder(a.order).CompareTo(toOrder(b.order));
    }
}
