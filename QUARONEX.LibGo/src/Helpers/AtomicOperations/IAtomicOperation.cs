/*
 * Contract that combines a current value with a new one, for unmanaged types.
 */
namespace QUARONEX.LibGo.Helpers.AtomicOperations;

public interface IAtomicOperation<T> where T : unmanaged
{
	T Operation(T current, T value);
}
