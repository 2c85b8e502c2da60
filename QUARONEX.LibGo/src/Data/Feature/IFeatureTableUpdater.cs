/*
 * Controls editing of a feature table: read-only state with a reason, an editing session opened by
 * StartEditing and closed by StopEditing with a save flag, column adds and deletes alongside their
 * Can flags, primary key assignment for new rows, and data reloads.
 */
using QUARONEX.LibGo.Helpers;
using System;
using System.Data;


#nullable enable
namespace QUARONEX.LibGo.Data.Feature {

	/// <summary>
	/// Three-state answer; Unknown is value 0, so it is the default of an unset field.
	/// </summary>
	public enum IsLooseEnd {
		Unknown,
		Yes,
		No
	}

	public interface IFeatureTableUpdater : IDisposable {
		bool IsReadOnly {
			get;
		}

		bool OnlyEditableAfterCreate {
			get;
		}

		string? IsReadOnlyReason {
			get;
		}

		bool GeometryWasConverted {
			get;
		}

		bool Editing {
			get;
		}

		void StartEditing();

		void StopEditing(ProcessInfo processInfo, bool save);

		bool CanAddColumns {
			get;
		}

		bool CanDeleteColumns {
			get;
		}

		void AddColumns(params DataColumn[] columns);
		void DeleteColumns(params DataColumn[] columns);

		void SetPrimaryKeyValue(FeatureRow newFeat);

		bool CanReloadData {
			get;
		}

		void ReloadData(ProcessInfo processInfo);
	}

	public delegate void ReloadedDataEventHandler(FeatureTable featClass);
	public delegate void ReloadingDataEventHandler(FeatureTable featClass);

}
