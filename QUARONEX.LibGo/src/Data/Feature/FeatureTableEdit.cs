/*
 * Scopes an edit session on a feature table. It starts editing only if the table is not already
 * editing. On Dispose it stops editing and saves according to Success, but only if it started the
 * session, so a nested scope leaves the outer session in control.
 */
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Feature
{
	public sealed class FeatureTableEdit : IDisposable
	{
		private readonly FeatureTable featureTable;
		public readonly bool StartedEditing;

		public FeatureTableEdit(FeatureTable table, bool doSave = true)
		{
			this.featureTable = table;
			StartedEditing = !this.featureTable.Editing;
			if (StartedEditing)
			{
				this.featureTable.StartEditing();
			}
			// Starts as doSave; setting it false before disposal makes StopEditing run without
			// saving.
			Success = doSave;
		}

		public bool Success { get; set; }

		public void Dispose()
		{
			if (StartedEditing)
			{
				featureTable.StopEditing(ProcessInfo.NoDialog, Success);
			}
		}
	}

	public static class FeatureTableEditHelpers
	{
		public static FeatureTableEdit Edit(this FeatureTable featureTable, bool doSave = true)
		{
			return new FeatureTableEdit(featureTable, doSave);
		}
	}
}
