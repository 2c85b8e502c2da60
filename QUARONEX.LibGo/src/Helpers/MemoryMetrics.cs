namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Memory of the machine, in bytes.
/// </summary>
public sealed class MemoryMetrics
{
	public long Total { get; private init; }

	/// <summary>
	/// Total is the physical memory the runtime may use (the machine's, or a container's limit).
	/// </summary>
	public static MemoryMetrics GetMetrics()
	{
		return new MemoryMetrics { Total = GC.GetGCMemoryInfo().TotalAvailableMemoryBytes };
	}
}
