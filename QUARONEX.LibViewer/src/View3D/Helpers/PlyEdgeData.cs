/*
 * Gathers the two vertex indices and the optional colour of each PLY edge. The constructor binds
 * accumulators to the element's properties once, and each AccumulateCurrent call then hands the
 * current edge record to every accumulator that exists.
 */
using System;
using QUARONEX.LibGo.Data.Helpers;

namespace QUARONEX.LibViewer.View3D.Helpers {
    /// <summary>
    /// Aggregates the per-edge element properties of a PLY file: the two vertex
    /// indices and the (optional) per-edge colour.
    /// </summary>
    public sealed class PlyEdgeData
    {
        public readonly int EdgeCount;
        public readonly PlyAccumulateProperties<int> Indices;

        public readonly /*Nullable*/ PlyAccumulateProperties<Byte> ByteColorsPerEdge;
        public readonly /*Nullable*/ PlyAccumulateProperties<float> FloatColorsPerEdge;

        public PlyEdgeData(PlyElement element)
        {
            // EdgeCount is an int, so a count above Int32.MaxValue is rejected here rather than
            // wrapping in the cast below.
            if (element.ElementCount > Int32.MaxValue)
                throw new Exception("Contains too many edges to be collected.");
            EdgeCount = (int)element.ElementCount;

            var v1 = (PlyProperty<int>)element["vertex1"];
            var v2 = (PlyProperty<int>)element["vertex2"];
            Indices = new PlyAccumulateProperties<int>(element.ElementCount, v1, v2);

            // Either colour accumulator may come back null, which is why AccumulateCurrent uses
            // null-conditional calls for both.
            ByteColorsPerEdge = PlyLoader.createColorAccumulator<Byte>(element, true, 255);
            FloatColorsPerEdge = PlyLoader.createColorAccumulator<float>(element, false, 1.0f);
        }

        public void AccumulateCurrent()
        {
            Indices.AccumulateCurrent();
            ByteColorsPerEdge?.AccumulateCurrent();
            FloatColorsPerEdge?.AccumulateCurrent();
        }
    }
}
