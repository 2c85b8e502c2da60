using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Helpers;

public readonly struct DRay
{
    public readonly DVector3 Position;

    public readonly DVector3 Direction;

    public DRay(DVector3 position, DVector3 direction)
    {
        Position = position;
        Direction = direction;
    }

    public Ray ToFloat() => new (Position.ToVector(), Direction.ToVector());
}
