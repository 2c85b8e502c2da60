/*
 * Contract pairing a compare-exchange on a referenced target with an equality test for its result.
 */
namespace QUARONEX.LibGo.Helpers.AtomicOperations;

public interface ICompareExchangeOperation<T> where T : unmanaged
{
	T CompareExchange(ref T target, T compare, T value);

	bool IsSame(T left, T right);
}
