/*
 * Identifies a vertex by exteriorId, interiorId and vertexId, comparing and hashing all three
 * fields.
 */
namespace QUARONEX.LibGo.Vector.Helpers;

public partial struct VertexId : IEquatable<VertexId>
{
    public int exteriorId;
    public int interiorId;
    public int vertexId;

    public VertexId(int exteriorId, int interiorId, int vertexId)
    {
        this.exteriorId = exteriorId;
        this.interiorId = interiorId;
        this.vertexId = vertexId;
    }

    /// <summary>
    /// The in parameters avoid copying the struct.
    /// </summary>
    public static bool operator ==(in VertexId left, in VertexId right)
    {
        return left.exteriorId == right.exteriorId && left.interiorId == right.interiorId &&
               left.vertexId == right.vertexId;
    }

    [Pure]
    public override readonly int GetHashCode()
    {
        // Mixes the fields with 397: (1, 0, 2) hashes to ((397 ^ 0) * 397) ^ 2 = 157611.
        return ((exteriorId.GetHashCode() * 397) ^ interiorId.GetHashCode()) * 397 ^ vertexId.GetHashCode();
    }
}
