/*
 * Holds one mesh's primitives and classifies them once as opaque, transparent or mixed by OR-ing
 * each primitive's alpha-blending result into a cached order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel;

public class ModelMesh : IEnumerable<ModelPrimitives>
{
    private readonly List<ModelPrimitives> primitives;
    internal ModelNodeOrder order;

    public ModelMesh(List<ModelPrimitives> primitives)
    {
        this.primitives = primitives;
    }

    public IEnumerator<ModelPrimitives> GetEnumerator() => primitives.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => primitives.GetEnumerator();

    public ModelNodeOrder CheckOrder()
    {
        if (order == ModelNodeOrder.Unknown)
        {
            foreach (var primitive in primitives)
            {
                order |= ModelNodeSorting.NeedsAlphaBlending(primitive) ? ModelNodeOrder.TransparentOnly : ModelNodeOrder.OpaqueOnly;
            }
            // A mixed list is sorted in place with opaque primitives first, because false orders
            // before true; an empty list stays Unknown and is rechecked on each call.
            if (order == ModelNodeOrder.Mixed) primitives.Sort(ModelNodeSorting.ComparePrimitives);
        }
        return order;
    }
}
