/*
 * Pool of shared FeatureTables keyed by their loader key, with one default instance per thread, so
 * a loader can reuse a table that is already open. Register and Unregister keep the dictionary in
 * step with the base pool, and TryGetOpenedFeatureTable hands out an extra usage of a matching
 * table under the pool's lock.
 */
using System;
using System.Collections.Generic;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Feature;

public class OpenedFeatureTablesCache : SharedResourcePool<FeatureTable>
{
	/// <summary>
	/// Because the field is ThreadStatic, each thread lazily gets its own Default instance.
	/// </summary>
	[ThreadStatic]
	private static OpenedFeatureTablesCache threadPool;
	public static OpenedFeatureTablesCache Default
	{
		get
		{
			if (threadPool == null)
			{
				threadPool = new OpenedFeatureTablesCache();
			}
			return threadPool;
		}
	}

	private readonly Dictionary<string, FeatureTable> loadedFeatureTables = new Dictionary<string, FeatureTable>();

	protected override void Register(FeatureTable resource)
	{
		// Tables with a custom transformation are never entered, so they can't be found for reuse;
		// for an existing key the newer table replaces the older one.
		if (resource.IsCustomTransformation == false)
		{
			var key = resource.CreationInfo.Key;
			if (!this.loadedFeatureTables.TryAdd(key, resource))
			{
				this.loadedFeatureTables[key] = resource;
			}
		}
	}

	protected override void Unregister(FeatureTable resource)
	{
		FeatureTable other;
		var key = resource.CreationInfo.Key;
		// An entry is removed only if it is this very table, so unregistering a replaced table
		// leaves its replacement in place.
		if (this.loadedFeatureTables.TryGetValue(key, out other) && resource == other)
		{
			this.loadedFeatureTables.Remove(key);
		}
	}

	public bool TryGetOpenedFeatureTable(FeatureTableLoader loader, ISpatRef destSpatRef, out SharedUsage<FeatureTable> newUsage)
	{
		lock (this.lockObject)
		{
			FeatureTable foundTable;
			// A hit needs both a key match and IsSameLoader agreeing for the given destination
			// spatial reference.
			if (this.loadedFeatureTables.TryGetValue(loader.Key, out foundTable) &&
				foundTable.IsSameLoader(loader, destSpatRef))
			{
				newUsage = this.CreateAdditionalUsage(foundTable);
				return true;
			}
			else
			{
				newUsage = null;
				return false;
			}
		}
	}
}
