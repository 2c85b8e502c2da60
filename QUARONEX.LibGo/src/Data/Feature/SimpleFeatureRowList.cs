/*
 * Provides two IFeatureRowList implementations: a plain list, and a read-only wrapper over a
 * DataView. The wrapper casts each row view's Row to FeatureRow, so the view's current sort and
 * filter apply on every access.
 */
using QUARONEX.LibGo.Vector;
using System.Collections;


namespace QUARONEX.LibGo.Data.Feature
{
	public class SimpleFeatureRowList : List<FeatureRow>, IFeatureRowList
	{
		public int FeatureCount => this.Count;
	}

	public sealed class WrappedFeatureViewList : IFeatureRowList
	{
		private readonly System.Data.DataView view;

		public int FeatureCount => view.Count;
		int ICollection.Count => view.Count;
		int IReadOnlyCollection<FeatureRow>.Count => view.Count;
		/// <summary>
		/// Throws InvalidCastException if the underlying row is not a FeatureRow.
		/// </summary>
		public FeatureRow this[int i] => (FeatureRow)view[i].Row;

		public WrappedFeatureViewList(System.Data.DataView view)
		{
			this.view = view;
		}

		object ICollection.SyncRoot => this;
		bool ICollection.IsSynchronized => false;

		/// <summary>
		/// Writes FeatureCount items starting at index, so the target array needs that much room.
		/// </summary>
		void ICollection.CopyTo(Array array, int index)
		{
			for (int i = 0; i < FeatureCount; i++)
			{
				array.SetValue(this[i], index + i);
			}
		}

		public void CopyTo(FeatureRow[] array, int index)
		{
			for (int i = 0; i < FeatureCount; i++)
			{
				array[index + i] = this[i];
			}
		}

		IEnumerator<FeatureRow> IEnumerable<FeatureRow>.GetEnumerator()
		{
			for (int i = 0; i < view.Count; i++)
				yield return (FeatureRow)view[i].Row;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			// The non-generic enumerator yields the DataRow objects without the cast.
			for (int i = 0; i < view.Count; i++)
				yield return view[i].Row;
		}
	}
}
