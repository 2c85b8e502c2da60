/*
 * Applies scene-wide operations to a sequence of layers: merging their world boxes, collecting
 * shadow-map bounds, picking the nearest ray hit and forwarding view lifecycle calls. Shadow-map
 * bounds and picking consider only layers whose IsRendered returns true for their checked state in
 * LayerNodeStates. The box merge and the lifecycle calls reach each layer regardless of that
 * state.
 */
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider;

namespace QUARONEX.LibViewer.View3D.Helpers;

public static class DrawNodes
{
    public static DBoundingBox computeWorldBBox(IEnumerable<BaseLayer> Nodes)
    {
        // The extremes start inverted so that the first non-empty box replaces them. Empty boxes
        // are skipped, and a count of merged boxes decides whether DBoundingBox.Empty is returned
        // instead.
        var vmin = new DVector3(double.MaxValue, double.MaxValue, double.MaxValue);
        var vmax = new DVector3(double.MinValue, double.MinValue, double.MinValue);

        int vis = 0;
        foreach (var n in Nodes)
        {
            var nodebox = n.WorldBBox;
            if (!nodebox.isEmpty)
            {
                vis++;
                vmin = DVector3.Min(ref vmin, ref nodebox.Min);
                vmax = DVector3.Max(ref vmax, ref nodebox.Max);
            }
        }
        if (vis == 0)
        {
            return DBoundingBox.Empty;
        }
        return new DBoundingBox(ref vmin, ref vmax);
    }

    public static void DetermineShadowMapBBox(IEnumerable<BaseLayer> Nodes, LayerNodeStates states, ref DBoundingBox bbox, ref float preferredResolution, ref bool viewDependent)
    {
        foreach (var node in Nodes)
        {
            if (node.IsRendered(states.IsChecked(node)))
            {
                // Each rendered layer updates the same bbox, resolution and view flag in turn, so
                // the results accumulate across all layers.
                node.DetermineShadowMapBBox(ref bbox, ref preferredResolution, ref viewDependent);
            }
        }
    }

    public static BaseLayer? Intersect(IEnumerable<BaseLayer> Nodes, LayerNodeStates states, Rendering.ViewSettings view, in DRay ray, Enums.IntersectMode isecMode, out IntersectInformation closestii)
    {
        closestii = IntersectInformation.NoIntersection;
        BaseLayer? closestNode = null;
        foreach (BaseLayer node in Nodes)
        {
            if (node.IsRendered(states.IsChecked(node)))
            {
                BaseLayer? result = node.Intersect(view, in ray, isecMode, out IntersectInformation ii);
                // A hit replaces the best so far when its distance is not greater, so on equal
                // distances the later layer wins. The stored layer is whatever the node's
                // Intersect returned.
                if (result is not null && ii.Dist <= closestii.Dist)
                {
                    closestNode = result;
                    closestii = ii;
                }
            }
        }
        return closestNode;
    }

    public static void View3DStarted(IEnumerable<BaseLayer> Nodes, View3DSession session)
    {
        foreach (var n in Nodes)
        {
            n.View3DStarted(session);
        }
    }

    public static void View3DStopped(IEnumerable<BaseLayer> Nodes)
    {
        foreach (var n in Nodes)
        {
            n.View3DStopped();
        }
    }

    public static void LocalScalingChanged(IEnumerable<BaseLayer> Nodes)
    {
        foreach (var n in Nodes)
        {
            n.LocalScalingChanged();
        }
    }

    public static void PrepareRender(IEnumerable<BaseLayer> Nodes, View3DSession session)
    {
        foreach (var n in Nodes)
        {
            n.PrepareRender(session);
        }
    }
}
