/*
 * Loader for an in-memory table with no connection, path or name. Opening creates a table with an
 * integer FID primary key and initializes it with a TempFeatureTableUpdater, using the geometry
 * type, Z awareness and spatial reference given to the constructor. Filters are not offered, and
 * adjusting the connection throws.
 */
using System;
using System.Data;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Feature;

public sealed class TempFeatureTableLoader : FeatureTableLoader
{
	public override bool IsTempFeatureTable => true;

	public override bool SupportsFilterWhereClause => false;

	public override bool SupportsFilterGeometry => false;

	public TempFeatureTableLoader(GeometryType geometryType, bool zAware, ISpatRef srcSpatRef) :
		base(null, null, null, null, null, null, null, null,
			new Setting<GeometryType>(geometryType), new Setting<bool>(zAware), new Setting<ISpatRef>(srcSpatRef), null)
	{

	}

	protected override FeatureTable OpenExistingInternal(ProcessInfo processInfo, ISpatRef destSpatRef, ICoordTransform fwTransform, ICoordTransform bwTransform)
	{
		FeatureTable table = new FeatureTable();
		// FID is unique and non-null; it is passed as the oid column to InitializeFeatureTable.
		var oidColumn = new DataColumn("FID", typeof(int)) { Unique = true, AllowDBNull = false };
		table.Columns.Add(oidColumn);
		// PrimaryKey must be set before the updater is created, because the updater reads its key
		// column from it.
		table.PrimaryKey = new[] { oidColumn };

		// Name is null here, since the base received a null name.
		table.TableName = this.Name;

		table.InitializeFeatureTable(this, new TempFeatureTableUpdater(table), null, this.ShapeTypeSetting, oidColumn, this.ShapeTypeSetting.Value, this.ZAwareSetting.Value, false, this.SrcSpatRefSetting.Value, destSpatRef, fwTransform, bwTransform);

		return table;
	}

	public override FeatureTableLoader GetWithAdjustedConnection(string adjustedConnection)
	{
		throw new NotSupportedException();
	}
}
