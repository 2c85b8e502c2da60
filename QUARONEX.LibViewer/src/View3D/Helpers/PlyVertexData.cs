/*
 * Gathers per-vertex positions plus, when present, normals, texture coordinates and colours from a
 * PLY vertex element. The constructor binds an accumulator to each available property group, and
 * each AccumulateCurrent call hands the current vertex record to every accumulator that exists.
 */
using System;
using QUARONEX.LibGo.Data.Helpers;

namespace QUARONEX.LibViewer.View3D.Helpers {
    /// <summary>
    /// Aggregates the per-vertex element properties of a PLY file. Positions
    /// always exist; normals, texture coordinates and vertex colours are
    /// optional.
    /// </summary>
    public sealed class PlyVertexData
    {
        public readonly int VertexCount;
        public readonly PlyAccumulateProperties<float> Positions;
        public readonly /*Nullable*/ PlyAccumulateProperties<float> Normals;
        public readonly /*Nullable*/ PlyAccumulateProperties<float> Texcoord;
        public readonly /*Nullable*/ PlyAccumulateProperties<Byte> ByteColors;
        public readonly /*Nullable*/ PlyAccumulateProperties<float> FloatColors;

        public PlyVertexData(PlyElement element, long vertexCount)
        {

            // VertexCount is an int, so larger counts are rejected before the cast; the
            // accumulators themselves are given element.ElementCount, not this argument.
            if (vertexCount > Int32.MaxValue)
                throw new Exception("Contains too many vertices to be collected.");

            VertexCount = (int)vertexCount;

            var x = (PlyProperty<float>)element["x"];
            var y = (PlyProperty<float>)element["y"];
            var z = (PlyProperty<float>)element["z"];
            Positions = new PlyAccumulateProperties<float>(element.ElementCount, x, y, z);

            var nx = (PlyProperty<float>)element["nx"];
            var ny = (PlyProperty<float>)element["ny"];
            var nz = (PlyProperty<float>)element["nz"];
            // Normals are kept only when nx, ny and nz all exist; a partial set is ignored.
            if (nx != null && ny != null && nz != null)
                Normals = new PlyAccumulateProperties<float>(element.ElementCount, nx, ny, nz);

            var u = (PlyProperty<float>)element["u"];
            var v = (PlyProperty<float>)element["v"];
            // Likewise, texture coordinates need both u and v to be present.
            if (u != null && v != null)
                Texcoord = new PlyAccumulateProperties<float>(element.ElementCount, u, v);

            // Either colour accumulator may be null, so AccumulateCurrent calls them
            // null-conditionally.
            ByteColors = PlyLoader.createColorAccumulator<Byte>(element, true, 255);
            FloatColors = PlyLoader.createColorAccumulator<float>(element, false, 1.0f);
        }

        public void AccumulateCurrent()
        {
            Positions.AccumulateCurrent();
            Normals?.AccumulateCurrent();
            Texcoord?.AccumulateCurrent();
            ByteColors?.AccumulateCurrent();
            FloatColors?.AccumulateCurrent();
        }
    }
}
