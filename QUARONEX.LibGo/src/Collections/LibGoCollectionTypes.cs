using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.Collections;

/// <summary>
/// Generic inline array type of size 2.
/// </summary>
[InlineArray(2)]
public struct Pair<T>
{
	/// <summary>
	/// InlineArray needs exactly one field. Its type is the element type, and the attribute sets
	/// the length.
	/// </summary>
	private T element0;
}

/// <summary>
/// Generic inline array type of size 3.
/// </summary>
[InlineArray(3)]
public struct Triple<T>
{
	private T element0;
}
