/*
 * Builds a read-only feature table by joining the valid features of a main feature table to the
 * non-deleted rows of a second table on one key column each. Unmatched rows from either side can
 * be added. The constructor takes both source usages, subscribes to their EditingStopped events,
 * initializes the joined table from the main table's shape and spatial settings, and does the
 * first load. ReloadData rebuilds all columns and rows from the current sources each time it runs.
 * Dispose detaches the handlers and releases both usages.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;

using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.CoordinateSystems;
using System;
using System.Linq;

namespace QUARONEX.LibGo.Data.Feature
{
	/// <summary>
	/// Every editing and schema member is fixed: the table reports itself read-only, editing calls
	/// throw, and column or key changes are silently ignored. Only reloading is supported.
	/// </summary>
	public sealed class JoinedFeatureTableUpdater<TType> : IFeatureTableUpdater, IDisposable where TType : FeatureTable
	{
		readonly TType joinedTable;

		#region Implementation of ITableUpdater

		IUsage<FeatureTable> mainFeatureTable;
		readonly DataColumn mainJoinCol;
		readonly DataColumn otherJoinCol;
		readonly bool includeUnjoinedLeft;
		readonly bool includeUnjoinedRight;
		IUsage<DataTable> otherTable;
		/// <summary>
		/// When true, saving edits in either source triggers a reload of the joined table.
		/// </summary>
		readonly bool reloadOnEditStopped;

		public bool IsReadOnly
		{
			get { return true; }
		}

		public bool OnlyEditableAfterCreate
		{
			get { return false; }
		}

		public string IsReadOnlyReason
		{
			get { return "Joined Table is readonly."; }
		}

		public bool GeometryWasConverted
		{
			get { return false; }
		}
		
		public bool Editing
		{
			get { return false; }
		}

		/// <summary>
		/// Always throws, since IsReadOnly is always true.
		/// </summary>
		public void StartEditing()
		{
			throw new Exception(String.Format("FeatureTable ({0}) is readonly ({1})", joinedTable.TableName, IsReadOnlyReason));
		}

		public void StopEditing(ProcessInfo processInfo, bool save)
		{
			throw new Exception(String.Format("FeatureTable ({0}) is readonly ({1})", joinedTable.TableName, IsReadOnlyReason));
		}

		public bool CanAddColumns
		{
			get { return false; }
		}

		public bool CanDeleteColumns
		{
			get { return false; }
		}

		/// <summary>
		/// Left as a no-op so callers that skip CanAddColumns do not fail.
		/// </summary>
		public void AddColumns(params DataColumn[] columns)
		{
			// Cannot do this....
		}

		public void DeleteColumns(params DataColumn[] columns)
		{
			// Cannot do this....
		}

		public void SetPrimaryKeyValue(FeatureRow newFeat)
		{
            // Cannot do this....
		}

		public bool CanReloadData
		{
			get { return true; }
		}

		#endregion

		public JoinedFeatureTableUpdater(
            ProcessInfo processInfo,
			TType joinedTable,
			FeatureTableLoader creationInfo,
			ISpatRef destSpatRef,
			ICoordTransform fwTransform,
			ICoordTransform bwTransform,
			IUsageOffer<FeatureTable> mainFeatureTableOffer,
			DataColumn mainJoinCol,
			bool includeUnjoinedLeft,
			IUsageOffer<DataTable> otherTableOffer,
			DataColumn otherJoinCol,
			bool includeUnjoinedRight,
			bool reloadOnEditStopped
			)
		{
			this.joinedTable = joinedTable;
			// Taking the usages keeps both sources held until Dispose releases them.
			this.mainFeatureTable = mainFeatureTableOffer.Take();
			this.includeUnjoinedLeft = includeUnjoinedLeft;
			this.otherTable = otherTableOffer.Take();
			this.mainJoinCol = mainJoinCol;
			this.otherJoinCol = otherJoinCol;
			this.includeUnjoinedRight = includeUnjoinedRight;
			this.reloadOnEditStopped = reloadOnEditStopped;

			mainFeatureTable.Resource.EditingStopped += mainFeatureTable_EditingStopped;

			// A plain DataTable has no EditingStopped event, so only a FeatureTable on the right
			// side can trigger reloads.
			if (otherTable.Resource is FeatureTable) {
				((FeatureTable)otherTable.Resource).EditingStopped += mainFeatureTable_EditingStopped;
			}

			// Special column names from the loader take precedence; the main table's names are
			// used only when the loader's are null.
			var specialColumnNames = creationInfo.SpecialColumnNames ?? mainFeatureTable.Resource.SpecialColumnNames;

			joinedTable.InitializeFeatureTable(
				creationInfo,
                this,
				specialColumnNames,
				creationInfo.ShapeTypeSetting,
                null,
				mainFeatureTable.Resource.ShapeType,
				mainFeatureTable.Resource.ZAware,
				mainFeatureTable.Resource.Measured,
				mainFeatureTable.Resource.SrcSpatRef,
				destSpatRef,
				fwTransform,
				bwTransform
				);

			// Auto-value columns stay suspended for the first load, and the finally block resumes
			// them even if loading throws.
			joinedTable.SuspendAutoValueColumns();
			try
			{
				ReloadData(processInfo);
			}
			finally
			{
				joinedTable.ResumeAutoValueColumns();
			}
		}

		public void ReloadData(ProcessInfo processInfo)
		{
			using(processInfo.Pbc?.Create(ResLibGoDataStrings.Loading_Data___, ProgressStyle.Marquee))
			{
			joinedTable.BeginInit();
			joinedTable.BeginLoadData();
			try
			{
				// Both rows and columns are cleared so each reload takes up any schema changes in
				// the sources.
				joinedTable.Clear();
				joinedTable.Columns.Clear();

				foreach (var col in FeatureRowJoiningHelpers.GetJoinedColumns(mainFeatureTable.Resource, new[] { otherTable.Resource }))
				{
					joinedTable.Columns.Add(col);
				}
				joinedTable.InitializeSpecialFields();

				// Numeric keys are compared as double, so an int 5 on one side matches a decimal
				// 5.0 on the other. DBNull becomes null, and Enumerable.Join never pairs null
				// keys. Convert.ChangeType throws on a value it cannot convert, which aborts the
				// load.
				var commonType = mainJoinCol.DataType;
                if (DataTableHelpers.IsNumericType(commonType))
                {
                    commonType = typeof(double);
                }

				var helper = new FeatureRowJoiningHelpers(mainFeatureTable.Resource, otherTable.Resource, includeUnjoinedLeft, includeUnjoinedRight);

				var features = from feat in mainFeatureTable.Resource.ValidFeatures
				               join row in otherTable.Resource.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted)
							   on (feat[mainJoinCol] is DBNull ? null : Convert.ChangeType(feat[mainJoinCol], commonType)) equals (row[otherJoinCol] is DBNull ? null : Convert.ChangeType(row[otherJoinCol], commonType))
				               select helper.GetJoinedData(feat.Geometry, feat, row);

				// The query is lazy and Concat enumerates in order. As a result, the UsedRows1 and
				// UsedRows2 checks run only after every joined pair has been produced by the loop
				// below.
				if (includeUnjoinedLeft)
				{
					features = features.Concat(mainFeatureTable.Resource.ValidFeatures.Where(row => !helper.UsedRows1.Contains(row)).Select(row => helper.GetJoinedData(row.Geometry, row, null)));
				}

				if (includeUnjoinedRight)
				{
                    // Right-only rows get no geometry and no main feature.
                    features = features.Concat(otherTable.Resource.Rows.Cast<DataRow>().Where(row => row.RowState != DataRowState.Deleted).Where(row => !helper.UsedRows2.Contains(row)).Select(row => helper.GetJoinedData(null, null, row)));
				}


				// Enumerating here runs the whole query: one new FeatureRow is created per result,
				// with geometry set before the field values.
				foreach (var feat in features)
				{
					FeatureRow newFeat = (FeatureRow) joinedTable.NewRow();
					newFeat.SetInternalGeometry(feat.Geometry);
					newFeat.ItemArray = feat.FieldVals;
					joinedTable.AttachNewFeature(newFeat);
				}
			}
			finally
			{
				// Ending load mode and init in finally keeps the table usable after a failed
				// reload.
				joinedTable.EndLoadData();
				joinedTable.EndInit();
				}
			}
		}

		/// <summary>
		/// Shared by both sources. The null check stops reloads once Dispose has released the
		/// usages.
		/// </summary>
		void mainFeatureTable_EditingStopped(FeatureTable featClass, bool changesSaved)
		{
			if (changesSaved && reloadOnEditStopped && mainFeatureTable != null)
			{
				joinedTable.ReloadData(ProcessInfo.NoDialog);
			}
		}

		/// <summary>
		/// Handlers are removed before each usage is released. The fields are then set to null, so
		/// repeated calls do nothing.
		/// </summary>
		public void Dispose()
		{
			if (mainFeatureTable != null)
			{
				mainFeatureTable.Resource.EditingStopped -= mainFeatureTable_EditingStopped;
				mainFeatureTable.Dispose();
				mainFeatureTable = null;
			}

			if (otherTable != null)
			{
				if (otherTable.Resource is FeatureTable)
				{
					((FeatureTable)otherTable.Resource).EditingStopped -= mainFeatureTable_EditingStopped;
				}
				otherTable.Dispose();
				otherTable = null;
			}
		}
	}
}
