/*
 * The != operator and both Equals overloads are built on ==, so they never disagree with it.
 */
namespace QUARONEX.LibGo.Vector.Helpers;

public partial struct VertexId
{
    public static bool operator !=(in VertexId left, in VertexId right) => !(left == right);

    public readonly bool Equals(VertexId other) => this == other;

    public override readonly bool Equals(object obj) => obj is VertexId other && this == other;
}
