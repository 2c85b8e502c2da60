/*
 * Folds the per-slice union results into one GeometryUnionAggregate and skips null results.
 * AggregateResult calls Terminate, so read it only after every work item has run.
 */
using QUARONEX.LibGo.Threading;

namespace QUARONEX.LibGo.Data.SqlGeometry
{
	internal sealed class AccumulateResultsWorker : IItemWorker<UnionAggregateWorkItem>
	{
		private readonly Microsoft.SqlServer.Types.GeometryUnionAggregate finalAggregate;

		public AccumulateResultsWorker()
		{
			finalAggregate = new Microsoft.SqlServer.Types.GeometryUnionAggregate();
			finalAggregate.Init();
		}

		public void RunWorkItem(UnionAggregateWorkItem item)
		{
			// Add to result
			if (item.Result != null)
			{
				finalAggregate.Accumulate(item.Result);
			}
		}

		public Microsoft.SqlServer.Types.SqlGeometry AggregateResult => finalAggregate.Terminate();
	}
}
