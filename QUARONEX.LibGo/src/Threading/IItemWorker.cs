/*
 * Contract for processing one work item of type TEntry.
 */
namespace QUARONEX.LibGo.Threading
{
	public interface IItemWorker<TEntry>
	{
		void RunWorkItem(TEntry entry);
	}
}
