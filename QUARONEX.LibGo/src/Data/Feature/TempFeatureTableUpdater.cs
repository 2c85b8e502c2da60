/*
 * Updater for in-memory tables that allows no reloading, no column changes and no discarding of
 * edits. It hands out primary key values counting up from 1 and keeps an editing flag that
 * StartEditing sets and a saving StopEditing clears.
 */
using System;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Feature;

public class TempFeatureTableUpdater : IFeatureTableUpdater
{
	private readonly DataColumn primaryKeyColumn;

	public bool IsReadOnly => false;

	public bool OnlyEditableAfterCreate => true;

	public string IsReadOnlyReason => null;

	public bool GeometryWasConverted => false;

	public bool Editing => this.editing;

	public bool CanAddColumns => false;

	public bool CanDeleteColumns => false;

	public bool CanReloadData => false;

	private bool editing = false;
	private int nextId = 1;

	public TempFeatureTableUpdater(FeatureTable featureTable)
	{
		// Takes the first primary key column, or null when there is none; SetPrimaryKeyValue
		// writes to that column.
		this.primaryKeyColumn = featureTable.PrimaryKey?.FirstOrDefault();
	}

	public void AddColumns(params DataColumn[] columns)
	{
		throw new NotSupportedException();
	}

	public void DeleteColumns(params DataColumn[] columns)
	{
		throw new NotSupportedException();
	}

	public void ReloadData(ProcessInfo processInfo)
	{
		throw new NotSupportedException();
	}

	public void SetPrimaryKeyValue(FeatureRow newFeat)
	{
		// Example: the first three new rows get 1, 2 and 3. The counter is never reset and is not
		// compared with values already in the table.
		newFeat[this.primaryKeyColumn] = this.nextId++;
	}

	public void StartEditing()
	{
		this.editing = true;
	}

	public void StopEditing(ProcessInfo processInfo, bool save)
	{
		// Stopping without saving throws, and editing then stays true.
		if (save == false)
		{
			throw new NotSupportedException();
		}
		this.editing = false;
	}

	public void Dispose()
	{

	}
}
