/*
 * Gathers lines in a list and builds a polyline from a snapshot of them.
 */
using QUARONEX.LibGo.Helpers;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace QUARONEX.LibGo.Vector.Helpers
{
    public class DPolylineComposer
    {
        public readonly List<DLine> Lines;

        public DPolylineComposer(int linesStartCapacity = 1)
        {
            Lines = new(linesStartCapacity);
        }

        public DPolyline BuildPolyline()
        {
            // With no lines it returns null instead of creating a polyline.
            if (Lines.Count == 0)
                return null;

            return DPolyline.Create(Lines.ToImmutableArray());
        }
    }
}
