/*
 * Declares an abstract base that leaves propagation, naming and the deep-space flag to subclasses.
 */
namespace QUARONEX.LibGo.Data.Numerics.SatOrbProp.Propagate;

using QUARONEX.LibGo.Helpers;

public abstract class AbstractPropagator : IPropagator
{
    public abstract OrbitalState propagate(double tsince);

    public abstract string getName();

    public abstract bool isDeep();
}
