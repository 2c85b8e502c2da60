/*
 * Sorts transparent render items farthest first by their stored camera distance. The one exception
 * is a pair where exactly one item is a surface and the other is a layer. In that case the
 * surface's distance becomes the depth at which a ray from the eye hits it. That ray goes first
 * toward the layer item's position, and otherwise straight ahead along the view direction. If
 * neither ray hits, the stored distances decide. TransparentObject carries the item, its centre,
 * its distance and its effect mode into this sort.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D.Enums;

namespace QUARONEX.LibViewer.View3D.Helpers.Rendering;

public class TransparentObjectComparer : IComparer<TransparentObject>
{
    private readonly ViewSettings view;

    public TransparentObjectComparer(ViewSettings view)
    {
        this.view = view;
    }

    #region IComparer<TransparentObject> Member

    public int Compare(TransparentObject x, TransparentObject y)
    {
        // The same item compares equal without any intersection test.
        if (x.RenderItem == y.RenderItem)
        {
            return 0;
        }

        //when one of them is surface
        if ((x.RenderItem is IBaseSurface) != (y.RenderItem is IBaseSurface))
        {
            float xd, yd;
            if ((y.RenderItem is IBaseSurface ySurface) && (x.RenderItem is BaseLayer))
            {
                if (getDistancesA(x, y, ySurface, out xd, out yd))
                {
                    return yd.CompareTo(xd);
                }

                if (getDistancesB(x, y, ySurface, out xd, out yd))
                {
                    return yd.CompareTo(xd);
                }
            }
            else if ((x.RenderItem is IBaseSurface xSurface) && (y.RenderItem is BaseLayer))
            {
                // The arguments are swapped so the surface's depth lands in xd and the layer's
                // stored distance in yd, and the comparison stays y against x as in the branch
                // above.
                if (getDistancesA(y, x, xSurface, out yd, out xd))
                {
                    return yd.CompareTo(xd);
                }

                if (getDistancesB(y, x, xSurface, out yd, out xd))
                {
                    return yd.CompareTo(xd);
                }
            }
        }

        // Comparing y to x sorts in descending order: an item at 80 comes before one at 20.
        return y.Distance.CompareTo(x.Distance);
    }

    private bool getDistancesA(TransparentObject x, TransparentObject y, IBaseSurface yDrawable, out float xDist,
        out float yDist)
    {
        xDist = x.Distance;
        yDist = y.Distance;

        // The ray is built from vEye toward the layer item's centre in the same local frame, then
        // moved to world coordinates for the surface test.
        var d = yDrawable.Intersect(view, view.Transform.getWorldFromLocal(view.vOrigin,
            new Vortice.Mathematics.Ray(view.vEye, x.Position - view.vEye)),
             IntersectMode.Approx, out var info);

        if (!d)
        {
            return false;
        }

        // The camera looks along -vLook, so the dot product of vLook with eye minus hit point is
        // the hit's depth in front of the eye, in the same terms as Distance.
        yDist = Vector3.Dot(view.vLook,
            view.vEye - view.Transform.getLocalFromWorld(view.vOrigin, info.isec));
        return true;
    }

    private bool getDistancesB(TransparentObject x, TransparentObject y, IBaseSurface yDrawable, out float xDist,
        out float yDist)
    {
        xDist = x.Distance;
        yDist = y.Distance;

        // This fallback ray runs from the eye straight along the viewing direction -vLook.
        var d = yDrawable.Intersect(view, view.Transform.getWorldFromLocal(view.vOrigin,
            new Vortice.Mathematics.Ray(view.vEye, -view.vLook)), IntersectMode.Approx, out var info);

        if (!d)
        {
            return false;
        }

        yDist = Vector3.Dot(view.vLook,
            view.vEye - view.Transform.getLocalFromWorld(view.vOrigin, info.isec));
        return true;
    }
    #endregion
}

public class TransparentObject
{
    public readonly IRenderItem RenderItem;
    public readonly float Distance;
    public readonly Vector3 Position;
    public readonly EffectMode EffectMode;

    public TransparentObject(IRenderItem renderItem, Vector3 center, float dist, EffectMode effectMode)
    {
        RenderItem = renderItem;
        Distance = dist;
        Position = center;
        this.EffectMode = effectMode;
    }
}
