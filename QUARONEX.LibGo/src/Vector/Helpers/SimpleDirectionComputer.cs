using System.Collections.Immutable;

namespace QUARONEX.LibGo.Vector.Helpers
{
    /// <summary>
    /// Direction computer with no extra state.
    /// </summary>
    public partial class SimpleDirectionComputer : IDirectionComputer
    {

    }
}
