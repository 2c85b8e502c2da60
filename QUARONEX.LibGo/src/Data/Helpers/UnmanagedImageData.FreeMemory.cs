using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Helpers;

public sealed partial class UnmanagedImageData
{
	/// <summary>
	/// Frees the buffer once; afterwards DataPtr is zero.
	/// </summary>
	private void FreeMemory()
	{
		MiscHelpers.Dispose(ref pinnedData);
		DataPtr = 0;
	}
}
