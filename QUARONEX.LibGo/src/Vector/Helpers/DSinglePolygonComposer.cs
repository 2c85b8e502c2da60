/*
 * Holds a fixed exterior ring and a growable list of interior rings for building one polygon.
 */
using QUARONEX.LibGo.Helpers;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace QUARONEX.LibGo.Vector.Helpers
{
    public class DSinglePolygonComposer
    {
        public readonly DRing ExRing;
        public readonly List<DRing> InRings;

        public DSinglePolygonComposer(DRing exRing, int inRingsStartCapacity)
        {
            ExRing = exRing;
            InRings = new(inRingsStartCapacity);
        }

        public DSinglePolygon BuildSinglePolygon()
        {
            // InRings is copied here, so later additions leave an already built polygon unchanged.
            return new DSinglePolygon(ExRing, InRings.ToImmutableArray());
        }
    }
}
