namespace QUARONEX.LibGo.Helpers;

using System.Collections.Generic;
using System.Runtime.CompilerServices;

/// <summary>
/// A comparer that treats two reference type objects as identical if they both reference to the same object (object reference instead of actual value). This prevents infinite loops with nesting of the same objects.
/// </summary>
public sealed class ReferenceEqualityComparer<T> : IEqualityComparer<T>
	 where T : class
{
	/// <summary>
	/// Private so that Instance is the only object; the comparer has no state, so one is enough.
	/// </summary>
	private ReferenceEqualityComparer() { }

	/// <summary>
	/// An singleton instance of this class.
	/// </summary>
	public static ReferenceEqualityComparer<T> Instance { get; } = new();

	public bool Equals(T? left, T? right)
	{
		return
			ReferenceEquals(left, right)
		;
	}

	/// <summary>
	/// Uses the runtime identity hash so it matches Equals by reference, even when T overrides
	/// GetHashCode; a null value hashes to zero.
	/// </summary>
	public int GetHashCode(T? value)
	{
		return
			RuntimeHelpers.GetHashCode(value)
		;
	}
}
