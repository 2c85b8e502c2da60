/*
 * Collects polygon composers and turns them into one multipolygon, building each single polygon in
 * list order.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace QUARONEX.LibGo.Vector.Helpers
{
    public class DMultiPolygonComposer
    {
        public readonly List<DSinglePolygonComposer> Polygons;

        public DMultiPolygonComposer(int exRingsStartCapacity = 1)
        {
            Polygons = new(exRingsStartCapacity);
        }

        public DMultiPolygon BuildMultiPolygon()
        {
            // An empty composer yields null rather than an empty multipolygon.
            if (Polygons.Count == 0)
                return null;

            var builder = new ImmutableArrayFixedSizeBuilder<DSinglePolygon>(Polygons.Count);

            // The fixed-size builder is sized to Polygons.Count, so every slot is filled before
            // MoveToImmutable.
            for (int i = 0; i < builder.Length; i++)
                builder[i] = Polygons[i].BuildSinglePolygon();
            return new DMultiPolygon(builder.MoveToImmutable());
        }
    }
}
