/*
 * Declares a named, disposable service that returns a recalculated height for a 3D position.
 */
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.Algorithms;

public interface IRecalculateHeight : IDisposable
{
  double RecalculateHeight(DVector3 position);

  string Name { get; }
}
