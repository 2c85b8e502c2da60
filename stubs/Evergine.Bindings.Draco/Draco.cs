// Stand-in for Evergine.Bindings.Draco: the native Draco decoder is not available, so Decompress throws NotSupportedException and KHR_draco_mesh_compression meshes fail to load with that message.
namespace Evergine.Bindings.Draco;

public static class Draco
{
    private const string NotAvailable = "Draco-compressed meshes (KHR_draco_mesh_compression) cannot be loaded: no Draco decoder is available.";

    public enum DataType
    {
        DT_INVALID = 0,
        DT_INT8,
        DT_UINT8,
        DT_INT16,
        DT_UINT16,
        DT_INT32,
        DT_UINT32,
        DT_INT64,
        DT_UINT64,
        DT_FLOAT32,
        DT_FLOAT64,
        DT_BOOL,
    }

    public struct Attribute
    {
        public int numComponents;
    }

    public struct Data
    {
        public DataType dataType;
        public nuint dataSize;
        public IntPtr data;
    }

    public struct Mesh
    {
        public Data GetIndices() => throw new NotSupportedException(NotAvailable);

        public Attribute GetAttributeByUniqueId(uint uniqueId) => throw new NotSupportedException(NotAvailable);
    }

    public static Mesh Decompress(IntPtr data, nuint length) => throw new NotSupportedException(NotAvailable);

    public static Data GetData(Mesh mesh, Attribute attribute) => throw new NotSupportedException(NotAvailable);

    /// <summary>Size in bytes of one value of the type.</summary>
    public static nuint GetSize(DataType dataType) => dataType switch
    {
        DataType.DT_INT8 or DataType.DT_UINT8 or DataType.DT_BOOL => 1,
        DataType.DT_INT16 or DataType.DT_UINT16 => 2,
        DataType.DT_INT32 or DataType.DT_UINT32 or DataType.DT_FLOAT32 => 4,
        DataType.DT_INT64 or DataType.DT_UINT64 or DataType.DT_FLOAT64 => 8,
        _ => 0,
    };

    /// <summary>
    /// Nothing is released here, because Decompress never returns a mesh. The real binding hands
    /// the mesh and data back to the native decoder to free.
    /// </summary>
    public static void Release(Mesh mesh)
    {
    }

    public static void Release(Data data)
    {
    }
}
