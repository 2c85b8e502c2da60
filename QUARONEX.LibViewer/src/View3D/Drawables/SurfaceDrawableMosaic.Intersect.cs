using System.Linq;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;

namespace QUARONEX.LibViewer.View3D.Drawables;

public partial class SurfaceDrawableMosaic
{
    /// <summary>
    /// The DEM layer hit by the ray on the mosaic surface, or null: of the DEMs under the hit the
    /// last in mosaic order (the one drawn on top), else the first DEM.
    /// </summary>
    public BaseLayer Intersect(ViewSettings view, in DRay ray, IntersectMode isecMode, out IntersectInformation ii)
    {
        if (demSurface == null || usedDems == null || usedDems.Count == 0)
            return BaseLayer.NoIntersection(out ii);
        if (!demSurface.Intersect(view, in ray, isecMode, out ii))
            return null;
        var hit = ii.isec;
        return usedDems.LastOrDefault(d => d.ProjectedLevels.FullRasterInfo.Extent.isPointInside(hit.X, hit.Y)) ?? usedDems[0];
    }
}
