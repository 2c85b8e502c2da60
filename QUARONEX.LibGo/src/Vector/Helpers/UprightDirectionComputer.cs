/*
 * Wraps another IDirectionComputer, stored in internalComputer, behind the same interface.
 */
using System.Collections.Immutable;

namespace QUARONEX.LibGo.Vector.Helpers
{
    public partial class UprightDirectionComputer : IDirectionComputer
    {
        private readonly IDirectionComputer internalComputer;

        public UprightDirectionComputer(IDirectionComputer internalComputer)
        {
            this.internalComputer = internalComputer;
        }
    }
}
