/*
 * Contract for a surface that exposes a height reader, a two-component cell size and a ray
 * intersection test. Intersect takes the view, a ray passed by readonly reference and an
 * IntersectMode. It returns a bool and gives the details through its out parameter.
 */
using System.Numerics;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Drawables;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.HeightReading;
using Vortice.Direct3D11;
using Vortice.DXGI;
using Vortice.Mathematics;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Enums;

namespace QUARONEX.LibViewer.View3D.Helpers
{
    public interface IBaseSurface
    {
        IHeightReader getHeightReader();
        DVector2 CellSize { get; }
        bool Intersect(ViewSettings view, in DRay getWorldFromLocal, IntersectMode skipPoints, out IntersectInformation ii);
    }
}
