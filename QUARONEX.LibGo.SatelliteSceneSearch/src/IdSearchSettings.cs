/*
 * Settings for a search by a single Id. The column type is fixed at construction, one connection
 * is used, PerYear returns the settings once unchanged and extent search is off.
 */
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using System.Collections.Generic;

namespace QUARONEX.LibGo.SatelliteSceneSearch;

public class IdSearchSettings : BaseSearchSettings
{
	public IdSearchSettings(SearchResultColumnType searchResultColumnType)
	{
		SearchResultColumnType = searchResultColumnType;
		// PropBag's initializer has already run at this point, so the bag exists when properties
		// are registered.
		PropBag.addProperties(this, "SearchSettings", [new PropGridAttribute()], true);
	}

	[PropGrid]
	public string Id { get; set; }

	public override SearchResultColumnType SearchResultColumnType { get; }

	public override PropBag PropBag { get; } = new();

	public override byte GetNumberOfSimultaneousConnections()
	{
		return 1;
	}

	public override IEnumerable<BaseSearchSettings> PerYear()
	{
		yield return this;
	}

	public override bool SupportsExtentSearch => false;
}
